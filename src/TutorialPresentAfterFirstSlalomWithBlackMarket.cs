/*
 * Repeats while Career reports the black market pin tip unshown: waits for the map screen, and
 * once the current map's slalom pin has a completed level and the black market pin is available,
 * shows the tip, leaves only the pin taking input, and waits for the black market screen before
 * hiding the tip.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Once the first slalom level is won, leads the player from the map to the black market.
/// </summary>
public class TutorialPresentAfterFirstSlalomWithBlackMarket : TutorialBase
{
	public static bool isBlackMarketShowed
	{
		get { return Career.TipWasShowed(MenuTips.TipType.BlackMarketPin); }
	}

	protected override IEnumerator Activate()
	{
		WaitForSeconds waitForSeconds01 = new WaitForSeconds(0.1f);

		while(!TipWasShowed(MenuTips.TipType.BlackMarketPin))
		{
			yield return StartCoroutine(WaitForScreen<MapScreen>());

			MapScreen screenMap = ScreenController.instance.GetScreen<MapScreen>();
			yield return waitForSeconds01;

			MapPin slalom = screenMap.mapSelector.currentMap.GetPinByMode(MapPin.GameMode.Slalom);
			MapPinBlackMarket pin = screenMap.blackMarketPin;
			// Not ready: waits another 0.1 s and starts over from waiting for the map screen.
			if(slalom == null || slalom.levels.GetCompletedLevels().Count == 0 || pin == null || !pin.isAvailable)
			{
				yield return waitForSeconds01;
				continue;
			}

			MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarketPin);

			ScreenInputSupport.SetInput(screenMap, false);
			screenMap.ignoreBlockInput = true;
			yield return null;
			ScreenController.ScreenInput.SetInput(pin.gameObject, true);
			if(Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(screenMap, pin.gameObject);
			}

			yield return StartCoroutine(WaitForScreen<BlackMarketScreen>());
			MenuTips.HideMenuTip(MenuTips.TipType.BlackMarketPin);
		}
	}
}
