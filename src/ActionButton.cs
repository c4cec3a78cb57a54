/*
 * Maps a button's configured action to scene loads, screen-stack pushes and pops, or quitting.
 * DoAction is the entry point and routes through OnClick's switch. The static LoadScene is shared
 * by the race, garage and restart paths. It stops haptics and slow motion, turns saving back on
 * and stores the level in Settings. It then picks a loading screen by ATV mode, split screen or
 * the level's comics screen. The screen actions use the ScreenController that Start caches, so
 * Start must run before them.
 */
using System;
using System.Collections;
using com.selsario.services;
using UnityEngine;
using UnityEngine.SceneManagement;

/* Use to add on scene navigation to buttons*/
public class ActionButton : MonoBehaviour
{
	/* Scene loading action */
	public enum Action
	{
		LoadScene,			/* Load scene by 'actionObject' name */
		PushScreen,			/* Push screen screenController with specific name like 'Screens' folder */
		LoadRace,			/* Loads race scene */
		PopScreen,			/* Pops screenController from top of scrennController */
		Restart,			/* Reload current scene (use this when restart race) */
		PushPopup,
		PopScreenAndWaitRating,
		LoadGarage,
		PopAndPushScreen,
		ApplicationQuit
	}

	/// <summary>
	/// Set only in Start, so PushScreen, PushPopup and PopScreen rely on Start having run.
	/// </summary>
	private ScreenController screenController;

	/* Action what should be done when button pressed */
	public Action action;

	/* Some aditional parameters on action, like scene name */
	public string actionArgument;

	/* If define own custom loading screen, just assign here */
	public GameObject customLoadingScreen;

	private void ResolveDependencies()
	{
		screenController = ScreenController.instance;
	}

	private void Start()
	{
		ResolveDependencies();
	}

	public void DoAction()
	{
		OnClick();
	}

	private void OnClick()
	{
		// A disabled component ignores the call, so DoAction on a disabled button does nothing.
		if (!enabled)
			return;

		switch (action)
		{
			case Action.LoadScene:
				LoadScene(actionArgument);
				break;
			case Action.PushScreen:
				PushScreen(actionArgument);
				break;
			case Action.PushPopup:
				PushPopup(actionArgument);
				break;
			case Action.LoadRace:
				LoadRace();
				break;
			case Action.PopScreen:
				PopScreen();
				break;
			case Action.PopScreenAndWaitRating:
				// Stops any earlier wait first, so repeated presses leave only one pending pop.
				StopAllCoroutines();
				StartCoroutine(PopScreenAndWaitRating());
				break;
			case Action.Restart:
				RestartRace();
				break;
			case Action.LoadGarage:
				LoadGarage();
				break;
			case Action.PopAndPushScreen:
				// Pops first, so the new screen lands on the screen that sat below the popped one.
				PopScreen();
				PushScreen(actionArgument);
				break;
			case Action.ApplicationQuit:
				Application.Quit();
				break;
		}
	}

	public static void LoadScene(string sceneName, LevelData levelData = null, LevelData.Comics comics = null)
	{
		if(ODRLoader.instance != null)
			ODRLoader.instance.HideAllCameras();

		// An empty name logs an error and returns before any race state or saving is reset.
		if (sceneName.Length == 0)
		{
			Debug.LogError("Can't load scene, because scene name is empty!");
			return;
		}

		// Stop Haptic
		HapticIntegration.StopRaceEffects();
		SloMoManager.ResetAll();
		SloMoManager.ForceDeactivate();

		Settings.EnableSaving();

		// When a level comes without comics, a level already played gets the short comics and a
		// new one gets the full comics.
		if (levelData && comics == null)
		{
			bool isPlayed = LevelsSequence.LevelIsPlayed(levelData.name);
			comics = isPlayed ? levelData.comicsShort : levelData.comics;
		}

		if (levelData)
		{
			Settings.Instance.levelData = levelData;
			
			// An unset sequence is filled from the level's parent transform, or stays null when
			// there is no parent.
			if (!levelData.levelsSequence)
				levelData.levelsSequence = levelData.transform.parent? levelData.transform.parent.GetComponent<LevelsSequence>() : null;
		}

		// ATV mode wins over split screen, which wins over comics; for example, split screen on
		// the TV version picks the non-split multiplayer loading screen.
		if (Settings.isATVMode)
		{
			string loadingScreenName = "ATV_LoadingScreenLocalMultiplayer";
			
			if (Settings.SplitScreen && !Settings.TvVersion)
				loadingScreenName = "ATV_LoadingScreenLocalMultiplayer_split";
			
			LoadingScreen.StartLoading(sceneName, loadingScreenName);
		}
		else if (Settings.SplitScreen)
		{
			LoadingScreen.StartLoading(sceneName, Settings.TvVersion? "LoadingScreenLocalMultiplayer" : "LoadingScreenLocalMultiplayer_split");
		}
		else if (levelData != null && comics != null && comics.screen != null)
		{
			// If another load is running, the comics start when it finishes rather than now.
			if (LoadingScreen.loadingInProgress)
				LoadingScreen.onLoadFinish += () => { RunComics(sceneName, levelData, comics); };
			else
				RunComics(sceneName, levelData, comics);
		}
		else
		{
			LoadingScreen.StartLoading(sceneName, "LoadingScreen2");
		}
		
		GradientGeometry.ClearGradientsCache();
	}

	/// <summary>
	/// Resets the same race effects as LoadScene and starts the loading screen's server connection
	/// through CoroutineStarter. It then yields each frame until the login callback fires, so a
	/// caller can yield on this routine.
	/// </summary>
	public static IEnumerator TryConnectToServer(Action<LoginServiceResult> onLoginResult, IEnumerator afterLoginRoutine)
	{
		// Stop Haptic
		HapticIntegration.StopRaceEffects();
		SloMoManager.ResetAll();
		SloMoManager.ForceDeactivate();

		Settings.EnableSaving();

		bool isLoading = true;
		CoroutineStarter.StartCoroutine(LoadingScreen.TryConnectToServer((result) =>
		{
			onLoginResult?.Invoke(result);
			// Cleared after the caller's callback, so the wait ends only once onLoginResult has
			// run.
			isLoading = false;
		}, afterLoginRoutine));
		GradientGeometry.ClearGradientsCache();
		
		while (isLoading)
			yield return null;
	}

	/// <summary>
	/// Spawns the comics screen and keeps it across scene loads. It adds a LoadingScreen if the
	/// prefab lacks one, queues the target scene on the shared loading queue and fills in the
	/// screen's titles and comics.
	/// </summary>
	static void RunComics(string sceneName, LevelData levelData, LevelData.Comics comics)
	{
		if (comics.dialogEvt)
			comics.dialogEvt.Push();

		var go = Instantiate(comics.screen);

		DontDestroyOnLoad(go);

		var loadingScreen = go.GetComponent<LoadingScreen>();
		
		if (loadingScreen == null)
			loadingScreen = go.AddComponent<LoadingScreen>();

		LoadingScreen.loadingQueue.Enqueue(new LoadItem { LoadItemType = LoadItemType.Scene, Data = sceneName });
		// The chapter name is empty when the level has no sequence.
		loadingScreen.chapterName = levelData.levelsSequence != null ? levelData.levelsSequence.chapterName : string.Empty;
		loadingScreen.raceName = levelData.raceTitle;
		loadingScreen.comics = comics;
		loadingScreen.showAdsBanner = levelData.showAdsBunner;
	}

	private void LoadRace()
	{
		// Uses the level stored in Settings, which LoadScene itself sets whenever it is given a
		// level.
		var levelData = Settings.Instance.levelData;
		LoadScene(levelData.sceneName, levelData);
	}

	private void PushScreen(string screenName)
	{
		screenController.PushScreen(screenName, true, true);
	}

	private void PushPopup(string screenName)
	{
		// Removes any existing entry for this screen before pushing it as a popup.
		screenController.RemoveScreenFromStack(screenName);
		screenController.PushPopup(screenName);
	}

	private void PopScreen()
	{
		screenController.PopScreen();
	}

	private IEnumerator PopScreenAndWaitRating()
	{
		// While a rating update runs, shows a progress popup and checks again at each fixed
		// update; with no update running, the pop happens at once.
		if (Settings.Instance.IsRatingUpdating)
		{
			ProgressPopup.Show(ProgressPopup.Type.RatingUpdating);
			while (Settings.Instance.IsRatingUpdating)
			{
				yield return new WaitForFixedUpdate();
			}
			ProgressPopup.Hide();
		}
		
		screenController.PopScreen();
	}

	private void RestartRace()
	{
		Restart();
	}

	public static void Restart(bool newRaceStuffing = false)
	{
		// Race state is reset before the active scene is reloaded by its name.
		Race.Restart(newRaceStuffing);
		LoadScene(SceneManager.GetActiveScene().name);
	}

	public static void LoadGarage()
	{
		LoadScene("Garage");
	}
}
