/// <summary>
/// Race lifecycle hooks: one called when a race starts, one when it is destroyed.
/// </summary>
public interface IAchievRace
{
    void OnRaceStart();
    void OnRaceDestroy();
}
