/// <summary>
/// One phase of a relay race, activated with a car and its description, updated, then deactivated.
/// </summary>
public interface IRelayRacePhase
{
    void Activate(CarDragRace car, RelayRaceController.Phase descr);
    void Deactivate();
    void OnUpdate();
}
