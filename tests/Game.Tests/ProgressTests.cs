/*
 * Exercises the game's progress features (daily quests, achievements, the map with its story and
 * daily races, the car shop, the championship screens and the underground tournament) by building
 * scene objects and screen prototypes in code. Each test drives them through a screen controller,
 * button presses and stepped frames, then asserts on the profile, the fund and the widgets. Each
 * test gets a fresh temporary data folder and cleared statics in the constructor. Dispose destroys
 * every object the test made, plus clones the game made, and resets static and reflection-held
 * state so that the next test starts clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static ScenePart;

/// <summary>
/// xUnit builds a new instance for every test and disposes it afterwards, so the fields below only
/// ever hold one test's objects.
/// </summary>
public class ProgressTests : IDisposable
{
    // Screen prototypes sit under an inactive holder, as prefabs do: they wake only when copied.
    readonly GameObject prefabs = new GameObject("ProgressTestsPrefabs");
    /// <summary>
    /// Root objects that Make created without a parent. Dispose destroys each one, and their
    /// children go with them; objects made under a parent are not listed here.
    /// </summary>
    readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// Set by Controller() and null in tests that never call it. Unity's bool conversion in Dispose
    /// treats null and destroyed objects alike.
    /// </summary>
    ScreenController controller;

    public ProgressTests()
    {
        // Each test gets its own new temp directory through this variable, so the profile, fund
        // and cars it reads start empty.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        // Drops a Settings object a previous run may have left behind, so the test's first
        // Settings.Instance does not reach that object and its profile.
        DropSettings();
        // Must be inactive before Prefab, Pin or HandFame parent anything under it, because
        // components added under an inactive parent do not run Awake until they are activated.
        prefabs.SetActive(false);
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
        // Also run in Dispose; calling it here as well guards against statics left changed by code
        // that ran before this test.
        ResetStatics();
    }

    // What the game keeps in statics between screens and races.
    static void ResetStatics()
    {
        // With -1 and initialSwipe true the map behaves as if it was never opened; the map tests
        // then set prevMapIdx to 0 to mimic a map seen before.
        MapScreen.prevMapIdx = -1;
        MapScreen.initialSwipe = true;
        MapLevelSelector.firstLaunch = true;
        ToggleSelector.savedPositions.Clear();
        // Cleared because tests assert on its exact contents, such as the three scene names of the
        // daily-race test, which entries from an earlier test would spoil.
        LoadingScreen.loadingQueue.Clear();
        // The daily-race test also calls this before every race press.
        GasData.ResetGasSpendedState();
        PlayerDataLabel.fakeDelta = new Money();
    }

    /// <summary>
    /// Tears down in order: the controller, the roots in `made`, the prototype holder, then clones
    /// the game made by name, then static and reflection-held state, and finally settings and
    /// statics.
    /// </summary>
    public void Dispose()
    {
        if (controller)
            UnityEngine.Object.DestroyImmediate(controller.gameObject);
        foreach (GameObject go in made)
            if (go)
                UnityEngine.Object.DestroyImmediate(go);
        UnityEngine.Object.DestroyImmediate(prefabs);
        // Copies the game makes from prototypes are not in `made`, so they are looked up by the
        // "(Clone)" name Unity gives a copy.
        if (GameObject.Find("LoadingScreen2(Clone)"))
            UnityEngine.Object.DestroyImmediate(GameObject.Find("LoadingScreen2(Clone)"));
        // Undoes HandFame's registration, so a later lookup of "Fame" does not get this test's
        // destroyed prototype.
        Resources.Hand("Fame", null);
        if (GameObject.Find("Fame(Clone)"))
            UnityEngine.Object.DestroyImmediate(GameObject.Find("Fame(Clone)"));
        // The game makes one fame keeper a run; the next test may make its own.
        typeof(Fame).GetField("enable", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        if (Tournament.current)
            UnityEngine.Object.DestroyImmediate(Tournament.current.gameObject);
        // Clears the static tournament data left by a restored tournament, such as the underground
        // test's.
        Tournament.ResetData();
        if (Championship.NonsafeInstance)
            UnityEngine.Object.DestroyImmediate(Championship.NonsafeInstance.gameObject);
        // Private static flag on Championship, reached by reflection because the test cannot set
        // it directly.
        typeof(Championship).GetField("_exit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        // The championship test sets this static by reflection, and it would otherwise outlive the
        // destroyed instance.
        typeof(Championship).GetProperty("fettyChampSettings").SetValue(null, null);
        // Dropped last, after everything that might still touch settings has been destroyed, so
        // the profile changes this test made go with it.
        DropSettings();
        ResetStatics();
    }

    static void DropSettings()
    {
        // WeakInstance may be null or already destroyed, hence the check before destroying its
        // object.
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    /// <summary>
    /// With a parent the new object becomes that parent's child and is destroyed with it. Without
    /// one it is a root and recorded in `made`. HandFame and Pin pass the prototype holder as the
    /// parent, so their objects die with that holder.
    /// </summary>
    GameObject Make(string name, Component parent = null)
    {
        var go = new GameObject(name);
        if (parent)
            go.transform.parent = parent.transform;
        else
            made.Add(go);
        return go;
    }

    /// <summary>
    /// Adds T to a new object under the inactive holder and returns the component. The constraint
    /// means only IScreen types become screen prototypes, and they stay asleep until the controller
    /// copies them.
    /// </summary>
    T Prefab<T>(string name) where T : IScreen
    {
        var go = new GameObject(name);
        go.transform.parent = prefabs.transform;
        return go.AddComponent<T>();
    }

    // The screen controller with its prototypes linked as in the inspector; screens are made when first asked for.
    ScreenController Controller(params Component[] screens)
    {
        // The UI root starts inactive while ScenePart.Controller links the prototypes' game
        // objects to it.
        var go = new GameObject("ProgressTestsUI");
        go.SetActive(false);
        // Kept in the field as well as returned, so Dispose can destroy the controller's object
        // even when a test ignores the return value.
        return controller = ScenePart.Controller(go, screens.Select(s => s.gameObject));
    }

    // A chapter as a scene holds it: the sequence object with its levels as children, listed in order.
    LevelsSequence Chapter(string name, InfoCarData.CarClass carClass, params string[] levels)
    {
        // Made as a root, so Dispose removes it; each level below becomes its child.
        var chapter = Make(name).AddComponent<LevelsSequence>();
        chapter.chapterName = name;
        foreach (string level in levels)
        {
            // The level object takes the given name, and that name is also the key Won writes in
            // the profile's stats.
            var data = Child<LevelData>(chapter, level);
            data.carClass = carClass;
            // The scene name is the level name with "Drag_" in front: "Race2" becomes
            // "Drag_Race2", which the map test looks for in the loading queue.
            data.sceneName = "Drag_" + level;
            data.showDifficultyInMenu = false;
            // The list keeps argument order; the tests take levelsSequence[0] as the first level
            // and expect [1] to be offered once [0] is won.
            chapter.levelsSequence.Add(data);
        }
        return chapter;
    }

    static void Won(string level)
    {
        // Writes a won entry with one win straight into the profile, so a level counts as won
        // without running a race.
        Settings.Instance.profile.Stats[level] = new NetworkModel.LevelStats { IsWon = true, WinCount = 1 };
    }

    // The map screen with one page a map; each map holds the given pins, each pin the chapter it shows.
    MapScreen Map(params MapPin[][] maps)
    {
        // Every page is a 1000-wide widget named "map" under the selector, with a
        // MapLevelSelector. The pins from Pin are moved into it and listed in its pins, so the
        // first array becomes page 0.
        var screen = Prefab<MapScreen>("MapScreen_3dmap");
        screen.mapSelector = Child<MapSelector>(screen);
        foreach (MapPin[] pins in maps)
        {
            var page = Child<UIWidget>(screen.mapSelector, "map");
            page.width = 1000;
            var map = page.gameObject.AddComponent<MapLevelSelector>();
            foreach (MapPin pin in pins)
            {
                // Pins are built under the prototype holder; re-parenting puts them inside the map
                // page that the screen copy carries.
                pin.transform.parent = map.transform;
                map.pins.Add(pin);
            }
            screen.mapSelector.pages.Add(page);
        }
        screen.raceButton = Child<UIButton>(screen, "race");
        screen.garageButton = Child<UIButton>(screen);
        screen.shopButton = Child<UIButton>(screen, "shop");
        screen.upgradeShopButton = Child<UIButton>(screen);
        screen.getPrizeButton = Child<UIButton>(screen);
        screen.workshopButton = Child<UIButton>(screen);
        screen.title = Child<UILabel>(screen);
        screen.description = Child<UILabel>(screen);
        screen.distanceLabel = Child<UILabel>(screen);
        screen.wrongCarClassLabel = Child<UILabel>(screen);
        screen.bossRaceLabel = Child<UILabel>(screen);
        screen.levelPicture = Child<UITexture>(screen);
        screen.difficultyIndicator = Make("difficulty", screen);
        screen.difficultySelector = Child<ToggleSelector>(screen);
        screen.rewardGroup = Child<UIWidget>(screen);
        screen.levelsCounter = Child<LevelsCounter>(screen);
        screen.levelsCounterBkg = Child<LevelsCounter>(screen);
        // Both counters get the same parts: a child texture with a 32 by 32 main texture and a
        // material, so neither counter is left with an empty texture.
        foreach (LevelsCounter counter in new[] { screen.levelsCounter, screen.levelsCounterBkg })
        {
            counter.texture = Child<UITexture>(counter);
            counter.texture.mainTexture = new Texture2D(32, 32);
            counter.texture.material = new Material((Shader)null);
        }
        screen.levelsCounterLabel = Child<UILabel>(screen);
        screen.levelsCounterFx = Child<UISprite>(screen);
        var bar = screen.tournamentBar = Child<TournamentBar>(screen);
        bar.descriptionLabel = Child<UILabel>(bar);
        bar.actionButtonLabel = Child<UILabel>(bar);
        bar.actionButton = Child<UIButton>(bar);
        bar.payRaceGroup = Make("pay", bar);
        bar.racePriceLabel = Child<UILabel>(bar);
        bar.raceBuyButton = Child<UIButton>(bar);
        // Wire sets a field by name. carNameTxt, set the same way on the championship screen, is
        // read back later as a non-public field.
        Wire(bar, "fettyRoot", Make("fetty", bar));
        Wire(bar, "champRoot", Make("champ", bar));
        Wire(bar, "timer", Child<TimerContainer>(bar));
        Wire(bar, "timerChampProgress", Child<TimerContainer>(bar));
        var daily = screen.dailyProgressBar = Child<DailyProgressBar>(screen);
        daily.messageLabel = Child<UILabel>(daily);
        daily.progressGroup = Make("progress", daily);
        daily.timerGroup = Make("timer", daily);
        daily.onlineSyncGroup = Make("sync", daily);
        daily.signInGroup = Make("signIn", daily);
        daily.recolors = new List<AnimatedColor>();
        daily.recolorWidgets = new List<UIWidget>();
        daily.items = new List<DailyProgressBar.ProgressItem>();
        // Three progress items, each with its own win and lose sprites; the daily-race test checks
        // items[0].win and items[1].lose after its three races.
        for (int i = 0; i < 3; i++)
            daily.items.Add(new DailyProgressBar.ProgressItem { group = Child<UIWidget>(daily), reward = new List<UISprite>(), win = Child<UISprite>(daily, "win"), lose = Child<UISprite>(daily, "lose") });
        // This timer and its label belong to the daily bar, apart from the tournament bar's two
        // timers wired above.
        var timer = Child<TimerContainer>(daily);
        timer.label = Child<UILabel>(timer);
        Wire(daily, "timer", timer);
        return screen;
    }

    // The race's part of a level's scene (not loaded here): the race, its judge and stats, and the
    // player's car, asleep as a car is between races.
    RaceStats RaceScene(out CarDragRace car)
    {
        // The race object is inactive while its components are added, so they wake together on
        // activation with all their siblings present. Race is also disabled with skip set.
        GameObject raceGo = Make("Race");
        raceGo.SetActive(false);
        var race = raceGo.AddComponent<Race>();
        race.skip = true;
        race.enabled = false;
        raceGo.AddComponent<WinConditionalController>();
        var stats = raceGo.AddComponent<RaceStats>();
        raceGo.AddComponent<StagesManager>();
        raceGo.SetActive(true);
        // The car stays inactive. notifyAsPlayerCar and the registration under driverName "player"
        // are what the daily-race test matches with its controller's carName.
        GameObject carGo = Make("player_car");
        carGo.SetActive(false);
        carGo.AddComponent<CarUpgradeData>();
        car = carGo.AddComponent<CarDragRace>();
        car.driverName = "player";
        car.notifyAsPlayerCar(0);
        CarDragRace.holder.Register(car, car.driverName);
        return stats;
    }

    // The bank and its lack-of-money popup, as the garage links them.
    Component[] Bank()
    {
        // The bank's two roots, two tabs and close button are children of the prototype, so they
        // are copied with it.
        var bank = Prefab<BankScreen>("Bank");
        bank.commonRoot = Make("common", bank);
        bank.premiumRoot = Make("premium", bank);
        bank.commonTab = Child<UIButton>(bank);
        bank.premiumTab = Child<UIButton>(bank);
        bank.closeButton = Child<UIButton>(bank);
        // Returns the bank first and the lack-of-money popup second; the shop and championship
        // tests expect a GoToBank on top after a purchase the player cannot afford.
        return new Component[] { bank, Prefab<GoToBank>("LackOfMoneyPopup") };
    }

    static ToggleSelector Toggles(Component parent, int count)
    {
        // savePosition is off, so the selector neither uses nor fills the savedPositions that
        // ResetStatics clears.
        var selector = Child<ToggleSelector>(parent);
        selector.savePosition = false;
        for (int i = 0; i < count; i++)
        {
            // Every toggle gets an AnimatedColor and is listed in order, so the callers' indexes
            // (class filter 0..2, paint 0..1) match list positions.
            var toggle = Child<UIToggle>(selector);
            toggle.gameObject.AddComponent<AnimatedColor>();
            selector.toggles.Add(toggle);
        }
        return selector;
    }

    // The car offer a prefab holds: the car's picture, its cash and gold prices and buttons.
    static CarBuyNotInStore CarOffer(Component parent)
    {
        // The buttons and labels are children named after their fields, because the championship
        // test finds "cashBtn" by path under the offer.
        var offer = Child<CarBuyNotInStore>(parent);
        foreach (string name in new[] { "cashBtn", "goldBtn" })
            Wire(offer, name, Child<UIButton>(offer, name));
        foreach (string name in new[] { "cashTxt", "goldTxt" })
            Wire(offer, name, Child<UILabel>(offer, name));
        Wire(offer, "carTexture", Child<CarTexture>(offer));
        return offer;
    }

    // A button that animates its locked state, as the underground's buttons do.
    static UIButton AnimatedButton(Component parent, string name)
    {
        // The AnimatorState points at the Animator added to the same object.
        var button = Child<UIButton>(parent, name);
        button.gameObject.AddComponent<Animator>();
        button.gameObject.AddComponent<AnimatorState>().animator = button.GetComponent<Animator>();
        return button;
    }

    UndergroundOpponentList.OpponentIcon Icon(Component parent)
    {
        // The toggle sits on the icon's root; the underground test picks an opponent by setting
        // icons[1].toggle.value. The other parts are named or typed children of that root.
        var icon = new UndergroundOpponentList.OpponentIcon { root = Make("icon", parent) };
        icon.toggle = icon.root.AddComponent<UIToggle>();
        icon.name = Child<UILabel>(icon.root.transform, "name");
        icon.icon = Child<UITexture>(icon.root.transform);
        icon.carRaiting = Child<CarRaitingLabel>(icon.root.transform);
        icon.boosters = Child<CarBooster>(icon.root.transform);
        return icon;
    }

    static UndergroundScreen.RewardBox RewardBox(Component parent)
    {
        // The box's Animator is a child of the screen; after a lost round the underground test
        // reads its "Hide" and "Show" bools.
        var box = new UndergroundScreen.RewardBox { prizeLabelState = Child<Animator>(parent) };
        box.prizeMoneyLabel1 = Child<UILabel>(parent);
        box.prizeMoneyLabel2 = Child<UILabel>(parent);
        box.prizePartsLabel = Child<UILabel>(parent);
        return box;
    }

    // The underground screens as the garage links them: the list of opponents with its bank, the
    // head-to-head before a round, the exit popup and the prize boxes.
    Component[] Underground()
    {
        // The opponent list gets three icons, one per opponent in the underground test.
        var screen = Prefab<UndergroundScreen>("underground2");
        screen.opponentList = Child<UndergroundOpponentList>(screen);
        for (int i = 0; i < 3; i++)
        {
            screen.opponentList.icons.Add(Icon(screen.opponentList));
            // The toggles list holds the same toggle objects as the icons, not copies, so setting
            // an icon's toggle is seen through either list.
            screen.opponentList.toggles.Add(screen.opponentList.icons[i].toggle);
        }
        screen.opponentListLoading = Make("loading", screen);
        screen.getButton = AnimatedButton(screen, "get");
        screen.raceButton = AnimatedButton(screen, "race");
        screen.boosterButton = AnimatedButton(screen, "booster");
        screen.backButton = Child<UIButton>(screen);
        screen.bank = RewardBox(screen);
        screen.nextReward = RewardBox(screen);
        foreach (string name in new[] { "champDaysRoot", "rulesBtn", "FettyChampRoot" })
            Wire(screen, name, Make(name, screen));
        foreach (string name in new[] { "champRemainTimer", "champNextTimer", "fettyChampRemainTimer" })
            Wire(screen, name, Child<TimerContainer>(screen, name));

        // The versus screen comes between choosing an opponent and loading the race; its race
        // button starts the load.
        var versus = Prefab<UndergroundVsScreen>("underground_VS");
        Wire(versus, "boosterBottom", Child<CarBooster>(versus));
        versus.boosterButton = Child<UIButton>(versus);
        versus.raceButton = Child<UIButton>(versus, "race");
        versus.playerCarIcon = Icon(versus);
        versus.opponentCarIcon = Icon(versus);

        var prizes = Prefab<UndergroundPrizeScreen>("underground_reward2");
        // A 2 by 2 grid gives the four boxes the underground test counts and the boxesCount the
        // prize test sizes its rewards by.
        prizes.boxesHorz = 2;
        prizes.boxesVert = 2;
        prizes.infoLabel = Child<UILabel>(prizes);
        prizes.moneyLabel = Child<UILabel>(prizes);
        prizes.getButton = AnimatedButton(prizes, "get");
        prizes.nextButton = Child<UIButton>(prizes);
        prizes.buyAdditional = AnimatedButton(prizes, "buy");
        prizes.additionalPrice = Child<UILabel>(prizes);
        prizes.additionalAmount = Child<UILabel>(prizes);
        // The box prototype sits inactive under a "boxes" child, so it never shows itself; the
        // screen's boxes are the ones the tests press.
        var box = prizes.boxProto = Child<UndegroundPrizeBox>(Make("boxes", prizes).transform, "box");
        box.gameObject.SetActive(false);
        box.animator = box.gameObject.AddComponent<Animator>();
        box.moneyLabel = Child<UILabel>(box);
        box.premiumLabel = Child<UILabel>(box);
        box.buttonSelect = Make("select", box);
        box.buttonSelect.AddComponent<UIKeyNavigation>();
        // Order matters: callers pass underground[0] to [3] (list, versus, prizes, exit popup) to
        // Controller by index.
        return new Component[] { screen, versus, prizes, Prefab<IScreen>("Underground_exit_Popup") };
    }

    // The garage's top bar: the underground takes over its back button.
    void TopBar()
    {
        // Built as an inactive scene root so every label, button and group is wired before
        // activation at the end wakes the CarInfoDesk.
        GameObject bar = Make("TopBar");
        bar.SetActive(false);
        var desk = bar.AddComponent<CarInfoDesk>();
        foreach (string name in new[] { "raitingLabel", "raitingLabelEnd", "fullName", "backTxt", "backToGarageTxt", "gasCountTxt", "fameLabel" })
            Wire(desk, name, Child<UILabel>(desk, name));
        foreach (string name in new[] { "backButton", "optionsButton", "bankButton", "bankCommonButton", "gasButton" })
            Wire(desk, name, Child<UIButton>(desk, name));
        foreach (string name in new[] { "hideOnCloudOperations", "showOnCloudOperations" })
            Wire(desk, name, Make(name, desk));
        desk.ratingUpdateAnim = Child<UIWidget>(desk);
        desk.fameSlider = Child<UISlider>(desk);
        bar.SetActive(true);
    }

    void HandFame()
    {
        // The prototype lives under the inactive holder. Dispose looks for "Fame(Clone)", the name
        // Unity gives a copy of it, and hands null back to Resources.
        GameObject fame = Make("Fame", prefabs.transform);
        fame.AddComponent<Fame>();
        Resources.Hand("Fame", fame);
    }

    MapPin Pin<T>(MapPin.GameMode mode, LevelsSequence levels) where T : MapPin
    {
        // The pin object is named after its game mode and carries a widget and toggle beside T;
        // Map later moves it under a map page.
        GameObject go = Make(mode.ToString(), prefabs.transform);
        go.AddComponent<UIWidget>();
        go.AddComponent<UIToggle>();
        var pin = go.AddComponent<T>();
        pin.gameMode = mode;
        pin.levels = levels;
        return pin;
    }

    /// <summary>
    /// Quest targets come from _count: one tournament start for the underground quest, which pays 2
    /// gold, and two black-market openings for the box quest. The rows' reward buttons and the box
    /// for all quests are each expected to pay once.
    /// </summary>
    [Fact]
    public void DailyQuestsCountTheirEventsPayOnceEachAndTheBoxForAllOnlyWhenAllAreDone()
    {
        // Built inactive so DailyQuestManager, added last, wakes after all three quests are its
        // children.
        GameObject holder = Make("DailyQuests");
        holder.SetActive(false);
        var tournaments = Child<DailyQuestUndergroud>(holder.transform, "underground");
        tournaments.levels.Add(Chapter("Underground", InfoCarData.CarClass.Chapter1));
        // The underground quest's only reward is 2 premium, which is what the first collect adds
        // to the fund.
        tournaments.__rewards = new List<Reward> { new Reward(Reward.Type.Premium) { premium = 2 } };
        var boxes = Child<DailyQuestOpenBlackMarket>(holder.transform, "boxes");
        boxes.blackMarket = Chapter("BlackMarket", InfoCarData.CarClass.Chapter1);
        boxes.__rewards = new List<Reward>();
        // The box quest has no reward list. The later fund of (100, 2) shows that collecting it
        // adds 100 common from this per-city amount.
        boxes.addMoneyCommonPerCity = 100;
        var all = Child<DailyQuestCompletedAll>(holder.transform, "all");
        all.__rewards = new List<Reward>();
        Wire(tournaments, "_count", 1);
        Wire(boxes, "_count", 2);
        holder.AddComponent<DailyQuestManager>();
        holder.SetActive(true);

        var screen = Prefab<DailyQuestScreen>("DailyQuestScreen");
        screen.grid = Child<UIGrid>(screen);
        // The row prototype is inactive; the grid is expected to hold one active copy per quest.
        screen.prototype = Child<DailyQuestRecord>(screen);
        screen.prototype.gameObject.SetActive(false);
        DailyQuestRecord row = screen.prototype;
        row.descriptionLabel = Child<UILabel>(row);
        row.progressLabel = Child<UILabel>(row);
        row.moneyLabel = Child<UILabel>(row);
        row.uncommonPartSprite = Child<UISprite>(row);
        row.streetPartSprite = Child<UISprite>(row);
        row.questButton = Child<UIButton>(row);
        row.getRewardButton = Child<UIButton>(row);
        row.okSprite = Child<UISprite>(row);
        screen.allDescriptonLabel = Child<UILabel>(screen);
        screen.allProgressLabel = Child<UILabel>(screen);
        screen.allProgressBar = Child<UISprite>(screen);
        screen.allProgressBarBgk = Child<UISprite>(screen);
        screen.getSuperBoxButton = Child<UIButton>(screen);
        screen.doneLabel = Child<UILabel>(screen);
        screen.timer = Child<TimerContainer>(screen);
        screen.timer.label = Child<UILabel>(screen.timer);
        Controller(screen);
        screen = controller.PushScreen<DailyQuestScreen>();
        // Two rows for the two counted quests; the all-quests entry shows only through the all*
        // labels, and "0/2" is quests done out of two.
        Assert.Equal(2, screen.grid.transform.childCount);
        Assert.Equal("0/2", screen.allProgressLabel.text);

        EventsServer.onStartTournament();
        EventsServer.onOpenBlackMarketBox(new BlackMarketPack { priceType = Money.Type.Premium, count = 1 });
        EventsServer.onOpenBlackMarketBox(new BlackMarketPack { priceType = Money.Type.Common, count = 10 });
        DailyQuestRecord first = screen.grid.transform.GetChild(0).GetComponent<DailyQuestRecord>();
        // Pressed twice; a fund of 0 common and 2 premium proves the second press paid nothing.
        Press(first.getRewardButton);
        Press(first.getRewardButton);
        Assert.Equal(new Money(0, 2), Settings.Instance.fund);
        Assert.False(first.getRewardButton.gameObject.activeSelf);
        Assert.True(first.okSprite.gameObject.activeSelf);

        // The box for all quests, pressed while one quest is still open, gives nothing.
        Press(screen.getSuperBoxButton);
        Assert.Equal(0, Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates);
        Assert.False(screen.getSuperBoxButton.gameObject.activeSelf);

        // A third pack; the screen is reopened before the box quest's row is collected from the
        // fresh grid.
        EventsServer.onOpenBlackMarketBox(new BlackMarketPack { priceType = Money.Type.Premium, count = 1 });
        controller.PopScreen();
        screen = controller.PushScreen<DailyQuestScreen>();
        Press(screen.grid.transform.GetChild(1).GetComponent<DailyQuestRecord>().getRewardButton);
        Assert.Equal(new Money(100, 2), Settings.Instance.fund);
        Assert.Equal("2/2", screen.allProgressLabel.text);
        Assert.True(screen.getSuperBoxButton.gameObject.activeSelf);
        // Pressed twice again, yet exactly one platinum crate is added and the fund stays at (100,
        // 2), since the all-quests reward list is empty.
        Press(screen.getSuperBoxButton);
        Press(screen.getSuperBoxButton);
        Assert.Equal(1, Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates);
        Assert.True(screen.doneLabel.gameObject.activeSelf);
        Assert.Equal(new Money(100, 2), Settings.Instance.fund);
    }

    /// <summary>
    /// Thresholds: 1000 common money, two cars, one race win. The first save comes with 999 money
    /// and one car, so only "wins" is reported; one more coin and a second car bring money and cars
    /// to the same value of 100.
    /// </summary>
    [Fact]
    public void AchievementsReportMoneyCarsAndRaceWinsOnSaveAndARefusedSignInHidesTheButtonAndSaysSo()
    {
        GameObject holder = Make("Achievements");
        holder.SetActive(false);
        // Achievements are built inactive and activated together, so AllAchievements wakes with
        // its three children in place.
        var all = holder.AddComponent<AllAchievements>();
        var money = Child<AchievMoney>(holder.transform, "money");
        money.id = "money";
        money.needCommonValue = 1000;
        var cars = Child<AchievCarNum>(holder.transform, "cars");
        cars.id = "cars";
        cars.carNum = 2;
        var wins = Child<AchievWinRace>(holder.transform, "wins");
        wins.id = "wins";
        wins.winRaceCount = 1;
        holder.SetActive(true);
        var social = Make("Social").AddComponent<SocialHelper>();
        var msgBox = Prefab<MsgBox>("WarningPopup");
        msgBox.label = Child<UILabel>(msgBox);
        msgBox.button = Child<UIButton>(msgBox);
        Controller(msgBox);
        var button = Child<UIButton>(Make("AchievementButton").AddComponent<AchievementButton>());
        // Wire reaches the button field through the button's parent, the object that got the
        // AchievementButton component.
        Wire(button.transform.parent.GetComponent<AchievementButton>(), "button", button);

        CarDragRace car;
        RaceStats stats = RaceScene(out car);
        // After a frame with no sign-in the achievement button is already hidden.
        Frames.Step();
        Assert.False(button.gameObject.activeSelf);

        Money.AddIt(new Money(999, 0));
        Settings.Instance.AddCar("hatch", 1, UpgradeData2.UpgradeGrade.Nothing);
        // The race events go in the order a race sends them: race start, stage start, stage won,
        // then the Finished stage event.
        AllAchievements.OnRaceStart();
        stats.OnStageStart(car);
        stats.OnStageComplete(car, true);
        StagesManager.ProcessEvent(StageBase.StageEvent.Finished, car);
        Settings.Instance.SaveProfile();
        // SocialHelper's private record of what it reported, read by reflection in both halves of
        // the test.
        FieldInfo reported = typeof(SocialHelper).GetField("achievementsData", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(new[] { "wins" }, ((Dictionary<string, float>)reported.GetValue(social)).Keys);

        Money.AddIt(new Money(1, 0));
        Settings.Instance.AddCar("muscle", 1, UpgradeData2.UpgradeGrade.Nothing);
        Settings.Instance.SaveProfile();
        Assert.Equal(new Dictionary<string, float> { { "money", 100 }, { "cars", 100 }, { "wins", 100 } }, reported.GetValue(social));

        // Pressed directly although hidden; the test expects the warning popup asking for sign-in.
        Press(button);
        Assert.Equal("WarningPopup", controller.currentScreen);
        Assert.Equal("You should authorize to proceed.", controller.GetScreen<MsgBox>().label.text);
    }

    [Fact]
    public void AnUpgradesAchievementIsReportedOnlyOnceACarHasEverySlotFitted()
    {
        // Built inactive for the same reason as the other achievement test: the holder wakes with
        // its child in place.
        GameObject holder = Make("Achievements");
        holder.SetActive(false);
        holder.AddComponent<AllAchievements>();
        var upgrades = Child<AchievInstallUpgrades>(holder.transform, "upgrades");
        upgrades.id = "upgrades";
        upgrades.grade = UpgradeData2.UpgradeGrade.Street;
        holder.SetActive(true);
        var social = Make("Social").AddComponent<SocialHelper>();
        // A frame is stepped before any car exists, so nothing is reported yet.
        Frames.Step();
        FieldInfo reported = typeof(SocialHelper).GetField("achievementsData", BindingFlags.Instance | BindingFlags.NonPublic);

        // One Street part in each of the seven categories.
        Settings.Instance.AddCar("hatch", 1, UpgradeData2.UpgradeGrade.Nothing);
        // The car's upgrades are rebuilt through UpgradeList and written back with ToNetworkModel,
        // replacing the list AddCar made.
        NetworkModel.Car car = Settings.Instance.GetMyCar("hatch");
        var fitted = new UpgradeData2.UpgradeList(car.Upgrades);
        // Runs from Engine up to but not including Max.
        for (var category = UpgradeData2.UpgradeCategory.Engine; category < UpgradeData2.UpgradeCategory.Max; category++)
            fitted.SetUpgrade(category, UpgradeData2.UpgradeGrade.Street, 0);
        car.Upgrades = fitted.ToNetworkModel();
        Settings.Instance.SaveProfile();
        // Even after the save, nothing is reported for this car.
        Assert.Empty((Dictionary<string, float>)reported.GetValue(social));

        // Adding a second car at Street grade with the extra true argument is enough for the
        // report; no SaveProfile call follows.
        Settings.Instance.AddCar("muscle", 1, UpgradeData2.UpgradeGrade.Street, true);
        Assert.Equal(new Dictionary<string, float> { { "upgrades", 100 } }, reported.GetValue(social));
    }

    [Fact]
    public void TheMapOffersTheChaptersNextLevelAndItsRaceSpendsGasAndAChapterForAnotherClassNamesIt()
    {
        // The gas and car data components live on one scene root, as the map reads gas through
        // InfoCarData.instance.gasData.
        GameObject data = Make("InfoCarData");
        data.AddComponent<GasData>();
        data.AddComponent<InfoCarData>();
        Settings.Instance.AddCar("hatch", 1, UpgradeData2.UpgradeGrade.Nothing);
        Settings.Instance.profile.CurrentCar = "hatch";
        LevelsSequence city = Chapter("City", InfoCarData.CarClass.Chapter1, "Race1", "Race2");
        LevelsSequence port = Chapter("Port", InfoCarData.CarClass.Chapter2, "Race3");
        // Port opens after City's first level, so Won("Race1") also opens it; its class is what
        // blocks the race later.
        port.openAfter.Add(city.levelsSequence[0]);
        Won("Race1");
        MapScreen proto = Map(new[] { Pin<MapPin>(MapPin.GameMode.Story, city) }, new[] { Pin<MapPin>(MapPin.GameMode.Story, port) });
        // The loading screen, linked as the garage links it, stands in for the level's scene.
        Controller(proto, Make("LoadingScreen2", prefabs.transform).transform);

        // The map was seen before: it opens on the chapter of the current car's class.
        MapScreen.prevMapIdx = 0;
        // Pushing by type copies the map prototype; one frame is stepped before reading its
        // labels.
        MapScreen map = controller.PushScreen<MapScreen>();
        Frames.Step();
        Assert.Equal("City", map.title.text);
        // Reads 2/2 with only Race1 won: the offered level is the second of two.
        Assert.Equal("2/2", map.levelsCounterLabel.text);
        Assert.True(map.raceButton.gameObject.activeSelf);
        Assert.False(map.wrongCarClassLabel.gameObject.activeSelf);
        // Gas is read before the press so the spend can be checked as a difference of exactly one.
        int gas = InfoCarData.instance.gasData.GetAmountInt();

        Press(map.raceButton);
        // The press sets the second level as the current level data and queues its scene, "Drag_"
        // plus the level name.
        Assert.Same(city.levelsSequence[1], Settings.Instance.levelData);
        Assert.Contains(LoadingScreen.loadingQueue, item => item.Data == "Drag_Race2");
        Assert.Equal(gas - 1, InfoCarData.instance.gasData.GetAmountInt());

        // The next map's chapter, open after the first race, wants a class B car, which the player lacks.
        map.mapSelector.GotoPage(1, 0.1f);
        Frames.RunFor(0.3f);
        Assert.True(map.currentPin.gameObject.activeSelf);
        Assert.Equal("Port", map.title.text);
        Assert.False(map.raceButton.gameObject.activeSelf);
        Assert.Equal("B REQUIRED", map.wrongCarClassLabel.text);
        Assert.True(map.shopButton.gameObject.activeSelf);
    }

    [Fact]
    public void DailyRacesOpenAfterTheirLevelKeepStagesWonAndLostAndLockUntilTheNextDay()
    {
        // A fixed starting time; the next-day step adds DailyRaceInterval to the same base.
        Notifications.InitTimes(1000000);
        GameObject data = Make("InfoCarData");
        data.AddComponent<GasData>();
        data.AddComponent<InfoCarData>();
        Make("Timers").AddComponent<TimerEventsContainer>();
        Settings.Instance.AddCar("hatch", 1, UpgradeData2.UpgradeGrade.Nothing);
        Settings.Instance.profile.CurrentCar = "hatch";
        LevelsSequence city = Chapter("City", InfoCarData.CarClass.Chapter1, "Race1", "Race2");
        LevelsSequence daily = Chapter("Daily", InfoCarData.CarClass.Chapter1, "Daily1", "Daily2", "Daily3");
        daily.mode = LevelsSequence.RaceEventMode.DailyRaces;
        daily.openAfter.Add(city.levelsSequence[0]);
        var pin = (MapPinDailyRace)Pin<MapPinDailyRace>(MapPin.GameMode.DailyRace, daily);
        pin.timerGroup = Make("timer", pin);
        MapScreen proto = Map(new[] { Pin<MapPin>(MapPin.GameMode.Story, city), pin });
        Controller(proto, Make("LoadingScreen2", prefabs.transform).transform);
        MapScreen.prevMapIdx = 0;
        MapScreen map = controller.PushScreen<MapScreen>();
        Frames.Step();
        // The pin is re-read from the map copy, because the screen holds its own pin, not the
        // prototype's.
        pin = (MapPinDailyRace)map.mapSelector.currentMap.GetPinByMode(MapPin.GameMode.DailyRace);
        Assert.False(pin.gameObject.activeSelf);
        Assert.Empty(Settings.Instance.profile.ProgressEvents.DailyRace.Elements);

        Won("Race1");
        // Won("Race1") only changes the profile; the map is reopened so the daily pin and its
        // three elements appear.
        controller.PopScreen();
        controller.PushScreen<MapScreen>();
        map.mapSelector.currentMap.SelectPinByMode(MapPin.GameMode.DailyRace);
        Frames.Step();
        Assert.True(pin.gameObject.activeSelf);
        Assert.Equal(3, Settings.Instance.profile.ProgressEvents.DailyRace.Elements.Count);

        CarDragRace car;
        RaceStats stats = RaceScene(out car);
        // carName "player" matches the driver name RaceScene registers for the car.
        var stage = Make("daily_controller").AddComponent<DailyRaceController>();
        stage.carName = "player";
        foreach (bool won in new[] { true, false, true })
        {
            // The gas-spent state is cleared before every press, as ResetStatics does between
            // tests.
            GasData.ResetGasSpendedState();
            Press(map.raceButton);
            stats.Reset();
            stage.OnRaceStart();
            stats.OnStageStart(car);
            stats.OnStageComplete(car, won);
            stage.SetActive(false);
            stage.SetActive(true);
            // Reopening the map after each race lets it read the new result, as returning from a
            // race would.
            controller.PopScreen();
            controller.PushScreen<MapScreen>();
            Frames.Step();
        }
        // Traced through the assertions: the first race loads Daily1 and is won, the second loads
        // Daily2 and is lost, and the third loads Daily2 again. Afterwards item 0 shows a win,
        // item 1 a loss, and the map still names Daily2 with the pin locked.
        Assert.Equal("Daily2", map.currentLevelData.name);
        Assert.True(map.dailyProgressBar.items[0].win.gameObject.activeSelf);
        Assert.True(map.dailyProgressBar.items[1].lose.gameObject.activeSelf);
        Assert.Equal(new[] { "Drag_Daily1", "Drag_Daily2", "Drag_Daily2" }, LoadingScreen.loadingQueue.Select(item => item.Data));
        Assert.True(pin.isLocked);
        Assert.False(map.raceButton.isEnabled);

        // The next day, back on the map.
        Notifications.InitTimes(1000000 + NotificationEventsRunner.DailyRaceInterval);
        controller.PopScreen();
        controller.PushScreen<MapScreen>();
        // Two frames run before the pin and button are read again.
        Frames.Run(2);
        Assert.False(pin.isLocked);
        Assert.True(map.raceButton.isEnabled);
        // Every daily element is reset to unplayed.
        Assert.All(Settings.Instance.profile.ProgressEvents.DailyRace.Elements, element => Assert.False(element.Played));
    }

    /// <summary>
    /// The player starts with the coupe and 50000 cash and buys hatch and muscle for cash, each
    /// with the second paint. The fund ends at zero, so the two prices together use up the 50000
    /// exactly. A race version bought without gold then opens the bank for premium money.
    /// </summary>
    [Fact]
    public void TwoCarsBoughtForCashBecomeCurrentWithTheirPaintAndARaceVersionWithoutGoldOpensTheBank()
    {
        // Caches and shop listeners are cleared first so this test's purchases do not meet state
        // left by another.
        CarVisualSettings.CleanupSettingsCache();
        ShopDescription.ClearListeners();
        GameObject data = Make("InfoCarData");
        data.AddComponent<CarThumbnails>();
        data.AddComponent<InfoCarData>();
        // The garage scene's part: its camera, root and showroom, and the fame keeper the game loads.
        GameObject camera = Make("Camera");
        // Camera.main finds a camera by the "MainCamera" tag.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<ScreenFade>();
        Make("CameraCenter", Make("Root").transform);
        GameObject showroom = Make("CarShower");
        showroom.SetActive(false);
        var shower = showroom.AddComponent<CarShowerTwoCars>();
        shower.carPlaceLeft = Make("left", showroom.transform);
        // The showroom is registered under "CarShower" in the holder, and its left place is the
        // only one set.
        CarShowerTwoCars.holder.Register(shower, "CarShower");
        HandFame();

        var shop = Prefab<ShopMenu>("ShopListScreen2");
        shop.carList = Child<CarList>(shop);
        shop.classFilter = Toggles(shop, 3);
        // Index i of this array pairs with toggle i of the class filter: All, Chapter1, Chapter2.
        InfoCarData.CarClass[] classes = { InfoCarData.CarClass.All, InfoCarData.CarClass.Chapter1, InfoCarData.CarClass.Chapter2 };
        for (int i = 0; i < 3; i++)
            shop.carClasses.Add(new ShopMenu.CarClassToggle { toggle = shop.classFilter.toggles[i], carClass = classes[i] });
        shop.carColorMobile = Toggles(shop, 2);
        shop.carRacePresetMobile = Toggles(shop, 6);
        foreach (string name in new[] { "buyCommonGroup", "comingSoonLeft", "comingSoonChampLeft", "buyPremiumGroup", "comingSoonRight", "comingSoonChampRight",
            "blueprintPanelStreet", "blackMarketStreet", "blueprintPanelRace", "blackMarketRace", "messageStreetTypeNeeded" })
            Wire(shop, name, Make(name, shop));
        // The "count" labels go under panels that the previous loop created, found again by name.
        foreach (string name in new[] { "blueprintPanelStreet", "blueprintPanelRace" })
            Child<UILabel>(shop.transform.Find(name), "count");
        foreach (string name in new[] { "blueprintGetStreet", "blueprintGetRace", "blueprintUpgradeRace" })
            Wire(shop, name, Child<UIButton>(shop, name).gameObject);
        foreach (string name in new[] { "buyButtonCommon", "leftTapZone", "raceButtonCommon", "buyButtonPremium", "rightTapZone", "raceButtonPremium" })
            Wire(shop, name, Child<UIButton>(shop, name));
        foreach (string name in new[] { "buyCommonPriceLabel", "ownedLabelCommon", "buyPremiumPriceLabel", "ownedLabelPremium", "messageBuyUpgrade" })
            Wire(shop, name, Child<UILabel>(shop, name));
        shop.stockCarParams = Child<ShopCarParams>(shop);
        shop.raceCarParams = Child<ShopCarParams>(shop);
        foreach (ShopCarParams side in new[] { shop.stockCarParams, shop.raceCarParams })
        {
            side.rating = Child<CarRaitingLabel>(side);
            side.carClass = Child<CarClassLabel>(side);
        }
        var garage = Prefab<GarageMenu>("GarageScreen");
        garage.blueprintPanel = Make("blueprint", garage);
        garage.blueprintBuyButton = Child<UIButton>(garage);
        garage.blueprintUpgradeButton = Child<UIButton>(garage);
        Component[] bank = Bank();
        Controller(shop, garage, bank[0], bank[1]);
        // The player's first car, of class C.
        Settings.Instance.AddCar("coupe", 6, UpgradeData2.UpgradeGrade.Nothing);
        // The coupe is current before the loop, so each buy can be checked to switch the current
        // car.
        Settings.Instance.profile.CurrentCar = "coupe";
        Money.AddIt(new Money(50000, 0));

        foreach (string car in new[] { "hatch", "muscle" })
        {
            // The shop is pushed anew on each pass, because the buy leaves no screen open, as the
            // null current asserts.
            shop = controller.PushScreen<ShopMenu>();
            Frames.Step();
            shop.carList.SelectCar(car);
            Frames.Step();
            // The second paint's toggle tapped.
            shop.carColorMobile.toggles[1].value = true;
            // A frame after the paint tap, then the cash buy. The new current car's preset and
            // paint both read 7.
            Frames.Step();
            Press(shop.buyButtonCommon);
            Assert.Equal(car, Settings.Instance.profile.CurrentCar);
            Assert.Equal(7, Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId);
            Assert.Equal(7, Settings.Instance.currentCar.PaintId);
            Assert.Null(controller.current);
        }
        Assert.Equal(new Money(0, 0), Settings.Instance.fund);

        shop = controller.PushScreen<ShopMenu>();
        Frames.Step();
        // With the cash spent the cash buy button is hidden; the premium button is pressed with no
        // gold.
        Assert.False(shop.buyButtonCommon.gameObject.activeSelf);
        Press(shop.buyButtonPremium);
        Assert.IsType<GoToBank>(controller.current);
        Assert.Equal(Money.Type.Premium, controller.GetScreen<BankScreen>().moneyType);
        Assert.False(Settings.Instance.GetMyCar("muscle").Upgrades.RaceMod);
        // Three cars: the coupe and the two bought; the failed race purchase added none and left
        // muscle's RaceMod off.
        Assert.Equal(3, Settings.Instance.profile.Cars.Count);
    }

    /// <summary>
    /// Without sign-in Connect(true) leaves the championship unconnected after five frames, with
    /// two status updates. The rules screen names the week's car, and buying it works only with
    /// cash: first without money, which opens the bank, then with 40000, which is exactly the
    /// price, as the zero fund shows.
    /// </summary>
    [Fact]
    public void TheChampionshipStaysUnconnectedWithoutSignInAndItsScreensOfferTheWeeksCarForMoneyOnly()
    {
        GameObject data = Make("InfoCarData");
        data.AddComponent<CarThumbnails>();
        data.AddComponent<InfoCarData>();
        Make("Timers").AddComponent<TimerEventsContainer>();
        Make("Social").AddComponent<SocialHelper>();
        // Championship.Instance makes the object Dispose later destroys through NonsafeInstance.
        Championship championship = Championship.Instance;
        int updates = 0;
        championship.onStatusUpdate += () => updates++;
        Frames.Step();
        championship.Connect(true);
        Frames.Run(5);
        Assert.False(championship.Connected);
        Assert.Equal(2, updates);

        var rules = Prefab<ChampionshipRulesScreen>("championship_rules");
        Wire(rules, "carTexture", Child<UITexture>(rules));
        Wire(rules, "carNameTxt", Child<UILabel>(rules, "carName"));
        var needCar = Prefab<FettyChampNeedCarScreen>("FattyChamp1_CarPopUp");
        Wire(needCar, "carNotInStore", CarOffer(needCar));
        Wire(needCar, "carOfferRoot", Make("offer", needCar));
        var popup = Prefab<ChampionshipCarPopUP>("championship_rules_buy");
        Wire(popup, "carBuy", CarOffer(popup));
        Wire(popup, "selectBtn", Child<UIButton>(popup, "select"));
        Component[] bank = Bank();
        Controller(rules, needCar, popup, bank[0], bank[1]);

        // The status a server would send: the main prize is the muscle car, which is also the week's car.
        var status = new com.cyrevex.dragracing.protocol.championship.ChampionshipStatus
        {
            Day = 0,
            Days = new List<com.cyrevex.dragracing.protocol.championship.ChampionshipDay> { new com.cyrevex.dragracing.protocol.championship.ChampionshipDay() },
            Prizes = new List<com.cyrevex.dragracing.protocol.championship.ChampionshipPrize> { new com.cyrevex.dragracing.protocol.championship.ChampionshipPrize { RankInPercent = 1, Car = "muscle" } },
        };
        // Status is set on the instance, which Dispose destroys. fettyChampSettings is static,
        // which is why Dispose sets it back to null.
        typeof(Championship).GetProperty("Status").SetValue(championship, status);
        var week = new FettyChampSetting { weekCar0 = new FettyChampSetting.WeekCar { id = "muscle" } };
        typeof(Championship).GetProperty("fettyChampSettings").SetValue(null, week);

        rules = controller.PushScreen<ChampionshipRulesScreen>();
        // The rules screen's private name label is read by reflection and must carry the car's
        // full name from InfoCarData.
        Assert.Equal(InfoCarData.instance.CarInfoByName("muscle").fullName, ((UILabel)typeof(ChampionshipRulesScreen).GetField("carNameTxt", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rules)).text);

        needCar = controller.PushScreen<FettyChampNeedCarScreen>();
        var offer = (CarBuyNotInStore)typeof(FettyChampNeedCarScreen).GetField("carNotInStore", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(needCar);
        // No cash yet, so the press opens the bank popup and buys nothing.
        Press(offer.transform.Find("cashBtn"));
        Assert.IsType<GoToBank>(controller.current);
        Assert.False(Settings.Instance.HasCar("muscle"));
        // The first pop closes the bank popup; after the money is added the second pop closes the
        // need-car screen, leaving the rules screen on top.
        controller.PopScreen();

        Money.AddIt(new Money(40000, 0));
        controller.PopScreen();
        popup = controller.PushScreen<ChampionshipCarPopUP>();
        // Repaint fills the popup's offer with the muscle car before its cash button is pressed by
        // path.
        popup.Repaint("muscle");
        Press(popup.transform.Find("CarBuyNotInStore/cashBtn"));
        Assert.Equal("muscle", Settings.Instance.profile.CurrentCar);
        Assert.Equal(new Money(0, 0), Settings.Instance.fund);
        // After the buy the popup has closed itself, so the rules screen pushed earlier is on top
        // again.
        Assert.Same(rules, controller.current);
    }

    [Fact]
    public void ARefusedChampionshipSignInEndsTheConnectionSoTheStatusPollGoesOn()
    {
        // Same setup as the championship test's connection part, without the screens.
        Make("Timers").AddComponent<TimerEventsContainer>();
        Make("Social").AddComponent<SocialHelper>();
        Championship championship = Championship.Instance;
        Frames.Step();
        championship.Connect(true);
        Frames.Run(5);

        Assert.False(championship.Connected);
        // No request is left in flight, so the background poll is not held back.
        Assert.False(championship.Connecting);
    }

    /// <summary>
    /// Two rounds are set up on the same prize screen, each with boxesCount rewards of 500 and
    /// opened over the map. After the second, one extra card is bought with 20 gold.
    /// </summary>
    [Fact]
    public void ThePrizeScreenOfALaterRoundBuysOneCardForOnePress()
    {
        Component[] underground = Underground();
        // The map prototype and loading screen sit beside the four underground screens so the
        // prizes can be pushed over a map.
        Controller(underground[0], underground[1], underground[2], underground[3], Prefab<IScreen>("map"), Make("LoadingScreen2", prefabs.transform).transform);
        TopBar();
        controller.PushScreen("map");
        // The prize screen is taken from the controller and then reused for both rounds by name.
        var prizes = controller.GetScreen<UndergroundPrizeScreen>(true);
        for (int round = 0; round < 2; round++)
        {
            // From the second round on, the previous prize screen is popped before it is set up
            // again.
            if (round > 0)
                controller.PopScreen();
            var rewards = Enumerable.Range(0, prizes.boxesCount).Select(i => new Reward(Reward.Type.Money) { money = 500 }).ToList();
            prizes.SetupRewards(rewards, new List<Reward>(), 1);
            controller.PushScreen(prizes.name);
            // Six seconds of frames run after each push before anything is pressed.
            Frames.RunFor(6f);
        }

        // An extra card costs 5 gold.
        Money.AddIt(new Money(0, 20));
        Press(prizes.buyAdditional);
        // UpdateAndGetFund is read: 20 gold less the 5 for the card leaves 15.
        Assert.Equal(new Money(0, 15), Settings.Instance.UpdateAndGetFund());
        Assert.Equal("PRIZE BOXES LEFT: 1", prizes.infoLabel.text);
    }

    [Fact]
    public void AnUndergroundRoundWonFillsTheBankWhoseCardsOpenPrizeBoxesAndABoxWithoutACardStaysShut()
    {
        // The scene data the tournament and its race read: thumbnails, gas, driver names and car
        // info, plus timers, common level data, social and fame.
        GameObject data = Make("InfoCarData");
        data.AddComponent<CarThumbnails>();
        data.AddComponent<GasData>();
        data.AddComponent<DriverNames>();
        data.AddComponent<InfoCarData>();
        Make("Timers").AddComponent<TimerEventsContainer>();
        Make("LevelDataCommon").AddComponent<LevelDataCommon>();
        Make("Social").AddComponent<SocialHelper>();
        HandFame();
        // The hatch at level 6 is the current car for both tournaments.
        Settings.Instance.AddCar("hatch", 6, UpgradeData2.UpgradeGrade.Nothing);
        Settings.Instance.profile.CurrentCar = "hatch";
        Component[] underground = Underground();
        Controller(underground[0], underground[1], underground[2], underground[3], Prefab<IScreen>("map"), Make("LoadingScreen2", prefabs.transform).transform);
        TopBar();

        // The chapter's underground: three opponents; a round won pays a part card, each prize box holds $500.
        var level = Chapter("Underground", InfoCarData.CarClass.Chapter1, "UndergroundRace").levelsSequence[0];
        // One win condition of type Race; each of the three rounds rewards one Chapter1 Engine
        // card at Street grade.
        level.winConditionals.Add(new SettingWinConditional { type = WinConditionalController.Type.Race });
        var tournamentData = level.gameObject.AddComponent<TournamentData>();
        tournamentData.tournamentLevel = level;
        tournamentData.cardRewards.Add(new Reward(Reward.Type.Money) { money = 500 });
        var opponents = new List<NetworkModel.TournamentOpponent>();
        for (int i = 0; i < 3; i++)
        {
            level.opponentData.Add(new LevelData.OpponentCar("opponent" + i, "hatch", "Rival" + i));
            var round = new TournamentData.RoundReward();
            round.rewards.Add(new Reward(Reward.Type.UpgradeCard) { carClass = InfoCarData.CarClass.Chapter1, upgradeCategory = UpgradeData2.UpgradeCategory.Engine, upgradeGrade = UpgradeData2.UpgradeGrade.Street });
            tournamentData.roundRewards.Add(round);
            // Opponents are built with the same car and the names of the level's opponent data, so
            // the restored tournament matches the level.
            opponents.Add(new NetworkModel.TournamentOpponent("hatch", "Rival" + i, false, false, 12 + i, 100, new List<int>(), 6, 0.2, 0.4, 11));
        }
        // The tournament as the map restores it after its ticket was paid.
        Settings.Instance.profile.CurrentTournament = new NetworkModel.TournamentInfo(tournamentData.name, opponents, -1);
        // Restoring must report Restored before the map and underground screens are pushed.
        Assert.Equal(Tournament.RestoreResult.Restored, Tournament.RestoreTournament(tournamentData, null));
        controller.PushScreen("map");
        var screen = controller.PushScreen<UndergroundScreen>();
        Frames.Step();

        // Turning on the second icon's toggle selects opponent index 1.
        screen.opponentList.icons[1].toggle.value = true;
        Frames.Step();
        Assert.Equal(1, Tournament.current.opponentSelected);
        Press(screen.raceButton);
        var versus = Assert.IsType<UndergroundVsScreen>(controller.current);
        Frames.Step();
        // The versus screen's race button queues the level's scene, named "Drag_UndergroundRace"
        // by Chapter.
        Press(versus.raceButton);
        Assert.Contains(LoadingScreen.loadingQueue, item => item.Data == "Drag_UndergroundRace");

        CarDragRace car;
        // The race scene is built after the press; stats saved to the profile give the tournament
        // one round won.
        RaceStats stats = RaceScene(out car);
        Frames.Step();
        stats.OnStageStart(car);
        stats.OnStageComplete(car, true);
        stats.SaveStatsToProfile();
        Assert.Equal(1, Tournament.current.RoundWon());

        // Popping leaves the race's screen and returns to the underground screen.
        controller.PopScreen();
        Assert.Same(screen, controller.current);
        // Collecting the bank asks first; yes closes the question and the underground.
        Press(screen.getButton);
        Assert.Equal("Underground_exit_Popup", controller.currentScreen);
        controller.PopScreen();
        // The tournament ends when the bank is collected, so Tournament.current is null with the
        // prize screen on top.
        controller.PopScreen();
        var prizes = Assert.IsType<UndergroundPrizeScreen>(controller.current);
        Assert.Null(Tournament.current);
        Assert.Equal(4, prizes.boxes.Count);
        Frames.RunFor(6f);

        // With one round won the bank holds one card: the first box pressed opens, the second
        // stays shut.
        Press(prizes.boxes[2]);
        Press(prizes.boxes[3]);
        Assert.True(prizes.boxes[2].opened);
        Assert.False(prizes.boxes[3].opened);
        // 500 common from the opened box's card reward, and one Chapter1 Engine Street card from
        // the won round.
        Assert.Equal(500, Settings.Instance.fund.common);
        Assert.Equal(1, Settings.Instance.GetFreeUpgradeCardsByClass(InfoCarData.CarClass.Chapter1.ToString())[UpgradeData2.UpgradeCategory.Engine][UpgradeData2.UpgradeGrade.Street]);

        // In a new underground a lost round hides the bank and the next reward.
        Settings.Instance.profile.CurrentTournament = new NetworkModel.TournamentInfo(tournamentData.name, opponents, -1);
        // The same opponent list is reused, so the flags the first tournament set on it are
        // cleared.
        opponents.ForEach(o => o.IsPlayed = o.Defeated = false);
        Assert.Equal(Tournament.RestoreResult.Restored, Tournament.RestoreTournament(tournamentData, null));
        controller.PopScreen();
        // Pushing by type returns the same underground screen object as before.
        Assert.Same(screen, controller.PushScreen<UndergroundScreen>());
        Frames.Step();
        Press(screen.raceButton);
        Frames.Step();
        // The versus screen from the first tournament is pressed again, and a new race scene is
        // built for this round.
        Press(versus.raceButton);
        stats = RaceScene(out car);
        Frames.Step();
        stats.OnStageStart(car);
        // This round is lost, so more rounds are played than won.
        stats.OnStageComplete(car, false);
        stats.SaveStatsToProfile();
        Assert.True(Tournament.current.RoundPlayed() > Tournament.current.RoundWon());
        controller.PopScreen();
        Assert.Same(screen, controller.current);
        foreach (var box in new[] { screen.bank, screen.nextReward })
        {
            // After the loss both boxes' animators have Hide on and Show off.
            Assert.True(box.prizeLabelState.GetBool(Animator.StringToHash("Hide")));
            Assert.False(box.prizeLabelState.GetBool(Animator.StringToHash("Show")));
        }
    }
}
