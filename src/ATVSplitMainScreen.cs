/*
 * Setup screen for a two-player split race. Clicking race starts a new series in the shared
 * ATVRaceInfoHolder with the win target from the selector, clones the split level with both ATV
 * cars, empties its opponent list, keeps the level and holder alive across the scene load, and
 * loads the level's scene.
 */
using UnityEngine;
using static CarList;

public class ATVSplitMainScreen : IScreen 
{

	[SerializeField]
	LevelsSequence levels;

	[SerializeField]
    ATVRaceSettings settings;

	[Space(10)]
	[SerializeField]
	ToggleSelector winSelector;
	[SerializeField]
    ToggleSelector opponentSelector;

	[Space(10)]
    [SerializeField]
    UIButton raceBtn;

	void Start() 
	{
		settings.InitSplitMode();
		raceBtn.AddOnClick (new EventDelegate (onRaceClick));
	}

	void onRaceClick() 
	{
		var info = ATVRaceInfoHolder.GetInstance();
		// The selector is zero-based, so index 2 sets a target of 3 wins.
		info.wins = winSelector.selected + 1;
		info.winsLeft = 0;
		info.winsRight = 0;

		var prefab = settings.levelSplitMode;
		var level = Instantiate(prefab.gameObject).GetComponent<LevelData>();
		
		var car1Data = new CarData(settings.fettyCar);
		var car2Data = new CarData(settings.montyCar);
		var playerCar = car1Data;
		var opponentCar = car2Data;

		LocalMultiplayerSelectCarScreen.AddCar (level, Race.SplitPlayerNames[0], playerCar);
		LocalMultiplayerSelectCarScreen.AddCar (level, Race.SplitPlayerNames[1], opponentCar);

		level.SplitScreen = true;
		level.levelsSequence = levels;
		
		if(level.opponentData.Count > 0)
		{
			var index = opponentSelector.selected;
			index = 0;
			var length = level.opponentData.Count - index;
			if(length > 0)
			{
				level.opponentData.RemoveRange(index, length);
			}
		}

		DontDestroyOnLoad(level);
		GarageInitializer.destroyOnLoad.Add (level.gameObject);

		// Without this the series tally would be lost along with this scene.
		DontDestroyOnLoad(info);

		Settings.Instance.levelData = level;

		var screenName = this.gameObject.name;
		if(screenName != null)
		{
			var sharedData = Settings.Instance.SharedData;
			sharedData.Push("Screen", screenName);
		}
		ActionButton.LoadScene (level.sceneName, level);	
	}
}
