/*
 * Player-pick screen for single mode. A button click waits one second, then stores the pick in
 * ATVPlayer.current, clones the single-mode level with that player's car, drops opponents whose
 * car name contains the picked type's name, and loads the level's scene. Start registers the cars
 * before any click.
 */
using UnityEngine;
using System.Collections;

using static CarList;


public class ATVSelectPlayerScreen : IScreen 
{

	[SerializeField]
	LevelsSequence levels;

	[SerializeField]
	ATVRaceSettings settings;

	[SerializeField]
	UIButton fettyBtn;
	[SerializeField]
	UIButton montyBtn;

	/// <summary>
	/// Raised by every click; a delayed start runs only if no later click came in, so the last
	/// click within the second wins.
	/// </summary>
	int workerID = 0;

	void Start() 
	{
		settings.InitSingleMode();
		fettyBtn.AddOnClick(new EventDelegate(OnFettyClick));
		montyBtn.AddOnClick(new EventDelegate(OnMontyClick));
	}

	void OnMontyClick()
	{
		StartCoroutine(WaitAndStartRace(ATVPlayerType.Monty));
	}

	void OnFettyClick()
	{
		StartCoroutine(WaitAndStartRace(ATVPlayerType.FettyWap));
	}

	IEnumerator WaitAndStartRace(ATVPlayerType player)
	{
		workerID++;
		int currentWorker = workerID;
		yield return new WaitForSeconds(1f);

		if(currentWorker == workerID)
		{
			StartRace(player);
		}
	}

	void StartRace(ATVPlayerType player)
	{
		ATVPlayer.current = player;

		var level = Instantiate(settings.levelSingleMode.gameObject).GetComponent<LevelData>();
		
		var fetty = new CarData(settings.fettyCar);
		var monty = new CarData(settings.montyCar);
		var playerCar = player == ATVPlayerType.FettyWap ? fetty : monty;
		LocalMultiplayerSelectCarScreen.AddCar (level, Race.SplitPlayerNames[0], playerCar);

		level.SplitScreen = false;
		level.levelsSequence = levels;

		if(level.opponentData.Count > 0)
		{
			var filterName = ATVPlayer.GetPlayerTypeName(player);
			// Compares the lowercase car name with the type name, e.g. "monty", so an opponent
			// driving the picked character is removed.
			level.opponentData.RemoveAll(p => p.car.ToLower().Contains(filterName));
		}


		DontDestroyOnLoad (level);
		GarageInitializer.destroyOnLoad.Add (level.gameObject);
		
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
