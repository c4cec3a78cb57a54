/*
 * Guides the player to the workshop pin on the map. Once the map is open and the pin exists and is
 * available, it shows the tip, blocks map input except on the pin, and waits for the workshop
 * screen. It then pushes the open event and hides the tip. A missing or unavailable pin retries
 * after a short wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialWorkshop : TutorialBase
{
	protected override IEnumerator Activate()
	{
		// One wait object is created and reused by every pass.
		WaitForSeconds waitForSeconds01 = new WaitForSeconds(0.1f);

		while(!TipWasShowed(MenuTips.TipType.WorkshopPin))
		{
			yield return StartCoroutine(WaitForScreen<MapScreen>());
			
			MapScreen screenMap = ScreenController.instance.GetScreen<MapScreen>();
			yield return waitForSeconds01;
			
			MapPinWorkShop pin = screenMap.workshopPin;
			if(pin == null || !pin.isAvailable)
			{
				yield return waitForSeconds01; //wait to update tips system for new-user
				continue;
			}
			
			MenuTips.ShowMenuTip(MenuTips.TipType.WorkshopPin);
			
			ScreenInputSupport.SetInput(screenMap, false);
			screenMap.ignoreBlockInput = true;
			yield return null;
			ScreenController.ScreenInput.SetInput(pin.gameObject, true);
			if(Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(screenMap, pin.gameObject);
			}
			
			yield return StartCoroutine(WaitForScreen<WorkshopScreen>());
			GameEvents.Push(GameEvents.Event.TutorialWorkshopOpen);
			MenuTips.HideMenuTip(MenuTips.TipType.WorkshopPin);
		}
	}
}
