/*
 * Teaches replacing an upgrade. While the replace tip has not been shown, each frame it inspects
 * the upgrade screen. It runs the shared put-in-slot step only when all of these hold: the
 * selected category shows its new icon, the fixed slots are full, the first part toggle is active,
 * and nothing is waiting to install.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialUpgradeReplace : TutorialBase
{
	/// <summary>
	/// Blocks screen input and plays the install button effect. A temporary onClick delegate
	/// detects the click, and until it fires the button's input (and, on TV, its focus) is
	/// reapplied every 0.1 seconds. The delegate is then removed and the upgrade screen is
	/// restored.
	/// </summary>
	IEnumerator UpgradeScreenInstallUpgrades()
	{
		UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>();
		
		screen.input.inputAccept = false;

		AnimatorState buttonAnimator = screen.installButton.GetComponent<AnimatorState>();
		buttonAnimator.animator.SetBool("fx", true);
		
		bool clicked = false;
		EventDelegate handle = new EventDelegate(() => 
		{
			clicked = true;
		});
		screen.installButton.onClick.Add(handle);
		
		while(!clicked)
		{
			ScreenInputSupport.SetInput(screen.installButton, true);
			if(Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(screen, screen.installButton.gameObject);
			}
			yield return new WaitForSeconds(0.1f);
		}

		screen.installButton.onClick.Remove(handle);

		ScreenController.instance.PopScreenTo<UpgradeScreen>();

		//set anim to idle
		buttonAnimator.animator.SetBool("fx", false);
		
		//pop screens
		if(!TutorialBase.IsScreen<UpgradeScreen>())
			ScreenController.instance.PopScreenTo<UpgradeScreen>();
		
		screen.input.inputAccept = true;
	}

	protected override IEnumerator Activate()
	{
		while(!TipWasShowed(MenuTips.TipType.UpgradeReplace))
		{
			yield return StartCoroutine(WaitForScreen<UpgradeScreen>());
			
			UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>();
			CarUpgradeSlots slots = screen.carUpgradeSlots;
			int catIdx = screen.upgradeCategorySelector.selected;
			bool needUpgrade = screen.upgradeCategorySelector.sections[catIdx].iconNew.gameObject.activeSelf;
			// Slots count as full once the fixed count reaches the maximum upgrade count.
			bool isFull = (screen.carUpgradeSlots.fixedNum >= screen.carUpgradeSlots.fixedUpgrades.maxUpgradeCount);
			var parts = screen.upgradePartSelector.toggles;
			// An empty toggle list counts as having no part.
			bool hasPart = parts.Count > 0 ? parts[0].gameObject.activeSelf : false;
			
			if(needUpgrade)
			{
				if(isFull)
				{
					if(hasPart && slots.numToInstall == 0)
					{
						yield return StartCoroutine(TutorialUpgrade.UpgradeScreenTipPutInSlot(MenuTips.TipType.UpgradeReplace));
						ScreenController.instance.PopScreenTo<UpgradeScreen>();
					}
				}
			}
			// Yields a frame so the checks run once per frame until the tip is shown.
			yield return null;

		
		}
	}
}
