/*
 * Runs the upgrade screen: the player picks a category and a part, sees its cost and stat changes,
 * and installs it. The fixedUpgrades list on carUpgradeSlots holds what is installed, while
 * carUpgradeSlots.upgradeList holds a pending preview that InstallIt commits and then clears.
 * Repaint is the central refresh and is triggered by enabling the screen, a category change, slot
 * list changes and installs. It rebuilds the preview, the stat comparison, either the buy-system
 * group or the slots, and finally the cost widgets. The upgradeSelected flag marks an active part
 * preview, and OnExit cancels it before leaving the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CarX;
using UnityEngine;

public class UpgradeScreen : IScreen
{
	[Serializable]
	public class CategoryDescription
	{
		public UpgradeData2.UpgradeCategory category;

		public string title;

		public string description;
	}

	/// <summary>
	/// Action that Select runs once per navigation step.
	/// </summary>
	private delegate void Selection();

	private const bool SELECT_RIGHT = false;

	private const bool SELECT_LEFT = true;

	public UpgradeCategorySelector upgradeCategorySelector;

	public UpgradePartSelector upgradePartSelector;

	public CarUpgradeSlots carUpgradeSlots;

	[Header("Buy system")]
	public UIButton buySystemButton;

	public UILabel buySystemPrice;

	public UILabel buySystemPriceGold;

	public UIWidget buySystemGroup;

	public UILabel systemTurboName;

	public UILabel systemNitroName;

	[Header("Install")]
	public UIWidget installGroup;

	public UIButton installButton;

	public UILabel installButtonLabel;

	public UIWidget noPartsGroup;

	public UIButton raceBtn;

	public UIWidget noSelectLabel;

	public UIButton upgradeToRace;

	[Header("blueprint logic")]
	public GameObject blueprintPanelNoBuy;

	public UILabel blueprintCountLabelNoBuy;

	public GameObject blueprintPanel;

	public UILabel blueprintCountLabel;

	public UILabel blueprintPrice;

	public UIButton blueprintBuyButton;

	public UIButton blueprintUpgradeButton;

	[Header("Pins")]
	public MapPinBlackMarket pinBlackMarket;

	public MapPinWorkShop pinWorkShop;

	[Header("Category")]
	public UILabel categoryNameLabel;

	public UILabel categoryDescriptionLabel;

	public CarParamsView carParamsView;

	private EventDelegate OnExitDelegate;

	public List<CategoryDescription> categoryDescriptions = new List<CategoryDescription>();

	public List<LevelData> needCompleteLevelsForFreeDemount = new List<LevelData>();

	public KeyCode keyCodeLeft;

	public KeyCode keyCodeRight;

	public KeyCode keyCodeApply;

	public KeyCode keyCodeBuySystem;

	public KeyCode keyCodeCategoryLeft;

	public KeyCode keyCodeCategoryRight;

	public string axisPartSelectName;

	public string axisPartSelectName2;

	/// <summary>
	/// Resolved once in Awake from the two axis name fields.
	/// </summary>
	private UIAxesList.AxesName axisPartSelect;

	private UIAxesList.AxesName axisPartSelect2;

	/// <summary>
	/// Set while PauseSelection waits; Select ignores repeat steps until it clears.
	/// </summary>
	private bool selectPaused;

	/// <summary>
	/// Together with selectDirection, lets Select tell a first press or a reversal from a held
	/// repeat.
	/// </summary>
	private bool selectStarted;

	private bool selectDirection;

	private int categoryToggle;

	private int slotToggle;

	private UpgradeData2.UpgradeGrade selectedgrade;

	/// <summary>
	/// Index of the part toggle that Repaint previews while upgradeSelected is true, and that
	/// OnEnable and OnExit reselect.
	/// </summary>
	private int selectedId;

	public bool tutorialInstallUpgrade;

	public bool tutorialSelectCategory;

	/// <summary>
	/// Keeps one instantiated, inactive car per model together with its base CarDesc, so stat
	/// previews need no reload.
	/// </summary>
	private Dictionary<string, Tuple<Car, CarDesc>> cache = new Dictionary<string, Tuple<Car, CarDesc>>();

	/// <summary>
	/// Cleared on enable and after a successful install; true means the selected part is placed
	/// into the preview list.
	/// </summary>
	private bool upgradeSelected = InputWrapper.isJoystickConnected;

	private bool notActiveScreen;

	/// <summary>
	/// Seconds between held repeats, versus the longer wait after a first press or a direction
	/// change.
	/// </summary>
	private float pauseTime = 0.1f;

	private float longPauseTime = 0.85f;

	private System.Action onNitroInstall;

	private System.Action onTurboInstall;

	/// <summary>
	/// Raised by InstallIt right after the turbo or nitro system is marked as fitted.
	/// </summary>
	public event Action OnNitroInstall
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			onNitroInstall = (System.Action)Delegate.Combine(onNitroInstall, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			onNitroInstall = (System.Action)Delegate.Remove(onNitroInstall, value);
		}
	}

	public event Action OnTurboInstall
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			onTurboInstall = (System.Action)Delegate.Combine(onTurboInstall, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			onTurboInstall = (System.Action)Delegate.Remove(onTurboInstall, value);
		}
	}

	private CarInfoDesk carInfoDesk => CarInfoDesk.Instance;

	private InfoCarData.CarClass carClass => InfoCarData.CurrentCarClass();

	/// <summary>
	/// True when the current category is Induction or Nitro and the car lacks that system. In that
	/// case the screen sells the system instead of showing part slots.
	/// </summary>
	private bool needSystem
	{
		get
		{
			if (upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Induction)
			{
				return !carUpgradeSlots.fixedUpgrades.turboCharged;
			}
			if (upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Nitro)
			{
				return !carUpgradeSlots.fixedUpgrades.nitroSystem;
			}
			return false;
		}
	}

	/// <summary>
	/// Both the install and buy-system buttons call InstallIt, which branches on needSystem.
	/// </summary>
	private void Awake()
	{
		installButton.onClick.Add(new EventDelegate(OnClick_Install));
		buySystemButton.onClick.Add(new EventDelegate(OnClick_Install));
		upgradeCategorySelector.AddListener(OnCategoryChanged);
		carUpgradeSlots.onUpgradeListChanged.Add(new EventDelegate(Repaint));
		// The race-upgrade button is optional, so it is wired only when assigned.
		if ((bool)upgradeToRace)
		{
			upgradeToRace.onClick.Add(new EventDelegate(OnUpgradeToRace));
		}
		raceBtn.onClick.Add(new EventDelegate(GotoMap));
		blueprintBuyButton.onClick.Add(new EventDelegate(OnBuyButtonPressed));
		blueprintUpgradeButton.onClick.Add(new EventDelegate(OnUpgradeButtonPressed));
		axisPartSelect = UIAxesList.GetAxesByName(axisPartSelectName);
		axisPartSelect2 = UIAxesList.GetAxesByName(axisPartSelectName2);
	}

	private void OnClick_Install()
	{
		InstallIt();
	}

	/// <summary>
	/// Clears the preview flag and picks the least-upgraded category before Repaint, so the first
	/// paint shows that category with no preview. It then resets the animators of visible part
	/// toggles.
	/// </summary>
	private void OnEnable()
	{
		upgradeSelected = false;
		SelectCategoryUpgradesMin();
		Repaint();
		foreach (UIToggle toggle in upgradePartSelector.toggles)
		{
			if (toggle.gameObject.activeInHierarchy)
			{
				Animator component = toggle.GetComponent<Animator>();
				component.SetBool("reset", value: true);
			}
		}
		upgradePartSelector.Select(selectedId);
	}

	/// <summary>
	/// A category placed in the shared data under "UpgradeCategory" selects the category shown.
	/// </summary>
	public override void OnPush()
	{
		Settings.LevelSharedData sharedData = Settings.Instance.SharedData;
		if (sharedData.Contains("UpgradeCategory"))
		{
			upgradeCategorySelector.currentCategory = sharedData.Pop<UpgradeData2.UpgradeCategory>("UpgradeCategory");
		}
	}

	/// <summary>
	/// The delegate is kept in a field so OnLoseFocus removes the same instance that Activate
	/// added.
	/// </summary>
	private void Start()
	{
		carUpgradeSlots.OnRepaintCost += RepaintCost;
		OnExitDelegate = new EventDelegate(OnExit);
	}

	/// <summary>
	/// On TV builds the desk back button's ActionButton is re-enabled; elsewhere OnExit is detached
	/// from its click.
	/// </summary>
	public override void OnLoseFocus()
	{
		if (Settings.TvVersion)
		{
			base.OnLoseFocus();
			CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = true;
		}
		else
		{
			carInfoDesk.backButton.onClick.Remove(OnExitDelegate);
		}
	}

	/// <summary>
	/// On TV builds the desk back button's ActionButton is disabled while this screen is active;
	/// elsewhere its click is routed to OnExit.
	/// </summary>
	public override void Activate()
	{
		if (Settings.TvVersion)
		{
			base.Activate();
			CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = false;
		}
		else
		{
			carInfoDesk.backButton.onClick.Add(OnExitDelegate);
		}
	}

	/// <summary>
	/// If another screen is on top, that screen is popped. If a part preview is active, only the
	/// preview is cancelled. Otherwise the slot is deselected and this screen is popped.
	/// </summary>
	private void OnExit()
	{
		if (ScreenController.instance.currentScreen != base.name)
		{
			ScreenController.instance.PopScreen(1);
		}
		else if (upgradeSelected)
		{
			upgradeSelected = false;
			upgradePartSelector.Select(selectedId);
			// When the previously selected toggle is hidden, selection moves back to the previous
			// toggle.
			if (!upgradePartSelector.toggles[selectedId].gameObject.activeInHierarchy)
			{
				upgradePartSelector.SelectPrev();
			}
			carUpgradeSlots.Select(-1);
			carUpgradeSlots.upgradeList.Fill(UpgradeData2.UpgradeGrade.Nothing);
			Repaint();
		}
		else
		{
			carUpgradeSlots.Select(-1);
			ScreenController.instance.PopScreen(1);
		}
	}

	/// <summary>
	/// Clears the slots so a pending preview does not outlive the screen.
	/// </summary>
	private void OnDisable()
	{
		carUpgradeSlots.ResetSlots();
	}

	/// <summary>
	/// Adds up the part prices of the pending cards in the current category, skipping grade 0. For
	/// example, cards priced 100 and 250 cost 350. When a system is still needed, only the system
	/// price is returned and the sum is discarded.
	/// </summary>
	public Money GetCurrentUpgradesCost()
	{
		UpgradeData2.UpgradeCategory currentCategory = upgradeCategorySelector.currentCategory;
		List<NetworkModel.UpgradeCard> source = carUpgradeSlots.upgradeList.values(currentCategory);
		bool raceMod = carUpgradeSlots.fixedUpgrades.raceMod;
		string model = Settings.Instance.currentCar.Model;
		Money money = new Money();
		for (int i = 0; i < source.Count; i++)
		{
			UpgradeData2.UpgradeGrade upgradeGrade = (UpgradeData2.UpgradeGrade)source[i].Grade;
			if (upgradeGrade != 0)
			{
				money += UpgradeData2.GetPartPrice(currentCategory, upgradeGrade, model, raceMod);
			}
		}
		if (needSystem)
		{
			return UpgradeData2.GetSystemPrice(currentCategory, model, raceMod);
		}
		return money;
	}

	/// <summary>
	/// Returns the price of the grade on the selected toggle's UpgradePart, or empty Money when
	/// selectedgrade is negative or the toggle has no UpgradePart.
	/// </summary>
	public Money GetSelectedUpgradeCost()
	{
		if (selectedgrade < (UpgradeData2.UpgradeGrade)0)
		{
			return new Money();
		}
		UpgradeData2.UpgradeCategory currentCategory = upgradeCategorySelector.currentCategory;
		bool raceMod = carUpgradeSlots.fixedUpgrades.raceMod;
		string model = Settings.Instance.currentCar.Model;
		UpgradePart component = upgradePartSelector.toggles[upgradePartSelector.selected].GetComponent<UpgradePart>();
		if (component == null)
		{
			return new Money();
		}
		UpgradeData2.UpgradeGrade grade = component.grade;
		return UpgradeData2.GetPartPrice(currentCategory, grade, model, raceMod);
	}

	/// <summary>
	/// The install group appears only with a pending cost and no system to buy, and the race button
	/// is shown exactly when it is hidden. With a joystick, the install button waits for a part to
	/// be selected.
	/// </summary>
	private void RepaintCost()
	{
		Money currentUpgradesCost = GetCurrentUpgradesCost();
		installGroup.gameObject.SetActive(!currentUpgradesCost.nothing && !needSystem);
		bool showInstall = upgradeSelected || !InputWrapper.isJoystickConnected;
		installButton.gameObject.SetActive(showInstall);
		raceBtn.gameObject.SetActive(!installGroup.gameObject.activeSelf);
		installButtonLabel.text = currentUpgradesCost.ToString(" ", true);
	}

	private void Repaint()
	{
		upgradeCategorySelector.Repaint();
		upgradePartSelector.Repaint();
		// Clears the preview, then places only the selected toggle's grade into the selected slot,
		// so one card is previewed at a time.
		if (upgradeSelected)
		{
			carUpgradeSlots.upgradeList.Fill(UpgradeData2.UpgradeGrade.Nothing);
			upgradePartSelector.Repaint();
			carUpgradeSlots.upgradeList.SetUpgrade(upgradeCategorySelector.currentCategory, upgradePartSelector.toggles[selectedId].GetComponent<UpgradePart>().grade, carUpgradeSlots.selected);
		}
		UpdateCarParamsView();
		if (needSystem)
		{
			carUpgradeSlots.gameObject.SetActive(value: false);
			buySystemGroup.gameObject.SetActive(value: true);
			Money currentUpgradesCost = GetCurrentUpgradesCost();
			// Common cost shows the regular label and premium cost shows the gold label; if both
			// are nonzero, gold wins because it is set last.
			if (currentUpgradesCost.common > 0.0)
			{
				buySystemPrice.gameObject.SetActive(value: true);
				buySystemPriceGold.gameObject.SetActive(value: false);
				buySystemPrice.text = GetCurrentUpgradesCost().ToString(" ", false);
			}
			if (currentUpgradesCost.premium > 0.0)
			{
				buySystemPrice.gameObject.SetActive(value: false);
				buySystemPriceGold.gameObject.SetActive(value: true);
				buySystemPriceGold.text = GetCurrentUpgradesCost().ToString(" ", false);
			}
			systemNitroName.gameObject.SetActive(upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Nitro);
			systemTurboName.gameObject.SetActive(upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Induction);
		}
		else
		{
			buySystemGroup.gameObject.SetActive(value: false);
			carUpgradeSlots.gameObject.SetActive(value: true);
			carUpgradeSlots.Repaint();
		}
		CategoryDescription categoryDescription = categoryDescriptions.Find((CategoryDescription a) => a.category == upgradeCategorySelector.currentCategory);
		categoryNameLabel.text = ((categoryDescription == null) ? string.Empty : categoryDescription.title);
		categoryDescriptionLabel.text = ((categoryDescription == null) ? string.Empty : categoryDescription.description);
		RepaintCost();
		// Counts free cards plus one for a dragged part; e.g. free counts 2 and 0 with a drag part
		// give 3, so the no-parts group stays hidden.
		int freeCardCount = 0;
		foreach (int value in upgradePartSelector.freeCards.Values)
		{
			freeCardCount += value;
		}
		int shownCardCount = freeCardCount + ((!upgradePartSelector.dragPart) ? 0 : 1);
		noPartsGroup.gameObject.SetActive(shownCardCount == 0);
		noSelectLabel.gameObject.SetActive(value: false);
		// The black market pin also needs the tutorial flag to have been set.
		pinBlackMarket.gameObject.SetActive(pinBlackMarket.isAvailable && TutorialPresentAfterFirstSlalomWithBlackMarket.isBlackMarketShowed);
		pinWorkShop.gameObject.SetActive(pinWorkShop.isAvailable);
	}

	/// <summary>
	/// Sends an install analytics event with the car, fame level and story and division progress,
	/// each written as chapter_progress.
	/// </summary>
	private void EmitFlurryEvents()
	{
		List<Tuple<string, string>> parameters = new List<Tuple<string, string>>
		{
			new Tuple<string, string>("Car", Settings.Instance.profile.CurrentCar),
			new Tuple<string, string>("Lvl", Fame.instance.level.ToString()),
			new Tuple<string, string>("StoryRace", Career.currentChapter + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)),
			new Tuple<string, string>("DivisionRace", Career.currentChapter + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Division))
		};
		GameEvents.Push(GameEvents.Event.InstallUpgrade, parameters);
	}

	/// <summary>
	/// Charges first; if spending fails it opens the bank for the missing cost and changes nothing
	/// else. For each non-empty pending card, it spends one card of that category and grade from
	/// the inventory. When that succeeds, the card previously fitted at the same index goes back to
	/// the inventory and the pending card takes its place. Pending cards that fail to spend are not
	/// fitted. The car's upgrades are then written and its drag times reset before saving.
	/// </summary>
	public bool InstallIt()
	{
		Money currentUpgradesCost = GetCurrentUpgradesCost();
		if (!currentUpgradesCost.SpendIt(Money.SpendType.Upgrade))
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.InstallUpgrade, currentUpgradesCost);
			return false;
		}
		upgradeSelected = false;
		EmitFlurryEvents();
		UpgradeData2.UpgradeCategory currentCategory = upgradeCategorySelector.currentCategory;
		UpgradeData2.UpgradeList fixedUpgrades = carUpgradeSlots.fixedUpgrades;
		List<NetworkModel.UpgradeCard> list = carUpgradeSlots.upgradeList.values(currentCategory);
		if (needSystem)
		{
			if (currentCategory == UpgradeData2.UpgradeCategory.Induction)
			{
				fixedUpgrades.turboCharged = true;
				if (this.onTurboInstall != null)
				{
					this.onTurboInstall();
				}
			}
			else if (currentCategory == UpgradeData2.UpgradeCategory.Nitro)
			{
				fixedUpgrades.nitroSystem = true;
				if (this.onNitroInstall != null)
				{
					this.onNitroInstall();
				}
			}
		}
		for (int i = 0; i < list.Count; i++)
		{
			NetworkModel.UpgradeCard upgradeCard = list[i];
			if (upgradeCard.Grade == 0)
			{
				continue;
			}
			if (Settings.Instance.SpendUpgradeCard(carClass, (UpgradeData2.UpgradeCategory)upgradeCard.Category, (UpgradeData2.UpgradeGrade)upgradeCard.Grade))
			{
				// Index i lines up the pending and fitted lists of the same category.
				NetworkModel.UpgradeCard upgradeCard2 = fixedUpgrades.values(currentCategory)[i];
				if (upgradeCard2.Grade != 0)
				{
					Settings.Instance.AddUpgradeCard(carClass, (UpgradeData2.UpgradeCategory)upgradeCard2.Category, (UpgradeData2.UpgradeGrade)upgradeCard2.Grade);
				}
				fixedUpgrades.values(currentCategory)[i] = upgradeCard;
			}
		}
		carUpgradeSlots.upgradeList.Fill(UpgradeData2.UpgradeGrade.Nothing);
		Settings.Instance.currentCar.Upgrades = fixedUpgrades.ToNetworkModel();
		// Zeroes the first four drag time entries, appending when a list is short; e.g. a list of
		// 2 gets entries 0 and 1 zeroed, then 0 appended twice.
		for (int j = 0; j < 4; j++)
		{
			foreach (NetworkModel.DragTime dragTime in Settings.Instance.currentCar.DragTimes)
			{
				if (dragTime.TypeTime.Count == j)
				{
					dragTime.TypeTime.Add(0.0);
				}
				else
				{
					dragTime.TypeTime[j] = 0.0;
				}
			}
		}
		HapticIntegration.PlayUpgradeEffect();
		Settings.Instance.UpdateRating(Settings.Instance.currentCar, Settings.TimeType.Basic, -1f, adjust: true, 0.02f);
		Settings.Instance.SaveProfile();
		Repaint();
		EventsServer.onInstallParts.Invoke(list);
		return true;
	}

	/// <summary>
	/// On the first call for a model, it loads and instantiates the car, briefly activates it to
	/// read its CarDesc, then caches it. It computes stats from the installed upgrades. It then
	/// overlays the non-empty pending cards onto them and recomputes, giving current and preview
	/// values for carParamsView.
	/// </summary>
	public void UpdateCarParamsView()
	{
		if (!cache.TryGetValue(Settings.Instance.currentCar.Model, out var value))
		{
			GameObject gameObject = GameAssetLoader.Instance.LoadCarX(Settings.Instance.currentCar.Model) as GameObject;
			GameObject gameObject2 = Instantiate(gameObject);
			gameObject2.name = gameObject.name;
			gameObject2.SetActive(value: true);
			Car component = gameObject2.GetComponent<Car>();
			component.GetCarDesc(out var desc);
			value = Tuple.Create(component, desc);
			gameObject2.SetActive(value: false);
			cache[Settings.Instance.currentCar.Model] = value;
		}
		UpgradeData2.UpgradeList upgradeList = new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades);
		UpgradeData2.Result result = UpgradeData2.ApplyUpgrades(value._2, value._1.name, upgradeList);
		// Nitro values from the installed-only result are kept before the preview recompute
		// overwrites result.
		CarDesc.TorqueCurveSample[] nitroTorque = result.nitroTorque;
		float nitroDuration = result.nitroDuration;
		value._1.SetCarDesc(result.carDescr);
		carParamsView.carDesc = value._1;
		for (UpgradeData2.UpgradeCategory upgradeCategory = UpgradeData2.UpgradeCategory.Engine; upgradeCategory <= UpgradeData2.UpgradeCategory.Nitro; upgradeCategory++)
		{
			List<NetworkModel.UpgradeCard> list = carUpgradeSlots.upgradeList.values(upgradeCategory);
			int i = 0;
			for (int count = list.Count; i < count; i++)
			{
				NetworkModel.UpgradeCard upgradeCard = list[i];
				if (upgradeCard.Grade != 0)
				{
					upgradeList.values(upgradeCategory)[i] = upgradeCard;
				}
			}
		}
		// The preview counts the current category's system as fitted, so buying turbo or nitro
		// shows its effect.
		upgradeList.turboCharged |= upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Induction;
		upgradeList.nitroSystem |= upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Nitro;
		result = UpgradeData2.ApplyUpgrades(value._2, value._1.name, upgradeList);
		value._1.SetCarDesc(result.carDescr);
		carParamsView.newCarDesc = value._1;
		carParamsView.Repaint();
		carParamsView.SetupNitroTorque(value._1, nitroTorque, result.nitroTorque);
		carParamsView.SetupNitroDuration(nitroDuration, result.nitroDuration);
	}

	/// <summary>
	/// Stops running coroutines first so only one transition is in flight.
	/// </summary>
	public void GotoMap()
	{
		StopAllCoroutines();
		StartCoroutine(_GotoMap());
	}

	/// <summary>
	/// While the rating updates, shows a popup and waits each fixed step. It then returns to an
	/// existing map screen, or else goes back to the garage and pushes a new map.
	/// </summary>
	private IEnumerator _GotoMap()
	{
		if (Settings.Instance.IsRatingUpdating)
		{
			ProgressPopup.Show(ProgressPopup.Type.RatingUpdating);
			while (Settings.Instance.IsRatingUpdating)
			{
				yield return new WaitForFixedUpdate();
			}
			ProgressPopup.Hide();
		}
		ScreenController screenController = ScreenController.instance;
		if (screenController.ScreenInStack<MapScreen>())
		{
			screenController.PopScreenTo<MapScreen>();
			yield break;
		}
		screenController.PopScreenTo<GarageMenu>();
		screenController.PushScreen<MapScreen>();
	}

	/// <summary>
	/// Clears slots and the dragged part before repainting, so previews from the old category do
	/// not carry over.
	/// </summary>
	private void OnCategoryChanged()
	{
		carUpgradeSlots.ResetSlots();
		upgradePartSelector.ResetDragPart();
		Repaint();
	}

	/// <summary>
	/// Among categories whose available upgrade is not 0, picks the one with the fewest fitted
	/// parts, and the first such category on ties. For example, Engine with 2 fitted and another
	/// category with 0 gives the latter. If no category qualifies, the selection is unchanged.
	/// </summary>
	public void SelectCategoryUpgradesMin()
	{
		UpgradeData2.UpgradeCategory upgradeCategory = UpgradeData2.UpgradeCategory.Engine;
		int fewestFitted = int.MaxValue;
		foreach (UpgradeData2.UpgradeCategory category in upgradeCategorySelector.categories)
		{
			if (UpgradeData2.GetAvailableUpgrade(category) != 0)
			{
				int fitted = carUpgradeSlots.fixedUpgrades.CountNot(category, UpgradeData2.UpgradeGrade.Nothing);
				if (fitted < fewestFitted)
				{
					upgradeCategory = category;
					fewestFitted = fitted;
				}
			}
		}
		if (fewestFitted != int.MaxValue)
		{
			upgradeCategorySelector.currentCategory = upgradeCategory;
		}
	}

	/// <summary>
	/// Only preselects the current car for the shop; no navigation happens here.
	/// </summary>
	private void OnUpgradeToRace()
	{
		ShopMenu.CarToSelect = Settings.Instance.currentCar.Model;
	}

	private void ValidateBlueprintPanel(bool bluePrintPanelEnabled)
	{
		if (Settings.Instance.currentCar.Upgrades.RaceMod || !bluePrintPanelEnabled)
		{
			blueprintPanel.SetActive(value: false);
			blueprintPanelNoBuy.SetActive(value: false);
			return;
		}
		bool gotchaOnly = CarBlueprints.GotchaOnlyCar();
		blueprintPanelNoBuy.SetActive(gotchaOnly);
		blueprintPanel.SetActive(!gotchaOnly);
		int blueprintPartsCollected = CarBlueprints.GetBlueprintPartsCollected();
		int blueprintPartsRequired = CarBlueprints.GetBlueprintPartsRequired();
		UILabel uILabel = (!gotchaOnly) ? blueprintCountLabel : blueprintCountLabelNoBuy;
		uILabel.text = blueprintPartsCollected + "/" + blueprintPartsRequired;
		if (blueprintPartsCollected >= blueprintPartsRequired)
		{
			blueprintBuyButton.gameObject.SetActive(value: false);
			blueprintUpgradeButton.gameObject.SetActive(value: true);
			return;
		}
		blueprintUpgradeButton.gameObject.SetActive(value: false);
		if (gotchaOnly)
		{
			blueprintBuyButton.gameObject.SetActive(value: false);
			return;
		}
		blueprintBuyButton.gameObject.SetActive(value: true);
		blueprintPrice.text = GetCurrentCarPrice().ToStringPremium();
	}

	/// <summary>
	/// Premium-only price: common is 0 and premium is the car's pricePremium.
	/// </summary>
	private Money GetCurrentCarPrice()
	{
		InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(Settings.Instance.currentCar.Model);
		return new Money(0.0, carInfo.pricePremium);
	}

	private void GoToShop()
	{
		ShopMenu.CarToSelect = Settings.Instance.currentCar.Model;
		ScreenController.instance.PushScreen<ShopMenu>();
	}

	/// <summary>
	/// On a successful spend, fills every blueprint part, saves, and opens the shop on this car;
	/// otherwise opens the bank for that price.
	/// </summary>
	private void OnBuyButtonPressed()
	{
		Money currentCarPrice = GetCurrentCarPrice();
		if (currentCarPrice.SpendIt(Money.SpendType.Blueprint))
		{
			CarBlueprints.FillAllBlueprintParts();
			Settings.Instance.SaveProfile();
			GoToShop();
		}
		else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BluePrintBuyUpgrade, currentCarPrice);
		}
	}

	private void OnUpgradeButtonPressed()
	{
		GoToShop();
	}

	/// <summary>
	/// Blocks repeat steps for the given number of seconds.
	/// </summary>
	private IEnumerator PauseSelection(float time)
	{
		selectPaused = true;
		yield return new WaitForSeconds(time);
		selectPaused = false;
	}

	/// <summary>
	/// A first press or a reversal acts at once, repaints the cost, and holds for longPauseTime.
	/// Further calls in the same direction act every pauseTime once the hold ends. Holding right,
	/// for example, steps at 0 s, near 0.85 s, and then about every 0.1 s.
	/// </summary>
	private void Select(Selection onSelect, bool direction)
	{
		if (!selectStarted || selectDirection != direction)
		{
			StartCoroutine(PauseSelection(longPauseTime));
			onSelect();
			selectStarted = true;
			selectDirection = direction;
			RepaintCost();
		}
		else if (!selectPaused)
		{
			onSelect();
			StartCoroutine(PauseSelection(pauseTime));
		}
	}
}
