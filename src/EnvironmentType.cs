/// <summary>
/// Scene environment kind: the garage or a race.
/// </summary>
public enum EnvironmentType
{
	Garage,
	Race
}
