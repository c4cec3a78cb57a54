/*
 * Resets the controller at init and on every re-enable, and focuses the go-to-upgrade button when
 * the screen's OnShow event fires.
 */
using UnityEngine;

public class TvOSUpgradeShopShowMediator : TvOSScreenMediator
{
	private UpgradeShopShow upgradeScreen { get { return screen as UpgradeShopShow; } }

	protected override void OnInited()
	{
		inputController.ResetController();
		upgradeScreen.OnShow += UpgradeScreen_OnShow;
	}

    protected override void OnEnable_Impl()
    {
		inputController.ResetController();   
	}

	private void UpgradeScreen_OnShow()
	{
		inputController.Select(upgradeScreen.gotoUpgradeButton, false);
	}
}
