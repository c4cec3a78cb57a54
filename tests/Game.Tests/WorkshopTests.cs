/*
 * Plays whole garage and tournament flows through the game's own components on hand-built scenes:
 * the online ladder's sign-in check, a tournament started with a ticket whose won rounds pay, an
 * upgrade card dragged onto the car and installed, cards stacked in the workshop to upgrade a part
 * on a timer, and a split-screen car's upgrades. Each test gets a new data folder and Settings
 * instance. Every top-level object goes through Make into the made list, which Dispose destroys.
 * Link fills the serialized fields that prefabs set in the inspector with new children, so screens
 * run without prefabs. Input, touches and handed resources are reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using CarX;
using UnityEngine;
using Xunit;
using static ScenePart;

public class WorkshopTests : IDisposable
{
    /// <summary>
    /// Top-level objects only; children are left out because destroying their parent removes them
    /// too.
    /// </summary>
    readonly List<GameObject> made = new List<GameObject>();

    public WorkshopTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        // Destroying the old Settings object means Settings.Instance in this test is not the one
        // an earlier test left.
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, bool active = true, GameObject parent = null)
    {
        var go = new GameObject(name);
        // Inactive objects serve as prototypes, so their components do not run until they are
        // shown or activated.
        go.SetActive(active);
        if (parent != null)
            go.transform.parent = parent.transform;
        else
            made.Add(go);
        return go;
    }

    // The screen controller with the given prototypes, held inactive as prefabs are.
    ScreenController Screens(params GameObject[] prefabs)
    {
        return ScenePart.Controller(Make("UI", false), prefabs);
    }

    GameObject MsgBoxPrefab()
    {
        // The prototype stays inactive and gets its label and button as children, which the
        // controller then shows as the warning screen.
        GameObject prefab = Make("WarningPopup", false);
        var box = prefab.AddComponent<MsgBox>();
        box.label = Child<UILabel>(prefab);
        box.button = Child<UIButton>(prefab);
        return prefab;
    }

    [Fact]
    public void TheLadderSignsInToConnectAndStopsThereWhenSignInIsRefused()
    {
        ScreenController screens = Screens(MsgBoxPrefab());
        // Sign-in was tried once before and cloud saves are off, so only the ladder asks for one.
        Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried = true;
        Settings.Instance.profile.Account.ConnectToGooglePlus = false;
        Make("Social").AddComponent<SocialHelper>();
        // The ladder is reached through its Instance, and it is added to made so that Dispose
        // removes it.
        OnlineLadder ladder = OnlineLadder.Instance;
        made.Add(ladder.gameObject);

        // One second of frames lets the ladder try to sign in and then show the refusal warning.
        Frames.RunFor(1f);

        Assert.Equal("You should authorize to proceed.", screens.GetScreen<MsgBox>(false).label.text);
        Assert.Equal("WarningPopup", screens.currentScreen);
        // The ladder stays in its connecting state with no player, since sign-in never succeeded.
        Assert.True(ladder.Connecting);
        Assert.Null(ladder.Player);
    }

    // The player's car: the quarter-mile best 15 s, 14.5 s with any booster.
    static NetworkModel.Car PlayerCar(string model, double rating)
    {
        var dragTimes = new List<NetworkModel.DragTime>();
        // Every distance the opponents table knows gets the same list, so whatever distance is
        // asked for, the base time is 15 s.
        for (int i = 0; i < Opponents.Distance.Lengths.Length; i++)
            dragTimes.Add(new NetworkModel.DragTime(new List<double> { 15, 14.5, 14.5, 14.5 }));
        var car = new NetworkModel.Car(model, 1, new UpgradeData2.UpgradeList(false).ToNetworkModel(), dragTimes, rating);
        // The car is added to the profile and made current, so code that reads the current car
        // finds this one with its rating.
        Settings.Instance.profile.Cars.Add(car);
        Settings.Instance.profile.CurrentCar = model;
        return car;
    }

    // A quarter-mile tournament of two rounds: opponents 0.2 to 0.6 s behind the player, the second round paying twice the first.
    TournamentData Tournament2()
    {
        GameObject go = Make("city_night");
        var data = go.AddComponent<TournamentData>();
        data.tournamentLevel = Make("TournamentLevel", true, go).AddComponent<LevelData>();
        data.tournamentLevel.dragDistance = LevelData.DragDistance.mile_1_4;
        data.racesCountToWin = 2;
        for (int i = 0; i < 2; i++)
        {
            data.tournamentLevel.opponentData.Add(new LevelData.OpponentCar("opponent" + i, "hatch", ""));
            // Opponent times lie on top of the player's 15 s: 0.2 to 0.6 s behind gives the 15.2
            // to 15.6 s checked in the tournament test.
            data.opponentTimes.Add(new TournamentData.TimeRange { minTime = 0.2f, maxTime = 0.6f });
            data.opponentBoostersTimeFactors.Add(new TournamentData.TimeRange());
            data.opponentReactionTimes.Add(new TournamentData.TimeRange { minTime = 0.2f, maxTime = 0.3f });
            data.fakeBoosters.Add(new TournamentData.FakeBooster { minQuota = 2f });
            data.roundRewards.Add(new TournamentData.RoundReward());
            // The coefficient is 1 for the first round and 2 for the second, the last factor of
            // the prize formula.
            data.rewardCoef_New.Add(i + 1);
        }
        return data;
    }

    [Fact]
    public void ATicketStartsATournamentWithOpponentsFromTheTableWhoseWonRoundsPay()
    {
        GameObject carData = Make("InfoCarData");
        carData.AddComponent<DriverNames>().firstNames.AddRange(new[] { "Ann", "Bob" });
        carData.AddComponent<InfoCarData>();
        PlayerCar("hatch", 150);
        TournamentData data = Tournament2();
        Settings.Instance.profile.ProgressEvents.Undergrounds.TicketsCount = 0;
        // With no tickets StartNewTournament returns null and stores no tournament in the profile.
        Assert.Null(global::Tournament.StartNewTournament(data, null, false));
        Assert.Null(Settings.Instance.profile.CurrentTournament);

        Settings.Instance.profile.ProgressEvents.Undergrounds.TicketsCount = 2;
        global::Tournament tournament = global::Tournament.StartNewTournament(data, null, false);
        made.Add(tournament.gameObject);
        // Three frames let the tournament pick its opponents before opponentsRedy and the ticket
        // count are checked; one of the two tickets is used.
        Frames.Run(3);

        Assert.True(tournament.opponentsRedy);
        Assert.Equal(1, Settings.Instance.profile.ProgressEvents.Undergrounds.TicketsCount);
        foreach (NetworkModel.TournamentOpponent opponent in tournament.Profile.Opponents)
        {
            // Only the hatch's table reaches 15.2 to 15.6 s; its rating is the table's for that time.
            Assert.Equal("hatch", opponent.Car);
            Assert.InRange(opponent.Time, 15.2, 15.6);
            Assert.Equal(Opponents.Instance.GetRating("hatch", Opponents.Distance.Quart, (float)opponent.Time), (float)opponent.FakeRating);
        }

        // Both rounds won, as the race records them.
        GameObject race = Make("Race");
        race.AddComponent<WinConditionalController>();
        var stats = race.AddComponent<RaceStats>();
        // A frame is stepped so that the race's components have started before the player car is
        // set up.
        Frames.Step();
        GameObject playerCar = Make("player_car", false);
        playerCar.AddComponent<CarUpgradeData>();
        var car = playerCar.AddComponent<CarDragRace>();
        car.driverName = "player";
        // The car object stays inactive; this marks it as the player's car for the race stats.
        car.notifyAsPlayerCar(0);
        for (int i = 0; i < 2; i++)
        {
            // Each round selects its opponent and the tournament level before the stats run, and
            // saving the stats records the win, so two passes make two won rounds.
            tournament.opponentSelected = i;
            Settings.Instance.levelData = data.tournamentLevel;
            stats.Reset();
            stats.OnStageStart(car);
            stats.OnStageComplete(car, true);
            stats.SaveStatsToProfile();
        }
        Assert.Equal(2, tournament.RoundWon());

        // The prize screen pays the last won round: (1000 + 200 * class 0) * (1 + 150 / 300) * 2.
        GameObject prizes = Make("UndergroundPrize", false);
        // With class 0 and rating 150 the formula gives 1000 * 1.5 * 2 = 3000 of the common money,
        // which is the whole fund checked below, since the new data folder started with none.
        var prize = prizes.AddComponent<UndergroundPrizeScreen>();
        // The prize grid is 2 by 2, and boxesCount, read from it, sets how many card rewards to
        // draw.
        prize.boxesHorz = prize.boxesVert = 2;
        prize.boxProto = Make("box", true, prizes).AddComponent<UndegroundPrizeBox>();
        prize.boxProto.animator = prize.boxProto.gameObject.AddComponent<Animator>();
        prize.buyAdditional = Child<UIButton>(prizes);
        prize.getButton = Child<UIButton>(prizes);
        prize.SetupRewards(data.GetRandomCardRewards(prize.boxesCount), tournament.GetResultRewards(-1), tournament.RoundWon());
        Assert.Equal(new Money(3000, 0), Settings.Instance.UpdateAndGetFund());
    }

    // Links every unset widget, button, sprite or object field of target, as the prefab does, to a new
    // child of owner; serializable classes of such fields (bar data, slots) are made and linked the same way,
    // and unset texts are empty.
    internal static void Link(GameObject owner, object target)
    {
        foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Only the fields Unity would serialize are linked: public ones and private ones
            // marked SerializeField, minus any marked NonSerialized.
            if (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField)))
                continue;
            Type t = f.FieldType;
            object value = f.GetValue(target);
            // Only unset fields are filled. The cast makes the comparison use Unity's null check,
            // and abstract types are skipped because AddComponent cannot make them.
            if ((typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) && !t.IsAbstract && value as UnityEngine.Object == null)
            {
                var go = new GameObject(f.Name);
                go.transform.parent = owner.transform;
                // A GameObject field gets the new child itself; a component field gets a new
                // component of the field's type on it.
                f.SetValue(target, t == typeof(GameObject) ? go : go.AddComponent(t));
            }
            else if (t == typeof(string) && value == null)
                f.SetValue(target, string.Empty);
            else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute)) && t.DeclaringType != null)
            {
                if (value == null)
                    f.SetValue(target, value = Activator.CreateInstance(t));
                // Only nested serializable classes are followed. An existing instance keeps its
                // values and only has its own empty fields filled, as powerBar below relies on.
                Link(owner, value);
            }
        }
    }

    // Sprites and colours of every category and grade.
    static UpgradePartPaintData PaintData(GameObject owner)
    {
        var paint = Child<UpgradePartPaintData>(owner);
        // One entry per category from Engine up to, but not including, Max, and the same for
        // grades from Nothing; the enum names serve as icon and background names.
        for (var c = UpgradeData2.UpgradeCategory.Engine; c < UpgradeData2.UpgradeCategory.Max; c++)
            paint.categoryData.Add(new UpgradePartPaintData.CategoryData { category = c, icon = c.ToString() });
        for (var g = UpgradeData2.UpgradeGrade.Nothing; g < UpgradeData2.UpgradeGrade.Max; g++)
            paint.gradeData.Add(new UpgradePartPaintData.GradeData { grade = g, bkg = g.ToString() });
        return paint;
    }

    static UIToggle Toggle(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        // The box collider at this position is what a pointer over that point hits.
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Animator>();
        return go.AddComponent<UIToggle>();
    }

    // The upgrade screen of the garage for the engine: its part cards, the car's six slots around the
    // screen's centre, the figures and the install button.
    UpgradeScreen UpgradeScreen(Vector3 slotsAt)
    {
        GameObject go = Make("UpgradeScreen4", false);
        var screen = go.AddComponent<UpgradeScreen>();
        UpgradePartPaintData paint = PaintData(go);
        screen.upgradeCategorySelector = Child<UpgradeCategorySelector>(go);
        screen.upgradeCategorySelector.savePosition = false;
        screen.upgradeCategorySelector.categories.Add(UpgradeData2.UpgradeCategory.Engine);
        screen.upgradeCategorySelector.toggles.Add(Toggle(go, "engine", Vector3.zero));
        screen.upgradePartSelector = Child<UpgradePartSelector>(go);
        screen.upgradePartSelector.savePosition = false;
        screen.carUpgradeSlots = Child<CarUpgradeSlots>(go);
        screen.carUpgradeSlots.savePosition = false;
        // The part selector needs links back to the screen, the category selector and the slots.
        foreach (string field in new[] { "upgradeScreen", "upgradeCategorySelector", "carUpgradeSlots" })
            Wire(screen.upgradePartSelector, field, field == "upgradeScreen" ? screen : field == "carUpgradeSlots" ? screen.carUpgradeSlots : screen.upgradeCategorySelector);
        screen.carUpgradeSlots.upgradeCategorySelector = screen.upgradeCategorySelector;
        screen.carUpgradeSlots.upgradePartSelector = screen.upgradePartSelector;
        screen.carUpgradeSlots.paintData = paint;
        // Four part cards, each with a price label that carries an AnimatedColor.
        for (int i = 0; i < 4; i++)
        {
            UIToggle card = Toggle(go, "card" + i, Vector3.zero);
            Wire(card.gameObject.AddComponent<UpgradePart>(), "paintData", paint);
            screen.upgradePartSelector.toggles.Add(card);
            screen.upgradePartSelector.priceLabels.Add(Child<UILabel>(card.gameObject));
            screen.upgradePartSelector.priceLabels[i].gameObject.AddComponent<AnimatedColor>();
        }
        var slots = new List<UpgradeSlot>();
        // All six slots sit at slotsAt with a 10-unit collider, so a drag that ends at the view's
        // centre lands on them.
        for (int i = 0; i < 6; i++)
        {
            UIToggle slot = Toggle(go, "slot" + i, slotsAt);
            slot.GetComponent<BoxCollider>().size = new Vector3(10, 10, 10);
            screen.carUpgradeSlots.toggles.Add(slot);
            slots.Add(new UpgradeSlot());
            // Link gives each slot's widget fields new children under its toggle.
            Link(slot.gameObject, slots[i]);
        }
        Wire(screen.carUpgradeSlots, "slots", slots);
        // Slots and paint data are set before Link, so it only fills what is still empty.
        Link(go, screen.carUpgradeSlots);
        screen.carParamsView = Child<CarParamsView>(go);
        // powerBar is made before Link so that its format and max are kept; Link then adds its
        // missing label, which the test reads.
        screen.carParamsView.powerBar = new CarParamsView.BarData { format = "{0}", max = 1000 };
        Link(go, screen.carParamsView);
        // Linking the screen last gives it the pins and install button; the pins then need a
        // UIWidget and their own fields linked.
        Link(go, screen);
        foreach (MapPin pin in new MapPin[] { screen.pinBlackMarket, screen.pinWorkShop })
        {
            pin.gameObject.AddComponent<UIWidget>();
            Link(pin.gameObject, pin);
        }
        return screen;
    }

    // The garage's screen controller with the bank and its lack-of-money popup.
    ScreenController BankScreens()
    {
        GameObject bank = Make("Bank", false);
        var bankScreen = bank.AddComponent<BankScreen>();
        // The bank screen is linked in full; the popup only needs its GoToBank component, which
        // the tests expect as the current screen when money runs short.
        Link(bank, bankScreen);
        GameObject popup = Make("LackOfMoneyPopup", false);
        popup.AddComponent<GoToBank>();
        return Screens(bank, popup);
    }

    [Fact]
    public void APartDraggedOntoTheCarIsInstalledForItsPriceAndRaisesTheCarsFigures()
    {
        Make("InfoCarData").AddComponent<InfoCarData>();
        PlayerCar("hatch", 150);
        // The car as the figures read it.
        GameObject carX = Make("hatch", false);
        carX.AddComponent<Rigidbody>();
        carX.AddComponent<CARXCar>();
        Resources.Hand("CarX/hatch", carX);
        // The player's fame, which the install reports; the game keeps the one it makes.
        Resources.Hand("Fame", Make("Fame", false).AddComponent<Fame>().gameObject);
        // One uncommon engine card for the Chapter1 class, the first card the screen is expected
        // to show.
        Settings.Instance.AddUpgradeCard(InfoCarData.CarClass.Chapter1, UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Uncommon);
        // 500 is half the install price checked below, so the first install is refused.
        Money.AddIt(new Money(500, 0));
        var installed = new List<NetworkModel.UpgradeCard>();
        // Only cards with a non-zero grade are kept, so the single entry checked later is the
        // installed card.
        Action<List<NetworkModel.UpgradeCard>> onInstall = cards => installed.AddRange(cards.FindAll(c => c.Grade != 0));
        EventsServer.onInstallParts += onInstall;
        ScreenController screens = BankScreens();
        Camera camera = Make("UICamera").AddComponent<Camera>();
        camera.gameObject.AddComponent<UICamera>();
        Frames.Step();
        // After the frame, ViewportToWorldPoint at 0.5, 0.5 gives the world point at the centre of
        // the view, where the slots go.
        UpgradeScreen screen = UpgradeScreen(camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0)));
        try
        {
            screen.gameObject.SetActive(true);
            // Three frames let the screen fill its cards from the profile.
            Frames.Run(3);
            UpgradePart card = screen.upgradePartSelector.toggles[0].GetComponent<UpgradePart>();
            Assert.Equal(UpgradeData2.UpgradeGrade.Uncommon, card.grade);
            // The stock power text is kept to compare with the value after the install.
            string stock = screen.carParamsView.powerBar.label.text;

            // The card is pressed with the mouse and dragged to the car's slots in the middle of the screen.
            Input.mousePosition = new Vector3(640, 360, 0);
            Input.SetMouseButton(0, true);
            // The card is pressed with the button held for one frame and then released, so the
            // drop happens at the mouse position over the slots.
            card.gameObject.SendMessage("OnPress", true);
            Frames.Step();
            Input.SetMouseButton(0, false);
            Frames.Step();
            // The card is only placed on the slots so far; the car's own engine stays stock until
            // the install, as the refused case shows.
            Assert.Equal((int)UpgradeData2.UpgradeGrade.Uncommon, screen.carUpgradeSlots.upgradeList.values(UpgradeData2.UpgradeCategory.Engine)[0].Grade);
            Assert.Equal("$ 1,000", screen.installButtonLabel.text);

            // 500 is not enough: the lack-of-money popup opens and the car keeps its stock engine.
            Press(screen.installButton);
            Assert.IsType<GoToBank>(screens.current);
            Assert.Equal(0, Settings.Instance.currentCar.Upgrades.Engine[0].Grade);

            // With 1,000 the install spends all of it, sets the engine grade, uses up the card and
            // fires onInstallParts once.
            Money.AddIt(new Money(500, 0));
            Press(screen.installButton);
            Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
            Assert.Equal((int)UpgradeData2.UpgradeGrade.Uncommon, Settings.Instance.currentCar.Upgrades.Engine[0].Grade);
            Assert.Equal(0, Settings.Instance.GetFreeUpgradeCardsByClass("Chapter1")[UpgradeData2.UpgradeCategory.Engine][UpgradeData2.UpgradeGrade.Uncommon]);
            Assert.Single(installed);
            // Both labels are parsed with the invariant culture, and the installed engine must
            // read higher than stock.
            Assert.True(float.Parse(screen.carParamsView.powerBar.label.text, CultureInfo.InvariantCulture) > float.Parse(stock, CultureInfo.InvariantCulture));
        }
        finally
        {
            EventsServer.onInstallParts -= onInstall;
            // Handing null clears each handed asset, and the mouse state is put back for later
            // tests.
            Resources.Hand("CarX/hatch", null);
            // The loader keeps what it loaded, the handed car included.
            UnityEngine.Object.DestroyImmediate(GameAssetLoader.Instance.gameObject);
            Resources.Hand("Fame", null);
            Input.SetMouseButton(0, false);
            Input.mousePosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Builds a slot whose widget fields are linked under a new child of parent.
    /// </summary>
    static UpgradeSlot Slot(GameObject parent, string name)
    {
        var slot = new UpgradeSlot();
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        Link(go, slot);
        return slot;
    }

    // The workshop: its card strip, and the stack's slot around the screen's centre.
    WorkshopScreen Workshop(Vector3 slotAt)
    {
        GameObject go = Make("UpgradeWorkShop", false);
        var screen = go.AddComponent<WorkshopScreen>();
        UpgradePartPaintData paint = PaintData(go);
        screen.partSelector = Child<WorkShopPartSelector>(go);
        screen.workShopSlots = Child<WorkShopSlots>(go);
        // One card prototype under the strip; the selector gets it as firstPart.
        GameObject card = Make("part", true, screen.partSelector.gameObject);
        card.AddComponent<BoxCollider>();
        Wire(card.AddComponent<UpgradePart>(), "paintData", paint);
        Wire(screen.partSelector, "firstPart", card.GetComponent<UpgradePart>());
        Wire(screen.partSelector, "workShopSlots", screen.workShopSlots);
        Link(screen.partSelector.gameObject, screen.partSelector);
        // The stack's drop collider sits at slotAt with a 10-unit box, like the slots of the
        // upgrade screen.
        var drop = Make("slotCollider", true, go).AddComponent<BoxCollider>();
        drop.transform.position = slotAt;
        drop.size = new Vector3(10, 10, 10);
        // Each pair of field name and value is wired into the slots component, the three slots
        // left, middle and right included.
        foreach (var field in new[] { ("slotCollider", (object)drop), ("partSelector", screen.partSelector), ("paintData", paint),
            ("leftSlot", Slot(go, "left")), ("middleSlot", Slot(go, "middle")), ("rightSlot", Slot(go, "right")) })
            Wire(screen.workShopSlots, field.Item1, field.Item2);
        // Linking comes after the wiring, so only fields still empty get new children.
        Link(screen.workShopSlots.gameObject, screen.workShopSlots);
        Link(go, screen);
        return screen;
    }

    // A card of the strip dragged onto the stack in the middle of the screen.
    static void DragOntoStack(UpgradePart part)
    {
        // One touch at 640, 360 is the drag position for a frame; clearing the touches ends the
        // drag, and three more frames let the stack update.
        Input.touches = new[] { new Touch { fingerId = 1, phase = TouchPhase.Moved, position = new Vector2(640, 360) } };
        part.gameObject.SendMessage("OnDragStart");
        Frames.Step();
        Input.touches = new Touch[0];
        Frames.Run(3);
    }

    [Fact]
    public void CardsStackedInTheWorkshopUpgradeAPartThroughItsTimerWhichGoldSkipsAndThePartIsCollected()
    {
        Make("InfoCarData").AddComponent<InfoCarData>();
        PlayerCar("hatch", 150);
        var engine = UpgradeData2.UpgradeCategory.Engine;
        Settings.Instance.AddUpgradeCard(InfoCarData.CarClass.Chapter1, engine, UpgradeData2.UpgradeGrade.Common);
        Settings.Instance.AddUpgradeCard(InfoCarData.CarClass.Chapter1, engine, UpgradeData2.UpgradeGrade.Pro);
        ScreenController screens = BankScreens();
        Camera camera = Make("UICamera").AddComponent<Camera>();
        camera.gameObject.AddComponent<UICamera>();
        Frames.Step();
        WorkshopScreen workshop = Workshop(camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0)));
        // The drag handlers read the current touch, so one is set here and cleared in finally.
        UICamera.currentTouch = new UICamera.MouseOrTouch();
        try
        {
            workshop.gameObject.SetActive(true);
            Frames.Run(3);

            // The common card is the one upgraded; the pro card adds 16 of the 10 it needs.
            DragOntoStack(workshop.partSelector.partList[0]);
            // After one card the upgrade button stays hidden; a second card shows it.
            Assert.False(workshop.menuUpButton.gameObject.activeSelf);
            DragOntoStack(workshop.partSelector.partList[0]);
            Assert.Equal(2, workshop.workShopSlots.stackCards.Count);
            Assert.True(workshop.menuUpButton.gameObject.activeSelf);
            // The middle slot's delete takes only the last card off the stack, which goes back to the strip.
            Press(workshop.transform.Find("middle/delete"));
            Assert.Single(workshop.workShopSlots.stackCards);
            // The left slot still holds the first card after the delete.
            Assert.True(workshop.workShopSlots.isSetLeftSlot);
            DragOntoStack(workshop.partSelector.partList[0]);
            Assert.Equal(2, workshop.workShopSlots.stackCards.Count);

            // Both cards are used and the upgrade takes the common grade's 600 s.
            Press(workshop.menuUpButton);
            Frames.Run(3);
            Dictionary<UpgradeData2.UpgradeGrade, int> cards = Settings.Instance.GetFreeUpgradeCardsByClass("Chapter1")[engine];
            Assert.Equal(0, cards[UpgradeData2.UpgradeGrade.Common] + cards[UpgradeData2.UpgradeGrade.Pro]);
            // The timer label is private, so it is read by reflection.
            UILabel timer = (UILabel)typeof(WorkshopScreen).GetField("timerTxtLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(workshop);
            // The count runs in whole seconds from 600: it shows 00:09:59 now and 00:09:58 after
            // 1.5 s more of frames.
            Assert.Equal("00:09:59", timer.text);
            Frames.RunFor(1.5f);
            Assert.Equal("00:09:58", timer.text);
            // Skipping the rest costs a gold per full 300 s left: without gold the bank is offered.
            Assert.Equal(new Money(0, 1), workshop.GetCurrentCost());
            Press(workshop.timeGoldButton);
            Assert.IsType<GoToBank>(screens.current);
            // The refused skip leaves the part unfinished, so the complete button stays hidden.
            Assert.False(workshop.completeBtn.gameObject.activeSelf);

            Money.AddIt(new Money(0, 1));
            Press(workshop.timeGoldButton);
            // Paying the gold ends the timer within a few frames and shows the complete button.
            Frames.Run(3);
            Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
            Assert.True(workshop.completeBtn.gameObject.activeSelf);

            Press(workshop.completeBtn);
            // Collecting gives one uncommon engine card and removes the workshop entry from the
            // profile.
            Assert.Equal(1, Settings.Instance.GetFreeUpgradeCardsByClass("Chapter1")[engine][UpgradeData2.UpgradeGrade.Uncommon]);
            Assert.Null(Settings.Instance.profile.ProgressEvents.Workshop);
        }
        finally
        {
            UICamera.currentTouch = null;
            Input.touches = new Touch[0];
        }
    }

    [Fact]
    public void ASplitScreenCarHasEachUpgradeCountAsThatManyCards()
    {
        // The runtime rating of 250 becomes the car's RuntimeRating.
        var info = new LocalMultiplayerCarSettings.CarInfo { carName = "hatch", ratingRuntime = 250 };
        var engine = new LocalMultiplayerCarSettings.UpgradeInfo { cat = UpgradeData2.UpgradeCategory.Engine };
        engine.upgrades.Add(new LocalMultiplayerCarSettings.CategoryInfo { grade = UpgradeData2.UpgradeGrade.Common, count = 3 });
        engine.upgrades.Add(new LocalMultiplayerCarSettings.CategoryInfo { grade = UpgradeData2.UpgradeGrade.Street, count = 1 });
        info.categories.Add(engine);
        LevelData level = Make("SplitScreenLevel").AddComponent<LevelData>();

        LocalMultiplayerSelectCarScreen.AddCar(level, "Player 1", new CarList.CarData(info));

        LevelData.OpponentCar car = Assert.Single(level.playerData);
        // Each upgrade fills as many slots as its count: three slots for Common and one for
        // Street, with the other two empty, so the grades read 1, 1, 1, 3, 0, 0.
        Assert.Equal(new[] { 1, 1, 1, 3, 0, 0 }, car.upgrades.values(UpgradeData2.UpgradeCategory.Engine).ConvertAll(c => c.Grade));
        Assert.Equal(250f, car.RuntimeRating);
    }
}
