/*
 * Shows one tip popup at a time, chosen from a list of tip entries, and records each shown tip in
 * the saved profile. ShowMenuTip fetches the screen and takes it off the stack. It then calls
 * Setup to activate only the matching entry's root and wire its hit zone, pushes the screen as a
 * popup and marks the tip as shown. Update and OnDeactivate both route through HideMenuTip with
 * the current type, so the popup is dropped once another screen becomes current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuTips : IScreen
{
	[Serializable]
	public enum TipType
	{
		None,
		Division,
		ResultScreen,
		UpgradeDrop,
		UpgradeInstall,
		UpgradeRace,
		Slalom1,
		SecondCareer,
		UpgradeCategory,
		UpgradeReplace,
		RaceDifficultyLess,
		ResultScreenUpgradeButton,
		Bank,
		BankPresent,
		UpgradeShop,
		UpgradeShopPresent,
		UpgradeShopGotoUpgrades,
		UnderGround,
		UnderGroundSelect,
		UnderGroundVS,
		UnderGroundBooster,
		LaunchButtonStart,
		LaunchButtonCountDown,
		LaunchButtonPress,
		Slalom2,
		ReactionTime,
		UndergroundCheapBooster,
		WheelHeating,
		BlackMarketPin,
		BlackMarket,
		BlackMarketRewardAgain,
		BlackMarketComplete,
		WorkshopPin,
		OnlineLadderPin,
		UpgradeCategoryInverted,
		StorymodeUnlocked,
		ATVPin
	}

	[Serializable]
	public class MenuTip
	{
		public TipType type;

		public GameObject root;

		public UIButton hitZone;
	}

	public List<MenuTip> tips = new List<MenuTip>();

	public TipType currentTipType { get; protected set; }

	public void Setup(TipType type, EventDelegate callback)
	{
		currentTipType = type;
		foreach (MenuTip tip in tips)
		{
			tip.root.SetActive(tip.type == type);
		}
		// Only the first entry with this type is used for the hit zone, even if the list holds
		// several with that type.
		MenuTip menuTip = tips.Find((MenuTip tip) => tip.type == type);
		if ((bool)menuTip.hitZone)
		{
			// Clearing first keeps handlers from earlier Setup calls from piling up. OnClick is
			// added ahead of the callback, so the popup is popped before the caller's handler
			// runs.
			menuTip.hitZone.onClick.Clear();
			menuTip.hitZone.onClick.Add(new EventDelegate(OnClick));
			if (callback != null)
			{
				menuTip.hitZone.onClick.Add(callback);
			}
		}
	}

	private void OnClick()
	{
		ScreenController.instance.PopScreen(1);
	}

	private void Update()
	{
		// The popup compares the controller's current screen name with its own name, so it hides
		// itself as soon as anything else is on top.
		if ((bool)ScreenController.instance && ScreenController.instance.currentScreen != base.name)
		{
			HideMenuTip(currentTipType);
		}
	}

	public override void OnDeactivate()
	{
		HideMenuTip(currentTipType);
	}

	/// <summary>
	/// Tips are matched by enum member name, so renaming a member makes its earlier saved record no
	/// longer match.
	/// </summary>
	public static bool TipIsShowed(TipType tipType)
	{
		return Settings.Instance.profile.CareerData.TipsShowed.Contains(tipType.ToString());
	}

	public static MenuTips ShowMenuTip(TipType type, EventDelegate callback = null)
	{
		MenuTips screen = ScreenController.instance.GetScreen<MenuTips>(true);
		if ((bool)screen)
		{
			// The single screen instance is taken off the stack before being pushed again, so a
			// second call reuses it.
			ScreenController.instance.RemoveScreenFromStack(screen.name);
			screen.Setup(type, callback);
			ScreenController.instance.PushPopup(screen);
			MarkAsShown(type);
			// The bank button is left enabled only while the Bank tip is shown; HideMenuTip turns
			// it back on.
			CarInfoDesk.Instance.bankButtonEnable = type == TipType.Bank;
		}
		return screen.GetComponent<MenuTips>();
	}

	public static void MarkAsShown(TipType type)
	{
		List<string> tipsShowed = Settings.Instance.profile.CareerData.TipsShowed;
		// Names are appended without a duplicate check, and the profile is saved on every call.
		tipsShowed.Add(type.ToString());
		Settings.Instance.SaveProfile();
	}

	public static void HideMenuTip(TipType type)
	{
		MenuTips screen = ScreenController.instance.GetScreen<MenuTips>(true);
		// The type check means hiding an older tip does nothing once a different tip has replaced
		// it.
		if ((bool)screen && screen.currentTipType == type)
		{
			ScreenController.instance.RemoveScreenFromStack(screen.name);
			CarInfoDesk.Instance.bankButtonEnable = true;
		}
	}
}
