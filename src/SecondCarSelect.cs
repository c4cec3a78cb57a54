using UnityEngine;

/// <summary>
/// Picks the player's cars for a level that races more than one of them; the CarSelectLabel rows
/// on the screen write the choice into the level data, and the race button starts the level.
/// </summary>
public class SecondCarSelect : IScreen
{
	/// <summary>
	/// Set by the map before the screen is pushed.
	/// </summary>
	public static LevelData currentLevel;

	public UIButton raceButton;

	void Awake()
	{
		raceButton.onClick.Add(new EventDelegate(StartRace));
	}

	/// <summary>
	/// Without gas the gas popup opens, and its callback starts the race once gas is there.
	/// </summary>
	void StartRace()
	{
		if (!GasData.SpendGasForRace())
		{
			GasPopup.Show(StartRace);
			return;
		}
		PlaySoundCarStarter.Play();
		ActionButton.LoadScene(currentLevel.sceneName, currentLevel);
	}
}
