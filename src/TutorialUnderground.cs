/*
 * Walks the player through the underground tournament in five stages run in order: the tournament
 * pin, opponent selection, the versus-screen booster button, a free booster, and the cheap booster
 * tip. Each stage is a loop guarded by whether its tip was already shown. Each pass waits for the
 * matching screen and shows the tip. Input is locked except for the control the tip points at, and
 * on TV builds focus moves to that control. Because the stages are sequential, a later tip can
 * appear only after the earlier loops have ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialUnderground : TutorialBase
{
	protected override IEnumerator Activate()
	{
		//tournament screen
		while(!TipWasShowed(MenuTips.TipType.UnderGround))
		{
			// Suspends until the map screen is current, then re-reads it fresh on every pass of
			// the loop.
			yield return StartCoroutine(WaitForScreen<MapScreen>());
			MapScreen screen = ScreenController.instance.GetScreen<MapScreen>();
			
			MapPin tournamentPin = screen.mapSelector.currentMap.GetPinByMode(MapPin.GameMode.Tournament);
			// The pin must both exist and be available, or the tip is skipped for this pass.
			bool tournamentPinAvailable = tournamentPin && tournamentPin.isAvailable;
			
			if(tournamentPinAvailable) {
				LevelData level = tournamentPin.levels.LastAvailableLevel();
				// The tip is shown only when the current car's class matches the class of the last
				// available tournament level. Otherwise the loop yields a frame and checks again.
				if(level != null && InfoCarData.CurrentCarClass() == level.carClass)
				{
					yield return new WaitForFixedUpdate();
					screen.mapSelector.currentMap.SelectPinByMode(MapPin.GameMode.Tournament);
					
					MenuTips.ShowMenuTip(MenuTips.TipType.UnderGround);
					// Locks all input on the map and then reopens only the race button, so
					// starting the tournament is the one action left.
					ScreenInputSupport.SetInput(screen, false);
					ScreenInputSupport.SetInput(screen.raceButton, true);
					
					screen.ignoreBlockInput = true;
					if(Settings.TvVersion)
						yield return SelectControlOnScreenTVOS(screen, screen.raceButton);
					
					InfoCarData.instance.gasData.RefillGas();//refill gas for tutorial use
				}
				level = null;
			}
			screen = null;
			tournamentPin = null;
			// Yields one frame so that a failed check does not retry within the same frame.
			yield return null;
		}
		
		//tournament opponent screen
		while(!TipWasShowed(MenuTips.TipType.UnderGroundSelect))
		{
			yield return StartCoroutine(WaitForScreen<UndergroundScreen>());
			UndergroundScreen screen = ScreenController.instance.GetScreen<UndergroundScreen>();
			// Input on the opponent screen is turned off first, then reopened below only for the
			// race button, the opponent list and each opponent toggle.
			screen.GetComponent<ScreenController.ScreenInput>().inputAccept = false;
			
			// Nothing is enabled until a current tournament exists and its opponents are ready.
			if(Tournament.current && Tournament.current.opponentsRedy)
			{
				MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundSelect);
				ScreenInputSupport.SetInput(screen.raceButton, true);
				
				screen.opponentList.enableInput = true;
				ScreenController.ScreenInput.SetInput(screen.opponentList.gameObject, true);
				foreach(var icon in screen.opponentList.icons)
					ScreenInputSupport.SetInput(icon.toggle, true);
				
				if(Settings.TvVersion)
					yield return SelectControlOnScreenTVOS(screen, screen.raceButton);
			}
			screen = null;
		}
		
		//tournament vs screen
		while(!TipWasShowed(MenuTips.TipType.UnderGroundVS))
		{
			yield return StartCoroutine(WaitForScreen<UndergroundVsScreen>());
			UndergroundVsScreen screen = ScreenController.instance.GetScreen<UndergroundVsScreen>();
			
			// The booster tip is shown only for levels whose difficulty is not Easy. Either way,
			// the loop then waits for the player to leave this screen.
			if(screen.currentLevelData.GetRaceDifficulty() != LevelData.RaceDifficulty.Easy )
			{
				screen.Repaint();
				MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundVS);
				ScreenInputSupport.SetInput(screen.boosterButton, true);
				ScreenController.ScreenInput.SetInput(screen.boosterButton.gameObject, true);
				
				if(Settings.TvVersion)
					yield return SelectControlOnScreenTVOS(screen, screen.boosterButton);
			}
			
			screen = null;
			// Waiting for a different screen keeps the same visit to the versus screen from being
			// handled twice.
			yield return StartCoroutine(WaitForAnotherScreen<UndergroundVsScreen>());
		}
		
		// Shows or hides a child of the given object found by name. A child that is not found is
		// ignored.
		System.Action<GameObject, string, bool> SetChildVisible = (obj, childName, isVisible) =>
		{
			Transform child = obj.transform.FindChild(childName);
			if(child) child.gameObject.SetActive(isVisible);
		};
		
		//underground booster tip
		while(!TipWasShowed(MenuTips.TipType.UnderGroundBooster))
		{
			yield return StartCoroutine(WaitForScreen<UndergroundBoosterScreen>());
			MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundBooster);
			
			UndergroundBoosterScreen screen = ScreenController.instance.GetScreen<UndergroundBoosterScreen>();
			
			// Only the first booster cell is used. Its click handlers are copied so they can be
			// put back once the tutorial's own handler is no longer needed.
			UIButton buyButton = screen.cells[0].buyButton;
			List<EventDelegate> saveEvents = new List<EventDelegate>(buyButton.onClick);
			buyButton.onClick.Clear();
			
			bool boosterBought = false;
			// The local function below only sets the captured flag, so clicking the button no
			// longer runs the saved purchase handlers.
			buyButton.onClick.Add(new EventDelegate(OnBoosterBoughtHandler));
			
			
			// Selects the first toggle and opens input on the selector and on the buy button.
			screen.toggleSelector.selected = 0;
			screen.toggleSelector.enableInput = true;
			ScreenController.ScreenInput.SetInput(buyButton.gameObject, true);
			ScreenInputSupport.SetInput(buyButton, true);
			
			if(Settings.TvVersion)
				yield return SelectControlOnScreenTVOS(screen, buyButton);
			
			//show get button effect
			SetChildVisible(buyButton.gameObject, "button_icon", false);
			SetChildVisible(buyButton.gameObject, "button_txt", false);
			SetChildVisible(buyButton.gameObject, "button_get", true);
			
			void OnBoosterBoughtHandler()
			{
				boosterBought = true;
			}
			
			//wait for booster get process
			while(!boosterBought)
			{
				// Polls once per frame until the button is clicked.
				yield return null;
			}
			
			// The tutorial grants the Nitromethane booster itself, because the purchase handlers
			// were detached.
			Tournament.current.boosters.AddRound(BoosterData.Type.Nitromethane);
			SetChildVisible(buyButton.gameObject, "button_icon", true);
			SetChildVisible(buyButton.gameObject, "button_txt", true);
			SetChildVisible(buyButton.gameObject, "button_get", false);
			
			buyButton.onClick.Clear();
			// Puts the saved handler list back in place of the tutorial handler.
			buyButton.onClick = saveEvents;
			screen.Repaint();
			ScreenController.instance.PopScreen();
			
			// Leaves after a single pass whether or not the tip is recorded as shown.
			break;
		}
		
		while(!TipWasShowed(MenuTips.TipType.UndergroundCheapBooster))
		{
			yield return StartCoroutine(WaitForScreen<UndergroundScreen>());
			MenuTips.ShowMenuTip(MenuTips.TipType.UndergroundCheapBooster);
			// Reopens input on the underground screen that the opponent stage had turned off.
			ScreenInputSupport.SetInput(ScreenController.instance.GetScreen<UndergroundScreen>(), true);
			break;
		}
	}
}
