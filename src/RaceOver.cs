/*
 * Runs when a race ends: it records the result, updates tournament and fame data, and then either
 * loads the garage or shows a result screen. InitStage does all the work in a fixed order. Test
 * races stop right after the base setup and the stage event. A won level with a next submenu
 * leaves before Race.OnRaceFinish and before any result screen. The coroutines push a result
 * screen after a short delay, and one keeps a camera target following the camera's previous point.
 */
using System.Collections;
using dependency;
using UnityEngine;

public class RaceOver : StageBase
{
	private void Execute(LevelData levelData)
	{
		ActionButton.LoadScene(levelData.sceneName);
	}

	protected override void InitStage()
	{
		// Saving is turned off first; only the test-race branch turns it back on before returning.
		Settings.Instance.DisableSaving();
		base.InitStage();
		StagesManager.instance.OnEvent(StageEvent.RaceOver);
		if (Race.IsTestRace())
		{
			Settings.EnableSaving();
			return;
		}

		HapticIntegration.StopRaceEffects();
		InfoEvents.OnRaceComplete();
		RaceStats raceStats = RaceStats.Instance;
		if (!Race.IgnoreStats())
		{
			raceStats.SaveStatsToProfile();
		}

		WinConditionalController winConditionalController = dependency.DependencyInjectionExt.ResolveType<WinConditionalController>(this, string.Empty, false);
		// The same win flag drives both the tournament update and the garage jump below.
		bool playerWon = winConditionalController.CheckWinConditionals();
		if (Tournament.current)
		{
			if (!playerWon)
			{
				// In a tournament, a loss only increments defeatCount, while a win is reported to
				// the championship.
				++Tournament.current.defeatCount;
			}
			else
			{
				Championship.Instance.OnRaceWin();
			}
		}

		MusicPlayer.Instance.FadeOut(true);
		if (!Settings.SplitScreen)
		{
			Fame.instance.UpdateFame(raceStats.GetDriversStats(), Settings.Instance.levelData);
		}

		if (Settings.Instance.levelData != null && Settings.Instance.levelData.nextSubmenu)
		{
			// A loss here falls through to the normal result-screen path, even when a next submenu
			// exists.
			if (playerWon)
			{
				Settings.Instance.SharedData.Push("submenu", Settings.Instance.levelData.nextSubmenu);
				ActionButton.LoadScene("Garage", Settings.Instance.levelData, Settings.Instance.levelData.comicsOnWin);
				return;
			}
		}

		ScreenController screenController = ScreenController.instance;

		Race.Instance.OnRaceFinish();

		if (Settings.isATVMode)
		{
			if (Settings.SplitScreen)
			{
				StartCoroutine(ShowATVSplitModeResultScreen());
			}
			else
			{
				StartCoroutine(ShowATVSingleModeResultScreen());
			}
		}
		else
		{
			if (Settings.SplitScreen)
			{
				StartCoroutine(ShowSplitScreen());
			}
			else if (screenController != null && !screenController.ScreenInStack<ResultScreen>())
			{
				screenController.PushScreen<ResultScreen>();
			}

			// Only a single-screen fixed camera is retargeted: it switches to a new object that
			// starts at its old point's position and rotation.
			if (!Settings.SplitScreen && StageFollower(0) != null)
			{
				FixedCamera fixedCamera = StageFollower(0) as FixedCamera;
				if (fixedCamera)
				{
					Transform finalPoi = new GameObject("finalPoi").transform;
					Transform camPoi = fixedCamera.SwitchPoi(finalPoi);
					finalPoi.position = camPoi.position;
					finalPoi.rotation = camPoi.rotation;
					StartCoroutine(FinalPoiUpdate(finalPoi, camPoi));
				}
			}
		}
	}

	private IEnumerator ShowSplitScreen()
	{
		// Split screen waits two seconds before showing its result screen; the ATV screens wait
		// one.
		yield return new WaitForSeconds(2);
		ScreenController screenController = ScreenController.instance;
		if (screenController != null && !screenController.ScreenInStack<LocalMultiplayerResultScreen>())
		{
			screenController.PushScreen<LocalMultiplayerResultScreen>();
		}
	}

	private IEnumerator ShowATVSingleModeResultScreen()
	{
		yield return new WaitForSeconds(1);
		ScreenController screenController = ScreenController.instance;
		if (screenController != null && !screenController.ScreenInStack<ATVSingleModeResultScreen>())
		{
			screenController.PushScreen<ATVSingleModeResultScreen>();
		}
	}

	private IEnumerator ShowATVSplitModeResultScreen()
	{
		yield return new WaitForSeconds(1);
		ScreenController screenController = ScreenController.instance;
		if (screenController != null && !screenController.ScreenInStack<ATVSplitModeResultScreen>())
		{
			screenController.PushScreen<ATVSplitModeResultScreen>();
		}
	}

	private IEnumerator FinalPoiUpdate(Transform finalPoi, Transform camPoi)
	{
		// The loop never ends on its own and copies only position each frame, so finalPoi keeps
		// the rotation it was given once in InitStage.
		while (true)
		{
			finalPoi.position = camPoi.position;
			yield return null;
		}
	}
}
