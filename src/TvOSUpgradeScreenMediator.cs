/*
 * Controller handling for the upgrade screen. After an upgrade lands in a slot, that slot is
 * selected and marked isFixed. While fixed, horizontal input in Update moves the part between
 * slots, swapping grades and keeping the displaced grade in savedGrade. Back while fixed writes
 * that grade back and unfixes; otherwise Back pops the screen. Pressing the same category toggle
 * twice, or a nitro or turbo install, focuses the first part card, or the race button when there
 * are no free cards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TvOSUpgradeScreenMediator : TvOSScreenMediator
{
	private UpgradeScreen upgradeScreen { get { return screen as UpgradeScreen; } }

	/// <summary>
	/// prevCat is the category from the last toggle click, used to detect a second click on the
	/// same one.
	/// </summary>
	int prevCat = 0;
	/// <summary>
	/// current is the slot holding the part being moved.
	/// </summary>
	int current = 0;
	/// <summary>
	/// savedGrade is the grade displaced from the current slot; it is written back when the part
	/// moves or Back cancels.
	/// </summary>
	int savedGrade = 0;

	protected override void OnInited()
	{
		upgradeScreen.carUpgradeSlots.onUpgradeListChanged.Add(new EventDelegate(onUpgradeListChanged));
		upgradeScreen.OnNitroInstall += SelectFirstPart;
		upgradeScreen.OnTurboInstall += SelectFirstPart;
		upgradeScreen.installButton.onClick.Add(new EventDelegate(SelectRaceButton));
		foreach (var toggle in upgradeScreen.upgradeCategorySelector.toggles)
		{
			toggle.GetComponent<UIButton>().onClick.Add(new EventDelegate(SelectFirstPartAtDoubleClick));
		}
		upgradeScreen.carUpgradeSlots.onPlace = UnfixAndSelectInstallBtn;
		prevCat = upgradeScreen.upgradeCategorySelector.selected;

		CarInfoDesk.Instance.backButton.onClick.Add(new EventDelegate(Back));
	}

	void Back()
	{
		if (!ScreenController.instance.IsTop<UpgradeScreen>())
			return;

		if (inputController.selected.isFixed)
		{
			FixUpgradePart(false);
			// Writes the displaced grade back into the current slot, then clears lastInstalled so
			// Update does not fix the slot again.
			upgradeScreen.carUpgradeSlots.upgradeList.SetUpgrade(upgradeScreen.carUpgradeSlots.category, (UpgradeData2.UpgradeGrade)savedGrade, current);
			upgradeScreen.carUpgradeSlots.Repaint();
			upgradeScreen.upgradePartSelector.Repaint();
			upgradeScreen.carUpgradeSlots.lastInstalled = -1;
			savedGrade = 0;

			SelectFirstPart();
		}
		else {
			ScreenController.instance.PopScreen();
		}
	}

	void SelectFirstPart()
	{
		var freeCardCount = 0;
		// Adds up the free card counts across all entries; any positive total focuses the first
		// part card.
		foreach (var c in upgradeScreen.upgradePartSelector.freeCards)
		{
			freeCardCount += c.Value;
		}
		if (freeCardCount > 0)
		{
			inputController.Select(upgradeScreen.upgradePartSelector.toggles[0].GetComponentsInChildren<TvOSNavigation>(true)[0]);
		}
		else
		{
			inputController.Select(upgradeScreen.raceBtn);
		}
	}

	void SelectFirstPartAtDoubleClick()
	{
		StartCoroutine(WaitAndSelectParts());
	}

	IEnumerator WaitAndSelectParts()
	{
		// Waits a frame so the selector has updated; an unchanged category means the same toggle
		// was pressed again.
		yield return null;
		if (prevCat == upgradeScreen.upgradeCategorySelector.selected)
		{
			SelectFirstPart();
		}
		prevCat = upgradeScreen.upgradeCategorySelector.selected;
	}
	
	void onUpgradeListChanged()
	{
		StartCoroutine(WaitAndSelectBtn());
	}
	
	void SelectRaceButton()
	{
		inputController.Select(upgradeScreen.raceBtn);
	}
	
	void SelectInstallButton()
	{
		inputController.Select(upgradeScreen.installButton);
	}

	void UnfixAndSelectInstallBtn()
	{
		FixUpgradePart(false);
		savedGrade = 0;
		upgradeScreen.upgradePartSelector.Repaint();
		inputController.Select(upgradeScreen.installButton);
		ScreenController.ScreenInput.SetInput(inputController.selected.transform.parent.gameObject, true);
	}
	
	IEnumerator WaitAndSelectBtn()
	{
		yield return null;
		// -1 means nothing has just been placed.
		int li = upgradeScreen.carUpgradeSlots.lastInstalled;
		if (li != -1)
		{
			inputController.Select(upgradeScreen.carUpgradeSlots.toggles[li].gameObject);
			current = li;
			FixUpgradePart(true);
		}
		else if (upgradeScreen.raceBtn.gameObject.activeInHierarchy)
		{
			SelectRaceButton ();		
		}
		else {
			SelectInstallButton();
		}
	}
	
	void FixUpgradePart(bool state)
	{
		int maxUpgradeCount = upgradeScreen.carUpgradeSlots.fixedUpgrades.maxUpgradeCount;
		// Fixing happens only when every slot of the category holds something other than Nothing.
		// Otherwise focus goes to the install button and lastInstalled is cleared.
		if (upgradeScreen.carUpgradeSlots.fixedUpgrades.CountNot(upgradeScreen.carUpgradeSlots.category, UpgradeData2.UpgradeGrade.Nothing) < maxUpgradeCount)
		{
			inputController.Select(upgradeScreen.installButton);
			upgradeScreen.carUpgradeSlots.lastInstalled = -1;
			return;
		}
		inputController.selected.isFixed = state;
		// During the install tutorial, input on the slot's parent follows the fixed state.
		if (upgradeScreen.tutorialInstallUpgrade)
			ScreenController.ScreenInput.SetInput(inputController.selected.transform.parent.gameObject, state);
	}

	void Update()
	{
		if (inputController.selected == null)
		{
			return;
		}

		if (inputController.selected.isFixed)
		{
			float inp = inputController.GetHorizontal();
			int maxUpgradeCount = upgradeScreen.carUpgradeSlots.fixedUpgrades.maxUpgradeCount;

			// Moves only on a firm stick push (above 0.6), after the 0.25 s repeat timer, and
			// while the category's slots are full.
			if (Mathf.Abs(inp) > 0.6f && inputController.GetTimer() > 0.25f && upgradeScreen.carUpgradeSlots.fixedUpgrades.CountNot(upgradeScreen.carUpgradeSlots.category, UpgradeData2.UpgradeGrade.Nothing) >= maxUpgradeCount)
			{
				inputController.ResetTimer();
				// Wraps around: with 3 slots, moving right from 2 gives (2+1+3)%3 = 0, and moving
				// left from 0 gives 2.
				int last = (current + (inp > 0 ? 1 : -1) + maxUpgradeCount) % maxUpgradeCount;
				inputController.Select(upgradeScreen.carUpgradeSlots.toggles[last].gameObject);
				FixUpgradePart(true);

				UpgradeData2.UpgradeList uList = upgradeScreen.carUpgradeSlots.upgradeList;
				// Swaps grades: slots [P, B, C] with savedGrade s become [s, P, C] after a move
				// right, and savedGrade becomes B.
				int oldgrade = uList.values(upgradeScreen.carUpgradeSlots.category)[last].Grade;
				uList.SetUpgrade(upgradeScreen.carUpgradeSlots.category, (UpgradeData2.UpgradeGrade)uList.values(upgradeScreen.carUpgradeSlots.category)[current].Grade,last);
				uList.SetUpgrade(upgradeScreen.carUpgradeSlots.category, (UpgradeData2.UpgradeGrade)savedGrade, current);
				upgradeScreen.carUpgradeSlots.lastInstalled = last;
				savedGrade = oldgrade;
				upgradeScreen.carUpgradeSlots.Repaint();
				current = last;
				upgradeScreen.UpdateCarParamsView();
			}
		}
		else
		{
			// Puts a newly installed but unfixed slot back into focus and fixed mode.
			if (upgradeScreen.carUpgradeSlots.lastInstalled != -1)
			{
				inputController.Select(upgradeScreen.carUpgradeSlots.toggles[upgradeScreen.carUpgradeSlots.lastInstalled].gameObject);
				current = upgradeScreen.carUpgradeSlots.lastInstalled;
				FixUpgradePart(true);
			}
		}
	}
}
