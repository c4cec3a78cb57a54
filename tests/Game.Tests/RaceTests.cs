using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using dependency;
using UnityEngine;
using Xunit;
using static ScenePart;

public class RaceTests : IDisposable
{
    // Prototypes (cars, screens) sit under an inactive holder, as prefabs do.
    readonly GameObject prefabs = new GameObject("RaceTestsPrefabs");
    readonly List<GameObject> made = new List<GameObject>();
    readonly List<string> handed = new List<string>();
    readonly float frameTime = Frames.FrameTime;

    public RaceTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        DropSettings();
        prefabs.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(prefabs);
        Frames.FrameTime = Time.fixedDeltaTime;
        DropOpponents();
    }

    public void Dispose()
    {
        // The race's cars and the controllers it made, which a scene load would take away.
        if (Race.Instance)
        {
            foreach (CarDragRace car in Race.Instance.cars)
                made.Add(car.gameObject);
            for (StageBase stage = Race.Instance.stage; stage; stage = stage.next)
                stage.controllers.ForEach(c => made.Add(c.gameObject));
        }
        foreach (GameObject go in made)
            if (go)
                UnityEngine.Object.DestroyImmediate(go);
        // The screens' shared cache keeps the prototypes it was given; they go with the holder.
        var cache = ScreenCache();
        foreach (string name in new List<string>(cache.Keys))
            if (cache[name] && cache[name].transform.parent == prefabs.transform)
                cache.Remove(name);
        UnityEngine.Object.DestroyImmediate(prefabs);
        foreach (string path in handed)
            Resources.Hand(path, null);
        if (GameObject.Find("__GameAssetLoader"))
            UnityEngine.Object.DestroyImmediate(GameObject.Find("__GameAssetLoader"));
        DropSettings();
        Time.timeScale = 1f;
        Frames.FrameTime = frameTime;
        LoadingScreen.loadingQueue.Clear();
        GasData.ResetGasSpendedState();
        while (GameObject.Find("LoadingScreen2(Clone)"))
            UnityEngine.Object.DestroyImmediate(GameObject.Find("LoadingScreen2(Clone)"));
        DropOpponents();
    }

    // The opponents' table is loaded once and kept; the tests hand their own and drop it after.
    static void DropOpponents()
    {
        typeof(Opponents).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
    }

    static void DropSettings()
    {
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.parent = parent;
        if (parent == null)
            made.Add(go);
        return go;
    }

    T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    // A race car prefab as the race loads it by model name: body, CarX car and tachometer.
    void CarPrefab(string model, bool raceParts = false, float torque = 400f)
    {
        GameObject go = Make(model, prefabs.transform);
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<CARXCar>().GetCarDescRef().engine.maxTorque = torque;
        go.AddComponent<CarUpgradeData>();
        var car = go.AddComponent<CarDragRace>();
        car.setFrontPoint(Make("front", go.transform).transform);
        car.frontPoint.localPosition = new Vector3(0f, 0f, 2f);
        car.setWheelsLocators(Make("fl", go.transform).transform, Make("fr", go.transform).transform, Make("rl", go.transform).transform, Make("rr", go.transform).transform);
        go.AddComponent<CarRpmInterpolator>();
        if (raceParts)
        {
            go.AddComponent<FakeCarPhysic>();
            var paint = Add<CarVisual.CarPaint>("paint", go.transform);
            paint.Settings = CarVisualSettings.LoadSettingsByCarName(model);
            Wire(paint, "_staticPaintMap", paint.gameObject.AddComponent<CarStaticPaintMap>());
            Wire(paint, "_carPaintFillMeshCompact", System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(CarCompactMesh)));
        }
        string path = "CarDragRace/" + model;
        Resources.Hand(path, go);
        handed.Add(path);
    }

    // A straight lane along x at the given z.
    CachedSpline Lane(Transform parent, float z, float length)
    {
        var lane = Make("lane", parent);
        for (int i = 0; i <= 4; i++)
            Make("node", lane.transform).transform.position = new Vector3(length * i / 4f, 0f, z);
        var cached = lane.AddComponent<CachedSpline>();
        cached.spline = lane.AddComponent<Spline>();
        return cached;
    }

    // Two lanes along x, the start marker at 20 and the end marker at the finish.
    void Track(float length)
    {
        var root = Make("track");
        root.AddComponent<TrackProgress>();
        Make("start").transform.position = new Vector3(20f, 0f, 2f);
        GameObject.Find("start").AddComponent<StartMarker>();
        Make("end", root.transform).transform.position = new Vector3(length, 0f, 0f);
        root.transform.Find("end").gameObject.AddComponent<EndMarker>();
        var track = root.AddComponent<TrackControl>();
        // Its own Start would take the distance from the level's settings; the tests give it.
        track.enabled = false;
        track.tracks = new[] { Lane(root.transform, 0f, length + 100f), Lane(root.transform, 4f, length + 100f) };
        track.InitRaceDistance(length);
    }

    // The opponents' table: the coupe's quarter- and half-mile times against its upgrade share.
    void OpponentsTable()
    {
        var table = ScriptableObject.CreateInstance<Opponents>();
        var coupe = new Opponents.Car { Name = "coupe" };
        foreach (int d in new[] { Opponents.Distance.Half, Opponents.Distance.Quart })
        {
            float scale = d == Opponents.Distance.Half ? 1.6f : 1f;
            coupe.RaceData[d].raceCache.Add(new Opponents.QuotaStat { time = 20f * scale, overallValue = 0f });
            coupe.RaceData[d].raceCache.Add(new Opponents.QuotaStat { time = 12f * scale, overallValue = 1f });
        }
        table.Cars = new List<Opponents.Car> { coupe };
        Resources.Hand("Opponents/Opponents", table);
        handed.Add("Opponents/Opponents");
    }

    // Fills the UI references a scene part holds, as the scene does: a child for each widget, button or object left empty.
    void FillUi(Component part, params string[] leave)
    {
        foreach (var field in part.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
        {
            Type t = field.FieldType;
            if (Array.IndexOf(leave, field.Name) >= 0 || field.GetValue(part) is UnityEngine.Object o && o)
                continue;
            if (t == typeof(GameObject))
                field.SetValue(part, Make(field.Name, part.transform));
            else if (typeof(UIWidget).IsAssignableFrom(t) || t == typeof(UIButton) || t == typeof(UISlider) || t == typeof(CarRaitingLabel) || t == typeof(CarClassLabel))
                field.SetValue(part, Make(field.Name, part.transform).AddComponent(t));
        }
    }

    // The result screen's prototype: its title, the drivers' rows, the money rows (race, launch, shift) and its buttons.
    ResultScreen ResultPrototype()
    {
        var screen = Add<ResultScreen>("ResultScreen3", prefabs.transform);
        Wire(screen, "_activateDelay", 0.5f);
        Add<Camera>("camera", screen.transform);
        screen.shield = Add<UIWidget>("shield", screen.transform);
        screen.titleAnimator = Add<Animator>("title", screen.transform);
        screen.playerRecordsAnimator = Add<Animator>("records", screen.transform);
        screen.startAnim = Add<Programator>("anim", screen.transform);
        screen.driverNames = Add<DriverNames>("names", screen.transform);
        screen.driverNames.playerName = "You";
        for (int i = 0; i < 3; i++)
            screen.moneyRewards.Add(new ResultScreen.MoneyReward { root = Make("reward", screen.transform), rewardValue = Add<UILabel>("value", screen.transform) });
        for (int i = 0; i < 2; i++)
        {
            screen.playerRecords.Add(Add<ResultScreenPlayerRecord>("record", screen.transform));
            FillUi(screen.playerRecords[i]);
        }
        screen.buttonNext = Add<UIButton>("next", screen.transform);
        screen.restartButton = Add<UIButton>("restart", screen.transform);
        return screen;
    }

    // The pause menu's prototype: restart, leave (to the garage) and options, each with its animator.
    PauseScreen PausePrototype()
    {
        var screen = Add<PauseScreen>("PauseInGame", prefabs.transform);
        Wire(screen, "toggleSelector", Add<ToggleSelector>("toggles", screen.transform));
        foreach (string button in new[] { "restartButton", "exitButton", "optionsBtn" })
        {
            var b = Add<UIButton>(button, screen.transform);
            b.gameObject.AddComponent<Animator>();
            Wire(screen, button, b);
        }
        Wire(screen, "exitButton", null);
        var exit = Add<UIButton>("exit", screen.transform);
        exit.gameObject.AddComponent<Animator>();
        exit.gameObject.AddComponent<ActionButton>().action = ActionButton.Action.LoadGarage;
        Wire(screen, "exitButton", exit);
        return screen;
    }

    // A scene's UI: the screen controller with its screens' prototypes, made when first asked for.
    ScreenController Screens(string name, params IScreen[] prototypes)
    {
        return ScenePart.Controller(Make(name, null, false), prototypes.Select(s => s.gameObject));
    }

    // The race's UI: the top info desk, the result screen and the pause menu.
    ScreenController Screens()
    {
        ScreenController controller = Screens("RaceUI", ResultPrototype(), PausePrototype());
        GameObject desk = Make("TopInfoDesk", null, false);
        FillUi(desk.AddComponent<CarInfoDesk>(), "champRoot");
        desk.SetActive(true);
        return controller;
    }

    // A screen the garage starts on.
    class GarageStart : IScreen
    {
    }

    // The garage scene's start: its initializer with its UI, as the player comes back from a race or opens the game.
    void Garage()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Garage");
        Frames.Step();
        CarData();
        ScreenController screens = Screens("GarageUI", Add<GarageStart>("GarageMenu", prefabs.transform));
        var garage = Make("Garage", null, false).AddComponent<GarageInitializer>();
        garage.screenController = screens;
        garage.startScreen = prefabs.transform.Find("GarageMenu").gameObject;
        garage.gameObject.SetActive(true);
        Frames.Step();
    }

    // The crash pieces the race warms up: one fragment, one paint piece and one sparkle.
    void CrashPrefab()
    {
        GameObject go = Make("CrashController", prefabs.transform);
        var pieces = new CrashFragmentsParams();
        GameObject piece = Make("piece", go.transform);
        piece.AddComponent<MeshRenderer>().sharedMaterial = new UnityEngine.Material(Shader.Find("paint"));
        var one = new[] { piece };
        foreach (string group in new[] { "frag", "paints", "sparkles" })
        {
            Wire(pieces, group == "frag" ? "_fragments" : "_" + group, one);
            Wire(pieces, "_" + group + "MaxCount", 1);
        }
        Wire(go.AddComponent<CrashController>(), "_crashFragmentsParams", pieces);
        Resources.Hand("CrashController", go);
        handed.Add("CrashController");
    }

    // The fame table the race's end updates.
    void FamePrefab()
    {
        GameObject go = Make("Fame", prefabs.transform);
        go.AddComponent<Fame>();
        Resources.Hand("Fame", go);
        handed.Add("Fame");
    }

    // The level, the first of a career chapter of two: a quarter-mile drag race against one opponent in the coupe.
    LevelData Level()
    {
        // The chapters are kept from the map's scene into the race's.
        var chapter = Make("Chapter1").AddComponent<LevelsSequence>();
        UnityEngine.Object.DontDestroyOnLoad(chapter.gameObject);
        foreach (string name in new[] { "Race1", "Race2" })
            chapter.levelsSequence.Add(Make(name, chapter.transform).AddComponent<LevelData>());
        LevelData level = chapter.levelsSequence[0];
        level.levelsSequence = chapter;
        level.raceType = LevelData.RaceType.Drag;
        level.dragDistance = LevelData.DragDistance.mile_1_4;
        level.sceneName = "Race";
        level.opponentData.Add(new LevelData.OpponentCar { name = "opponent1", storyName = "Rival", car = "coupe", Time = 20f });
        level.winConditionals.Add(new SettingWinConditional { type = WinConditionalController.Type.Race });
        return level;
    }

    T Controller<T>(StageBase stage, string carName, bool raceCtrl = false) where T : CarController
    {
        var ctrl = Add<T>(typeof(T).Name + "_" + carName, stage.transform);
        ctrl.carName = carName;
        ctrl.raceCtrl = raceCtrl;
        stage.controllers.Add(ctrl);
        return ctrl;
    }

    // The lane keeping's tuning: look 8 m ahead, so a car on its lane is often within a step of its line, and take lateral
    // speed off at 5 m/s a second.
    static TrackSteering Steering(TrackSteering steering)
    {
        steering.poiOffset = new AnimationCurve(new Keyframe(0f, 8f));
        steering.poiOffsetForced = steering.poiOffset;
        steering.additionalSteeringSpeed = new AnimationCurve(new Keyframe(0f, 0f));
        steering.retreatRemoval = new AnimationCurve(new Keyframe(0f, 5f));
        return steering;
    }

    T Stage<T>(GameObject race, string name) where T : StageBase
    {
        var stage = Add<T>(name, race.transform);
        stage.controllers = new List<CarController>();
        stage.generators = new List<ControllerGenerator>();
        stage.gameObject.SetActive(false);
        // Each stage holds the controls it enables.
        stage.gameObject.AddComponent<EnabledControls>();
        return stage;
    }

    // The car table with the gas tank, kept from scene to scene.
    void CarData()
    {
        if (InfoCarData.instance)
            return;
        GameObject data = Make("InfoCarData", null, false);
        data.AddComponent<GasData>();
        data.AddComponent<InfoCarData>();
        UnityEngine.Object.DontDestroyOnLoad(data);
        data.SetActive(true);
    }

    // The race scene: the player's hatch against the level's opponent, through Countdown, RaceStage and RaceOver.
    Race RaceScene(LevelData level, Action<RaceStage> playerParts = null, Action track = null)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Race");
        Frames.Step();
        Settings settings = Settings.Instance;
        Soomla.Store.SoomlaStore.Initialize(new ShopDescription());
        var upgrades = new UpgradeData2.UpgradeList(false);
        upgrades.Fill(UpgradeData2.UpgradeGrade.Nothing);
        var times = new List<NetworkModel.DragTime>();
        foreach (float length in Opponents.Distance.Lengths)
            times.Add(new NetworkModel.DragTime(new List<double> { length / 30f, 0, 0, 0 }));
        settings.profile.Cars.Add(new NetworkModel.Car("hatch", 0, upgrades.ToNetworkModel(), times, 400));
        settings.profile.CurrentCar = "hatch";
        settings.levelData = level;
        CarPrefab("hatch", true);
        CarPrefab("coupe", true, 300f);
        OpponentsTable();
        CrashPrefab();
        FamePrefab();
        Make("LevelDataCommon").AddComponent<LevelDataCommon>();
        CarData();
        (track ?? (() => Track(402f)))();
        GameObject input = Make("player_input", null, false);
        input.AddComponent<EventsProxy>().proxyName = "player";
        input.SetActive(true);
        Screens();

        GameObject go = Make("Race", null, false);
        go.AddComponent<StagesManager>();
        go.AddComponent<RaceStats>();
        go.AddComponent<WinConditionalController>();
        var race = go.AddComponent<Race>();
        var rewards = ScriptableObject.CreateInstance<RaceRewardsData>();
        rewards.ClassRewardsData.Find(c => c.Class == InfoCarData.CarClassByName("hatch")).SkillReward = 600f;
        Wire(go.AddComponent<RaceRewardsController>(), "_raceRewardsData", rewards);
        race.startTracks = new[] { 0, 1 };
        race.raceMaterials = new PhysicMaterial[0];
        var countdown = Stage<Countdown>(go, "Countdown");
        countdown.counerInitialValue = 3;
        var raceStage = Stage<RaceStage>(go, "RaceStage");
        var over = Stage<RaceOver>(go, "RaceOver");
        countdown.next = raceStage;
        raceStage.next = over;
        race.stage = countdown;
        Controller<WarmUp>(countdown, "player");
        Controller<CarInputController>(raceStage, "player", true);
        Steering(Controller<TrackSteering>(raceStage, "player"));
        playerParts?.Invoke(raceStage);
        if (level.opponentData.Count > 0)
        {
            Controller<AiWarmUp>(countdown, "opponent1");
            Controller<AiDrag>(raceStage, "opponent1", true);
            Steering(Controller<TrackSteering>(raceStage, "opponent1"));
        }
        // The start lights.
        GameObject lights3d = Make("Svetofor", null, false);
        var svetofor = lights3d.AddComponent<Svetofor>();
        svetofor.owner3d = lights3d.transform;
        svetofor.sounds = new List<Svetofor.Sound>();
        svetofor.redLightSound = new CarSound.AudioClipExt(null);
        lights3d.SetActive(true);
        go.SetActive(true);
        // The HUD's tachometer lights follow the player's shift grade each frame.
        GameObject tacho = Make("Tacho", null, false);
        var lights = tacho.AddComponent<TachoWarning>();
        for (int i = 0; i < 4; i++)
            (i < 3 ? lights.lights : lights.redLights).Add(Make("light", tacho.transform));
        lights.lights.ForEach(l => l.AddComponent<UISprite>());
        lights.redLights[0].AddComponent<UISprite>();
        tacho.SetActive(true);
        return race;
    }

    // Drives the player's car as a player would: the gas held at the launch point through the countdown, then each upshift
    // made at the tachometer's optimum; runs until done.
    static void Drive(CarDragRace player, Func<bool> done)
    {
        EventsProxy input = EventsProxy.holder.Resolve("player");
        Frames.Step();
        input.OnPress(EventIds.GAS, true, 0.72f);
        for (int i = 0; i < 2500 && !done(); i++)
        {
            Frames.Step();
            CarRpmInterpolator tacho = player.rpmInterpolator;
            if (!player.onStart && !player.carX.isShifting && player.carX.gear < player.carX.numGears && tacho.rpm > tacho.optimal - CarRpmInterpolator.GREEN_ZONE * 0.25f)
            {
                input.OnPress(EventIds.GEAR, true, 1f);
                input.OnPress(EventIds.GEAR, false, 0f);
            }
        }
    }

    // The result screen once it has shown the race's results.
    static ResultScreen ShownResults()
    {
        var screen = ScreenController.instance.current as ResultScreen;
        return screen && screen.activated ? screen : null;
    }

    [Fact]
    public void AWonDragRaceIsLaunchedAndShiftedAtTheOptimumShowsItsShiftMoneyAndOpensTheNextLevel()
    {
        RaceScene(Level());
        Drive(CarDragRace.holder.Resolve("player"), () => ShownResults());
        ResultScreen screen = ShownResults();

        Assert.NotNull(screen);
        List<RaceStats.DriverStats> drivers = RaceStats.Instance.GetDriversStats();
        Assert.Equal(new[] { "player", "opponent1" }, drivers.ConvertAll(d => d.driverName));
        Assert.True(screen.raceResult);
        // A perfect launch and three perfect shifts of six gears, against the most a race can earn (launch and one shift
        // a gear, weight 1 each, for all six gears): 600 * 1 / 7 and 600 * 3/3 * 6 / 7, together the class's 600.
        Assert.Equal("$ 86", screen.moneyRewards[1].rewardValue.text);
        Assert.Equal("$ 514", screen.moneyRewards[2].rewardValue.text);
        Assert.Equal(600, Settings.Instance.fund.common);
        // A level that names no next submenu stays on the result screen: nothing is handed to the garage.
        Assert.False(Settings.Instance.SharedData.Contains("submenu"));
        // The won career level opens the chapter's next one.
        Assert.True(LevelsSequence.LevelIsComplete("Race1"));
        Assert.Equal("Race2", Settings.Instance.levelData.levelsSequence.LastAvailableLevel().name);
    }

    [Fact]
    public void AWonRaceAsksPlaytemForAnAdAndWithNoneComingPaysNoBonus()
    {
        // The ad is asked for once the upgrade tip has been shown; nothing answers at the advert service's address.
        Settings.Instance.profile.CareerData.TipsShowed.Add(MenuTips.TipType.ResultScreenUpgradeButton.ToString());
        RaceScene(Level());
        Drive(CarDragRace.holder.Resolve("player"), () => ShownResults());
        ResultScreen screen = ShownResults();
        // Asking for the ad made the integration.
        made.Add(GameObject.Find("PlaytemIntegration"));
        Assert.NotNull(made[made.Count - 1]);
        made.Add(GameObject.Find("webview"));
        var waiting = typeof(ResultScreen).GetField("_waitPlayItemLoded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while ((bool)waiting.GetValue(screen) && clock.Elapsed.TotalSeconds < 5)
        {
            Frames.Step();
            System.Threading.Thread.Sleep(10);
        }
        Frames.RunFor(1f);

        Assert.False((bool)waiting.GetValue(screen));
        Assert.False((bool)typeof(ResultScreen).GetField("_isPlayItemAdsLoadedSuccess", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen));
        Assert.Same(screen, ScreenController.instance.current);
        Assert.False(screen.shield.gameObject.activeSelf);
        Assert.Equal(600, Settings.Instance.fund.common);
    }

    [Fact]
    public void LaunchingBeforeTheLightsIsAFalseStartThatEndsTheRace()
    {
        LevelData level = Level();
        level.startType = LevelData.StartType.Launch;
        RaceScene(level);
        CarDragRace player = CarDragRace.holder.Resolve("player");
        // The result screen's show animation is a single marker step, which takes no time.
        var show = new Programator.Animation { name = "show" };
        show.timeLines.Add(new Programator.TimeLine());
        show.timeLines[0].timeline.Add(new Programator.AnimElem { type = Programator.AnimType.Marker });
        prefabs.transform.Find("ResultScreen3").GetComponent<ResultScreen>().startAnim.animations.Add(show);
        Frames.Step();
        EventsProxy.holder.Resolve("player").OnPress(EventIds.LAUNCH, true, 1f);
        ResultScreen screen = null;
        for (int i = 0; i < 1000 && !(screen && screen.activated); i++)
        {
            Frames.Step();
            screen = ScreenController.instance.current as ResultScreen;
        }

        Assert.True(player.isFalseStart);
        Assert.True(RaceStats.Instance.GetCarStats("player").falseStart);
        Assert.False(screen.raceResult);
        Assert.True(screen.playerRecords.Find(r => r.isPlayer).disqualifiedLabel.gameObject.activeSelf);
        Assert.True(screen.activated);
    }

    [Fact]
    public void AnOpponentWhoseRaceControllersTheLevelInjectsThroughItsGeneratorDrivesTheRace()
    {
        Race race = RaceScene(Level());
        StageBase raceStage = race.stage.next;
        // The opponent's race controllers come from the level's injection, made for each car it names.
        foreach (CarController own in raceStage.controllers.FindAll(c => c.carName == "opponent1"))
        {
            raceStage.controllers.Remove(own);
            UnityEngine.Object.DestroyImmediate(own.gameObject);
        }
        var aiDrag = Add<AiDrag>("AiDrag", prefabs.transform);
        aiDrag.raceCtrl = true;
        var steering = Steering(Add<TrackSteering>("TrackSteering", prefabs.transform));
        GameObject level = Make("Injection", null, false);
        var injection = level.AddComponent<ControllersInjection>();
        injection.controllers = new List<ControllersInjection.Controller>();
        injection.generator = new List<ControllersInjection.Controller>
        {
            new ControllersInjection.Controller { stage = ControllersInjection.Stage.Race, ctrl = aiDrag },
            new ControllersInjection.Controller { stage = ControllersInjection.Stage.Race, ctrl = steering },
        };
        injection.generationNames = new List<string> { "opponent1" };
        level.SetActive(true);
        CarDragRace opponent = CarDragRace.holder.Resolve("opponent1");
        float start = opponent.transform.position.x;

        Drive(CarDragRace.holder.Resolve("player"), () => ShownResults());

        Assert.True(opponent.transform.position.x - start > 100f);
    }

    [Fact]
    public void AtALaunchStartTheOpponentHeldBackByItsStartDelayDrivesOnceTheDelayIsOver()
    {
        LevelData level = Level();
        level.startType = LevelData.StartType.Launch;
        level.opponentsStartDelay = new LevelData.StartDelay { from = 0.5f, to = 0.5f };
        Race race = RaceScene(level);
        // The opponent's drag AI comes from the race stage's generator, as a prefab the generator copies for it.
        StageBase raceStage = race.stage.next;
        AiDrag ai = raceStage.controllers.OfType<AiDrag>().Single();
        raceStage.controllers.Remove(ai);
        ai.carName = string.Empty;
        ai.transform.parent = prefabs.transform;
        var generator = Add<ControllerGenerator>("opponent_ai", raceStage.transform);
        generator.toGenerate = new List<CarController> { ai };
        generator.names = new List<string> { "opponent1" };
        raceStage.generators.Add(generator);
        // The countdown's 3 seconds and the opponent's half-second delay, with time to spare.
        for (int i = 0; i < (int)(4f / Frames.FrameTime); i++)
            Frames.Step();

        CarDragRace opponent = CarDragRace.holder.Resolve("opponent1");
        CarDragRace player = CarDragRace.holder.Resolve("player");
        Assert.NotNull(opponent.GetController<AiDrag>());
        Assert.False(opponent.onStart);
        // The player has not launched, and no AI drives the player's car.
        Assert.Null(player.GetController<AiDrag>());
        Assert.True(player.onStart);
    }

    [Fact]
    public void TheLadderAiHoldsTheRecordedRpmThroughTheCountdownAndJoinsTheRaceOfARecordWithFiveGearChanges()
    {
        // The opponent's ladder race as recorded: gears 1 to 5, the start made at 3000 rpm.
        var gears = new List<NetworkModel.RaceOpperation>();
        for (int gear = 1; gear <= 5; gear++)
            gears.Add(new NetworkModel.RaceOpperation(gear, 0, 2500 + 500 * gear, 2));
        var record = new NetworkModel.RaceInfo(gears);
        record.RegisterDependency("opponent1");
        try
        {
            Race race = RaceScene(Level());
            // The ladder's AI takes the opponent's warm-up in the countdown.
            StageBase countdown = race.stage;
            AiWarmUp warmUp = countdown.controllers.OfType<AiWarmUp>().Single();
            countdown.controllers.Remove(warmUp);
            UnityEngine.Object.DestroyImmediate(warmUp.gameObject);
            var ai = Controller<OnlineLadderAI>(countdown, "opponent1");
            Frames.RunFor(2f);

            // The engine is held just under the recorded rpm, not at the car's own launch point (4400).
            CarDragRace opponent = CarDragRace.holder.Resolve("opponent1");
            Assert.InRange(opponent.carX.rpm, 2700f, 3000f);
            // Once the race is on, the AI joins the opponent's race controllers; its start reads a switch slot for
            // each recorded gear change.
            Frames.RunFor(1.5f);
            opponent.AddController(ai, race.stage.next);
        }
        finally
        {
            record.UnregisterDependency("opponent1");
        }
    }

    static Dictionary<string, GameObject> ScreenCache()
    {
        return (Dictionary<string, GameObject>)typeof(ScreenController).GetField("loaded", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
    }

    // The loading screen a scene change shows; it is taken from the screens' cache, which is emptied of it first.
    void LoadingScreenPrefab()
    {
        ScreenCache().Remove("LoadingScreen2");
        Resources.Hand("LoadingScreen2", Make("LoadingScreen2", prefabs.transform));
        handed.Add("LoadingScreen2");
    }

    [Fact]
    public void AWonLevelThatNamesTheNextSubmenuGoesStraightToItInTheGarage()
    {
        LoadingScreenPrefab();
        LevelData level = Level();
        level.nextSubmenu.submenu = "UpgradeScreen4";
        RaceScene(level);
        Drive(CarDragRace.holder.Resolve("player"), () => LoadingScreen.loadingQueue.Count > 0);

        Assert.Equal("Garage", LoadingScreen.loadingQueue.Peek().Data);
        Assert.Equal("UpgradeScreen4", Settings.Instance.SharedData.Pop<GarageInitializer.SubMenu>("submenu").submenu);
    }

    [Fact]
    public void TwoRacesFromTheMapCostTwoGasUnitsAndARestartFromThePauseMenuNone()
    {
        LoadingScreenPrefab();
        Settings.Instance.profile.Inventory.Gas = 5;
        Settings.Instance.SetTimeStamp();
        Garage();
        LevelData level = Level();
        RaceScene(level);
        GasData gas = InfoCarData.instance.gasData;
        // The map's race button spends the race's gas before loading it.
        Assert.True(GasData.SpendGasForRace());
        Assert.Equal(4, gas.GetAmountInt());
        Frames.RunFor(4f);

        var pause = ScreenController.instance.PushScreen<PauseScreen>();
        Frames.Step();
        Assert.Equal(0f, Time.timeScale);
        Press(pause.transform.Find("restartButton"));
        Assert.Equal(4, gas.GetAmountInt());
        Assert.Equal("Race", LoadingScreen.loadingQueue.ToArray()[0].Data);
        Press(pause.transform.Find("exit"));
        Assert.Equal("Garage", LoadingScreen.loadingQueue.ToArray()[1].Data);

        Garage();
        Assert.True(GasData.SpendGasForRace());
        Assert.Equal(3, gas.GetAmountInt());
    }

    [Fact]
    public void ARaceLeftDuringASlowMotionLeavesTheGarageAtTheNormalPace()
    {
        float step = Time.fixedDeltaTime;
        RaceScene(Level());
        CarDragRace player = CarDragRace.holder.Resolve("player");
        player.gameObject.layer = LayerMask.NameToLayer("Cars");
        // A slow-motion volume on the track: a quarter of the pace for ten seconds once the player's car drives in.
        var volume = Make("slomo").AddComponent<SloMoVolume>();
        volume.carName = "player";
        volume.sloMo = new AnimationCurve(new Keyframe(0f, 0.25f), new Keyframe(10f, 0.25f));
        Frames.Step();
        volume.gameObject.SendMessage("OnTriggerEnter", player.collider);
        Frames.RunFor(1f);
        Assert.Equal(0.25f, Time.timeScale);

        Garage();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(step, Time.fixedDeltaTime);
    }

    // The relay's road, at a lane's offset to the left: 200 m straight, an S of two 30 degree bends of radius 150 m (left,
    // then right), then straight on. Returns the point at the given distance.
    static Vector3 RelayRoad(float distance, float offset)
    {
        Vector3 at = Vector3.zero;
        float heading = 0f;
        for (float s = 0f; s < distance; s += 1f)
        {
            float step = Mathf.Min(1f, distance - s);
            if (s >= 200f && s < 278.54f)
                heading += step / 150f;
            else if (s >= 278.54f && s < 357.08f)
                heading -= step / 150f;
            at += step * new Vector3(Mathf.Cos(heading), 0f, Mathf.Sin(heading));
        }
        return at + offset * new Vector3(-Mathf.Sin(heading), 0f, Mathf.Cos(heading));
    }

    void RelayTrack()
    {
        var root = Make("track");
        root.AddComponent<TrackProgress>();
        Make("start").transform.position = new Vector3(20f, 0f, 2f);
        GameObject.Find("start").AddComponent<StartMarker>();
        Make("end", root.transform).transform.position = RelayRoad(550f, 2f);
        root.transform.Find("end").gameObject.AddComponent<EndMarker>();
        var track = root.AddComponent<TrackControl>();
        track.enabled = false;
        var lanes = new CachedSpline[2];
        for (int lane = 0; lane < 2; lane++)
        {
            var go = Make("lane", root.transform);
            for (float d = 0f; d <= 650f; d += 10f)
                Make("node", go.transform).transform.position = RelayRoad(d, 4f * lane);
            lanes[lane] = go.AddComponent<CachedSpline>();
            lanes[lane].spline = go.AddComponent<Spline>();
        }
        track.tracks = lanes;
        track.InitRaceDistance(-1f);
    }

    // The player's relay: a drag phase from the start, a drift phase from the S and a slalom phase after it, each
    // from its start volume.
    RelayRaceController RelayParts(RaceStage stage)
    {
        var relay = Add<RelayRaceController>("relay", stage.transform);
        relay.carName = "player";
        stage.controllers.Add(relay);
        var drift = Add<RelayRacePhaseDrift>("drift", stage.transform);
        drift.tapPeriod = 0.5f;
        Wire(drift, "effects", Add<WheelsFx>("wheelsFx", stage.transform));
        var slalom = Add<RelayRacePhaseSlalom>("slalom", stage.transform);
        slalom.maxSpeedMph = 50f;
        relay.phases.Add(new RelayRaceController.Phase { phase = Add<RelayRacePhaseDrag>("drag", stage.transform) });
        relay.phases.Add(new RelayRaceController.Phase { phase = drift, startVolume = Volume(RelayRoad(195f, 2f)) });
        relay.phases.Add(new RelayRaceController.Phase { phase = slalom, startVolume = Volume(RelayRoad(360f, 2f)) });
        return relay;
    }

    BoxCollider Volume(Vector3 at)
    {
        var volume = Make("volume").AddComponent<BoxCollider>();
        volume.transform.position = at;
        return volume;
    }

    [Fact]
    public void TheRelayRaceRunsItsDragDriftAndSlalomPhasesToTheFinish()
    {
        LevelData level = Level();
        level.opponentData.Clear();
        RelayRaceController relay = null;
        Race race = RaceScene(level, stage => relay = RelayParts(stage), RelayTrack);
        race.startTracks = new[] { 1 };
        CarDragRace player = CarDragRace.holder.Resolve("player");
        EventsProxy input = EventsProxy.holder.Resolve("player");
        Frames.Step();
        input.OnPress(EventIds.GAS, true, 0.72f);
        var phases = new List<string>();
        var entered = new HashSet<BoxCollider>();
        for (int i = 0; i < 2500 && !(ScreenController.instance.current is ResultScreen); i++)
        {
            Frames.Step();
            if (relay.currentPhase != null && (phases.Count == 0 || phases[phases.Count - 1] != relay.currentPhase.name))
                phases.Add(relay.currentPhase.name);
            // The physics engine tells a start volume when the car drives into it.
            foreach (var p in relay.phases)
                if (p.startVolume && !entered.Contains(p.startVolume) && (player.transform.position - p.startVolume.transform.position).magnitude < 6f)
                {
                    entered.Add(p.startVolume);
                    p.startVolume.gameObject.SendMessage("OnTriggerEnter", player.collider);
                }
            if (relay.currentPhase is RelayRacePhaseDrift)
            {
                // The player keeps tapping the drift button; a drift left untapped runs off the lane.
                input.OnPress(EventIds.DRIFT, true, 1f);
            }
            else if (!player.onStart && !player.carX.isShifting && player.carX.gear < player.carX.numGears && player.rpmInterpolator.rpm > player.rpmInterpolator.optimal - CarRpmInterpolator.GREEN_ZONE * 0.25f)
            {
                input.OnPress(EventIds.GEAR, true, 1f);
                input.OnPress(EventIds.GEAR, false, 0f);
            }
        }
        Assert.Equal(new[] { "drag", "drift", "slalom" }, phases);
        Assert.False(player.crashed);
        Assert.True(RaceStats.Instance.GetCarStats("player").success);
    }
}
