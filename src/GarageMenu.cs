/*
 * Main garage screen. It enables the shop, upgrade and custom buttons from career state and
 * manages the blueprint panel for the current car. On activation it resets the garage cameras,
 * waits until a CarShower resolves and then repaints. It also shows a progress popup while the
 * rating updates and, on TV builds, disallows exit via the menu button after a short delay. The
 * blueprint panel offers buying the missing parts with premium money, an upgrade once all parts
 * are collected, or a black-market button for gotcha-only cars. Buying or upgrading opens the shop
 * on the current car. Escape on this screen opens the exit popup.
 */
using System.Collections;
using UnityEngine;


using System;
using System.Collections.Generic;

public class GarageMenu : IScreen
{
    [SerializeField]
    UIButton upgradeButton;
    [SerializeField]
    UIButton shopButton;
    [SerializeField]
    UIButton customButton;

    public LevelsSequence unlockShop;

    public bool shopButtonEnabled = true;

    public CarShower carShower;

    [Header("Blueprint")]

    public GameObject blueprintPanel;
    public UILabel blueprintCountLabel;
    public UILabel blueprintPrice;
    public UIButton blueprintBuyButton;
    public UIButton blueprintUpgradeButton;
    public GameObject blueprintBlackMarketButton;

    bool upgradeActive { get { return Career.upgradeActive; } }
    /// <summary>
    /// Custom needs upgrades unlocked and the UpgradeRace tip already shown.
    /// </summary>
    bool customActive { get { return upgradeActive && Career.TipWasShowed(MenuTips.TipType.UpgradeRace); } }

    string currentCar { get { return Settings.Instance.currentCar.Model; } }

    bool isRace { get { return Settings.Instance.currentCar.Upgrades.RaceMod; } }

	void Awake()
	{
        blueprintBuyButton.onClick.Add(new EventDelegate(OnBuyButtonPressed));
        blueprintUpgradeButton.onClick.Add(new EventDelegate(OnUpgradeButtonPressed));

        blueprintPanel.SetActive(false);
        blueprintBuyButton.gameObject.SetActive(false);
    }

	/// <summary>
	/// Incremented by AllowHome so only the latest activation's delayed call runs.
	/// </summary>
	int requestId;

	private void Repaint ()
	{
        if (carShower == null)
        {
            carShower = CarShower.holder.Resolve();
        }

        if (carShower)
        {
            carShower.Reset();
		}

		shopButton.isEnabled = shopButtonEnabled;
		upgradeButton.isEnabled = upgradeActive;
		customButton.isEnabled = customActive;

        ValidateBlueprintPanel();
	}

    private void Update()
    {
        if (ScreenController.instance.currentScreen == name && Joystick.GetKeyDown(KeyCode.Escape))
        {
            ScreenController.instance.PushPopup("exit_Game");
        }
    }

    void ValidateBlueprintPanel()
    {
        bool hideTicketPanel = Settings.Instance.currentCar.Upgrades.RaceMod;
        // The panel shows only when at least one part is collected and the car has no race mod. On
        // race mods the buy button is hidden here too, though the branches below may set it again.
        blueprintPanel.SetActive(CarBlueprints.GetBlueprintPartsCollected() != 0 && !hideTicketPanel);
        blueprintBuyButton.gameObject.SetActive(!hideTicketPanel);

        int c = CarBlueprints.GetBlueprintPartsCollected();
        int r = CarBlueprints.GetBlueprintPartsRequired();
        blueprintCountLabel.text = c + "/" + r;

        // If all parts are collected, only the upgrade button shows. Otherwise gotcha-only cars
        // get the black-market button and other cars get the buy button with the premium price;
        // for example, 3/5 on a normal car shows the buy button.
        if (c >= r)
        {
            blueprintBlackMarketButton.SetActive(false);
            blueprintBuyButton.gameObject.SetActive(false);
            blueprintUpgradeButton.gameObject.SetActive(true);
        }
        else
        {
            blueprintUpgradeButton.gameObject.SetActive(false);
            if (CarBlueprints.GotchaOnlyCar())
            {
                blueprintBlackMarketButton.SetActive(true);
                blueprintBuyButton.gameObject.SetActive(false);
            }
            else
            {
                blueprintBlackMarketButton.SetActive(false);
                blueprintBuyButton.gameObject.SetActive(true);
                blueprintPrice.text = GetCurrentCarPrice().ToStringPremium();
            }
        }	
    }

    private Money GetCurrentCarPrice()
    {
        var info = InfoCarData.instance.CarInfoByName(currentCar);
        // The blueprint price is the car's pricePremium, with the first Money value set to 0.
        return new Money(0, info.pricePremium);
    }

    private void ShowCurrentCarInShop()
    {
        ShopMenu.CarToSelect = Settings.Instance.currentCar.Model;
        ScreenController.instance.PushScreen<ShopMenu>();
    }

    void OnBuyButtonPressed()
    {
        var moneys = GetCurrentCarPrice();
        // On success every part is filled and the profile saved before the shop opens. On failure
        // the bank opens with the needed amount.
        if (moneys.SpendIt(Money.SpendType.Blueprint))
        {
            CarBlueprints.FillAllBlueprintParts();
            Settings.Instance.SaveProfile();
            ShowCurrentCarInShop();
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BluePrintBuyGarage, moneys);
        }
    }

    void OnUpgradeButtonPressed()
    {
        ShowCurrentCarInShop();
    }

    public override void Activate()
	{
		base.Activate();
		
		ResetPositionGarageCamera();
		
		StartCoroutine(WaitForCarShower());

		if(Settings.Instance.IsRatingUpdating)
		{
			StartCoroutine(WaitForUpgrade());
		}

		if (Settings.TvVersion)
		{
			StartCoroutine(AllowHome());
		}
	}

	IEnumerator AllowHome()
	{
		// An activation within the 0.3 s wait bumps requestId, so this pending call sees a
		// mismatch and does nothing.
		int rid = ++requestId;
		yield return new WaitForSeconds(0.3f);
		if(rid == requestId)
		{
			TvOsMenuButtonAsHomeButton.AllowExit(false);
		}
	}

	public override void OnLoseFocus()
	{
		base.OnLoseFocus();
		TvOsMenuButtonAsHomeButton.ResetAllowExit(false);
	}


	private void ResetPositionGarageCamera()
	{
		// Only the scene data whose scene is named Garage is reset, and null controllers are
		// skipped.
		var scene = GarageInitializer.Instance.sceneData.Find(d => d.scene.name == "Garage");
		if (scene != null)
		{
			foreach (var c in scene.cameraControllers)
			{
				if (c != null)
				{
					c.ResetPolarMinMaxValueToInit();
				}
			}
		}
	}

	IEnumerator WaitForCarShower()
	{
		// Polls once a frame until CarShower.holder resolves an instance, then Repaint uses it.
		while (carShower == null)
		{
			yield return null;
			carShower = CarShower.holder.Resolve();
		}

		Repaint();
	}

	IEnumerator WaitForUpgrade()
	{
		ProgressPopup.Show(ProgressPopup.Type.RatingUpdating);
		while(Settings.Instance.IsRatingUpdating)
		{
			yield return null;
		}
		ProgressPopup.Hide();
	}
}
