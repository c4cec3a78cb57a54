/*
 * Xunit tests of game modes driven through their components: music priority, the save conflict
 * screen, an ATV race and series, a two-player split-screen series, the map's workshop tip, a boss
 * duel and a police chase. Screen prototypes are built under an inactive holder and given to a
 * ScreenController; assets are handed to Resources by path and recorded so Dispose can take them
 * back; Fill links the plain UI parts a prefab's inspector would. Races are played by stepping
 * frames and calling the RaceStats stage callbacks, and the scene a screen asks for is read from
 * the loading queue, not loaded. Dispose clears the static state a race leaves behind before the
 * next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NetworkModel;
using Thrift.Transport;
using dependency;
using UnityEngine;
using Xunit;
using static ScenePart;

/// <summary>
/// A new instance per test; its fields hold what Dispose must undo.
/// </summary>
public class ModeTests : IDisposable
{
    // Prototypes sit under an inactive holder, as prefabs do: they wake only when copied.
    readonly GameObject prefabs = new GameObject("ModeTestsPrefabs");
    /// <summary>
    /// Root objects made by this test, destroyed in Dispose.
    /// </summary>
    readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// Resource paths given through Hand, handed back as null in Dispose.
    /// </summary>
    readonly List<string> handed = new List<string>();
    /// <summary>
    /// The last controller built, destroyed in Dispose and used by tests to read the current
    /// screen.
    /// </summary>
    ScreenController controller;

    public ModeTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        // A settings object left from another test would carry its profile into this one.
        DropSettings();
        // The holder is deactivated before any prototype goes under it, so none of them wakes.
        prefabs.SetActive(false);
        // The queue is static; a scene queued by another test would be what AskedScene reads.
        LoadingScreen.loadingQueue.Clear();
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        if (controller)
            UnityEngine.Object.DestroyImmediate(controller.gameObject);
        // The controller keeps the prototypes it was given by name for later loads: they go with the holder.
        var cache = (Dictionary<string, GameObject>)typeof(ScreenController).GetField("loaded", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        foreach (Transform prototype in prefabs.transform)
            cache.Remove(prototype.name);
        UnityEngine.Object.DestroyImmediate(prefabs);
        // Each path handed in this test is taken back.
        foreach (string path in handed)
            Resources.Hand(path, null);
        // What a race start leaves: the loading screens, the level copies, the series record.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t && t.name.Contains("LoadingScreen"))
                UnityEngine.Object.DestroyImmediate(t.gameObject);
        // The list is static, so its objects are destroyed and the list cleared.
        foreach (GameObject go in GarageInitializer.destroyOnLoad)
            UnityEngine.Object.DestroyImmediate(go);
        GarageInitializer.destroyOnLoad.Clear();
        // These holders keep a static instance across scenes, so each is destroyed if a race left
        // one.
        if (ATVRaceInfoHolder.Instance)
            ATVRaceInfoHolder.Instance.Destroy();
        if (SplitCarsTexturesHolder.Instance)
            SplitCarsTexturesHolder.Instance.Destroy();
        // The current ATV player is static and is put back to none.
        ATVPlayer.current = ATVPlayerType.None;
        LoadingScreen.loadingQueue.Clear();
        TutorialBase.ClearScreensCache();
        // Settings is dropped last, after everything that might still read it.
        DropSettings();
    }

    static void DropSettings()
    {
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        made.Add(go);
        return go;
    }

    T Prefab<T>(string name) where T : IScreen
    {
        var go = new GameObject(name);
        go.transform.parent = prefabs.transform;
        return go.AddComponent<T>();
    }

    // The screen controller with its prototypes linked as in the inspector; screens are made when first asked for.
    ScreenController Controller(params IScreen[] screens)
    {
        // The UI root starts inactive; the controller built on it is kept for Dispose.
        var go = new GameObject("ModeTestsUI");
        go.SetActive(false);
        return controller = ScenePart.Controller(go, screens.Select(s => s.gameObject));
    }

    static GameObject Node(Component parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    void Hand(string path, UnityEngine.Object asset)
    {
        // Recorded, so Dispose hands the path back as null.
        Resources.Hand(path, asset);
        handed.Add(path);
    }

    static T Field<T>(object component, string field)
    {
        // Reads a private field declared on the object's own type; a private field of a base type
        // would not be found this way.
        return (T)component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);
    }

    // Loading screens are prefabs too: these show nothing and load nothing, so the asked scene waits in the queue.
    IScreen[] LoadingScreens(params string[] names)
    {
        return names.Select(name => Prefab<IScreen>(name)).ToArray();
    }

    static string AskedScene()
    {
        // Last() throws on an empty queue, so a test must have asked for a scene first.
        return LoadingScreen.loadingQueue.Last().Data;
    }

    // A car as the race scene makes it, asleep between races.
    CarDragRace RaceCar(string driver, bool player)
    {
        // Made inactive, so the car does not wake; player cars are marked through
        // notifyAsPlayerCar(0).
        GameObject go = Make(driver, false);
        go.AddComponent<CarUpgradeData>();
        var car = go.AddComponent<CarDragRace>();
        car.driverName = driver;
        if (player)
            car.notifyAsPlayerCar(0);
        return car;
    }

    // One race as the stages report it: the winner finishes a frame before the other.
    static void RunRace(CarDragRace winner, CarDragRace loser)
    {
        // Stats are reset so each race is scored alone; one frame between the starts and the
        // winner's finish, and another before the loser's, gives the winner the shorter time.
        RaceStats.Instance.Reset();
        RaceStats.Instance.OnStageStart(winner);
        RaceStats.Instance.OnStageStart(loser);
        Frames.Step();
        RaceStats.Instance.OnStageComplete(winner, true);
        Frames.Step();
        RaceStats.Instance.OnStageComplete(loser, true);
    }

    CarTextureWinScreen ResultCar(Component screen, string field)
    {
        var car = Child<CarTextureWinScreen>(screen, field);
        Wire(car, "win", Node(car, "win"));
        // carTexture is private to CarTexture, so it is found through typeof(CarTexture); a lookup
        // on the subclass would not see it.
        typeof(CarTexture).GetField("carTexture", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(car, Child<UITexture>(car, "texture"));
        Wire(screen, field, car);
        return car;
    }

    // A result screen: its car pictures with their win marks, and the plain parts.
    T Results<T>(string name, params string[] cars) where T : IScreen
    {
        // Car pictures are made first, so Fill finds their fields set and leaves them alone.
        var screen = Prefab<T>(name);
        foreach (string car in cars)
            ResultCar(screen, car);
        Fill(screen);
        return screen;
    }

    static bool Won(Component screen, string field)
    {
        // A car won when its win node is active.
        return Field<GameObject>(Field<CarTextureWinScreen>(screen, field), "win").activeSelf;
    }

    // A selector of the given toggles that starts on the first and keeps no place.
    static ToggleSelector Selector(Component parent, string name, params UIToggle[] toggles)
    {
        var selector = Child<ToggleSelector>(parent, name);
        // One toggle stays selected, the selection is not restored on start, and no place is
        // saved.
        selector.oneAlwaysSelected = true;
        selector.restoreSelectionOnStart = false;
        selector.savePosition = false;
        selector.toggles.AddRange(toggles);
        return selector;
    }

    static UIToggle Toggle(Component parent, string name)
    {
        var toggle = Child<UIToggle>(parent, name);
        // Each toggle gets a BoxCollider alongside it.
        toggle.gameObject.AddComponent<BoxCollider>();
        return toggle;
    }

    // The three car slots a split-screen screen or player shows, in its fields prefix1 to prefix3.
    static void CarElements(Component owner, string prefix)
    {
        for (int i = 1; i <= 3; i++)
        {
            var element = Child<CarListElement>(owner, prefix + i);
            element.toggle = Toggle(element, "toggle");
            Wire(owner, prefix + i, element);
        }
    }

    /// <summary>
    /// The field types Fill makes a child for; a field of any other type is left for the test to
    /// set.
    /// </summary>
    static readonly Type[] parts = { typeof(GameObject), typeof(UILabel), typeof(UIButton), typeof(UIWidget), typeof(UISprite),
        typeof(UITexture), typeof(UISlider), typeof(TimerContainer), typeof(LevelsCounter) };

    // The plain parts a prefab links in the inspector: each unset field of these types gets a child of its own.
    static void Fill(Component owner, params string[] skip)
    {
        // Walks from the owner's type up to, but not including, MonoBehaviour; DeclaredOnly sees
        // each level's fields once, and private base fields are reached at their own level.
        for (Type type = owner.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Skipped are other types, names in skip, private fields without SerializeField,
                // and fields already set; the cast to UnityEngine.Object lets Unity's != treat a
                // destroyed reference as unset.
                if (!parts.Contains(field.FieldType) || skip.Contains(field.Name) || (field.IsPrivate && !field.IsDefined(typeof(SerializeField)))
                    || field.GetValue(owner) as UnityEngine.Object != null)
                    continue;
                var go = new GameObject(field.Name);
                go.transform.parent = owner.transform;
                // A GameObject field takes the child itself; any other type gets that component
                // added to the child.
                object part = field.FieldType == typeof(GameObject) ? go : go.AddComponent(field.FieldType);
                // Timers and level counters have parts of their own, filled in turn.
                if (part is TimerContainer || part is LevelsCounter)
                    Fill((Component)part);
                field.SetValue(owner, part);
            }
    }

    static T Part<T>(Component owner) where T : Component
    {
        // A child named for the type, with its plain parts filled.
        T part = Child<T>(owner, typeof(T).Name);
        Fill(part);
        return part;
    }

    // A map pin of a chapter, as the map's page holds it.
    static T Pin<T>(Component page, MapPin.GameMode mode, LevelsSequence chapter) where T : MapPin
    {
        // Each pin is a node named for its mode, with a widget and toggle, tied to its chapter's
        // sequence.
        var go = new GameObject(mode.ToString());
        go.transform.parent = page.transform;
        go.AddComponent<UIWidget>();
        go.AddComponent<UIToggle>();
        var pin = go.AddComponent<T>();
        pin.gameMode = mode;
        pin.levels = chapter;
        return pin;
    }

    // A clip of the given length in seconds, as its asset holds it.
    static AudioClip Clip(string name, float length)
    {
        var clip = new AudioClip { name = name };
        // length is set through reflection rather than by assignment.
        typeof(AudioClip).GetProperty("length").SetValue(clip, length);
        return clip;
    }

    // A music controller as a scene holds it, with its clip list asset; enabling it pushes it.
    MusicController Music(string name, int priority, params AudioClip[] clips)
    {
        var asset = ScriptableObject.CreateInstance<MusicControllerAsset>();
        asset.musicClips = clips.ToList();
        // The clip list is handed under EvtaTix plus the controller's name, the name set as
        // assetName below.
        Hand("EvtaTix/" + name, asset);
        var music = Make(name, false).AddComponent<MusicController>();
        music.assetName = name;
        music.priority = priority;
        // Activated after assetName and priority are set, so it pushes itself with them.
        music.gameObject.SetActive(true);
        return music;
    }

    static AudioSource Heard()
    {
        // During a cross-fade two sources play; the loudest is taken as the one heard.
        return MusicPlayer.Instance.GetComponentsInChildren<AudioSource>().OrderByDescending(s => s.volume).First();
    }

    [Fact]
    public void TheTopControllerPlaysItsClipsCrossFadingToTheNextUntilMusicIsOff()
    {
        // The menu clip is 100 s, so it does not end during the test; the race clips are 3 s each.
        AudioClip menu = Clip("menu", 100f), race1 = Clip("race1", 3f), race2 = Clip("race2", 3f);
        Music("map", 100, menu);
        // After 1.1 s the menu clip is the loudest and at full volume.
        Frames.RunFor(1.1f);
        Assert.Same(menu, Heard().clip);
        Assert.Equal(1f, Heard().volume);

        // race at 200 outranks map at 100; low at 50 is enabled after it but does not take over.
        MusicController race = Music("race", 200, race1, race2);
        Music("low", 50, menu);
        Frames.RunFor(1.1f);
        Assert.Equal("race", MusicPlayer.Instance.CurrentController);
        AudioClip first = Heard().clip;
        Assert.Contains(first, new[] { race1, race2 });
        Assert.Equal(1f, Heard().volume);

        // A second before the clip ends the other one fades in.
        Frames.RunFor(2.1f);
        Assert.NotSame(first, Heard().clip);
        Assert.Contains(Heard().clip, new[] { race1, race2 });

        // Disabling the race controller falls back to map, the highest priority left.
        race.gameObject.SetActive(false);
        Frames.RunFor(1.1f);
        Assert.Equal("map", MusicPlayer.Instance.CurrentController);
        Assert.Same(menu, Heard().clip);

        // Turning music off silences the loudest source within one frame.
        Settings.Instance.musicEnabled = false;
        Frames.Step();
        Assert.Equal(0f, Heard().volume);
    }

    SaveDataConflictScreen.StateGroup Group(SaveDataConflictScreen screen, SaveDataConflictScreen.State state)
    {
        // Each state's group is a node named for the state; its yes and no buttons sit on the
        // screen, not under that node.
        var group = new SaveDataConflictScreen.StateGroup { state = state, group = Node(screen, state.ToString()) };
        group.yes = Child<UIButton>(screen, "yes");
        group.no = Child<UIButton>(screen, "no");
        return group;
    }

    [Fact]
    public void ASaveFromAnotherDeviceDiffersAndThePlayersChoiceKeepsTheLocalOneOrRestoresIt()
    {
        var proto = Prefab<SaveDataConflictScreen>("SaveDataConflict");
        proto.saveConflictQuestion = Group(proto, SaveDataConflictScreen.State.Question);
        proto.saveFromCloud = Group(proto, SaveDataConflictScreen.State.ConfirmationRestore);
        proto.saveFromDevice = Group(proto, SaveDataConflictScreen.State.ConfirmationOverwrite);
        proto.deviceSaveDate = Child<UILabel>(proto, "device");
        proto.iCloudSaveDate = Child<UILabel>(proto, "cloud");
        // The garage screen is pushed first, so the conflict screen has a screen to go back to.
        Controller(proto, Prefab<IScreen>("GarageScreen")).PushScreen("GarageScreen");
        var social = Make("Social").AddComponent<SocialHelper>();
        // Three frames let the social helper try a sign-in once; not signed in, it leaves cloud
        // save off.
        Frames.Run(3);
        Assert.False(social.isSignIn);
        Assert.True(Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried);
        Assert.False(social.cloudSaveEnabled);

        SocialBase platform = social.GetComponent<SocialBase>();
        // A car in the profile, so the save made from it has a current car.
        Settings.Instance.profile.Cars.Add(new Car("hatch", 1, new UpgradeData2.UpgradeList(false).ToNetworkModel(), new List<DragTime>(), 100));
        Settings.Instance.profile.CurrentCar = "hatch";
        GoogleSave local = Settings.Instance.CreateNetworkSave();
        Assert.False(platform.SaveDataMismatches(local));
        // A deep copy through a Thrift serialize and deserialize, so changing it leaves local
        // untouched.
        var other = TMemoryBuffer.DeSerialize<GoogleSave>(TMemoryBuffer.Serialize(local));
        // Another device, more money and one extra tip make it differ from the local save.
        other.DeviceId = "another device";
        other.CommonMoney = 5000;
        other.Profile.CareerData.TipsShowed.Add("restored");
        Assert.True(platform.SaveDataMismatches(other));

        // What the platform does with the answer: a restore takes the cloud profile.
        var answers = new List<bool>();
        // Records each answer; a restore starts the coroutine that applies the cloud save's
        // profile.
        Action<bool> restoreOrSave = restore =>
        {
            answers.Add(restore);
            if (restore)
                platform.StartCoroutine(SocialBase.CheckAndSetProfileForceStatic(other, false));
        };
        SaveDataConflictScreen.Show(DateTime.Parse(other.Profile.TimeStamp), restoreOrSave);
        var screen = Assert.IsType<SaveDataConflictScreen>(controller.current);
        // No on the question leads to the confirmation for keeping the device save.
        Press(screen.saveConflictQuestion.no);
        Assert.True(screen.saveFromDevice.group.activeSelf);
        Assert.False(screen.saveConflictQuestion.group.activeSelf);
        // Confirming gives the answer false and returns to the garage screen, with the local
        // profile kept and no tips.
        Press(screen.saveFromDevice.yes);
        Assert.Equal(new[] { false }, answers);
        Assert.Equal("GarageScreen", controller.currentScreen);
        Assert.Empty(Settings.Instance.profile.CareerData.TipsShowed);

        SaveDataConflictScreen.Show(DateTime.Parse(other.Profile.TimeStamp), restoreOrSave);
        // Yes on the question leads to the confirmation for a restore.
        Press(screen.saveConflictQuestion.yes);
        // Going back from the confirmation answers nothing.
        Press(screen.saveFromCloud.no);
        Assert.True(screen.saveConflictQuestion.group.activeSelf);
        // Asked again, and this time the restore is confirmed.
        Press(screen.saveConflictQuestion.yes);
        Press(screen.saveFromCloud.yes);
        // One frame lets the restore coroutine apply the cloud profile: its tip and its 5000
        // common.
        Frames.Step();
        Assert.Equal(new[] { false, true }, answers);
        Assert.Equal(new[] { "restored" }, Settings.Instance.profile.CareerData.TipsShowed);
        Assert.Equal(5000, Settings.Instance.UpdateAndGetFund().common);
        Assert.Equal("GarageScreen", controller.currentScreen);
    }

    LevelData Level(string scene, params string[] opponents)
    {
        // Each level is made under the inactive holder and named for its scene.
        var level = new GameObject(scene).AddComponent<LevelData>();
        level.transform.parent = prefabs.transform;
        level.sceneName = scene;
        foreach (string car in opponents)
            level.opponentData.Add(new LevelData.OpponentCar(car, car, car));
        return level;
    }

    [Fact]
    public void AnATVRaceWithTheLastPickAndASplitSeriesRunToTheFinalScreen()
    {
        var levels = Make("ATV").AddComponent<LevelsSequence>();
        var pick = Prefab<ATVSelectPlayerScreen>("ATV_select");
        var settings = Make("ATVSettings").AddComponent<ATVRaceSettings>();
        // The stars' cars: hatch for fetty, coupe for monty.
        settings.fettyCar = new LocalMultiplayerCarSettings.CarInfo { carName = "hatch" };
        settings.montyCar = new LocalMultiplayerCarSettings.CarInfo { carName = "coupe" };
        // atv_single lists both stars as opponents; atv_split lists only monty.
        settings.levelSingleMode = Level("atv_single", "atv_fetty", "atv_monty");
        settings.levelSplitMode = Level("atv_split", "atv_monty");
        Wire(pick, "levels", levels);
        Wire(pick, "settings", settings);
        Fill(pick);
        var split = Prefab<ATVSplitMainScreen>("ATV_split");
        Wire(split, "levels", levels);
        Wire(split, "settings", settings);
        // One selector serves as both the win and the opponent selector.
        var selector = Selector(split, "wins");
        Wire(split, "winSelector", selector);
        Wire(split, "opponentSelector", selector);
        Fill(split);
        IScreen[] results = { Results<ATVSingleModeResultScreen>("ATV_single_result", "carLeft", "carRight"),
            Results<ATVSplitModeResultScreen>("ATV_LocalMultiplayer_result_split", "carLeft", "carRight"),
            Results<ATVFinalResultScreen>("ATV_localMultiplayer_final_result") };
        // The loading screens are prototypes too, so a race start finds them and queues its scene.
        Controller(new IScreen[] { pick, split }.Concat(results).Concat(LoadingScreens("ATV_LoadingScreenLocalMultiplayer",
            "ATV_LoadingScreenLocalMultiplayer_split", "LoadingScreen2")).ToArray());
        GameObject race = Make("Race");
        // The race object holds the win condition and the stats that RunRace reports to.
        race.AddComponent<WinConditionalController>();
        race.AddComponent<RaceStats>();

        // The pick waits a second: changing it meanwhile starts one race, with the last star.
        var picked = controller.PushScreen("ATV_select");
        Frames.Step();
        // fetty is pressed at 0 s and monty at 0.5 s; 1.1 s later exactly one scene is queued, for
        // monty.
        Press(Field<UIButton>(picked, "fettyBtn"));
        Frames.RunFor(0.5f);
        Press(Field<UIButton>(picked, "montyBtn"));
        Frames.RunFor(1.1f);
        Assert.Single(LoadingScreen.loadingQueue);
        Assert.Equal("atv_single", AskedScene());
        LevelData level = Settings.Instance.levelData;
        Assert.Equal(ATVPlayerType.Monty, ATVPlayer.current);
        // monty drives the coupe, and fetty, the other star, is the one opponent left in the
        // single race.
        Assert.Equal("coupe", level.playerData.Single().car);
        Assert.Equal(new[] { "atv_fetty" }, level.opponentData.Select(o => o.car));
        // Both stars' cars are kept for the local race.
        Assert.Equal(2, Settings.Instance.LocalMultiplayerCars.Count);

        // The player beats the fetty car.
        RunRace(RaceCar("player", true), RaceCar("atv_fetty", false));
        var singleShown = controller.PushScreen<ATVSingleModeResultScreen>();
        // The player's win shows on the right car, not the left.
        Assert.True(Won(singleShown, "carRight"));
        Assert.False(Won(singleShown, "carLeft"));
        Frames.Step();
        // Racing again clears the ATV player and asks for the garage scene.
        Press(singleShown.againBtn);
        Assert.Equal(ATVPlayerType.None, ATVPlayer.current);
        Assert.Equal("Garage", AskedScene());

        // A first-to-two series between the two players.
        LoadingScreen.loadingQueue.Clear();
        var series = controller.PushScreen("ATV_split");
        Frames.Step();
        // Index 1 sets the series to first to two.
        Field<ToggleSelector>(series, "winSelector").selected = 1;
        Press(Field<UIButton>(series, "raceBtn"));
        Assert.Equal("atv_split", AskedScene());
        // The split race has no AI opponents; the two players drive hatch and coupe.
        Assert.True(Settings.Instance.levelData.SplitScreen);
        Assert.Empty(Settings.Instance.levelData.opponentData);
        Assert.Equal(new[] { "hatch", "coupe" }, Settings.Instance.levelData.playerData.Select(p => p.car));
        // Both split cars are player cars, named as the race names them.
        CarDragRace left = RaceCar(Race.SplitPlayerNames[0], true), right = RaceCar(Race.SplitPlayerNames[1], true);
        for (int i = 0; i < 2; i++)
        {
            // The left car wins both races; the next button shows only after 5.1 s.
            RunRace(left, right);
            var shown = controller.PushScreen<ATVSplitModeResultScreen>();
            Assert.True(Won(shown, "carLeft"));
            Assert.False(shown.nextBtn.gameObject.activeSelf);
            Frames.RunFor(5.1f);
            Press(shown.nextBtn);
            // The result is popped so the next race's result is pushed afresh.
            controller.PopScreen();
        }
        // After the second win the series ends and asks for the garage scene, with two wins for
        // the left.
        Assert.Equal("Garage", AskedScene());
        Assert.Equal(2, ATVRaceInfoHolder.Instance.winsLeft);

        // The garage opens the screen the race left in the shared data.
        var end = (ATVFinalResultScreen)controller.PushScreen(Settings.Instance.SharedData.Pop<string>("Screen"));
        Assert.True(Field<GameObject>(end, "player1LabelGO").activeSelf);
        // The right player won none.
        Assert.Equal("0", Field<UILabel>(end, "rightScoreTxt").text);
        // The holder is gone once the final screen has read it.
        Assert.Null(ATVRaceInfoHolder.Instance);
    }

    [Fact]
    public void TwoPlayersPickCarsAndTheirRacesAreScoredToTheFinalScreenWhileAClassAboveTheGarageOffersTheShop()
    {
        var data = Make("InfoCarData");
        data.AddComponent<CarThumbnails>();
        data.AddComponent<InfoCarData>();
        Settings.Instance.profile.Cars.Add(new Car("hatch", 1, new UpgradeData2.UpgradeList(false).ToNetworkModel(), new List<DragTime>(), 100));
        var splitCars = Make("SplitCars").AddComponent<SplitCars>();
        // Every CarInfo field of SplitCars gets a car: fields ending in _8 get hatch, except
        // car2_8 which gets coupe; all others get muscle.
        foreach (FieldInfo field in typeof(SplitCars).GetFields().Where(f => f.FieldType == typeof(LocalMultiplayerCarSettings.CarInfo)))
            field.SetValue(splitCars, new LocalMultiplayerCarSettings.CarInfo { carName = field.Name.EndsWith("_8") ? (field.Name == "car2_8" ? "coupe" : "hatch") : "muscle" });
        // The first chapter's level, with two AI cars.
        splitCars.chapterLevels[0] = Level("split_a", "ai1", "ai2");

        var main = Prefab<LocalMultiplayerMainScreen>("LocalMultiplayer_main");
        Wire(main, "splitCars", splitCars);
        UIToggle classA = Toggle(main, "A"), classB = Toggle(main, "B");
        // Class A is chapter 1, the hatch's; class B is chapter 2.
        main.carClasses.Add(new ShopMenu.CarClassToggle { toggle = classA, carClass = InfoCarData.CarClass.Chapter1 });
        main.carClasses.Add(new ShopMenu.CarClassToggle { toggle = classB, carClass = InfoCarData.CarClass.Chapter2 });
        Wire(main, "classesFilter", Selector(main, "classes", classA, classB));
        Wire(main, "winSelector", Selector(main, "wins"));
        Wire(main, "opponentSelector", Selector(main, "opponents"));
        CarElements(main, "car");
        Fill(main);

        var pick = Prefab<LocalMultiplayerSelectCarScreen>("LocalMultiplayer_selectCar_split");
        Wire(pick, "splitCars", splitCars);
        foreach (string side in new[] { "Left", "Right" })
        {
            var player = Child<LocalMultiplayerSelectCarPlayer>(pick, side);
            var texture = Child<CarTexture>(player, "car");
            Wire(texture, "carTexture", Child<UITexture>(texture, "texture"));
            Wire(player, "car", texture);
            CarElements(player, "opponent");
            Fill(player);
            // playerLeft and playerRight are public fields, set by reflection from the side's
            // name.
            typeof(LocalMultiplayerSelectCarScreen).GetField("player" + side).SetValue(pick, player);
        }
        Fill(pick);
        IScreen[] results = { Results<LocalMultiplayerResultScreen>("LocalMultiplayer_result_split", "carLeft", "carRight"),
            Results<LocalMultiplayerFinalResultScreen>("LocalMultiplayer_final_result", "winnerCarTexture") };
        Controller(new IScreen[] { main, pick }.Concat(results).Concat(LoadingScreens("LoadingScreenLocalMultiplayer_split")).ToArray());
        GameObject race = Make("Race");
        race.AddComponent<WinConditionalController>();
        race.AddComponent<RaceStats>();

        var menu = controller.PushScreen<LocalMultiplayerMainScreen>();
        Frames.Step();
        // With class A selected the race button shows.
        Assert.True(Field<UIButton>(menu, "raceBtn").gameObject.activeSelf);
        // Class B is above the garage's best car: its cars are offered in the shop, with no race.
        Field<ToggleSelector>(menu, "classesFilter").selected = 1;
        Assert.True(Field<GameObject>(menu, "shopGO").activeSelf);
        Assert.False(Field<UIButton>(menu, "raceBtn").gameObject.activeSelf);
        // The first car slot of class B shows muscle.
        Assert.Equal("muscle", Field<CarListElement>(menu, "car1").carInfo.id);
        // Back to class A, with win setting 1 and opponent setting 1 before racing.
        Field<ToggleSelector>(menu, "classesFilter").selected = 0;
        Field<ToggleSelector>(menu, "winSelector").selected = 1;
        Field<ToggleSelector>(menu, "opponentSelector").selected = 1;
        Press(Field<UIButton>(menu, "raceBtn"));

        var picking = Assert.IsType<LocalMultiplayerSelectCarScreen>(controller.current);
        Frames.Step();
        // hatch and coupe are preselected for the left and right players.
        Assert.Equal("hatch", picking.playerLeft.selected.name);
        Assert.Equal("coupe", picking.playerRight.selected.name);
        Press(Field<UIButton>(picking.playerLeft, "selectBtn"));
        // The timer hides once the left player has picked.
        Assert.False(Field<TimerContainer>(picking, "timerContainer").gameObject.activeSelf);
        Press(Field<UIButton>(picking.playerRight, "selectBtn"));
        // 5.1 s after both picks the race's scene is queued.
        Frames.RunFor(5.1f);
        Assert.Equal("split_a", AskedScene());
        LevelData level = Settings.Instance.levelData;
        Assert.True(level.SplitScreen);
        // One opponent of the level's two, ai1, races with the two players.
        Assert.Equal(new[] { "ai1" }, level.opponentData.Select(o => o.car));
        Assert.Equal(new[] { "hatch", "coupe" }, level.playerData.Select(p => p.car));

        CarDragRace left = RaceCar(Race.SplitPlayerNames[0], true), right = RaceCar(Race.SplitPlayerNames[1], true);
        for (int i = 0; i < 2; i++)
        {
            // The left car wins both races.
            RunRace(left, right);
            var shown = controller.PushScreen<LocalMultiplayerResultScreen>();
            Assert.True(Won(shown, "carLeft"));
            Assert.False(Won(shown, "carRight"));
            Frames.RunFor(5.1f);
            Press(shown.nextBtn);
            // Each result's next asks for the garage scene.
            Assert.Equal("Garage", AskedScene());
            controller.PopScreen();
        }
        // Two wins for the left player after both races.
        Assert.Equal(2, SplitCarsTexturesHolder.Instance.winsLeft);

        // The garage reads the name of the screen to open from the shared data.
        var end = (LocalMultiplayerFinalResultScreen)controller.PushScreen(Settings.Instance.SharedData.Pop<string>("Screen"));
        Assert.True(Field<GameObject>(end, "player1LabelGO").activeSelf);
        Assert.Equal("2", Field<UILabel>(end, "leftScoreTxt").text);
        Assert.Equal("0", Field<UILabel>(end, "rightScoreTxt").text);
        // The holder is gone once the final screen has read it.
        Assert.Null(SplitCarsTexturesHolder.Instance);
    }

    [Fact]
    public void TheWorkshopTipShowsOnTheMapOnlyOnceTheWorkshopPinOpens()
    {
        var data = Make("InfoCarData");
        data.AddComponent<CarThumbnails>();
        data.AddComponent<GasData>();
        data.AddComponent<InfoCarData>();
        var slalom = Make("Slalom1").AddComponent<LevelsSequence>();
        var race1 = Make("Race1").AddComponent<LevelData>();
        // Difficulty is not shown for this level.
        race1.showDifficultyInMenu = false;
        slalom.levelsSequence.Add(race1);
        var workshop = Make("Workshop").AddComponent<LevelsSequence>();
        // The workshop's chapter opens after race1 is won.
        workshop.openAfter.Add(race1);

        var map = Prefab<MapScreen>("MapScreen_3dmap");
        // The arrows are left unset.
        Fill(map, "arrowLeft", "arrowRight");
        map.mapSelector = Child<MapSelector>(map, "maps");
        map.mapSelector.gameObject.AddComponent<UIWidget>();
        var page = Child<UIWidget>(map.mapSelector, "page1");
        map.mapSelector.pages.Add(page);
        var pins = page.gameObject.AddComponent<MapLevelSelector>();
        pins.savePosition = false;
        pins.pins.Add(Pin<MapPin>(page, MapPin.GameMode.Slalom, slalom));
        // The workshop pin is both in the pin list and the map's own field.
        pins.pins.Add(map.workshopPin = Pin<MapPinWorkShop>(page, MapPin.GameMode.Workshop, workshop));
        map.difficultySelector = Selector(map, "difficulty");
        map.tournamentBar = Part<TournamentBar>(map);
        map.dailyProgressBar = Part<DailyProgressBar>(map);
        var tips = Prefab<MenuTips>("MenuTips");
        // The workshop tip's root node, and a button child as its hit zone.
        tips.tips.Add(new MenuTips.MenuTip { type = MenuTips.TipType.WorkshopPin, root = Node(tips, "workshop"), hitZone = Child<UIButton>(tips, "hit") });
        Controller(map, tips);
        var desk = Make("CarInfoDesk", false).AddComponent<CarInfoDesk>();
        Fill(desk, "champRoot", "doubleDropGroup");
        // Only its bank button state is used here.
        desk.enabled = false;
        desk.gameObject.SetActive(true);
        var career = Make("Career").AddComponent<Career>();
        // A workshop tutorial under the career object.
        Node(career, "TutorialWorkshop").AddComponent<TutorialWorkshop>();

        var shown = controller.PushScreen<MapScreen>();
        // One second on the map with race1 not won: no tip.
        Frames.RunFor(1f);
        Assert.Same(shown, controller.current);
        Assert.False(MenuTips.TipIsShowed(MenuTips.TipType.WorkshopPin));

        // The slalom race won opens the workshop's chapter.
        Settings.Instance.profile.Stats["Race1"] = new LevelStats { IsWon = true };
        // Half a second later the tips screen is pushed over the map.
        Frames.RunFor(0.5f);
        var shownTips = Assert.IsType<MenuTips>(controller.current);
        Assert.Equal(MenuTips.TipType.WorkshopPin, shownTips.currentTipType);
        Assert.True(shownTips.tips[0].root.activeSelf);
        Assert.True(MenuTips.TipIsShowed(MenuTips.TipType.WorkshopPin));
        // While the tip is up the map takes no input and is set to ignore input blocks.
        Assert.False(shown.input.inputAccept);
        Assert.True(shown.ignoreBlockInput);
    }

    // A boss duel as its stage starts it: the shooter on the player's car, one charge a bullet, each in aim for five seconds from its start.
    BulletBar Duel(FixedCamera camera, int health, params float[] starts)
    {
        var bar = Make("BulletBar", false).AddComponent<BulletBar>();
        // The duel is tied to the player's car.
        bar.carName = "player";
        bar.controls = new List<Race.Controls>();
        bar.damageEffect = new List<BulletBar.DamageEffect>();
        bar.camera2setup = camera;
        bar.bossHealth = health;
        // A shot pulls the camera 3 m back for a second; its height stays.
        bar.onShootHeight = new AnimationCurve();
        bar.onShootDistance = new AnimationCurve(new Keyframe(0f, 3f), new Keyframe(1f, 3f));
        bar.greatZone = 0.05f;
        bar.goodZone = 0.08f;
        // Each bullet's distance curve runs from 1 at its start to 0.1 at its end; its size stays
        // 1.
        bar.charges = starts.Select(start => new BulletBar.Bullet
        {
            startTime = start,
            distance = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.1f)),
            size = new AnimationCurve(new Keyframe(0f, 1f))
        }).ToList();
        // Switched on and started, as a stage starts its controllers.
        bar.SetActive(true);
        bar.OnRaceStart();
        return bar;
    }

    // A controller the stage holds for the named car.
    T Join<T>(StageBase stage, string car) where T : CarController
    {
        // Made inactive, tied to the named car and listed on the stage.
        var ctrl = Make(typeof(T).Name, false).AddComponent<T>();
        ctrl.carName = car;
        stage.controllers.Add(ctrl);
        return ctrl;
    }

    // A car of the chase as the race places it on its lane, heading down the road at 60 mph, its lane kept by its steering.
    CarDragRace Chaser(StageBase stage, string driver, int lane, float x)
    {
        GameObject go = Make(driver, false);
        go.AddComponent<CarUpgradeData>();
        CarDragRace car = Driveable(go);
        go.AddComponent<CarRpmInterpolator>();
        car.driverName = driver;
        go.SetActive(true);
        // Lanes are 4 m apart along z, matching Road; the car faces along x.
        go.transform.position = new Vector3(x, 0f, lane * 4f);
        go.transform.rotation = Quaternion.LookRotation(Vector3.right);
        // 60 mph in m/s: 60 × 0.44704 ≈ 26.82.
        car.rigidbody.velocity = Vector3.right * 60f * 0.44704f;
        car.desiredSpeed = 60f;
        // Registered by driver name, so controllers with that car name find it.
        CarDragRace.holder.Register(car, driver);
        car.InitCarX();
        car.SetTrackId(lane);
        var steering = Join<TrackSteering>(stage, driver);
        // Flat curves for the steering: 30 for the point-of-interest offset, 0 extra steering
        // speed, 5 for retreat removal.
        steering.poiOffset = steering.poiOffsetForced = new AnimationCurve(new Keyframe(0f, 30f));
        steering.additionalSteeringSpeed = new AnimationCurve(new Keyframe(0f, 0f));
        steering.retreatRemoval = new AnimationCurve(new Keyframe(0f, 5f));
        return car;
    }

    [Fact]
    public void TheBossIsBeatenOrGoneAndAShotOutOfAimDoesNothing()
    {
        // An empty controller.
        Controller();
        var raceGo = Make("Race", false);
        var race = raceGo.AddComponent<Race>();
        // A skipped race.
        race.skip = true;
        // Only its list of enabled controls is used here.
        race.enabled = false;
        raceGo.AddComponent<RaceStats>();
        raceGo.SetActive(true);
        // The stage manager, then the road.
        var stages = Make("stages").AddComponent<StagesManager>();
        Road();
        var input = Make("input", false).AddComponent<EventsProxy>();
        // Input events reach the controllers under the player's name.
        input.proxyName = "player";
        input.gameObject.SetActive(true);
        // The race's stage: it ends the race on the boss's events that the ending hands on.
        var stage = Make("RaceStage", false).AddComponent<RaceStage>();
        stage.controllers = new List<CarController>();
        // The stage is started before its cars are made.
        stages.StageStarted(stage);
        // The player 21 m behind the boss, in the next lane, with the pursuit and the ending on its car.
        CarDragRace player = Chaser(stage, "player", 0, 50f), boss = Chaser(stage, "opponent1", 1, 71f);
        var pursuit = Join<Pursuit>(stage, "player");
        pursuit.speed = 60f;
        pursuit.initialPause = 0f;
        // Pursuit has a SmoothSwitch on its object.
        pursuit.gameObject.AddComponent<SmoothSwitch>();
        // The ending starts with default win and lose settings.
        var ending = Join<FinalScene>(stage, "player");
        ending.winSettings = new FinalScene.SceneSettings();
        ending.loseSettings = new FinalScene.SceneSettings();
        // The main camera and the camera following the player's car.
        Make("main").AddComponent<Camera>().tag = "MainCamera";
        // The post-processing as the scene loads it: its serialized state is read before it wakes.
        var post = Make("post", false).AddComponent<PostProcessor>();
        ((ISerializationCallbackReceiver)post).OnAfterDeserialize();
        post.gameObject.SetActive(true);
        var camera = Make("camera", false).AddComponent<FixedCamera>();
        camera.carName = "player";
        camera.gameObject.SetActive(true);
        try
        {
            // Six health, with bullets starting at 1 s and 7 s.
            BulletBar duel = Duel(camera, 6, 1f, 7f);
            // The stage's start: all its controllers switched on, then started.
            stage.controllers.ForEach(c => c.SetActive(true));
            stage.controllers.ForEach(c => c.OnRaceStart());
            // The duel goes on the list after the start calls, as Duel already started it.
            stage.controllers.Add(duel);
            Frames.RunFor(0.5f);
            // A shot at 0.5 s, before the first bullet's window opens at 1 s, neither uses a
            // charge nor scores.
            input.OnPress(EventIds.SHOOT, true, 0f);
            Assert.Equal(2, duel.CurrentState.chargesLeft);
            Assert.Equal(BulletBar.ShootType.None, duel.CurrentState.lastShoot);
            // Falling behind, the pursuit pushes the player's car on; the car closes in to a metre behind the boss.
            Assert.True(player.rigidbody.velocity.magnitude > 30f);
            // Moved to x 70, a metre behind the boss at 71.
            player.transform.position = new Vector3(70f, 0f, 0f);

            // Early in the first window the sight is still wide: a miss.
            Frames.RunFor(1f);
            Assert.True(duel.CurrentState.aiming);
            Transform view = Camera.main.transform;
            // The camera's offset from the car before the shot, to measure how far it moves.
            Vector3 before = view.position - player.transform.position;
            input.OnPress(EventIds.SHOOT, true, 0f);
            Frames.Run(1);
            Vector3 back = view.position - player.transform.position - before;
            Assert.Equal(0f, back.y, 0.01f);
            // 3 m straight back with no change of height, as onShootDistance and onShootHeight
            // set.
            Assert.Equal(3f, back.magnitude, 0.05f);
            Assert.Equal(BulletBar.ShootType.Miss, duel.CurrentState.lastShoot);
            Assert.Equal(1, duel.CurrentState.chargesLeft);
            // The second bullet left to pass is a miss too; with no charges left the boss gets away. The ending pulls
            // the boss into the player's lane and stops the pursuit; only then is the race over.
            Frames.RunFor(11f);
            Assert.False(duel.gameObject.activeSelf);
            Assert.Equal(0, boss.desiredTrack.trackId);
            Assert.False(pursuit.gameObject.activeSelf);
            Assert.False(duel.IsFinished());
            // Ten more seconds for the ending to finish the duel.
            Frames.RunFor(10f);
            Assert.True(duel.IsFinished());
            // A boss defeat reported after that ending runs no second one.
            StagesManager.ProcessEvent(StageBase.StageEvent.BossDefeated);
            // rearrange stays null: no second ending was started.
            Assert.Null(boss.rearrange);

            // The next race's boss run at speed: late in its window the sight is tight, a perfect shot beats the boss. The ending
            // drives both cars on ahead before the race is over.
            player.rigidbody.velocity = boss.rigidbody.velocity = Vector3.right * 60f * 0.44704f;
            // The ending starts again for the next race.
            ending.OnRaceStart();
            // One bullet at 1 s: its window runs from 1 s to 6 s.
            duel = Duel(camera, 6, 1f);
            stage.controllers.Add(duel);
            // 5.5 s is late in that window.
            Frames.RunFor(5.5f);
            input.OnPress(EventIds.SHOOT, true, 0f);
            Assert.Equal(BulletBar.ShootType.Perfect, duel.CurrentState.lastShoot);
            // Both cars get a rearrange once the boss is beaten.
            Assert.NotNull(boss.rearrange);
            Assert.NotNull(player.rearrange);
            Assert.False(duel.IsFinished());
            // Once there, both cars are held braked; two seconds on the race is over.
            Frames.RunFor(7f);
            // Arrived, the player's rearrange is cleared and both cars brake fully.
            Assert.Null(player.rearrange);
            Assert.Equal(new[] { 1f, 1f }, new[] { player.carX.brake, boss.carX.brake });
            Assert.False(duel.IsFinished());
            Frames.RunFor(2f);
            Assert.True(duel.IsFinished());
        }
        finally
        {
            // The car holder is static, so both cars are unregistered even when an assert fails;
            // SloMoManager's state is reset for the same reason.
            CarDragRace.holder.Unregister(player);
            CarDragRace.holder.Unregister(boss);
            SloMoManager.ResetAll();
        }
    }

    // A car the race drives, as its prefab holds it.
    static CarDragRace Driveable(GameObject go)
    {
        // A collider, a rigidbody and CARXCar go on before CarDragRace, which is added last.
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<CARXCar>();
        var car = go.AddComponent<CarDragRace>();
        // A front node; shading is turned off.
        car.frontPoint = Node(car, "front").transform;
        car.DisableShading = true;
        return car;
    }

    // Where the car is on its lane, as its track steering reports it.
    class LanePlace : IObstacle
    {
        internal CarDragRace car;

        /// <summary>
        /// The distance along the lane's spline nearest the car; speed is the rigidbody's, and the
        /// other values are fixed.
        /// </summary>
        public float Position() => TrackControl.Instance.Track(TrackId()).GetPositionOnSpline(car.transform.position).globalPosition;
        public float Velocity() => car.rigidbody.velocity.magnitude;
        public float VelocityAt(CachedSpline spline) => Velocity();
        public int TrackId() => car.desiredTrack.trackId;
        public float Acceleration() => 0f;
        public float Size() => 4f;
        public float Severity() => 1f;
        public void ResetTrackPosition() { }
        public void SignalOncoming() { }
        public Vector3 Position3D() => car.transform.position;
        public bool IsConcurrent(IObstacle obstacle) => false;
        public GameObject Owner() => car.gameObject;
    }

    // Two lanes 4 apart and 400 long along x.
    void Road()
    {
        GameObject road = Make("track");
        road.AddComponent<TrackProgress>();
        Node(road.transform, "start").AddComponent<StartMarker>();
        Node(road.transform, "end").AddComponent<EndMarker>();
        var track = road.AddComponent<TrackControl>();
        // Disabled, so it does not run on its own; its tracks and distance are set below.
        track.enabled = false;
        // Lanes at z 0 and 4, each with five nodes from x 0 to 400 in steps of 100.
        track.tracks = new[] { 0f, 4f }.Select(z =>
        {
            var lane = Node(road.transform, "lane");
            for (int x = 0; x <= 400; x += 100)
                Node(lane.transform, "node").transform.position = new Vector3(x, 0f, z);
            var spline = lane.AddComponent<CachedSpline>();
            spline.spline = lane.AddComponent<Spline>();
            return spline;
        }).ToArray();
        // Race distance 200.
        track.InitRaceDistance(200f);
    }

    [Fact]
    public void APlayerWhoPullsAwayEscapesAnOfficerAndOneSlowedToTheBoundIsBustedOnce()
    {
        Road();
        GameObject go = Make("player", false);
        CarDragRace player = Driveable(go);
        player.driverName = "player";
        go.SetActive(true);
        // The player at x 50 in lane 0, doing 30 m/s.
        go.transform.position = new Vector3(50f, 0f, 0f);
        CarDragRace.holder.Register(player, "player");
        player.SetTrackId(0);
        // The player's place on its lane is reported through LanePlace.
        player.obstacle = new LanePlace { car = player };
        player.rigidbody.velocity = Vector3.right * 30f;

        Make("stages").AddComponent<StagesManager>();
        var heard = new List<StageBase.StageEvent>();
        // The processor records every event it hears and reports each one as handled.
        StagesManager.EventProcessor busted = (car, e) => { heard.Add(e); return true; };
        StagesManager.SetupProcessor(busted, StageBase.StageEvent.Busted);
        // The race's police icon and the officers' car and controller prefabs.
        var icon = new HudParts.HudUIPart { name = "PoliceIcon", part = Make("icon") };
        // The race's icon is registered under its name so the police find it.
        icon.RegisterDependency(icon.name);
        // The police car prototype, driveable and under the inactive holder.
        Hand("CarDragRace/police", Driveable(Node(prefabs.transform, "police")).gameObject);
        // The loader keeps what it loaded by path; it goes with the test's cars.
        made.Add(GameAssetLoader.Instance.gameObject);
        // The level is set before the police read it.
        Settings.Instance.levelData = Level("pursuit");
        var agent = Node(prefabs.transform, "agent");
        agent.SetActive(false);
        // The agent prototype is inactive; its initial speed curve is 0.
        agent.AddComponent<PoliceAgent>().initialSpeedMPH = new AnimationCurve(new Keyframe(0f, 0f));
        var controls = Make("controls").AddComponent<ControllerGenerator>();
        controls.toGenerate = new List<CarController> { agent.GetComponent<PoliceAgent>() };
        try
        {
            var police = Make("police", false).AddComponent<PoliceGenerator>();
            police.carName = "player";
            police.timeBeforeStart = 0f;
            police.controls = controls;
            // One wave with the ShutSide pattern.
            var wave = new PoliceGenerator.Pattern { patterns = new List<PoliceAgent.Pattern> { PoliceAgent.Pattern.ShutSide } };
            police.behaviours = new PoliceGenerator.Behaviours { behaviours = new List<PoliceGenerator.Behaviour> {
                new PoliceGenerator.Behaviour { patterns = new List<PoliceGenerator.Pattern> { wave }, runTimeDelta = new Vector2(0.5f, 0.5f) } } };
            police.preloaded = Make("preloaded").AddComponent<PreloaderPoliceCars>();
            // Two police cars with an unknown name between them.
            police.preloaded.carsToLoad = new List<string> { "police", "unknown", "police" };
            Frames.Step();
            // A car the loader doesn't know is left out and the officers stay numbered in a row.
            List<CarDragRace> officers = police.preloaded.cars;
            Assert.Equal(new[] { "officer_0", "officer_1" }, officers.Select(c => c.driverName));
            Assert.Equal("bust_officier", police.preloaded.bust_officier.driverName);
            // The officers and the bust car are recorded for Dispose.
            made.AddRange(officers.Select(c => c.gameObject).Append(police.preloaded.bust_officier.gameObject));
            foreach (CarDragRace car in officers)
                car.obstacle = new LanePlace { car = car };
            police.SetActive(true);
            police.OnRaceStart();

            // 0.7 s: past the 0.5 s delay, one officer is out, in lane 1.
            Frames.RunFor(0.7f);
            CarDragRace officer = officers.Single(c => c.gameObject.activeSelf);
            Assert.Equal(1, officer.desiredTrack.trackId);
            // The player pulls 70 m ahead: the officer drops out of the chase.
            go.transform.position += Vector3.right * 70f;
            Frames.Step();
            Assert.False(officer.gameObject.activeSelf);
            Assert.Empty(heard);

            // Down to the bound: busted, and only once.
            player.rigidbody.velocity = Vector3.right * police.bustedSpeedBound;
            Frames.Step();
            // One frame at the bound brings one Busted event, and three more frames bring no
            // other.
            Assert.Equal(new[] { StageBase.StageEvent.Busted }, heard);
            Frames.Run(3);
            Assert.Single(heard);
        }
        finally
        {
            // The processor, dependency and cars are static, so they are released even when an
            // assert fails.
            StagesManager.RemoveProcessor(busted, StageBase.StageEvent.Busted);
            icon.UnregisterDependency(icon.name);
            foreach (string name in new[] { "player", "officer_0", "officer_1", "bust_officier" })
                CarDragRace.holder.Unregister(CarDragRace.holder.Resolve(name));
            // An ObstaclesManager object is found by name and destroyed.
            UnityEngine.Object.DestroyImmediate(GameObject.Find("ObstaclesManager"));
        }
    }
}
