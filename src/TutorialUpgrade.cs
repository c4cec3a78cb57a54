/*
 * Runs the upgrade-screen tutorial. Activate first forces the Engine category. Then, for each
 * configured category, it selects that category, has the player drop a part into a slot and
 * install it, and finally points to the race button and the story pin on the map. The three static
 * coroutines are reusable steps. Each one shows a tip, opens only the needed input, polls the
 * screen every 0.1 seconds until the player acts, and then restores flags and pops the tip screen.
 * Pushed GameEvents record progress, so upgrades already installed are skipped when the tutorial
 * runs again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialUpgrade : TutorialBase
{
	/// <summary>
	/// Entry i is paired with upgradeEvents[i], so the list may hold at most three categories.
	/// </summary>
	public List<UpgradeData2.UpgradeCategory> upgradeList = new List<UpgradeData2.UpgradeCategory>();
	
	/// <summary>
	/// A single wait object shared by every polling loop, so no new one is allocated on each pass.
	/// </summary>
	private static WaitForSeconds _waitForSeconds01 = new WaitForSeconds(0.1f);
	
	/// <summary>
	/// Install events, one per tutorial step. A step whose event state is set is skipped.
	/// </summary>
	private static GameEvents.Event[] upgradeEvents =
	{
		GameEvents.Event.TutorialUpgrade1Install,
		GameEvents.Event.TutorialUpgrade2Install,
		GameEvents.Event.TutorialUpgrade3Install,
	};
	
	/// <summary>
	/// On TV, the first part toggle gets input and focus. Otherwise, ScreenInput components are
	/// added to the part selector and the slot container. The step counts as done once freeSlotNum
	/// differs from its starting value, whichever way it changed.
	/// </summary>
	public static IEnumerator UpgradeScreenTipPutInSlot(MenuTips.TipType tipType)
	{
		UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>();
		
		MenuTips.ShowMenuTip(tipType);
		
		if(Settings.TvVersion)
		{
			GameObject firstUpgradePart = screen.upgradePartSelector.toggles[0].gameObject;
			ScreenController.ScreenInput.SetInput(firstUpgradePart, true);
			yield return SelectControlOnScreenTVOS(screen, firstUpgradePart);
		}
		else
		{
			screen.upgradePartSelector.gameObject.AddComponent<ScreenController.ScreenInput>().inputAccept = true;
			screen.carUpgradeSlots.gameObject.AddComponent<ScreenController.ScreenInput>().inputAccept = true;
		}
		
		screen.tutorialInstallUpgrade = true;
		screen.upgradeCategorySelector.enableInput = true;
		// The race button stays disabled so the player cannot leave partway through the step.
		screen.upgradeToRace.isEnabled = false;
		
		//wait for install
		int saveCount = screen.carUpgradeSlots.freeSlotNum;
		while(saveCount == screen.carUpgradeSlots.freeSlotNum)
			yield return _waitForSeconds01;
		
		screen.tutorialInstallUpgrade = false;
		
		if(!Settings.TvVersion)
		{
			// Removes the components added above. On TV none were added, so nothing is removed.
			screen.upgradePartSelector.RemoveComponent<ScreenController.ScreenInput>();
			screen.carUpgradeSlots.RemoveComponent<ScreenController.ScreenInput>();
		}
		
		//pop screen
		ScreenController.instance.PopScreen();
	}

	/// <summary>
	/// Does nothing if the requested category is already current. Otherwise it shows the category
	/// tip over that category's toggle and polls until the player switches to it. The category must
	/// be in selector.categories, because its index also selects the toggle.
	/// </summary>
	public static IEnumerator UpgradeScreenSelectCategory(UpgradeData2.UpgradeCategory category)
	{
		UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>();
		
		//select category
		var selector = screen.upgradeCategorySelector;
		int catIdx = selector.categories.FindIndex(a => a == category);
		var catToggle = selector.toggles[catIdx];
		
		if(selector.currentCategory != category)
		{
			MenuTips menuTips = MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeCategory);
			MenuTips.MenuTip tip = menuTips.tips.Find( a => a.type == MenuTips.TipType.UpgradeCategory);
			
			selector.enableInput = true;
			screen.upgradeToRace.isEnabled = false;
			
			//fixed menuTip position
			var pos = catToggle.transform.position;
			// Keeps the tip's own depth and moves only its x and y onto the toggle.
			pos.z = tip.root.transform.position.z;
			tip.root.transform.position = pos;
			
			ScreenInputSupport.SetInput(catToggle, true);
			if(Settings.TvVersion)
			{
				yield return null;
				yield return SelectControlOnScreenTVOS(screen, catToggle.gameObject);
			}
			screen.tutorialSelectCategory = true;
			
			while(selector.currentCategory != category)
			{
				yield return _waitForSeconds01;
			}
			
			screen.tutorialSelectCategory = false;
			
			ScreenController.instance.PopScreen();
		}
	}

	/// <summary>
	/// Blocks screen input, plays the install button effect, and reopens the install button on each
	/// poll until numToInstall reaches zero. It then stops the effect, returns to the upgrade
	/// screen if needed, and restores screen input.
	/// </summary>
	public static IEnumerator UpgradeScreenInstallUpgrades()
	{
		UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>();
		MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeInstall);
		
		screen.input.inputAccept = false;
		
		screen.upgradeCategorySelector.enableInput = true;
		screen.upgradeToRace.isEnabled = false;
		
		AnimatorState buttonAnimator = screen.installButton.GetComponent<AnimatorState>();
		buttonAnimator.animator.SetBool("fx", true);
		ScreenInputSupport.SetInput(screen.raceBtn, false);
		
		screen.tutorialInstallUpgrade = true;
		
		//wait for install
		if(Settings.TvVersion)
		{
			yield return null;
			yield return SelectControlOnScreenTVOS(screen, screen.installButton.gameObject);
		}
		
		while(screen.carUpgradeSlots.numToInstall > 0)
		{
			ScreenInputSupport.SetInput(screen.installButton, true);
			yield return _waitForSeconds01;
		}
		
		screen.tutorialInstallUpgrade = false;
		
		//set anim to idle
		buttonAnimator.animator.SetBool("fx", false);
		
		//pop screens
		if(!TutorialBase.IsScreen<UpgradeScreen>())
			ScreenController.instance.PopScreenTo<UpgradeScreen>();
		
		screen.input.inputAccept = true;
	}


	protected override IEnumerator Activate()
	{
		while(!TipWasShowed(MenuTips.TipType.UpgradeRace))
		{
			yield return StartCoroutine(WaitForScreen<UpgradeScreen>());
			GameEvents.Push(GameEvents.Event.TutorialUpgradeScreenOpen);

			UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>();

			//first select engine category
			while(screen.upgradeCategorySelector.currentCategory != UpgradeData2.UpgradeCategory.Engine)
			{
				// Sets Engine again every frame until the selector reports it, so the category
				// checks below start from Engine.
				screen.upgradeCategorySelector.currentCategory = UpgradeData2.UpgradeCategory.Engine;
				yield return null;
			}

			
			for(int i = 0; i < upgradeList.Count; i++)
			{
				UpgradeData2.UpgradeCategory category = upgradeList[i];

				//if upgrade already complete, skip
				if(GameEvents.EventState(upgradeEvents[i]))continue;

				if(screen.upgradeCategorySelector.currentCategory != category)
				{
					// Switching category is a tutorial step only when the required one is not
					// already selected.
					yield return StartCoroutine(UpgradeScreenSelectCategory(category));
					
					//tell TvApp that selected new category
					GameEvents.Push(GameEvents.Event.TutorialUpgradeTapChange1, GameEvents.Event.TutorialUpgradeTapChange2);
				}

				yield return StartCoroutine(UpgradeScreenTipPutInSlot(MenuTips.TipType.UpgradeDrop));
				
				//tell TvApp that upgrade part draged into slot
				GameEvents.Push(GameEvents.Event.TutorialUpgrade1Drag,
								GameEvents.Event.TutorialUpgrade2Drag,
								GameEvents.Event.TutorialUpgrade3Drag);

				yield return StartCoroutine(UpgradeScreenInstallUpgrades());

				//tell TvApp that upgrade installed
				GameEvents.Push(GameEvents.Event.TutorialUpgrade1Install,
								GameEvents.Event.TutorialUpgrade2Install,
								GameEvents.Event.TutorialUpgrade3Install);
			}

			//tutorial map screen warming
			MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeRace);
			// The flag stays set while the race tip is shown and is cleared once the map screen is
			// open.
			screen.tutorialInstallUpgrade = true;

			ScreenInputSupport.SetInput(screen.raceBtn, true);
			if(Settings.TvVersion)
			{
				yield return null;
				yield return SelectControlOnScreenTVOS(screen, screen.raceBtn.gameObject);
			}

			// The map screen is fetched before the code waits for it to become current. Its story
			// pin is then selected.
			MapScreen map = ScreenController.instance.GetScreen<MapScreen>();
			yield return StartCoroutine(WaitForScreen<MapScreen>());
			map.mapSelector.currentMap.SelectPinByMode(MapPin.GameMode.Story);

			screen.tutorialInstallUpgrade = false;
			ScreenInputSupport.SetInput(map, false);
			// The map ignores blocked input only while a joystick is connected.
			map.ignoreBlockInput = InputWrapper.isJoystickConnected;

			GameEvents.Push(GameEvents.Event.TutorialUpgradeScreenExit);

			MenuTips.ShowMenuTip(MenuTips.TipType.RaceDifficultyLess);
			ScreenInputSupport.SetInput(map.raceButton, true);
			if(Settings.TvVersion)
			{
				yield return null;
				yield return SelectControlOnScreenTVOS(map, map.raceButton.gameObject);
			}
		}
	}
}
