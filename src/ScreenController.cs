/*
 * Keeps one instance of each UI screen prefab under this object and controls which are shown
 * through a stack of screens. Awake records which prefab names the active alternatives replace. It
 * then creates every listed screen at once, or, when lazyInitialization is set, waits for
 * GetScreenByName or GetScreen, which map a type to a prefab name through GarageUI_types. Start
 * runs Init at once or when loading finishes; Init selects the first screen and then preloads.
 * SelectScreen, PushScreen and PopScreen change screenStack, switch the affected screens'
 * activation and input, and raise onScreenStackChanged unless loading is in progress.
 */
#define USE_PLATFORM_FILTER
#define TVOS_INPUT_SUPPORT

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A second controller's Awake logs an error but still takes over instance, so the last one to wake
/// wins.
/// </summary>
public class ScreenController : MonoBehaviour
{
    /// <summary>
    /// Selects when an Alternative applies; None, and any value without a case in IsActive, depends
    /// only on the race event mode matching.
    /// </summary>
    public enum AlternativeEvent
    {
        None,
        Championship,
        SplitTv,
        SplitTablet,
        TvGarage,
        TabletGarage,
        Tricolor,
        FettyChamp,
    }

    /// <summary>
    /// ShowBank turns a member into its ToString name and stores it in BankScreen.Transition, so
    /// renaming a member changes the string the bank receives.
    /// </summary>
    public enum Transition2Bank
    {
        BlackMarketCrate,
        ChampionshipAddCar,
        CustomizationCustom,
        CustomizationDecals,
        CustomizationStock,
        CustomizationWheel,
        BluePrintBuyGarage,
        BluePrintBuyUpgrade,
        RefillGas,
        AddTank,
        StartTournament,
        GetKristi,
        EstafetaBuyCar,
        BuyTournamentFromBar,
        ShopUpgrade,
        ShopUnlock,
        ShopRaceMod,
        ShopCommon,
        FalseStartRelaunch,
        RestoreInterupted,
        AdditionalPrizeUnderground,
        InstallUpgrade,
        UpgradeShop,
        WorkshopTimerGold,
        ChampionshipBoosterOnResult,
        OnlineLadderRestart,
        RestartUndeground,
        RestartDaily,
        LadderRefresh,
        LadderBuyOne,
        LadderBuyPack,
        OfferUpgradeCarLikeBestCar,
        FettyChampCollectionAddCar,
        FettyChampNeedSpecificCar,
    };

    /// <summary>
    /// Serialized rule: if it is active at Awake, every name lookup for original is redirected to
    /// alternative.
    /// </summary>
    [System.Serializable]
    public class Alternative
    {
        public string original;
        public string alternative;
        public AlternativeEvent evt;
        public LevelsSequence.RaceEventMode eventMode;

        public bool IsActive(bool isGarage)
        {
            // Is true only when level data and its sequence both exist and the sequence mode
            // equals eventMode; the && chain stops early, so missing data gives false.
            bool canBeSpecialEvent = (Settings.Instance.levelData && Settings.Instance.levelData.levelsSequence && eventMode == Settings.Instance.levelData.levelsSequence.mode);

            switch (evt)
            {
                // Needs both a championship day and the matching race mode.
                case AlternativeEvent.Championship:
                    if (!Championship.IsChampionshipDay()) return false;
                    return canBeSpecialEvent;

                case AlternativeEvent.SplitTv:
                    return Settings.SplitScreen && Settings.TvVersion;

                case AlternativeEvent.SplitTablet:
                    return Settings.SplitScreen && !Settings.TvVersion;

                // Applies only on TV builds in the Garage scene; TabletGarage is the same check
                // for non-TV builds.
                case AlternativeEvent.TvGarage:
                    if (!Settings.TvVersion) return false;
                    return isGarage;

                case AlternativeEvent.TabletGarage:
                    if (Settings.TvVersion) return false;
                    return isGarage;
                // Tricolor alternatives are never active.
                case AlternativeEvent.Tricolor:
                    return false;
                case AlternativeEvent.FettyChamp:
                    return Championship.isFettyChamp;
            }

            return canBeSpecialEvent;
        }
    };

    /// <summary>
    /// Static prefab cache by name, shared by every controller and kept across scenes; Awake seeds
    /// it from linked_prefabs_screens and Resources_Load fills it.
    /// </summary>
    static Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
    /// <summary>
    /// Animators found the first time an optimized screen is toggled; later toggles reuse this
    /// array, so animators added after that are not switched.
    /// </summary>
    Dictionary<IScreen, Animator[]> _animators = new Dictionary<IScreen, Animator[]>();

    /// <summary>
    /// Type-to-prefab-name table used by GetScreen's lazy path and by GetName; a type missing here
    /// cannot be created by type.
    /// </summary>
    static Dictionary<System.Type, string> GarageUI_types = new Dictionary<System.Type, string>
    {
        {typeof(ShopMenu), "ShopListScreen2"},
        {typeof(BankScreen), "Bank"},
        {typeof(UndergroundScreen), "underground2"},
        {typeof(CarViewMenu), "CarViewScreen"},
        {typeof(UndergroundPrizeScreen), "underground_reward2"},
        {typeof(UndergroundBoosterScreen), "underground_booster"},
        {typeof(MenuTips), "MenuTips"},
        {typeof(GoToBank), "LackOfMoneyPopup"},
        {typeof(UpgradeShop), "upgrade_shop"},
        {typeof(UpgradeShopShow), "street_race_reward"},
        {typeof(UndergroundVsScreen), "underground_VS"},
        {typeof(CarListScreen), "CarList"},
        {typeof(RestoreFromInterupted), "Underground_interupted"},
        {typeof(UndergroundWinPopup), "Underground_win_Popup"},
        {typeof(GasPopup), "NotEnoughGasPopUp"},
        {typeof(CustomizationStockScreen), "Customisation_stock"},
        {typeof(CustomizationCustomScreen), "Customisation_custom"},
        {typeof(ProgressPopup), "InstallUpgrade"},
        {typeof(UpgradeScreen), "UpgradeScreen4"},
        {typeof(GetFreeGasPopup), "GetFreeGas"},
        {typeof(SaveDataConflictScreen), "SaveDataConflict"},
        {typeof(MsgBox), "WarningPopup"},
        {typeof(CongratDialog), "x2rate_Popup"},
        {typeof(SecondCarSelect), "relay_choose_car"},
        {typeof(PolicyUpdate), "Policy_Updated"},
        {typeof(CustomizationWheelsScreen), "Customisation_wheels"},
        {typeof(LadderInit), "Ladder"},
        {typeof(WorkshopScreen), "UpgradeWorkShop"},
        {typeof(BlackMarketRewardScreen), "black_market_reward"},
        {typeof(BlackMarketScreen), "black_market"},
        {typeof(LadderDailyRewardScreen), "Ladder_reward_Popup"},
        {typeof(LoadingMessage), "LoadingScreen2"},
        {typeof(HudParts), "HUD4"},
        {typeof(ResultScreen), "ResultScreen3"},
        {typeof(PauseScreen), "PauseInGame"},
        {typeof(FalseStartScreen), "FalseStartPopup"},
        {typeof(NewFameLevel), "NewFameLevel"},
        {typeof(OptionsScreen), "options_popup"},
        {typeof(RateUsPopup), "RateUsPopUp"},
        {typeof(MapScreen), "MapScreen_3dmap"},
        {typeof(GarageMenu), "GarageScreen"},
        {typeof(ChampionshipCollectPrizesScreen), "ChampionshipCollectPrisez2"},
        {typeof(ChampionshipPrizesScreen), "championship_prisez2"},
        {typeof(ChampionshipRulesScreen), "championship_rules"},
        {typeof(CustomizationDecalsScreen), "Customisation_decals"},
        {typeof(DecalSelestionScreen), "Customisation_decals_select"},
        {typeof(ChampionshipCarPopUP), "championship_rules_buy"},
        {typeof(ChampionshipAnnounceScreen), "championship_announcement"},
        {typeof(BlackMarketWinPopUp), "black_market_reward_win_popup"},
        {typeof(NewCarUpgradePopup), "AdditionalCarClass_PopUp"},
        {typeof(UpgradeCarLurePopup), "ActiveSalesStartPack"},
        {typeof(GetBonusScreen), "GetBonus"},
        {typeof(LocalMultiplayerSelectCarScreen), "LocalMultiplayer_selectCar_split"},
        {typeof(LocalMultiplayerResultScreen), "LocalMultiplayer_result_split"},
        {typeof(LocalMultiplayerMainScreen), "LocalMultiplayer_main"},
        {typeof(DailyQuestScreen), "DailyQuestScreen"},
        {typeof(GetRaceTypeCarScreen), "GetRaceTypeCar"},
        {typeof(LocalMultiplayerFinalResultScreen), "LocalMultiplayer_final_result"},
        {typeof(ConfirmSolutionScreen), "SolutionFromSupport"},
        {typeof(ChampionshipPersonalPrizeScreen), "Championship_prisez_PopUp"},
        {typeof(UndergroundAccessPopup), "UndergroundAccess_Popup"},

        {typeof(ATVSingleModeResultScreen), "ATV_single_result"},
        {typeof(ATVSplitModeResultScreen), "ATV_LocalMultiplayer_result_split"},
        {typeof(ATVFinalResultScreen), "ATV_localMultiplayer_final_result"},
        {typeof(ChampionshipTopWinnerScreen), "championship_instagram_popup"},
        {typeof(UndergroundTTVStageEndPopup), "TRICOLOR_Underground_win"},
        {typeof(GSDisconnectScreen), "TRICOLOR_disconect_popup"},
        {typeof(GSChangeAccountScreen), "TRICOLOR_changeAccount_popup"},
        {typeof(GSConnectionErrorScreen), "TRICOLOR_NoConnect_popup"},
        {typeof(GSOnScreenKeyboard), "TRICOLOR_keyboard"},
        {typeof(DialogBox), "TRICOLOR_WarningPopup"},

        {typeof(PlayerTicketProgressScreen), "FattyChamp1_ProgressTicketPlayer"},
        {typeof(PlayerTicketsPopup), "FettyChamp_PlayerTickets_Popup"},
        {typeof(FettyChampCollectionScreen), "FattyChamp1_Collections"},
        {typeof(FettyChampNeedCarScreen), "FattyChamp1_CarPopUp"},
        {typeof(FettyChampAnnouncementScreen), "FattyChamp1_announcement"},
        {typeof(FettyChampWinnerScreen), "FattyChamp1_WinChampionship"},
    };

    public static ScreenController instance { get; protected set; }

    /// <summary>
    /// These prefabs are put in the static cache at Awake, so Resources_Load returns them without
    /// loading.
    /// </summary>
    public List<GameObject> linked_prefabs_screens = new List<GameObject>();
    /// <summary>
    /// Prefab names created in Awake unless lazyInitialization is set.
    /// </summary>
    public List<string> screensByName = new List<string>();
    public List<ScreenController.Alternative> alternatives = new List<ScreenController.Alternative>();
    public UIRoot firstScreen = null;
    public bool isHud = false;
    /// <summary>
    /// While loading, screens are built at Start with their cameras off, and the cameras come on
    /// when loading ends.
    /// </summary>
    public bool createButHide = false;
    /// <summary>
    /// Cameras turned off by CreateScreen while deactivateCameraOnCreate is set; ActivateCameras
    /// turns them back on.
    /// </summary>
    private List<Camera> listToActivate = new List<Camera>();

    /// <summary>
    /// Names whose Preload runs in WarmUp; in lazy mode looking them up also creates them.
    /// </summary>
    [SerializeField]
    List<string> _preloadList = null;

    public List<EventDelegate> onScreenStackChanged = new List<EventDelegate>();

    /// <summary>
    /// The three indices hold the same instances: by creation order for SelectScreen, by exact
    /// runtime type for GetScreen, and by prefab name for name lookups. A second screen of the same
    /// type replaces the type entry but stays in the list.
    /// </summary>
    List<IScreen> loadedScreensList = new List<IScreen>();
    Dictionary<System.Type, IScreen> loadedScreens = new Dictionary<System.Type, IScreen>();
    Dictionary<string, IScreen> loadedScreensByName = new Dictionary<string, IScreen>();
    /// <summary>
    /// Navigation stack with the top at the end. The same instance can appear more than once,
    /// because PushScreen does not check for it.
    /// </summary>
    List<IScreen> screenStack;

    bool deactivateCameraOnCreate;
    public bool lazyInitialization = false;
    public bool doGC = false;
    public bool doResourcesUnload = false;

    /// <summary>
    /// Maps an original prefab name to its substitute; it is filled once in Awake and consulted by
    /// every name lookup.
    /// </summary>
    Dictionary<string, string> alters_dict;

    /// <summary>
    /// Builds a new list on each call of stack entries whose own active flag is set; the state of
    /// parent objects is ignored.
    /// </summary>
    public List<IScreen> visibleScreens
    {
        get
        {
            List<IScreen> newlist = new List<IScreen>();
            foreach (IScreen scr in screenStack)
            {
                if (scr.gameObject.activeSelf)
                    newlist.Add(scr);
            }
            return newlist;
        }
    }

    public int stackScreenCount { get { return screenStack.Count; } }
    public string currentScreen { get { return (current != null) ? current.name : string.Empty; } }
    public string previousScreen { get { return (previous != null) ? previous.name : string.Empty; } }
    /// <summary>
    /// For a stack [A, B, C], current is C and previous is B; with fewer entries these return null
    /// and the name properties return an empty string.
    /// </summary>
    public IScreen current { get { return (stackScreenCount > 0) ? screenStack[stackScreenCount - 1] : null; } }
    public IScreen previous { get { return (stackScreenCount > 1) ? screenStack[stackScreenCount - 2] : null; } }

    void Awake()
    {
        if (instance)
            Debug.LogError("ScreenController is overwritten!");

        instance = this;

        screenStack = new List<IScreen>();
        alters_dict = new Dictionary<string, string>();

        foreach (var obj in linked_prefabs_screens)
        {
            loaded[obj.name] = obj;
        }

        // Garage conditions are checked once, against the scene that is active at Awake.
        bool isGarage = (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Garage");
        // When two active alternatives share an original, the later one in the list wins.
        foreach (var alt in alternatives)
        {
            if (alt.IsActive(isGarage))
                alters_dict[alt.original] = alt.alternative;
        }

        if (!lazyInitialization)
            ProcessScreens(screensByName, alters_dict);

        gameObject.AddComponent<FontFilterWarmUp>();
    }

    /// <summary>
    /// Sends OnLoseFocus at the end of the frame to the screen covered by the last push; only the
    /// most recent one is kept, so after two pushes in one frame only the second covered screen is
    /// told.
    /// </summary>
    void LateUpdate()
    {
        if (focusLoosed)
        {
            focusLoosed.OnLoseFocus();
            focusLoosed = null;
        }
    }

    /// <summary>
    /// Writes C# initializer text for the screens among objs to a file named after this object.
    /// </summary>
    void PrintScreens(List<GameObject> objs)
    {
        System.Text.StringBuilder sb_type = new System.Text.StringBuilder();
        System.Text.StringBuilder sb_name = new System.Text.StringBuilder();
        // Square brackets are written because braces in a String.Format pattern would be read as
        // format items; they become braces just before writing, so a bracket inside a name would
        // change too.
        sb_type.Append(System.String.Format("static Dictionary<System.Type, string> {0}_types = new Dictionary<System.Type, string> [\n", name));
        sb_name.Append(System.String.Format("static List<string> {0}_names = [\n", name));
        foreach (var prefab in objs)
        {
            var screen = prefab.GetComponent<IScreen>();
            if (screen)
            {
                sb_name.Append(System.String.Format("    \"{0}\",\n", screen.name));
                // GetType gives the runtime type, so plain IScreen instances go into the name list
                // only.
                if (screen.GetType() != typeof(IScreen))
                {
                    sb_type.Append(System.String.Format("    [ typeof({0}), \"{1}\" ],\n", screen.GetType().ToString(), screen.name));
                }
            }
        }
        sb_name.Append("};\n");
        sb_type.Append("};\n");

        // Creates or truncates the file in the working directory and writes it with code page
        // 1251.
        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.File.Open(name + "_screens.txt", System.IO.FileMode.Create), System.Text.Encoding.GetEncoding(1251)))
        {
            sw.Write(sb_type.ToString().Replace('[', '{').Replace(']', '}'));
            sw.Write(sb_name.ToString().Replace('[', '{').Replace(']', '}'));
        }
    }

    /// <summary>
    /// Creates the screens in list order, using the substitute name when an alternative applies.
    /// </summary>
    void ProcessScreens(List<string> screens, Dictionary<string, string> alters_dict)
    {
        foreach (var name in screens)
        {
            var n = name;

            string altname;
            if (alters_dict.TryGetValue(name, out altname))
                n = altname;
            InitScreen(Resources_Load(n));

            // On low-memory devices, the optional GC and asset unload run after each screen, which
            // spreads the cost over the loop.
            if (Settings.LowMemDevice)
            {
                if (doGC)
                    System.GC.Collect();
                if (doResourcesUnload)
                    Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// A failed load caches null as well, so a missing name is not loaded again and keeps returning
    /// null.
    /// </summary>
    public static GameObject Resources_Load(string name)
    {
        GameObject proto;
        if (loaded.TryGetValue(name, out proto))
            return proto;

        proto = ResourcesLoader.Load(name) as GameObject;
        loaded[name] = proto;
        return proto;
    }

    /// <summary>
    /// Rejects prefabs without an IScreen component and logs their name.
    /// </summary>
    void InitScreen(GameObject proto)
    {
        var screen = proto.GetComponent<IScreen>();
        if (screen == null)
        {
            Debug.LogError("Error, wrong type of screen! " + proto.name);
            return;
        }

        CreateScreen(proto);
    }

    /// <summary>
    /// Reuses an existing instance only when the name has an alternative; a plain name always gets
    /// a new copy. GetScreenByName and GetScreen check their indices before calling this.
    /// </summary>
    IScreen FindOrCreateScreen(string protoName)
    {
        string altname;
        if (alters_dict.TryGetValue(protoName, out altname))
        {
            protoName = altname;

            IScreen screen = null;
            if (loadedScreensByName.TryGetValue(altname, out screen))
                return screen;
        }
        return CreateScreen(Resources_Load(protoName));
    }

    /// <summary>
    /// Instantiates the prefab, adds it to all three indices, hides it and attaches input
    /// components. Sound is disabled during setup and afterwards set from the sound setting, not
    /// restored to its earlier value.
    /// </summary>
    IScreen CreateScreen(GameObject proto)
    {
        if (proto == null)
            return null;

        PlaySound2.disableSound = true;

        IScreen screen = ((GameObject)Instantiate(proto)).GetComponent<IScreen>();
        // Renaming to the prefab name removes the suffix Instantiate adds, so name lookups and
        // PopScreen comparisons match prefab names.
        screen.name = proto.name;
        screen.transform.parent = gameObject.transform;
        // Each new screen sits 100 units further along local z; the third one created is at z =
        // 300. z is never reset.
        z += 100;
        screen.transform.localPosition = new Vector3(0f, 0f, z);
        screen.transform.localRotation = Quaternion.identity;
        loadedScreens[screen.GetType()] = screen;
        loadedScreensByName[screen.name] = screen;
        loadedScreensList.Add(screen);

        UpdatePlatformFilterComponents(screen);

        // New screens start hidden, and SetActive also calls Deactivate on them.
        SetActive(screen, false);

        // Only the first child is checked for a Camera.
        if (deactivateCameraOnCreate)
        {
            Transform childCamera = screen.transform.GetChild(0);
            if (childCamera)
            {
                Camera cam = childCamera.GetComponent<Camera>();
                if (cam)
                {
                    listToActivate.Add(cam);
                    cam.enabled = false;
                }
            }
        }

        // On TV builds each screen gets its own input controller for all joysticks; the mediator
        // is built in its init callback.
        if (Settings.TvVersion)
        {
            var input = screen.gameObject.AddComponent<TvOSInputController>();
            input.joystickType = Joystick.JoysicId.All;
            input.initHandler += () =>
            {
                TvOSInputScreenMediatorFactory.CreateMediatorForScreen(screen, input);
            };
        }

        // ScreenInput is what SetScreenInputAccept and the push and pop methods switch through
        // screen.input.
        screen.gameObject.AddComponent<ScreenInput>();

        PlaySound2.disableSound = !Settings.Instance.soundEnabled;
        return screen;
    }

    float z = 0;

    private Camera currentCamera;
    private Camera prevCamera;
    private IScreen focusLoosed;

    /// <summary>
    /// Includes inactive children, so filters in hidden parts of a screen are updated too.
    /// </summary>
    public static void UpdatePlatformFilterComponents(IScreen screen)
    {
        PlatformFilter[] pf = screen.GetComponentsInChildren<PlatformFilter>(true);
        foreach (var p in pf)
        {
            p.UpdateState();
        }
    }

    /// <summary>
    /// Clears instance only if it still points here, so a newer controller's registration survives.
    /// The static prefab cache is left as it is.
    /// </summary>
    void OnDestroy()
    {
        TutorialBase.ClearScreensCache();
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i));
        }

        if (instance == this)
            instance = null;
    }

    #region WarmUp
    /// <summary>
    /// Unresolved names are skipped. In lazy mode the lookup creates the screen, or logs an error
    /// when the prefab is missing.
    /// </summary>
    void WarmUp()
    {
        foreach (var screenName in _preloadList)
        {
            IScreen screen = GetScreenByName(screenName);
            if (screen != null)
                screen.Preload();
        }
    }
    #endregion

    /// <summary>
    /// Optimized screens keep their GameObject active once shown and are hidden by switching off
    /// their camera, UICamera and animators, so activeSelf checks elsewhere still see them as
    /// active. Other screens switch their GameObject through NGUI. Activate or Deactivate is called
    /// afterwards in either case.
    /// </summary>
    void SetActive(IScreen scr, bool active)
    {
        if (scr != null && scr.Optimize)
        {
            if (active)
                scr.gameObject.SetActive(true);

            // Only the first Camera and UICamera in the hierarchy are switched.
            Camera cam = scr.GetComponentInChildren<Camera>();
            if (cam)
                cam.enabled = active;

            UICamera ui_cam = scr.GetComponentInChildren<UICamera>();
            if (ui_cam)
                ui_cam.enabled = active;

            Animator[] animators = null;
            if (!_animators.TryGetValue(scr, out animators))
            {
                animators = scr.GetComponentsInChildren<Animator>();
                _animators.Add(scr, animators);
            }

            foreach (Animator animator in animators)
                animator.enabled = active;
        }
        else
        {
            NGUITools.SetActive(scr.gameObject, active);
        }

        if (scr != null)
        {
            if (active)
                scr.Activate();
            else
                scr.Deactivate();
        }

        // currentCamera follows the most recently activated screen; deactivation does not clear
        // it.
        if (scr != null)
        {
            if (active)
                currentCamera = scr.GetComponentInChildren<Camera>();
        }
    }

    /// <summary>
    /// If no loading is in progress, Init runs now. With createButHide, Init runs now with cameras
    /// off and ActivateCameras runs when loading ends; otherwise Init waits for loading to end.
    /// </summary>
    void Start()
    {
        if (LoadingScreen.loadingInProgress)
        {
            if (createButHide)
            {
                LoadingScreen.onLoadFinish += new LoadingScreen.OnLoadFinish(ActivateCameras);
                // Set before Init so that screens created lazily from here on get their camera
                // turned off; screens created in Awake are not affected.
                deactivateCameraOnCreate = true;
                Init();
            }
            else
                LoadingScreen.onLoadFinish += new LoadingScreen.OnLoadFinish(Init);
        }
        else
        {
            Init();
        }
    }

    /// <summary>
    /// A HUD controller always starts on HUD4; otherwise it starts on firstScreen if one is set.
    /// WarmUp runs after that first selection.
    /// </summary>
    void Init()
    {
        if (isHud)
            SelectScreen("HUD4");
        else if (firstScreen)
            SelectScreen(firstScreen.name);

        WarmUp();
    }

    /// <summary>
    /// Stops turning off cameras for new screens, turns the collected cameras back on, and raises
    /// the stack event that was held back during loading.
    /// </summary>
    void ActivateCameras()
    {
        deactivateCameraOnCreate = false;
        for (int i = 0; i < listToActivate.Count; i++)
            listToActivate[i].enabled = true;
        listToActivate.Clear();
        EventDelegate.Execute(onScreenStackChanged);
    }

    /// <summary>
    /// Alternatives are applied first, so asking for an original name returns its substitute. With
    /// checkLazy false, or in eager mode, an unknown name returns null without logging.
    /// </summary>
    public IScreen GetScreenByName(string screenName, bool checkLazy = true)
    {
        string altname;
        if (alters_dict.TryGetValue(screenName, out altname))
            screenName = altname;

        IScreen scr = null;
        if (!this.loadedScreensByName.TryGetValue(screenName, out scr))
        {
            if (lazyInitialization && checkLazy)
            {
                scr = FindOrCreateScreen(screenName);
                if (scr == null)
                    Debug.LogError("Can't find screen with name " + screenName);
            }
        }

        return scr;
    }

    /// <summary>
    /// The cast throws InvalidCastException when the named screen is not a T.
    /// </summary>
    public T GetScreenByName<T>(string screenName, bool checkLazy = true) where T : IScreen
    {
        return (T)GetScreenByName(screenName, checkLazy);
    }

    /// <summary>
    /// Looks up by exact runtime type, so an instance of a subclass does not satisfy a request for
    /// its base type. Lazy creation goes through GarageUI_types and then through the alternatives.
    /// </summary>
    public T GetScreen<T>(bool checkLazy = true) where T : IScreen
    {
        IScreen screen = null;
        if (!loadedScreens.TryGetValue(typeof(T), out screen))
        {
            if (lazyInitialization && checkLazy)
            {
                string screenName;
                if (GarageUI_types.TryGetValue(typeof(T), out screenName))
                    screen = FindOrCreateScreen(screenName);
                else
                    Debug.LogError("Can't find screen with type " + typeof(T).ToString());
            }
        }

        return (T)screen;
    }

    /// <summary>
    /// checkLazy false means a query never creates a screen.
    /// </summary>
    public bool ScreenIsActive(string screenName)
    {
        IScreen scr = this.GetScreenByName(screenName, false);

        return scr != null && scr.gameObject.activeSelf;
    }

    public bool ScreenIsActive<T>() where T : IScreen
    {
        T scr = this.GetScreen<T>(false);
        return scr != null ? scr.gameObject.activeSelf : false;
    }

    /// <summary>
    /// Replaces the whole stack with one screen and hides every other created screen, including
    /// ones not on the stack. No OnPush, OnPop or focus callbacks are sent, and nothing happens
    /// when the name resolves to null.
    /// </summary>
    public void SelectScreen(string screenName)
    {
        var screen = this.GetScreenByName(screenName, true);

        if (screen)
        {
            screenStack.Clear();
            screenStack.Add(screen);

            // count is read once, so the loop covers only screens that exist when it starts.
            int count = loadedScreensList.Count;
            for (int i = 0; i != count; ++i)
            {
                var s = loadedScreensList[i];
                SetActive(s, s == screen);
            }

            if (!LoadingScreen.loadingInProgress)
                EventDelegate.Execute(onScreenStackChanged);
        }
    }

    #region PushScreen
    public IScreen PushScreen(string screenName, bool hideOtherScreens = true, bool disableInput = true)
    {
        return this.PushScreen(this.GetScreenByName(screenName), hideOtherScreens, disableInput);
    }

    /// <summary>
    /// The old top is queued for OnLoseFocus. When hideOtherScreens is set, active screens below
    /// get OnDeactivate and are hidden. When disableInput is set, their input is blocked. The new
    /// screen is then shown, given input and sent OnPush.
    /// </summary>
    public IScreen PushScreen(IScreen screen, bool hideOtherScreens = true, bool disableInput = true)
    {
        if (screen)
        {
            // The copy is taken before the add, so the loops only touch screens beneath. If the
            // pushed screen is already lower in the stack, it may be hidden here and then shown
            // again.
            var additionalScreenList = new List<IScreen>(screenStack);
            IScreen lastScreen = MicroLinq.Last<IScreen>(additionalScreenList);
            if (lastScreen != null)
                focusLoosed = lastScreen;

            if (hideOtherScreens)
            {
                foreach (var s in additionalScreenList)
                {
                    if (s.gameObject.activeSelf)
                    {
                        s.OnDeactivate();
                        SetActive(s, false);
                    }
                }
            }

            // Input is blocked even when other screens stay visible, so a popup leaves the screens
            // under it shown but unresponsive.
            if (disableInput)
                additionalScreenList.ForEach((scr) => SetScreenInputAccept(scr, false));

            screenStack.Add(screen);
            SetActive(screen, true);
            SetScreenInputAccept(screen, true);

            screen.OnPush();

            if (!LoadingScreen.loadingInProgress)
                EventDelegate.Execute(onScreenStackChanged);
        }

        return screen;
    }

    /// <summary>
    /// Popups keep the screens below visible but still block their input.
    /// </summary>
    public IScreen PushPopup(string screenName)
    {
        return this.PushScreen(screenName, false);
    }

    public IScreen PushPopup(IScreen screen)
    {
        return this.PushScreen(screen, false);
    }

    public T PushPopup<T>() where T : IScreen
    {
        return this.PushScreen<T>(false);
    }

    /// <summary>
    /// Returns null when the type cannot be resolved; otherwise it fetches T from the pushed
    /// screen's object.
    /// </summary>
    public T PushScreen<T>(bool hideOtherScreens = true, bool disableInput = true) where T : IScreen
    {
        var screen = this.GetScreen<T>();
        if (screen == null)
            return null;

        this.PushScreen(screen, hideOtherScreens, disableInput);
        return screen.GetComponent<T>();
    }
    #endregion

    #region Pop
    /// <summary>
    /// Starts depth entries below the top, finds the first entry whose name differs from the top's,
    /// and pops to that name. For [A, B, C] with depth 1, i starts at 1, B differs from C, and the
    /// stack becomes [A, B]. Copies of the top's name are skipped; if none differs, nothing is
    /// popped.
    /// </summary>
    public void PopScreen(int depth = 1)
    {
        // A depth equal to the stack size leaves i at -1, so nothing is popped.
        depth = Mathf.Clamp(depth, 1, screenStack.Count);

        int i = screenStack.Count - 1;
        var name = screenStack[i].name;
        i -= depth;
        for (; i >= 0; i--)
        {
            if (screenStack[i].name != name)
            {
                PopScreen(screenStack[i].name);
                break;
            }
        }
    }

    /// <summary>
    /// Removes entries from the top until one named toScreen is on top, and empties the stack if
    /// none matches. Only the first removed screen gets OnLoseFocus, and only if it is active;
    /// every active removed screen gets OnDeactivate.
    /// </summary>
    public void PopScreen(string toScreen)
    {
        var list = new List<IScreen>();
        bool firstPop = true;
        while (screenStack.Count > 0 && screenStack[screenStack.Count - 1].name != toScreen)
        {
            int i = screenStack.Count - 1;
            IScreen last = screenStack[i];
            screenStack.RemoveAt(i);
            list.Add(last);
            if (last.gameObject.activeSelf)
            {
                if (firstPop)
                    last.OnLoseFocus();
                last.OnDeactivate();
            }
            firstPop = false;
            SetActive(last, false);
        }
        // The new top is shown again even if it was never hidden, which calls its Activate a
        // second time.
        if (MicroLinq.Last<IScreen>(screenStack))
        {
            SetActive(MicroLinq.Last<IScreen>(screenStack), true);
            SetScreenInputAccept(MicroLinq.Last<IScreen>(screenStack), true);
        }

        // OnPop runs after the stack has settled, in removal order, top first.
        list.ForEach(handle => handle.OnPop());

        if (!LoadingScreen.loadingInProgress)
            EventDelegate.Execute(onScreenStackChanged);
    }

    /// <summary>
    /// Creates the screen if needed just to read its name; popping to a screen that is not on the
    /// stack empties the stack.
    /// </summary>
    public void PopScreenTo<T>() where T : IScreen
    {
        PopScreen(GetScreen<T>(true).name);
    }

    /// <summary>
    /// Removes only the lowest entry with that name and hides it. No screen callbacks or stack
    /// event are sent, and the new top is not shown again.
    /// </summary>
    public void RemoveScreenFromStack(string screenName)
    {
        int idx = screenStack.FindIndex((a) => a.name == screenName);
        if (idx >= 0)
        {
            SetActive(screenStack[idx], false);
            screenStack.RemoveAt(idx);
        }
    }

    public void RemoveScreenFromStack<T>() where T : IScreen
    {
        RemoveScreenFromStack(GetScreen<T>(true).name);
    }

    /// <summary>
    /// Matches by component, so any stacked screen carrying a T counts, subclasses included; no
    /// screen is created.
    /// </summary>
    public bool ScreenInStack<T>() where T : IScreen
    {
        return screenStack.Find((scr) => scr.GetComponent<T>() != null) != null;
    }
    #endregion

    /// <summary>
    /// The as-cast test accepts subclasses of T and is false on an empty stack.
    /// </summary>
    public bool IsTop<T>() where T : IScreen
    {
        return current as T != null;
    }

    /// <summary>
    /// Switching each stacked screen's root UIPanel off and on runs its disable and enable handling
    /// again; screens without one are skipped.
    /// </summary>
    public void Reset()
    {
        foreach (var screen in screenStack)
        {
            UIPanel panel = screen.GetComponent<UIPanel>();
            if (panel)
            {
                panel.enabled = false;
                panel.enabled = true;
            }
        }
    }

    #region Input
    /// <summary>
    /// Blocks touches without disabling components: it moves each BoxCollider's centre up by the
    /// offset and clears the UIInputEnable flags. Moving the centre back restores input.
    /// </summary>
    public class ScreenInput : MonoBehaviour
    {
        private static Vector3 offset = new Vector3(0, 100000, 0);
        private List<BoxCollider> _colliders;
        /// <summary>
        /// Collected once on first use, inactive children included; colliders added later are not
        /// affected by UpdateInput.
        /// </summary>
        public List<BoxCollider> colliders
        {
            get
            {
                if (_colliders == null)
                {
                    _colliders = new List<BoxCollider>(GetComponentsInChildren<BoxCollider>(true));
                }
                return _colliders;
            }
        }
        private List<UIInputEnable> _uiInputAnbleList = null;
        public List<UIInputEnable> uiInputEnableList
        {
            get
            {
                if (_uiInputAnbleList == null)
                {
                    _uiInputAnbleList = new List<UIInputEnable>(GetComponentsInChildren<UIInputEnable>(true));
                }
                return _uiInputAnbleList;
            }
        }

        bool _inputAccept = true;
        public bool inputAccept 
        {
            get { return _inputAccept; }
            set
            {
                _inputAccept = value;
                UpdateInput();
            }
        }

        /// <summary>
        /// Applies the flag once the component starts; with the default true this moves back any
        /// colliders that were already shifted.
        /// </summary>
        void Start()
        {
            UpdateInput();
        }

        public void UpdateInput()
        {
            foreach (var c in colliders)
            {
                SetColliderInput(c, _inputAccept);
            }

            foreach (var e in uiInputEnableList)
            {
                e.enableInput = _inputAccept;
            }
        }

        /// <summary>
        /// Half the offset is the threshold, which makes repeated calls harmless. A centre at y 10
        /// moves to 100010 when disabled; disabling again sees 100010, above 50000, and leaves it;
        /// enabling returns it to 10. A centre already above 50000 counts as disabled.
        /// </summary>
        public static void SetColliderInput(BoxCollider collider, bool state)
        {
            if (collider == null)
                return;

            Vector3 criterion = offset / 2;                      
            if (state && collider.center.y > criterion.y)
            {
                collider.center -= offset;                
            }
            else if (!state && collider.center.y < criterion.y)
            {               
                collider.center += offset;
            }
        }

        /// <summary>
        /// Returns true while the centre is below 50000, which means input is allowed.
        /// </summary>
        public static bool GetColliderInput(BoxCollider collider)
        {
            Vector3 criterion = offset / 2;
            return collider.center.y < criterion.y;
        }

        /// <summary>
        /// Also requires the collider to be enabled; null counts as no input.
        /// </summary>
        public static bool CheckColliderInput(BoxCollider collider)
        {
            return collider != null && collider.enabled && GetColliderInput(collider);
        }

        /// <summary>
        /// Searches the hierarchy on each call and leaves any ScreenInput flag unchanged, so a
        /// later UpdateInput on the same screen overwrites this state.
        /// </summary>
        public static void SetInput(GameObject target, bool state)
        {
            foreach (var c in target.GetComponentsInChildren<BoxCollider>(true))
            {
                SetColliderInput(c, state);
            }

            foreach (var e in target.GetComponentsInChildren<UIInputEnable>(true))
            {
                e.enableInput = state;
            }
        }

        /// <summary>
        /// Changes only the button's own object, not its children.
        /// </summary>
        public static void SetButtonInput(UIButton button, bool state)
        {
            SetColliderInput(button.GetComponent<BoxCollider>(), state);

            var components = button.GetComponents<UIInputEnable>();
            if (components != null && components.Length > 0)
                foreach(var c in components)
                    c.enableInput = state;
        }

        /// <summary>
        /// Returns true only if the object is active, its own collider (if any) is enabled and not
        /// shifted, its UIButton (if any) is active and enabled, and every UIInputEnable on it
        /// allows input.
        /// </summary>
        public static bool GetInput(GameObject target)
        {
            if (!target.activeSelf || !target.activeInHierarchy)
                return false;

            var col = target.GetComponent<BoxCollider>();
            if (col != null && !CheckColliderInput(col))
                return false;

            var button = target.GetComponent<UIButton>();
            if (button && !button.isActiveAndEnabled)
                return false;
            
            var components = target.GetComponents<UIInputEnable>();
            if (components != null && components.Length > 0)
                foreach (var c in components)
                    if (!c.enableInput)
                        return false;

            return true;
        }
    }

    public void SetScreenInputAccept(IScreen screen, bool inputAccept)
    {
        screen.input.inputAccept = inputAccept;
    }
    #endregion

    #region Bank...
    public void ShowBank(Transition2Bank transition, Money price)
    {
        ShowBank(transition.ToString(), price);
    }

    /// <summary>
    /// With a price, premium is chosen only when the price needs premium the fund lacks: a price of
    /// 5 premium against 3 held gives Premium, otherwise Common. The GoToBank popup is then shown
    /// instead of the bank. A null price opens the bank directly in premium.
    /// </summary>
    public void ShowBank(string transition, Money price)
    {
        var bank = this.GetScreen<BankScreen>();

        if (price != null)
        {
            var totalMoney = Settings.Instance.fund;

            if (price.premium > 0 && totalMoney.premium < price.premium)
                bank.moneyType = Money.Type.Premium;
            else
                bank.moneyType = Money.Type.Common;

            BankScreen.Transition = transition;
            this.PushPopup<GoToBank>();
        }
        else
        {
            ShowBank(transition, Money.Type.Premium);
        }
    }

    public void ShowBank(Transition2Bank transition, Money.Type type = Money.Type.Premium)
    {
        ShowBank(transition.ToString(), type);
    }

    /// <summary>
    /// If the bank is already on top, only its transition and money type change. Otherwise any
    /// lower copy is removed first so it appears once, then it is pushed as a popup.
    /// </summary>
    public void ShowBank(string transition, Money.Type type = Money.Type.Premium)
    {
        var bank = this.GetScreen<BankScreen>();

        BankScreen.Transition = transition;
        bank.moneyType = type;

        if (current != bank)
        {
            RemoveScreenFromStack(bank.name);
            this.PushPopup<BankScreen>();
        }
    }
    #endregion

    /// <summary>
    /// Deactivates the GameObjects directly, without SetActive, so no Deactivate calls or
    /// optimized-screen handling happen and the stack is left unchanged.
    /// </summary>
    public void HideAllScreens()
    {
        screenStack.ForEach(screen => screen.gameObject.SetActive(false));
    }

    /// <summary>
    /// Returns null for types missing from GarageUI_types; alternatives are not applied.
    /// </summary>
    public static string GetName<T>() where T : IScreen
    {
        string screenName = null;
        GarageUI_types.TryGetValue(typeof(T), out screenName);
        return screenName;
    }
}
