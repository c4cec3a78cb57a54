/*
 * Runs the car shop screen. It lists buyable cars filtered by class and shows each selected car in
 * a street version (left) and a race version (right). The player can buy the street car with
 * common money, buy the race car or upgrade to it with premium money, or claim either through
 * blueprints. Update polls carList.currentCar and, when the selection changes, UpdateInfo,
 * UpdatePresetList and UpdateColorList rebuild the buttons and paint toggles. UpdateInfo sends
 * each car to one of three layouts by its unlock flag. Purchases go through BuyIt or UpgradeIt,
 * which spend money, change the saved profile, leave the screen and push analytics events, or open
 * the bank when money is short.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class ShopMenu : IScreen
{
    public string messageCommon = "BUY RACE TYPE";
    public string messageUpgrade = "Upgrade to RACE TYPE";
    /// <summary>
    /// When true, street paint choices are limited to presets marked Special, or to UseInRandom
    /// presets if the car has no Special one; Start, Update, UpdateInfo and OnPaintSetChange all
    /// branch on it.
    /// </summary>
    private bool UseOnlySpecialStreetCars = false;
    /// <summary>
    /// Preset ids collected by UpdateInfo in special-only mode, in the same order as the visible
    /// color toggles, so carColor.selected can be used directly as an index into it.
    /// </summary>
    private List<int> specialStreetPresets = new List<int>();

    public CarList carList;
    public ToggleSelector classFilter;
    public ToggleSelector carColorMobile;
    public ToggleSelector carColorTvOS;
    public ToggleSelector carRacePresetMobile;
    public ToggleSelector carRacePresetTvOS;
    /// <summary>
    /// Entries are expected in the same order as the classFilter toggles, because an index in this
    /// list is written straight into classFilter.selected.
    /// </summary>
    public List<CarClassToggle> carClasses = new List<CarClassToggle>();

    [System.Serializable]
    public class CarClassToggle
    {
        public UIToggle toggle;
        public InfoCarData.CarClass carClass;
    }

    [Header("left")]
    public GameObject buyCommonGroup;
    public UIButton buyButtonCommon;
    public UILabel buyCommonPriceLabel;
    public ShopCarParams stockCarParams;
    public UIButton leftTapZone;
    public UILabel ownedLabelCommon;
    public UIButton raceButtonCommon;
    public GameObject comingSoonLeft;
    public GameObject comingSoonChampLeft;

    [Header("right")]
    public GameObject buyPremiumGroup;
    public UIButton buyButtonPremium;
    public UILabel buyPremiumPriceLabel;
    public ShopCarParams raceCarParams;
    public UIButton rightTapZone;
    public UILabel ownedLabelPremium;
    public UILabel messageBuyUpgrade;
    public UIButton raceButtonPremium;
    public GameObject comingSoonRight;
    public GameObject comingSoonChampRight;

    [Header("blueprint")]
    public GameObject blueprintPanelStreet;
    public GameObject blueprintGetStreet;
    public GameObject blackMarketStreet;
    public GameObject blueprintPanelRace;
    public GameObject blueprintGetRace;
    public GameObject blueprintUpgradeRace;
    public GameObject blackMarketRace;
    public GameObject messageStreetTypeNeeded;

    /// <summary>
    /// Race preset ids in the same order as the visible race preset toggles; UpdatePresetList fills
    /// it and OnPresetChange maps a toggle index back to an id through it.
    /// </summary>
    private List<int> presets;
    [NonSerialized]
    public CarList.CarData currentCar;
    private CarShowerTwoCars carShower;

    /// <summary>
    /// Set by UpdateInfo when the shown car has no Special preset and UseInRandom presets were
    /// offered instead; Update then stops forcing the first collected preset.
    /// </summary>
    private bool useRandomPresetInstedSpecial;

    /// <summary>
    /// The TV build and the mobile build use separate selector objects; both properties pick one by
    /// Settings.TvVersion.
    /// </summary>
    protected ToggleSelector carColor
    {
        get { return (!Settings.TvVersion ? carColorMobile : carColorTvOS); }
    }
    protected ToggleSelector carRacePreset
    {
        get { return (!Settings.TvVersion ? carRacePresetMobile : carRacePresetTvOS); }
    }

    /// <summary>
    /// True only when a championship status exists and its prize with RankInPercent == 1 names the
    /// shown car. It reads currentCar.name, so callers must check that currentCar is not null
    /// first.
    /// </summary>
    private bool isChampCar
    {
        get
        {
            bool res = false;
            Championship champ = Championship.Instance;
            if (champ != null)
            {
                var stat = champ.Status;
                if (stat != null)
                {
                    List<com.cyrevex.dragracing.protocol.championship.ChampionshipPrize> prizes = stat.Prizes;
                    var prize = prizes.Find(p => p.RankInPercent == 1);
                    if (prize != null)
                    {
                        if (currentCar.name == prize.Car)
                        {
                            res = true;
                        }
                    }
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Wires the buttons. The premium buy button and both race blueprint buttons all call
    /// BuyItPremium, which decides between buying and upgrading, while the street blueprint button
    /// claims the car through GetIt.
    /// </summary>
    void Awake()
    {
        buyButtonCommon.onClick.Add(new EventDelegate(BuyItCommon));
        buyButtonPremium.onClick.Add(new EventDelegate(BuyItPremium));
        blueprintGetRace.GetComponent<UIButton>().onClick.Add(new EventDelegate(BuyItPremium));
        blueprintUpgradeRace.GetComponent<UIButton>().onClick.Add(new EventDelegate(BuyItPremium));
        blueprintGetStreet.GetComponent<UIButton>().onClick.Add(new EventDelegate(GetIt));

        EventDelegate gotoMap = new EventDelegate(GotoMap);
        raceButtonCommon.onClick.Add(gotoMap);
        raceButtonPremium.onClick.Add(gotoMap);

        classFilter.AddListener(() => OnFilter());

        var currentClass = InfoCarData.CurrentCarClass();
        // FindIndex gives -1 when no entry matches the current class.
        classFilter.selected = carClasses.FindIndex(a => a.carClass == currentClass);

        carColor.AddListener(() => OnPaintSetChange());
        carRacePreset.AddListener(() => OnPresetChange());

        leftTapZone.onClick.Add(new EventDelegate(() => ShowLeftCar()));
        rightTapZone.onClick.Add(new EventDelegate(() => ShowRightCar()));

        // All buy, race and coming-soon elements start hidden; UpdateInfo shows the ones that
        // apply to the selected car.
        buyCommonGroup.SetActive(false);
        buyPremiumGroup.SetActive(false);
        raceButtonCommon.gameObject.SetActive(false);
        raceButtonPremium.gameObject.SetActive(false);

        comingSoonChampLeft.SetActive(false);
        comingSoonChampRight.SetActive(false);
        comingSoonLeft.SetActive(false);
        comingSoonRight.SetActive(false);
    }

    void Start()
    {
        ScreenFade fade = Camera.main.GetComponent<ScreenFade>();
        fade.FadeIn();
        carShower = CarShowerTwoCars.holder.Resolve("CarShower");

        // In special-only mode, each car's street preset becomes its Special preset, or its
        // UseInRandom preset if no Special one exists; cars without visual settings are skipped.
        if (UseOnlySpecialStreetCars)
        {
            foreach (var car in carList.cars)
            {
                CarVisualSettings preset = CarVisualSettings.LoadSettingsByCarName(car.name);

                if (preset == null)
                    continue;

                CarVisualPreset presetData = preset.Presets.Find(p => p.Special);

                if (presetData == null)
                    presetData = preset.Presets.Find(p => p.UseInRandom);

                car.presetId = presetData.Id;
            }
        }

        // Moves the camera pivot on screens wider than 1.5:1. For 16:9, 1.778 - 1.6 = 0.178 >
        // -0.1, so it moves; for 4:3, 1.333 - 1.6 = -0.267, so it stays.
        if (((float)Screen.width / (float)Screen.height - 1.6f) > -0.1f)
        {
            Transform placement = GameObject.Find("Root").transform;
            Transform camCenter = placement.GetFirstChildByName("CameraCenter").transform;
            camCenter.localPosition = new Vector3(10.91f, 11.13f, -10.24f);
        }

        // On TV the black market buttons also preset which pack BlackMarketScreen selects when it
        // opens: Iron from the street side, Platinum from the race side.
        if (Settings.TvVersion)
        {
            UIEventListener.Get(blackMarketStreet).onClick += (GameObject go) =>
            {
                BlackMarketScreen.selectPackOnStart = BlackMarketScreen.PackType.Iron;
            };
            UIEventListener.Get(blackMarketRace).onClick += (GameObject go) =>
            {
                BlackMarketScreen.selectPackOnStart = BlackMarketScreen.PackType.Platinum;
            };
        }
    }

    /// <summary>
    /// Each time the screen is enabled it rebuilds the car list for the selected class and resets
    /// to the center camera.
    /// </summary>
    void OnEnable()
    {
        OnFilter();

        SetCamera(CameraType.Center);
    }

    /// <summary>
    /// Name of a car to select the next time this screen is pushed; WaitAndSelectCar clears it
    /// after one use.
    /// </summary>
    public static string CarToSelect = string.Empty;
    /// <summary>
    /// Resets the class filter to All, then picks the requested car one frame later.
    /// </summary>
    public override void OnPush()
    {
        SelectCarClass(InfoCarData.CarClass.All);
        StartCoroutine(WaitAndSelectCar());
    }

    IEnumerator WaitAndSelectCar()
    {
        // Waits one frame before the selection runs; the name is then cleared so later pushes
        // don't select the same car again.
        yield return null;

        if (!string.IsNullOrEmpty(CarToSelect))
        {
            carList.SelectCar(CarToSelect);
            CarToSelect = string.Empty;
        }
    }

    /// <summary>
    /// Claims a blueprint car. BuyIt makes the price zero for blueprint-only cars and unlocks the
    /// car before adding it.
    /// </summary>
    public void GetIt()
    {
        BuyIt(Money.Type.Common, false, true);
    }

    public void BuyItCommon()
    {
        BuyIt(Money.Type.Common, false);
    }

    /// <summary>
    /// If the player owns the street version, it is upgraded in place; otherwise the race version
    /// is bought outright. BuyIt returns at once for a car that is already owned, so owning the
    /// race version makes this do nothing.
    /// </summary>
    public void BuyItPremium()
    {
        bool hasCar = currentCar != null && Settings.Instance.HasCar(currentCar.name);
        bool hasStreetCar = hasCar && !Settings.Instance.GetMyCar(currentCar.name).Upgrades.RaceMod;

        if (hasStreetCar)
        {
            UpgradeIt();
        }
        else
        {
            BuyIt(Money.Type.Premium, true);
        }
    }

    /// <summary>
    /// Charges the premium price, then turns the owned street car into its race version with the
    /// race preset chosen in the toggles.
    /// </summary>
    void UpgradeIt()
    {
        var car = carList.currentCar;
        if (car == null)
        {
            return;
        }

        // Money takes the common amount first and the premium amount second, so this is a
        // premium-only price.
        Money price = new Money(0, car.info.pricePremium);
        if (price.SpendIt(Money.SpendType.Car))
        {
            NetworkModel.Car networkModelCar = Settings.Instance.GetMyCar(car.name);
            if (networkModelCar == null || networkModelCar.Upgrades.RaceMod)
            {
                return;
            }

            CarVisualSettings preset = CarVisualSettings.LoadSettingsByCarName(car.name);
            int presetId = GetPresetId(true);

            if (presetId < 0)
            {
                // Чувак купивший обычную тачку и хочет купить что-то в качестве тачки для гонки
                presetId = networkModelCar.PaintId;
            }

            // The preset's paint, wheel paint and decal set are stored as the car's custom paint
            // info so the race look is kept.
            CarVisualPreset presetData = preset.GetPresetById(presetId);

            networkModelCar.CustomPresetInfo = new NetworkModel.CustomPaintInfo(presetData.PaintId, presetData.WheelPaintId, presetData.DecalSetId, presetData.Id);

            // Any preset other than the custom one clears the left, right and top decal layers and
            // resets the rim to stock; choosing the custom preset keeps the player's own decals
            // and rims.
            if (presetId != Settings.customPresetId)
            {
                if (Settings.Instance.currentCar.CustomDecals != null)
                {
                    Settings.Instance.currentCar.CustomDecals.LeftLayer.Clear();
                    Settings.Instance.currentCar.CustomDecals.RightLayer.Clear();
                    Settings.Instance.currentCar.CustomDecals.TopLayer.Clear();
                }
                if (Settings.Instance.currentCar.CustomWheelPaint != null)
                {
                    Settings.Instance.currentCar.CustomWheelPaint.RimId = CarWheels.StockRimId;
                }
            }

            // The profile is saved before the screen is left, and the analytics events come last
            // because they read the profile's current car.
            Settings.Instance.UpgradeCarToRace(car.name, presetId);
            Settings.Instance.SaveProfile();
            UpdateInfo();
            Exit();
            EmitFlurryEvents();
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ShopUpgrade, price);
        }
    }

    /// <summary>
    /// One-shot flag: when set, a purchase pops only this screen and clears the flag; otherwise the
    /// stack is popped back to GarageMenu.
    /// </summary>
    public static bool PopScreenOnBuy = false;
    private void Exit()
    {
        if (PopScreenOnBuy)
        {
            PopScreenOnBuy = false;
            ScreenController.instance.PopScreen(1);
        }
        else
        {
            ScreenController.instance.PopScreenTo< GarageMenu>();
        }
    }

    /// <summary>
    /// Shared purchase path for buy and claim. It does nothing without a selection or for a car
    /// already owned. On a successful spend it adds the car with no upgrades and with raceMod as
    /// given, makes it current, stores its paint info and saves. On failure it opens the bank.
    /// </summary>
    private void BuyIt(Money.Type moneyType, bool raceMod = false, bool unlockCar = false)
    {
        var car = carList.currentCar;

        if (car == null)
        {
            return;
        }

        if (Settings.Instance.HasCar(car.name))
        {
            return;
        }

        // For example, a car with priceCommon 5000 and pricePremium 40 costs Money(0, 40) as
        // premium and Money(5000, 0) as common.
        Money price = moneyType == Money.Type.Premium ? new Money(0, car.info.pricePremium) : new Money(car.info.priceCommon, 0);

        // Blueprint-only cars are added at zero cost whichever currency was asked for.
        if (CarBlueprints.BlueprintsOnlyCar(car.name))
        {
            price = new Money(0, 0);
        }

        if (price.SpendIt(Money.SpendType.Car))
        {
            if (unlockCar)
            {
                CarBlueprints.UnlockGotchaOnlyCar(car.name);
            }
            int presetId = GetPresetId(raceMod);
            Settings.Instance.AddCar(car.name, presetId, UpgradeData2.UpgradeGrade.Nothing, raceMod);
            // The new car becomes the profile's current car before its custom paint info is
            // written through Settings.Instance.currentCar.
            Settings.Instance.profile.CurrentCar = car.name;

            CarVisualSettings preset = CarVisualSettings.LoadSettingsByCarName(car.name);
            CarVisualPreset presetData = preset.GetPresetById(presetId);
            Settings.Instance.currentCar.CustomPresetInfo = new NetworkModel.CustomPaintInfo(presetData.PaintId, presetData.WheelPaintId, presetData.DecalSetId, presetData.Id);

            Settings.Instance.SaveProfile();
            UpdateInfo();

            Exit();

            EmitFlurryEvents();
        }
        else
        {
            // The bank is told why it opened: ShopUnlock for a claim, ShopRaceMod for a race
            // purchase, ShopCommon for a street purchase.
            ScreenController.Transition2Bank bankType = (!unlockCar) ? ((!raceMod) ? ScreenController.Transition2Bank.ShopCommon : ScreenController.Transition2Bank.ShopRaceMod) : ScreenController.Transition2Bank.ShopUnlock;
            ScreenController.instance.ShowBank(bankType, price);
        }
    }
    /// <summary>
    /// Sends BuyCar with the car, the fame level and story and division progress, each written as
    /// chapter_progress, for example "2_5". It then sends one class-specific event for Chapter1 to
    /// Chapter6 with the extra true argument; other classes get only BuyCar.
    /// </summary>
    private void EmitFlurryEvents()
    {
        List<Tuple<string, string>> paramList1 = new List<Tuple<string, string>>()
        {
            new Tuple<string, string> ("Car", Settings.Instance.profile.CurrentCar),
            new Tuple<string, string> ("Lvl", Fame.instance.level.ToString ()),
            new Tuple<string, string> ("StoryRace", Career.currentChapter.ToString () + "_" + Career.CurrentProgress (LevelsSequence.RaceEventMode.Story)),
            new Tuple<string, string> ("DivisionRace", Career.currentChapter.ToString () + "_" + Career.CurrentProgress (LevelsSequence.RaceEventMode.Division))
        };
        GameEvents.Push(GameEvents.Event.BuyCar, paramList1);
        paramList1.Clear();

        List<Tuple<string, string>> paramList2 = new List<Tuple<string, string>>()
        {
            new Tuple<string, string> ("Car", Settings.Instance.profile.CurrentCar),
            new Tuple<string, string> ("Lvl", Fame.instance.level.ToString ()),
            new Tuple<string, string> ("StoryRace", Career.currentChapter.ToString () + "_" + Career.CurrentProgress (LevelsSequence.RaceEventMode.Story))
        };

        if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter1)
            GameEvents.Push(GameEvents.Event.BuyCarC_FT, paramList2, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter2)
            GameEvents.Push(GameEvents.Event.BuyCarB_FT, paramList2, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter3)
            GameEvents.Push(GameEvents.Event.BuyCarA_FT, paramList2, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter4)
            GameEvents.Push(GameEvents.Event.BuyCarM_FT, paramList2, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter5)
            GameEvents.Push(GameEvents.Event.BuyCarS_FT, paramList2, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter6)
            GameEvents.Push(GameEvents.Event.BuyCarE_FT, paramList2, true);
    }

    /// <summary>
    /// An owned car becomes the profile's current car before the map opens, so the map uses it.
    /// </summary>
    private void GotoMap()
    {
        bool mycar = currentCar != null && Settings.Instance.HasCar(currentCar.name);
        if (mycar)
        {
            Settings.Instance.profile.CurrentCar = currentCar.name;
        }

        ScreenController.instance.PushScreen<MapScreen>();
    }

    /// <summary>
    /// Refreshes buttons and race presets when the screen becomes active again, so changes made
    /// elsewhere, such as money from the bank, show up.
    /// </summary>
    public override void Activate()
    {
        if (currentCar != null)
        {
            UpdateInfo();
            UpdatePresetList();
        }
    }

    /// <summary>
    /// Builds the car list for the class whose toggle is on, using every car that has a common or
    /// premium price. The list is only replaced when it differs, so an unchanged list is not reset.
    /// </summary>
    public void OnFilter()
    {
        var currentClass = carClasses.Find(a => a.toggle.value).carClass;
        var list = new List<CarList.CarData>();

            foreach (var car in InfoCarData.instance.carInfo)
            {
                if ((car.carClass == currentClass || currentClass == InfoCarData.CarClass.All) &&
                    (car.priceCommon > 0 || car.pricePremium > 0))
                {
                    list.Add(new CarList.CarData(car.id));
                }
            }

        // Removes the current cars from the new set. For example, old [A,B] and new [A,B] leave an
        // empty set with equal counts, so the list is kept; new [A,C] leaves {C}, so it is
        // replaced.
        var uniqueList = new HashSet<CarList.CarData>(list, new CarList.CarDataComparer());
        uniqueList.ExceptWith(carList.cars);

        if (list.Count == carList.cars.Count && uniqueList.Count == 0)
        {
            return;
        }

        carList.cars = list;
    }

    /// <summary>
    /// Polls for a new selection instead of using an event. Panels are rebuilt only once the car
    /// spot exists. After that, every frame sends the car name and both preset ids to the display.
    /// </summary>
    private void Update()
    {
        if (currentCar != carList.currentCar && carShower.carPlaceLeft)
        {
            currentCar = carList.currentCar;
            UpdateInfo();
            UpdatePresetList();
            UpdateColorList();
        }
        if (carShower != null && currentCar != null)
        {
            int presetId = currentCar.presetId;
            int racePresetId = currentCar.racePresetId;

            var carPresets = CarVisualSettings.LoadSettingsByCarName(currentCar.name);
            if (UseOnlySpecialStreetCars)
            {
                // In special-only mode a street preset that isn't Special is shown as the first
                // collected special preset, unless the car fell back to UseInRandom presets.
                if (!carPresets.GetPresetById(presetId).Special && specialStreetPresets.Count > 0 && !useRandomPresetInstedSpecial)
                    presetId = specialStreetPresets[0];
            }

            carShower.SetCarName(currentCar.name, presetId, racePresetId);
        }
    }

    /// <summary>
    /// Keeps the color selection in range; for example, with 4 presets a presetIdx of 7 becomes 3,
    /// and a negative value becomes 0.
    /// </summary>
    private void UpdateColorList()
    {
        if (currentCar != null)
        {
            CarVisualSettings preset = CarVisualSettings.LoadSettingsByCarName(currentCar.name);
            carColor.selected = Mathf.Clamp(currentCar.presetIdx, 0, preset.Presets.Count - 1);
        }
    }

    void SetBlueprintCountText(GameObject blueprintPanel, int collected, int required)
    {
        // Shows progress such as "3/10".
        blueprintPanel.GetComponentInChildren<UILabel>().text = collected + "/" + required;
    }

    /// <summary>
    /// Every flag defaults to false, so a call with no arguments hides every warning. Coming-soon
    /// labels appear only for multiplayer-only cars on a side the player can't reach. The
    /// championship variant replaces the plain one when the tutorial is passed and the car is the
    /// top prize. Short-circuit order keeps HasCurrentCar and isChampCar from running when
    /// currentCar may be null.
    /// </summary>
    void SelectWarningMessage(bool selectMultiplayerOnly = false, bool selectStreetTypeNeeded = false, bool hasCar = false, bool hasRace = false)
    {
        comingSoonChampLeft.SetActive(selectMultiplayerOnly && !hasCar && Championship.TutorPassed && !HasCurrentCar && isChampCar);
        comingSoonLeft.SetActive(selectMultiplayerOnly && !hasCar && !comingSoonChampLeft.activeSelf);
        comingSoonChampRight.SetActive(selectMultiplayerOnly && !hasRace && Championship.TutorPassed && HasCurrentCar && isChampCar);
        comingSoonRight.SetActive(selectMultiplayerOnly && !hasRace && !comingSoonChampRight.activeSelf);
        messageStreetTypeNeeded.SetActive(selectStreetTypeNeeded);
    }

    /// <summary>
    /// The same collected and required counts go to whichever panel is shown; with no arguments
    /// both panels are hidden.
    /// </summary>
    void SelectBlueprintPanel(bool selectStreet = false, bool selectRace = false, int collected = 0, int required = 0)
    {
        blueprintPanelStreet.SetActive(selectStreet);
        if (selectStreet)
        {
            SetBlueprintCountText(blueprintPanelStreet, collected, required);
        }
        blueprintPanelRace.SetActive(selectRace);
        if (selectRace)
        {
            SetBlueprintCountText(blueprintPanelRace, collected, required);
        }
    }

    /// <summary>
    /// Turns on only the street-side controls asked for. The price label reads currentCar, so
    /// selectBuy needs a selected car, and the black market button also needs its shop pin to be
    /// available.
    /// </summary>
    void SelectMainButtonStreet(bool selectBuy = false, bool selectBlackMarket = false, bool selectGet = false, bool selectRace = false)
    {
        buyButtonCommon.gameObject.SetActive(selectBuy);
        buyCommonGroup.SetActive(selectBuy);
        if (selectBuy)
        {
            var priceCommon = currentCar.info.priceCommon;
            buyCommonPriceLabel.text = Money.ToStringCommon(priceCommon, false);
        }
        blackMarketStreet.SetActive(selectBlackMarket && blackMarketStreet.GetComponent<MapPinShop>().isAvailable);
        blueprintGetStreet.SetActive(selectGet);
        raceButtonCommon.gameObject.SetActive(selectRace);
    }

    /// <summary>
    /// The race-side version of SelectMainButtonStreet, with an extra upgrade button; the same
    /// currentCar and shop pin rules apply.
    /// </summary>
    void SelectMainButtonRace(bool selectBuy = false, bool selectGet = false, bool selectUpgrade = false, bool selectBlackMarket = false, bool selectRace = false)
    {
        buyButtonPremium.gameObject.SetActive(selectBuy);
        buyPremiumGroup.SetActive(selectBuy);
        if (selectBuy)
        {
            var pricePremium = currentCar.info.pricePremium;
            buyPremiumPriceLabel.text = new Money(0, (float)pricePremium).ToStringPremium();
        }
        blueprintGetRace.SetActive(selectGet);
        blueprintUpgradeRace.SetActive(selectUpgrade);
        blackMarketRace.SetActive(selectBlackMarket && blackMarketRace.GetComponent<MapPinShop>().isAvailable);
        raceButtonPremium.gameObject.SetActive(selectRace);
    }

    /// <summary>
    /// Needs a non-null currentCar.
    /// </summary>
    private bool HasCurrentCar
    {
        get
        {
            return Settings.Instance.HasCar(currentCar.name);
        }
    }

    /// <summary>
    /// True only for an owned car whose saved upgrades include the race mod.
    /// </summary>
    private bool HasRaceModCurrentCar
    {
        get
        {
            return HasCurrentCar && Settings.Instance.GetMyCar(currentCar.name).Upgrades.RaceMod;
        }
    }

    /// <summary>
    /// Layout for cars sold for money. Left side: a buy button if the car isn't owned, a race
    /// button if the street version is owned, nothing once it is a race car. Right side: with all
    /// blueprints, an upgrade button for an owned car or a get button for an unowned one; without
    /// them, a premium buy button. For example, 10/10 blueprints and no car shows Get.
    /// </summary>
    void UpdateInfoCommonCars()
    {
        string carName = currentCar.name;
        int collected = CarBlueprints.GetBlueprintPartsCollected(carName);
        int required = CarBlueprints.GetBlueprintPartsRequired(carName);

        if (!HasCurrentCar)
        {
            SelectMainButtonStreet(true);
        }
        else if (!HasRaceModCurrentCar)
        {
            SelectMainButtonStreet(false, false, false, true);
        }
        else
        {
            SelectMainButtonStreet(false);
        }

        if (!HasRaceModCurrentCar)
        {
            if (collected >= required)
            {
                if (HasCurrentCar)
                {
                    SelectMainButtonRace(false, false, true);
                }
                else
                {
                    SelectMainButtonRace(false, true);
                }
            }
            else
            {
                SelectMainButtonRace(true);
            }
        }
        else
        {
            SelectMainButtonRace(false, false, false, false, true);
        }

        // The race blueprint panel stays visible until the race version is owned.
        bool blueprintsUIVisible = !HasRaceModCurrentCar;
        SelectBlueprintPanel(false, blueprintsUIVisible, collected, required);

        SelectWarningMessage();
    }

    /// <summary>
    /// Layout for blueprint-only cars, which have no money purchase. The street car is claimed when
    /// its blueprints are complete; otherwise the black market is offered. The race side appears
    /// only after owning the street car: an upgrade with complete blueprints, otherwise the black
    /// market. A street-type-needed warning shows while the car isn't owned.
    /// </summary>
    void UpdateInfoGotchaOnlyCars()
    {
        string carName = currentCar.name;
        int collected = CarBlueprints.GetBlueprintPartsCollected(carName);
        int required = CarBlueprints.GetBlueprintPartsRequired(carName);

        if (!HasCurrentCar)
        {
            if (collected >= required)
            {
                SelectMainButtonStreet(false, false, true);
            }
            else
            {
                SelectMainButtonStreet(false, true);
            }
        }
        else if (!HasRaceModCurrentCar)
        {
            SelectMainButtonStreet(false, false, false, true);
        }
        else
        {
            SelectMainButtonStreet(false);
        }

        if (HasCurrentCar)
        {
            if (!HasRaceModCurrentCar)
            {
                if (collected >= required)
                {
                    SelectMainButtonRace(false, false, true);
                }
                else
                {
                    SelectMainButtonRace(false, false, false, true);
                }
            }
            else
            {
                SelectMainButtonRace(false, false, false, false, true);
            }
        }
        else
        {
            SelectMainButtonRace();
        }

        if (!HasCurrentCar)
        {
            SelectBlueprintPanel(true, false, collected, required);
        }
        else if (!HasRaceModCurrentCar)
        {
            SelectBlueprintPanel(false, true, collected, required);
        }
        else
        {
            SelectBlueprintPanel();
        }

        if (!HasCurrentCar)
        {
            SelectWarningMessage(false, true);
        }
        else
        {
            SelectWarningMessage();
        }
    }

    /// <summary>
    /// Layout for multiplayer-only cars, which have no buy buttons. Complete blueprints allow a
    /// claim of the street car, or an upgrade if it is owned. Any side that can't be reached shows
    /// a coming-soon label. For example, an owned street car with 4/10 blueprints leaves the right
    /// side empty with a coming-soon label.
    /// </summary>
    void UpdateInfoMultiplayerOnlyCars()
    {
        string carName = currentCar.name;
        int collected = CarBlueprints.GetBlueprintPartsCollected(carName);
        int required = CarBlueprints.GetBlueprintPartsRequired(carName);

        bool hasCar = HasCurrentCar;
        bool raceCar = HasRaceModCurrentCar;
        bool blueprintSelected = false;
        bool blueprintSelectedRace = false;

        if (raceCar)
        {
            SelectMainButtonStreet();
        }
        else if (hasCar)
        {
            SelectMainButtonStreet(false, false, false, true);
        }
        else if (collected >= required)
        {
            blueprintSelected = true;
            SelectMainButtonStreet(false, false, true);
        }
        else
        {
            SelectMainButtonStreet();
        }

        if (raceCar)
        {
            SelectMainButtonRace(false, false, false, false, true);
        }
        else if (hasCar && collected >= required)
        {
            blueprintSelectedRace = true;
            SelectMainButtonRace(false, false, true);
        }
        else
        {
            SelectMainButtonRace();
        }

        SelectBlueprintPanel(blueprintSelected, blueprintSelectedRace, collected, required);

        // The left side counts as reachable when the car is owned or can be claimed now; the right
        // side when the race car is owned or the upgrade is offered.
        bool selectStreetCarEscpected = (hasCar || blueprintSelected);

        bool selectRaceCarExpected = (raceCar || blueprintSelectedRace);
        SelectWarningMessage(true, false, selectStreetCarEscpected, selectRaceCarExpected);
    }

    /// <summary>
    /// Shows or hides every panel for currentCar, choosing the layout by unlock flag; any other
    /// flag leaves the buttons as they were. It then sets the owned labels, rebuilds the street
    /// color toggles and fills both stat panels. With no car, everything is hidden.
    /// </summary>
    void UpdateInfo()
    {
        bool valid = currentCar != null;

        bool hasCar = valid && HasCurrentCar;
        bool hasStreetCar = hasCar && !HasRaceModCurrentCar;

        carColor.gameObject.SetActive(valid);
        if (valid)
        {
            if (currentCar.info.unlockFlag == InfoCarData.UnlockFlag.CommonUnlock)
            {
                UpdateInfoCommonCars();
            }
            else if (currentCar.info.unlockFlag == InfoCarData.UnlockFlag.UsingBlueprints)
            {
                UpdateInfoGotchaOnlyCars();
            }
            else if (currentCar.info.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly)
            {
                UpdateInfoMultiplayerOnlyCars();
            }

            if (ownedLabelCommon)
            {
                // The common label marks an owned street car and the premium label an owned race
                // car; hasStreetCar already implies hasCar.
                ownedLabelCommon.gameObject.SetActive(hasCar && hasStreetCar);
            }

            if (ownedLabelPremium)
            {
                ownedLabelPremium.gameObject.SetActive(hasCar && !hasStreetCar);
            }

            var carPresets = CarVisualSettings.LoadSettingsByCarName(currentCar.name);

            int realPresetIdx = 0;

            // Rebuilt for every car so the indexes line up with this car's toggles.
            specialStreetPresets.Clear();
            // In normal mode, toggle i shows preset i's main paint color. In special-only mode,
            // realPresetIdx walks forward to the next matching preset for each toggle and records
            // its id. Toggles left over are hidden.
            for (int i = 0; i < carColor.toggles.Count; i++)
            {
                UIToggle toggle = carColor.toggles[i];
                if (!UseOnlySpecialStreetCars && i < carPresets.Presets.Count && carPresets.Presets[realPresetIdx].PaintId != Settings.customPresetId)
                {
                    toggle.gameObject.SetActive(true);
                    toggle.GetComponent<AnimatedColor>().color = carPresets.GetCarPaintById(carPresets.Presets[i].PaintId).palette[0];
                }
                else
                {
                    if (UseOnlySpecialStreetCars)
                    {
                        useRandomPresetInstedSpecial = false;

                        // The search uses Special presets, or UseInRandom presets when the car has
                        // none; the flag records which one was used.
                        Func<CarVisualPreset, bool> seachFunc = p => p.Special;
                        if (carPresets.Presets.Find(p => p.Special) == null)
                        {
                            useRandomPresetInstedSpecial = true;
                            seachFunc = p => p.UseInRandom;
                        }
                        while (realPresetIdx < carPresets.Presets.Count && !seachFunc(carPresets.Presets[realPresetIdx]))
                            realPresetIdx++;

                        if (realPresetIdx < carPresets.Presets.Count && seachFunc(carPresets.Presets[realPresetIdx]))
                        {
                            toggle.gameObject.SetActive(true);
                            toggle.GetComponent<AnimatedColor>().color = carPresets.GetCarPaintById(carPresets.Presets[realPresetIdx].PaintId).palette[0];

                            specialStreetPresets.Add(carPresets.Presets[realPresetIdx].Id);
                            Debug.Log("Preset " + carPresets.Presets[realPresetIdx].Id + " has been added");
                            realPresetIdx++;
                        }
                        else
                        {
                            toggle.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        toggle.gameObject.SetActive(false);
                    }
                }
            }

            stockCarParams.SetCar(currentCar.name);
            raceCarParams.SetCar(currentCar.name);
            stockCarParams.gameObject.SetActive(true);
            raceCarParams.gameObject.SetActive(true);
        }
        else
        {
            SelectMainButtonRace();
            SelectMainButtonStreet();
            SelectBlueprintPanel();
            SelectWarningMessage();
        }
    }

    /// <summary>
    /// Hides the first five race toggles, then shows up to five RaceOnly presets in order, each
    /// with its paint color at full alpha. An owned street car also gets the custom preset as one
    /// more option, so an upgrade can keep its own paint. A racePresetId of 0 defaults to the first
    /// listed preset, and a preset not in the list selects -1.
    /// </summary>
    private void UpdatePresetList()
    {
        if (presets == null)
        {
            presets = new List<int>();
        }

        if (carList.currentCar == null)
        {
            return;
        }

        var carPresets = CarVisualSettings.LoadSettingsByCarName(carList.currentCar.name);

        presets.Clear();
        int toggleIdx = 0;
        for (int i = 0; i < 5; ++i)
        {
            carRacePreset.toggles[i].gameObject.SetActive(false);
        }
        foreach (var preset in carList.currentCar.paintData.Presets)
        {
            if (preset.RaceOnly)
            {
                presets.Add(preset.Id);

                UIToggle toggle = carRacePreset.toggles[toggleIdx++];
                toggle.GetComponent<AnimatedColor>().color = carPresets.GetCarPaintById(carPresets.GetPresetById(preset.Id).PaintId).palette[0];
                toggle.GetComponent<AnimatedColor>().color.a = 1;

                toggle.gameObject.SetActive(true);

                if (toggleIdx >= 5)
                {
                    break;
                }
            }
        }

        bool hasCar = HasCurrentCar;
        bool hasRaceModCar = HasRaceModCurrentCar;

        if (hasCar && !hasRaceModCar)
        {
            presets.Add(Settings.customPresetId);

            carRacePreset.toggles[toggleIdx].gameObject.SetActive(true);
            carRacePreset.toggles[toggleIdx].GetComponent<AnimatedColor>().color = carPresets.GetCarPaintById(carPresets.GetPresetById(Settings.customPresetId).PaintId).palette[0];
        }

        if (currentCar.racePresetId == 0)
            currentCar.racePresetId = presets[0];

        carRacePreset.selected = presets.FindIndex(0, presets.Count, p => p == currentCar.racePresetId);
    }

    /// <summary>
    /// Race purchases use the race preset chosen in the toggles, and street purchases use the
    /// street preset.
    /// </summary>
    private int GetPresetId(bool raceOnly)
    {
        if (raceOnly)
        {
            return carList.currentCar.racePresetId;
        }
        else
        {
            return carList.currentCar.presetId;
        }
    }

    /// <summary>
    /// In special-only mode a toggle index maps to a collected preset id, and an out-of-range index
    /// is ignored; otherwise the index goes to carList as a paint index.
    /// </summary>
    private void OnPaintSetChange()
    {
        if (UseOnlySpecialStreetCars)
        {
            if (carList.currentCar != null && carColor.selected < specialStreetPresets.Count)
            {
                carList.currentCar.presetId = specialStreetPresets[carColor.selected];
                Debug.Log("Selected Preset " + specialStreetPresets[carColor.selected]);
            }
        }
        else
            carList.SetPaintIdx(carColor.selected);
    }

    /// <summary>
    /// Ignores toggle indexes outside the current race preset list, including -1.
    /// </summary>
    private void OnPresetChange()
    {
        if (carList.currentCar != null && carRacePreset.selected >= 0 && carRacePreset.selected < presets.Count)
        {
            carList.currentCar.racePresetId = presets[carRacePreset.selected];
        }
    }

    /// <summary>
    /// An absent class gives -1.
    /// </summary>
    public void SelectCarClass(InfoCarData.CarClass carClass)
    {
        classFilter.selected = carClasses.FindIndex(a => a.carClass == carClass);
    }

    /// <summary>
    /// The numeric values are used as indexes into the active scene's camera controllers.
    /// </summary>
    public enum CameraType
    {
        Center = 0,
        Left = 1,
        Right = 2
    }

    /// <summary>
    /// Enables only the camera controller whose index equals camType in the active garage scene;
    /// for example, Right (2) turns on the third controller and turns off the rest.
    /// </summary>
    private void SetCamera(CameraType camType)
    {
        GarageInitializer garageInitializer = GarageInitializer.Instance;
        if (garageInitializer)
        {
            var sceneWithCameraControllers = garageInitializer.sceneData.Find(a => a.scene.activeSelf);
            if (sceneWithCameraControllers != null)
            {
                for (int i = 0; i < sceneWithCameraControllers.cameraControllers.Count; i++)
                {
                    sceneWithCameraControllers.cameraControllers[i].gameObject.SetActive(i == (int)camType);
                }
            }
        }
    }

    /// <summary>
    /// Ignored until a car model has been placed under the left car spot. Both sides check the left
    /// spot, then switch to that side's camera and open the car view.
    /// </summary>
    private void ShowCar(bool isLeft)
    {
        if (carShower.carPlaceLeft.GetAllChildren().Count == 0)
        {
            return;
        }

        SetCamera(isLeft ? CameraType.Left : CameraType.Right);
        ScreenController.instance.PushScreen<CarViewMenu>();
    }

    public void ShowLeftCar()
    {
        ShowCar(true);
    }

    public void ShowRightCar()
    {
        ShowCar(false);
    }
}
