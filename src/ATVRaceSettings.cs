/*
 * Holds the two ATV car configurations and one level prefab per mode, and registers both cars with
 * LocalMultiplayerCarSettings against the single-mode or split-mode level, passing forceRatings
 * through unchanged.
 */
using UnityEngine;


public class ATVRaceSettings : MonoBehaviour
{
	public LocalMultiplayerCarSettings.CarInfo fettyCar;
	public LocalMultiplayerCarSettings.CarInfo montyCar;

	[Space(5)]
	public LevelData levelSingleMode;
	public LevelData levelSplitMode;

	public void InitSingleMode(bool forceRatings = false)
	{
		var cars = new []{fettyCar, montyCar};
		var levels = new []{levelSingleMode};
		LocalMultiplayerCarSettings.InitCars(cars, levels, forceRatings);
	}

	public void InitSplitMode(bool forceRatings = false)
	{
		var cars = new []{fettyCar, montyCar};
		var levels = new []{levelSplitMode};
		LocalMultiplayerCarSettings.InitCars(cars, levels, forceRatings);
	}
}
