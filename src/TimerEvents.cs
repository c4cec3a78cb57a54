/// <summary>
/// The game's countdowns kept by TimerEventsContainer.
/// </summary>
public enum TimerEvents
{
	DailyRace,
	PlatinumCrate,
	NextChampionship,
	ChampionshipMedian,
	DoubleDrop,
	WorkshopProgress,
	OnlineLadder,
	BossRace
}
