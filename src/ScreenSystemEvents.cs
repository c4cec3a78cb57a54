/*
 * When the app resumes from a pause, pushes the pause screen if no screen is stacked or a HUD
 * screen is on top, then reinitialises the tournament, global and event timers.
 */
using UnityEngine;
using System.Collections;

public class ScreenSystemEvents : MonoBehaviour
{
	void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			if (ScreenController.instance)
			{
				if (ScreenController.instance.stackScreenCount == 0 ||
				    ScreenController.instance.currentScreen.ToLower().StartsWith("hud"))
				{
					ScreenController.instance.StartCoroutine(PushPause());
				}
			}
			MapPinTournament.SetupTimer();
			Settings.Instance.ReinitGlobalTimer();
			TimerEventsContainer.ReInit();
		}
	}

	IEnumerator PushPause()
	{
		yield return null;
		yield return null;
		ScreenController.instance.PushScreen<PauseScreen>(true, true);
	}
}
