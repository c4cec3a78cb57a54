/*
 * Builds and runs a race scene through one static instance. Awake registers the instance and gives
 * a time limit to the first race stage when time is the only win condition. It then builds player,
 * opponent and preloaded cars from the current level data. Start turns physic materials into road
 * surface layers, places each car on its start track, sets up one or two cameras and activates the
 * stage chain. FixedUpdate steps the shared simulator for all cars. Static dictionaries carry each
 * opponent's paint preset, variant and time across a Restart, and a static preloaded list lets
 * LoadCar reuse inactive car instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using dependency;
using CarX;
using CarVisual;

public class Race : MonoBehaviour
{
    /// <summary>
    /// Left and Right share the values of STEER_L and STEER_R, so they compare equal to them; NONE
    /// is 0xff, far above every other member.
    /// </summary>
    public enum Controls { 
        GAS, 
        GEAR, 
        STEER, 
        SHOOT, 
        STEER_L, 
        STEER_R, 
        BRAKE, 
        BOOSTERS, 
        NITRO, 
        REARRANGE,
        DRIFT,
        TURBO,
        LAUNCH,
        STEER_LEFT,
        STEER_RIGHT,
        SVETOFOR,
        PSEUDO_GAS,
        Left = STEER_L,
        Right = STEER_R,
        NONE = 0xff
    }

    /// <summary>
    /// Driver names indexed by split-screen slot: InitSeveralRaceCars picks one per player data
    /// entry, and Start binds the first two to the split-screen audio listener.
    /// </summary>
    public static string[] SplitPlayerNames = new string[]{
        "player",
        "player1",
        "player2",
        "player3",
    };

    /// <summary>
    /// Metres in a statute mile.
    /// </summary>
    public const float Mile = 1609.344f;

    public static EventIds Control2Event(Controls ctrl)
    {
        return EventIds.GAS;
    }

    /// <summary>
    /// Maps input events to controls. SWIPE_REARRANGE maps to NONE while PROGRAMMED_REARRANGE maps
    /// to REARRANGE, and any unlisted event also falls through to NONE.
    /// </summary>
    public static Controls Event2Control(EventIds evnt)
    {
        switch (evnt)
        {
            case EventIds.GEAR:
                return Controls.GEAR;
            case EventIds.GAS:
                return Controls.GAS;
            case EventIds.HAND_BRAKE:
                return Controls.BRAKE;
            case EventIds.LEFT:
                return Controls.STEER_L;
            case EventIds.RIGHT:
                return Controls.STEER_R;
            case EventIds.SWIPE_REARRANGE:
                return Controls.NONE;
            case EventIds.SHOOT:
                return Controls.SHOOT;
            case EventIds.PROGRAMMED_REARRANGE:
                return Controls.REARRANGE;
            case EventIds.NITRO:
                return Controls.NITRO;
            case EventIds.DRIFT:
                return Controls.DRIFT;
            case EventIds.TURBO:
                return Controls.TURBO;
        }
        return Controls.NONE;
    }

    public static bool IsTestRace()
    {
        // Depends only on whether a RaceLite instance exists, not on whether a Race exists.
        return RaceLite.Instance != null;
    }

    public static bool IsRace()
    {
        return _instance != null;
    }

    public static bool IgnoreStats()
    {
        // Uses Unity's object-to-bool conversion, so a destroyed instance yields false just as
        // null does.
        return _instance && _instance.ignoreStats;
    }

    public static bool IsSimulator(IOpponentsView view)
    {
        return view is RaceSimulator;
    }

    /// <summary>
    /// Per-driver snapshot reused on restart: paint preset id, opponent time and variant index,
    /// where -1 means the base car rather than a variant.
    /// </summary>
    internal class RestartedCarInfo
    {
        internal int presetDescrId;
        internal float time;
        internal int carVariant;
    }

    /// <summary>
    /// Set by Restart and cleared by OnPostInit at the end of Awake. Only the CreateOpponents call
    /// made inside the next Awake sees it as true.
    /// </summary>
    private static bool _restarted = false;

    /// <summary>
    /// Rebuilt in CreateOpponents with one record per opponent name; PushToPreloaded merges its
    /// variant and time into the static _opponentsCarInfo.
    /// </summary>
    private Dictionary<string, RestartedCarInfo> _opponentsCarVariantStorage = new Dictionary<string, RestartedCarInfo>();

    /// <summary>
    /// Assigned first thing in Awake and cleared in OnDestroy; the static helpers test it to see
    /// whether a race is live.
    /// </summary>
    static private Race _instance = null;

    public static Race Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool TutorUndergroundLaunch { get; set; }

    public EnabledControls enabledControls;

    public bool skip = false;
    /// <summary>
    /// Track numbers that SelectStartPoints spreads cars over, in order; it needs at least one
    /// entry.
    /// </summary>
    public int[] startTracks;
    public enum StartPositions
    {
        Drag,
        Random
    }
    public StartPositions startPositionSelection = StartPositions.Drag;
    public enum RaceType
    {
        Drag,
        Slalom
    }
    public RaceType raceType = RaceType.Drag;
    /// <summary>
    /// Reads through track, which is only resolved during CreateCars in Awake.
    /// </summary>
    public float raceDistance { get { return track.GetRaceLength(); } }
    public Camera raceCamera;
    public PhysicMaterial[] raceMaterials;

    /// <summary>
    /// Count of extra FixedUpdate calls made at the end of Start, so the physics is pre-stepped
    /// before the first frame.
    /// </summary>
    public int preProcessCarsSteps = 0;

    [SerializeField]
    private SetupType _raceSetupType = SetupType.Normal;

    public StageBase stage;

    public enum SetupType
    {
        Normal,
        New
    };

    private TrackControl track;

    /// <summary>
    /// Filled in Awake with every car still in the static preloaded list, before CreateCars runs;
    /// each is passed to Destroy in OnDestroy.
    /// </summary>
    private HashSet<CarDragRace> carsTodestroy= new HashSet<CarDragRace>();
    public List<CarDragRace> cars = new List<CarDragRace>();

    private CutSceneController cutScene;

    public GUIText timeCarXUPdate;

	public static IOpponentsView OpponentsView { get; set; }
	public int carsPerThread = -1;

	public Camera[] MainCameras { get; set; }

    /// <summary>
    /// Created empty in Awake; _OnRaceFinish disables every generator in it.
    /// </summary>
    public List<TrafficGenerator> CurrentGenerators { get; private set; }

    /// <summary>
    /// Order matters: the instance is set first so static helpers already see a race, and the time
    /// limit is set before cars exist. With skip set, car creation, profiler, crash warmup and
    /// OnPostInit are all bypassed.
    /// </summary>
    private void Awake ()
    {
		JIT.Precompile ();

        _instance = this;

        CurrentGenerators = new List<TrafficGenerator>();

        enabledControls = gameObject.GetOrCreate<EnabledControls>();
        TimeLimit.Clear();
        if (Settings.Instance.levelData != null) {
            Settings.Instance.levelData.LoadStuffing();
            var conditionals = Settings.Instance.levelData.winConditionals;
            // Only a single time-type win condition qualifies; its arg becomes the timeout of a
            // TimeLimit placed on the first RaceStage found by following next from the first
            // stage.
            if (conditionals.Count == 1 && conditionals[0].type == WinConditionalController.Type.Time) {
                StageBase stage = this.stage;
                var type = typeof(RaceStage);
                for (; stage != null; stage = stage.next) {
                    if (type.IsInstanceOfType(stage)) {
                        var t = stage.gameObject.GetOrCreate<TimeLimit>();
                        t.data.timeout = conditionals[0].arg;
                        t.isMainTimeLimit = true;
                        TimeLimit.instance = t;
                        break;
                    }
                }
            }
        }

        if (skip)
            return;

        // Taken before CreateCars, which may add fresh entries to the same static list.
        foreach (var item in preloaded)
        {
            carsTodestroy.Add(item._2);
        }

        CreateCars();

        logProfiler = new LogProfiler("CarX fixed update: ", 100);

        CrashController.Warmup(Settings.SplitScreen);

        OnPostInit();
    }
    
    /// <summary>
    /// Relies on Awake having filled cars and resolved track, so it assumes skip was not set.
    /// </summary>
    void Start()
    {
        SloMoManager.ResetAll();
        HapticIntegration.RestoreRaceEffects();
        var startPoints = SelectStartPoints ();

		// Pairs each Unity physic material with a CarX material on a new child object. Names match
		// case-insensitively; an unknown name is logged and its child object stays but gets no
		// layer.
		var layers = new List<Tuple<PhysicMaterial, IMaterial>> ();
		foreach (var mat in raceMaterials) {
			var go = new GameObject(mat.name);
			var go_mat = go.AddComponent<CarX.Material>();
			go.transform.parent = this.transform;

			if(mat.name.ToLower() == "grass")
				go_mat.surfaceType = SurfaceType.Grass;
			else if(mat.name.ToLower() == "sand")
				go_mat.surfaceType = SurfaceType.Sand;
			else if(mat.name.ToLower() == "asphalt")
				go_mat.surfaceType = SurfaceType.Asphalt;
			else if(mat.name.ToLower() == "snow")
				go_mat.surfaceType = SurfaceType.Snow;
			else if(mat.name.ToLower() == "ice")
				go_mat.surfaceType = SurfaceType.Ice;
			else if(mat.name.ToLower() == "earth")
				go_mat.surfaceType = SurfaceType.Earth;
			else {
				Debug.Log("Unknown physic material type");
				continue;
			}
			// Static friction becomes the grip value and dynamic friction the rolling value.
			go_mat.friction = mat.staticFriction;
			go_mat.rollFriction = mat.dynamicFriction;
			
			
			layers.Add(
				Tuple.Create(mat, go_mat as IMaterial)
			);
		}
        // Fallback marker with an empty name, used when no marker is named after a car's start
        // track number.
        var startMarker = this.ResolveType<global::StartMarker>(string.Empty, false);
        {
            // One back-off counter per track. Each car on a track gets the current count, which is
            // then decremented, so three cars on one track get 0, -1 and -2, which placeCarOnStart
            // turns into 0, 5 and 10 metres back.
            var offsets_control = new int[track.tracks.Length];

            for (int i = 0; i < cars.Count; ++i)
            {
                var startTrack = startPoints[i];
                var trackStart = this.ResolveType<global::StartMarker>(startTrack.ToString(), true);
                if (trackStart == null)
                    trackStart = startMarker;
                // Indexed by the car's overall index, not its index on the track; when the list is
                // too short the marker is null and the car is placed from the spline instead.
                var marker = trackStart.markers.Count <= i ? null : trackStart.markers[i];
                placeCarOnStart(cars[i], startTrack, offsets_control[startTrack], marker);
                offsets_control[startTrack]--;
                cars[i].roadMaterials = layers;
            }

            // Two views: a secondary camera is created, the main AudioListener is turned off, and
            // one audio listener follows the cars registered as "player" and "player1".
            if (Settings.SplitScreen)
            {
                PostProcessor.instance.SetCameraMode(PostProcessor.CameraMode.SplitScreen, !Settings.TvVersion);

                Camera cam = Camera.main.GetComponent<PostProcessorAttacher>().CreateSecondaryCamera();
                MainCameras = new Camera[2] { Camera.main, cam };

                var listener = Camera.main.GetComponent<AudioListener>();
                if (listener)
                {
                    listener.enabled = false;
                }

                PostProcessor.instance.SelectActiveContext(0);

                var splitScreenAudioListener = new GameObject("__SplitScreenAudioListener").AddComponent<SplitScreenAudioListener>();
                for (int i = 0; i < 2; i++)
                {
                    splitScreenAudioListener.Add(MainCameras[i], CarDragRace.holder.Resolve(SplitPlayerNames[i]));
                }
            } else {
                MainCameras = new Camera[1] { Camera.main };
            }

            // The cut scene uses the first two cars and activates the stage in its completion
            // callback; without one the stage starts at once.
            if (cutScene)
            {
                cutScene.StartCutScene(
                    cars[0],
                    cars[1],
                    raceCamera.transform,
                    () => { stage.activate(); });
            }
            else
            {
                stage.activate();
            }

            if (Settings.SplitScreen) {
                // In split screen the Welcome stage is forced ready after a 2 second timeout.
                ForceStageReady(2f);
            }

            for (int i = 0; i < preProcessCarsSteps; i++) {
                FixedUpdate();
            }

            // The tournament result is recorded and the profile saved as the race starts, before
            // any outcome is known.
            if (Tournament.current) {
                Tournament.current.SetCurrentResult(true, false);
                Settings.Instance.SaveProfile();
            }

            // Only the first player car in list order gets vibration set up.
            foreach (var car in cars) {
                if (car.isPlayerCar) {
                    HapticIntegration.InitVehicleVibra(car);
                    break;
                }
            }

            if (Settings.Instance.levelData &&
                Settings.Instance.levelData.levelsSequence) {
                GameEvents.PushSequence(GameEvents.Event.Race8Start_v2,
                                        GameEvents.Event.Race15Start_v2,
                                        GameEvents.Event.TutorialRace7Win,
                                        "GameMode", Settings.Instance.levelData.levelsSequence.name);
            } else {
                GameEvents.PushSequence(GameEvents.Event.Race8Start_v2,
                                        GameEvents.Event.Race15Start_v2,
                                        GameEvents.Event.TutorialRace7Win,
                                        "GameMode", "Unknown");
            }

			        if (Race.IsRace())
            {
                AllAchievements.OnRaceStart();
            }

            // Level data is dereferenced here without the null checks used above.
            Settings.Instance.levelData.CleanUp();
        }
    }

    /// <summary>
    /// Runs at the end of Awake after CreateCars. Clearing both the flag and the static info means
    /// restored opponent data is used for exactly one rebuild.
    /// </summary>
    void OnPostInit()
    {
        Race._restarted = false;
        _opponentsCarInfo.Clear();
    }

    /// <summary>
    /// Static, so it outlives scene reloads; keyed by driverName and filled by PushToPreloaded.
    /// </summary>
    static Dictionary<string, RestartedCarInfo> _opponentsCarInfo = new Dictionary<string, RestartedCarInfo>();

    /// <summary>
    /// Splits cars into blocks of ceil(cars / tracks), at least 1. With 5 cars and 2 start tracks
    /// the width is 3, so cars 0–2 get startTracks[0] and cars 3–4 get startTracks[1]. Random mode
    /// shuffles the finished list.
    /// </summary>
    int[] SelectStartPoints()
    {
        List<int> startpoints = new List<int> ();
        int startTrackSurjectionWidth = Mathf.Max (1, Mathf.CeilToInt ((float)this.cars.Count / (float)this.startTracks.Length));
        for(int t = 0; t < this.cars.Count; t++) {
            // t / width is integer division, which gives the block index.
            int startPointIndex = Mathf.FloorToInt((float)(t / startTrackSurjectionWidth));
            startpoints.Add(this.startTracks[startPointIndex]);
        }
        if(this.startPositionSelection == StartPositions.Random) {
            startpoints = startpoints.Shuffle();
        }
        return startpoints.ToArray();
    }

    /// <summary>
    /// Drag passes -1 to InitRaceDistance and Slalom checks the existing distance. Custom leaves
    /// the track untouched.
    /// </summary>
    private void SetupFinish()
    {
        switch (Settings.Instance.levelData.raceType)
        {
            case LevelData.RaceType.Drag:
                {
                    track.InitRaceDistance(-1.0f);
                    break;
                }

            case LevelData.RaceType.Slalom:
                {
                    track.CheckRaceDistance();
                    break;
                }

            case LevelData.RaceType.Custom:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Must run before anything reads track; CreateCars calls it first.
    /// </summary>
    private void ResolveDependencies()
    {
        track = TrackControl.Instance;
        cutScene = this.ResolveType<CutSceneController>(string.Empty, true);
    }
    
    /// <summary>
    /// Gap in metres between cars sharing a start track; placeCarOnStart divides it by the race
    /// length to get a spline fraction.
    /// </summary>
    const float startOffsetDistance = 5.0f;

    /// <summary>
    /// A daily race reserves slot 0 with null, creates the opponents, then fills slot 0 with a copy
    /// of the last opponent's car. Otherwise player cars come first. Preloaded cars and forced
    /// traction control follow.
    /// </summary>
    void CreateCars()
    {
        ResolveDependencies();

        var isDailyRace = Settings.Instance.levelData.levelsSequence &&
            Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces;
        bool getRandomOpponent = false;

        if (isDailyRace)
        {
            InitDailyRaceCar(ref getRandomOpponent);
        }
        else if (Settings.Instance.levelData.playerCars.Count == 0)
        {
            InitCommonRaceCar();
        }
        else
        {
            InitSeveralRaceCars();
        }

        var opponentCar = CreateOpponents(isDailyRace, getRandomOpponent);
        
        if (isDailyRace)
        {
            CreateDailyRaceCar(opponentCar);
        }

        // Loaded with lookInPreloaded false, so each is a new inactive instance. It is parked in
        // the static list for a later LoadCar with the same name.
        foreach (var preloadName in Settings.Instance.levelData.preloadedCars)
        {
            var itemCar = LoadCar(preloadName, false);
            itemCar.gameObject.SetActive(false);
            preloaded.Add(Tuple.Create(preloadName, itemCar));
        }

        // The null check covers a daily race slot that has not been filled.
        if (Settings.Instance.levelData.forceTC)
        {
            foreach (var v in cars)
            {
                if (v != null)
                {
                    var fake = v.GetComponent<FakeCarPhysic>();
                    fake.ForceTC = true;
                }
            }
        }
    }

    /// <summary>
    /// One car from the profile's current car: driver "player", player index 0, and its paint id
    /// passed as the preset.
    /// </summary>
    void InitCommonRaceCar()
    {
        var playerCar = Settings.Instance.currentCar;

        var player = CreateCar(playerCar.Model, "player", 0, playerCar.PaintId);
        var puData = player.GetComponent<CarUpgradeData>();
        puData.raiting = (float)playerCar.Rating;
        puData.ApplyPlayer();
    }

    /// <summary>
    /// One car per player data entry. Names follow levelData.SplitScreen and player index follows
    /// Settings.SplitScreen. Rating comes from a positive RuntimeRating, else from the owned car's
    /// rating, else is left as loaded.
    /// </summary>
    void InitSeveralRaceCars()
    {
        var levelData = Settings.Instance.levelData;
        for (var i = 0; i < levelData.playerData.Count; i++)
        {
            var driverName = levelData.SplitScreen ? SplitPlayerNames[i] : "player";
            var playerData = levelData.playerData[i];
            var player = CreateCar(playerData.car, driverName, Settings.SplitScreen ? i : 0, playerData.PresetId);
            var puData = player.GetComponent<CarUpgradeData>();

            if (playerData.RuntimeRating > 0.0f)
            {
                puData.raiting = playerData.RuntimeRating;
            }
            else
            {
                var currentCar = Settings.Instance.GetMyCar(playerData.car);
                if (currentCar != null)
                {
                    puData.raiting = (float)currentCar.Rating;
                }
            }

            if (levelData.setupPlayerUpgrades)
            {
                // The race modifier is written into the list taken from player data, which changes
                // that player data's upgrades as well.
                puData.upgrades = playerData.upgrades;
                puData.upgrades.raceMod = playerData.raceCar;
            }

            puData.ApplyPlayer();
        }
    }

    /// <summary>
    /// Finds the first RaceStage and zeroes GearSwitchInitialCoeff on every AiDrag controller, both
    /// direct ones and those from generators. It then reserves the player slot, asks for random
    /// opponent times and disables stats.
    /// </summary>
    void InitDailyRaceCar(ref bool getRandomOpponent)
    {
        for (StageBase stage = this.stage; stage; )
        {
            RaceStage stage_ = stage as RaceStage;
            // Advancing before the type check keeps the loop moving past non-race stages; the
            // break stops after the first RaceStage.
            stage = stage.next;
            if (stage_)
            {
                foreach (CarController carController in stage_.controllers)
                {
                    var aiDrag = carController as AiDrag;
                    if (aiDrag)
                    {
                        aiDrag.GearSwitchInitialCoeff = 0.0f;
                    }
                }

                foreach (ControllerGenerator controllerGenerator in stage_.generators)
                {
                    foreach (CarController carController in controllerGenerator.Controllers())
                    {
                        var aiDrag = carController as AiDrag;
                        if (aiDrag)
                        {
                            aiDrag.GearSwitchInitialCoeff = 0.0f;
                        }
                    }
                }
                
                break;
            }
        }
        cars.Add(null);
        getRandomOpponent = true;

        ignoreStats = true;
    }

    /// <summary>
    /// CreateCar appends the new car. Storing it in slot 0 and removing the last entry replaces the
    /// null placeholder, so cars[1] stays the first opponent. Upgrades, time and paint are copied
    /// from that opponent.
    /// </summary>
    private void CreateDailyRaceCar(LevelData.OpponentCar opponentCar)
    {
        cars[0] = CreateCar(opponentCar.car, "player", 0);
        cars.RemoveAt(cars.Count - 1);

        var player = cars[0];
        var playerUpgrade = player.GetComponent<CarUpgradeData>();
        var playerPaint = player.gameObject.GetComponentInChildren<CarPaint>();
        var opponentCarPreset = cars[1].GetComponent<CarUpgradeData>();

        var opponentPaint = cars[1].gameObject.GetComponentInChildren<CarPaint>();

        playerUpgrade.upgrades = new UpgradeData2.UpgradeList(opponentCarPreset.upgrades.raceMod).MaxUpgrades();

        playerUpgrade.Time = opponentCarPreset.Time;
        playerUpgrade.isOpponent = true;
        playerUpgrade.ApplyOpponent();
        playerUpgrade.isOpponent = false;

        playerPaint.Settings.PaintId = opponentPaint.Settings.PaintId;
        playerPaint.Settings.WheelPaintId = opponentPaint.Settings.WheelPaintId;
        playerPaint.Settings.DecalsId = opponentPaint.Settings.DecalsId;

        var physic = player.GetComponent<FakeCarPhysic>();
        physic.IsOpponent = true;
        physic.IsOpponent = false;
        physic.ForceTC = true;
    }

    /// <summary>
    /// Creates one car per configured opponent, choosing a variant and applying time, rating, grip
    /// and paint. In split screen it stops once four cars exist. For daily races it returns the
    /// config of the last opponent created.
    /// </summary>
    LevelData.OpponentCar CreateOpponents(bool isDailyRace, bool getRandomOpponent)
    {
        LevelData.OpponentCar dailyRaceOpponentCar = null;
        float timeOffset = (Settings.Instance.levelData != null && Settings.Instance.levelData.modifier != null) ?
            Settings.Instance.levelData.modifier.OpponentsTimeModificator() : 0.0f;

        for (int i = 0; i < Settings.Instance.opponents.Count; i++)
        {
            if (Settings.SplitScreen &&
                cars.Count >= 4)
                break;

            var opponentCar_with_variants = Settings.Instance.opponents[i];

            RestartedCarInfo restartedInfo = null;
            var RaceRestartStorage_info = new RestartedCarInfo();
            // A fresh record per opponent name, overwriting any earlier one with the same name.
            _opponentsCarVariantStorage[opponentCar_with_variants.name] = RaceRestartStorage_info;

            if (_restarted) {
                _opponentsCarInfo.TryGetValue(opponentCar_with_variants.name, out restartedInfo);
            }

            if (Settings.Instance.levelData && Settings.Instance.levelData.variants != null && i < Settings.Instance.levelData.variants.Count) 
            {
                var variants = Settings.Instance.levelData.variants[i].variants;
                var variantIndex = -1;
                if (restartedInfo != null) 
                {
                    variantIndex = restartedInfo.carVariant;
                }
                else
                {
                    // Slots run from -1 (base car) to Count-1, and the start is random in [-1,
                    // Count]. With 2 variants and start 1, the first try gives (1+1+0)%3-1 = 1,
                    // then (3)%3-1 = -1. Only Count of the Count+1 slots are tried. In daily races
                    // cars already in UsedCars are skipped; if all are skipped the index stays -1.
                    var randomStart = UnityEngine.Random.Range(-1, variants.Count + 1);
                    for (int v = 0; v < variants.Count; v++)
                    {
                        var item = ((randomStart + 1 + v) % (variants.Count + 1)) - 1;
                        var vcar = item == -1 ? opponentCar_with_variants : variants[item];

                        if (isDailyRace && 
                            Settings.Instance.profile.ProgressEvents.DailyRace.UsedCars.FindIndex(c => {
                                return c.Model == vcar.car;
                            }) != -1)
                        {
                            continue;
                        }

                        // The chosen car is recorded as used in every mode, not only daily races.
                        Settings.Instance.profile.ProgressEvents.DailyRace.UsedCars.Add(
                            new NetworkModel.DailyRaceUsedCar(vcar.car)
                        );
                        variantIndex = item;
                        break;
                    }
                }

                // Stored so that a restart restores the same variant instead of rolling again.
                RaceRestartStorage_info.carVariant = variantIndex;
                if (variantIndex >= 0)
                {
                    opponentCar_with_variants = variants[variantIndex];
                }
            }

            if (isDailyRace)
            {
                dailyRaceOpponentCar = opponentCar_with_variants;
            }

            // Player index -1 keeps this out of the player-car setup in CreateCar.
            var opponent = CreateCar(opponentCar_with_variants.car, opponentCar_with_variants.name, -1);
            var puData = opponent.GetComponent<CarUpgradeData>();

            puData.isOpponent = true;

             puData.upgrades = new UpgradeData2.UpgradeList(
                    opponentCar_with_variants.raceCar
                ).MaxUpgrades();
                
            
            // Daily races use a random time, restored from restartedInfo after a restart; other
            // races use the configured time plus the level modifier offset.
            if (getRandomOpponent) {
                puData.Time = restartedInfo == null ? puData.RandomTime(0.5f, 1.0f) : restartedInfo.time;
            } else {
                puData.Time = opponentCar_with_variants.Time + timeOffset;
            }

            RaceRestartStorage_info.time = puData.Time;

            puData.ApplyOpponent();

            // Online ladder pushes the config's rating into the car. Other modes write the rating
            // computed by ApplyOpponent back into the config.
            if (Settings.Instance.levelData.levelsSequence &&
                Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.OnlineLadder)
            {
                puData.raiting = opponentCar_with_variants.RuntimeRating;
            }
            else
            {
                opponentCar_with_variants.RuntimeRating = puData.raiting;
            }

            var physic = opponent.GetComponent<FakeCarPhysic>();
            physic.IsOpponent = true;

            if (isDailyRace)
            {
                // Indexed by the count of daily stages won, so it needs stagesWin within 0–2.
                physic.fullTerm = dailyRacesFrictions[DailyRaceController.stagesWin];
            }

            CarPaint carPaint = opponent.gameObject.GetComponentInChildren<CarPaint>();

            if (opponentCar_with_variants.customBodyPaintHolder != null)
            {
                carPaint.Settings.InitCustomForCar(opponentCar_with_variants.customBodyPaintHolder);
            }

            // A defined preset wins. Otherwise the preset id saved before a restart is used, or a
            // random eligible preset: RaceOnly ones in daily races, UseInRandom ones otherwise.
            if (opponentCar_with_variants.DefinePaint)
            {
                var preset = carPaint.Settings.GetPresetById(opponentCar_with_variants.PresetId);

                carPaint.Settings.PaintId = preset.PaintId;
                carPaint.Settings.WheelPaintId = preset.WheelPaintId;
                carPaint.Settings.DecalsId = preset.DecalSetId;
            }
            else
            {
                var presetsCount = carPaint.Settings.Presets.Count;
                CarVisualPreset preset = null;

                if (restartedInfo != null)
                {
                    preset = carPaint.Settings.GetPresetById(
                        restartedInfo.presetDescrId
                    );
                }
                else
                {
                    // Two-pass uniform pick: count eligible presets, draw r in [0, count), then
                    // step through the eligible ones decrementing r until it goes negative. With
                    // eligible presets at 1, 3 and 4 and r = 1, preset 3 is chosen. With none
                    // eligible, Presets[0] is used.
                    int usesInRdom = 0;
                    for (int n = 0; n < presetsCount; n++)
                    {
                        preset = carPaint.Settings.Presets[n];
                        if (isDailyRace ? preset.RaceOnly : preset.UseInRandom)
                        {
                            usesInRdom++;
                        }
                    }

                    if (usesInRdom == 0)
                        preset = carPaint.Settings.Presets[0];
                    else
                    {
                        var random = UnityEngine.Random.Range(0, usesInRdom);
                        for (int n = 0; n < presetsCount; n++)
                        {
                            preset = carPaint.Settings.Presets[n];
                            if (isDailyRace ? preset.RaceOnly : preset.UseInRandom)
                            {
                                if ((random -= 1) < 0)
                                    break;
                            }
                        }
                    }
                }

                if (preset != null)
                {
                    carPaint.Settings.WheelPaintId = preset.WheelPaintId;
                    carPaint.Settings.PaintId = preset.PaintId;
                    carPaint.Settings.DecalsId = preset.DecalSetId;
                }

            }
        }

        return dailyRaceOpponentCar;
    }

    /// <summary>
    /// Offsets are in metres scaled by startOffsetDistance and turned into a spline fraction.
    /// Offset -2 on a 400 m race gives -10/400 = -0.025. startedAt keeps the adjusted global
    /// position.
    /// </summary>
    void placeCarOnStart(CarDragRace car, int trackN, int offset = 0, Transform startMarker = null)
    {
        CachedSpline.SplinePosition trackInfo = track.StartPosition(trackN).Duplicate();
        var offsetPosition = offset * startOffsetDistance / track.GetRaceLength();
        trackInfo.globalPosition += offsetPosition;
        trackInfo.position += offsetPosition;

		car.startedAt = new CarDragRace.StartedAt () { track = trackN, position = trackInfo.globalPosition };

        // With a marker the car sits exactly on it; the primary track info comes from the marker's
        // position, and the from track is whatever GetTrack finds there. Without a marker both
        // come from the spline point at the offset position.
        if (startMarker != null)
        {
            car.SetPosition(startMarker.position, startMarker.forward);
            var primary = track.GetTrack(startMarker.position, -1, true);
            float direction;
            Vector3 dirf_unused, ndirf_unused;
			var to = track.GetTrackInfo(startMarker.position, trackN, out direction, out dirf_unused, out ndirf_unused, trackInfo);
            car.desiredTrack.primary.Set(trackN, to, direction);
            car.desiredTrack.from.Set(primary._1, primary._2, primary._3);
        }
        else
        {
            CachedSpline.SplinePosition t = new CachedSpline.SplinePosition();
            Vector3 dir, pos;
            track.GetTrackInfo(trackInfo.globalPosition, trackN, out dir, out pos, t);
            car.SetPosition(dir, pos);

            car.desiredTrack.from.Set(trackN, t, 0);
            car.desiredTrack.primary.Set(trackN, t, 0);
        }
	}

	/// <summary>
	/// Created in Awake; FixedUpdate dereferences it, so it exists only when skip was not set.
	/// </summary>
	private LogProfiler logProfiler;
    /// <summary>
    /// Per-car contact data is reset first, then the simulator runs its four phases in a fixed
    /// order, and each car's wheel-on-road result is cached afterwards. Start also calls this
    /// directly for pre-processing steps.
    /// </summary>
    void FixedUpdate()
    {
        logProfiler.OnEnter ();

        int numCars = cars.Count;
        for (int i = 0; i < numCars; i++)
        {
            cars[i].minHeight = 100;
            cars[i].srpoints.Clear();
        }

        Simulator.instance.UpdateWheels();
        Simulator.instance.PreFixedTickUpdate();
		Simulator.instance.FixedTickUpdate();
		Simulator.instance.PostFixedTickUpdate ();

        for (int i = 0; i < numCars; i++)
        {
            cars[i].wheelsWithCollision = cars[i].carX.WheelsOnRoad();
        }

		logProfiler.OnLeave ();
    }

    /// <summary>
    /// IsRace is checked before _instance is cleared, so the achievement hook runs. Every car is
    /// unregistered from the shared holder by reference.
    /// </summary>
    void OnDestroy()
    {
        if (IsRace())
        {
            AllAchievements.OnRaceDestroy();
        }

        TrackSteering.OnRaceEnd();

        HapticIntegration.StopRaceEffects(true, true);

        _instance = null;

        for (int i = 0; i < cars.Count; ++i)
        {
            CarDragRace.holder.Unregister(cars[i]);
        }

        foreach (var item in carsTodestroy)
        {
            Destroy(item);
        }
        CrashController.Cleanup();
    }
    
    /// <summary>
    /// Static and kept across scene reloads; pairs a car name with an inactive car instance.
    /// </summary>
    static private List<Tuple<string, CarDragRace>> preloaded = new List<Tuple<string, CarDragRace>>();

    /// <summary>
    /// A preloaded match is removed by swapping the last entry into its slot, so list order is not
    /// kept, then reactivated. Otherwise the prefab is instantiated at the origin and only this
    /// path turns on drag or slalom flares. A missing prefab logs and returns null.
    /// </summary>
    public static CarDragRace LoadCar(string carName, bool lookInPreloaded = true)
    {
        if (lookInPreloaded) {
            for (int i = 0; i < preloaded.Count; ++i) {
                if (preloaded[i]._1.Equals(carName)) {
                    var item = preloaded[i]._2;
                    preloaded[i] = preloaded[preloaded.Count - 1];
                    preloaded.RemoveAt(preloaded.Count - 1);
                    item.gameObject.SetActive(true);
                    return item;
                }
            }
        }

        var prefabCar = GameAssetLoader.Instance.LoadCar(carName);
        if (!prefabCar) {
            Debug.LogError("Can't load car by name " + carName);
            return null;
        }
        var go = Instantiate(prefabCar, Vector3.zero, Quaternion.identity) as GameObject;
        go.gameObject.SetActive(true);
        go.name = carName;
        var car = go.GetComponent<CarDragRace>();
        List<GameObject> flares = null;
        if (Settings.Instance.levelData.raceType == LevelData.RaceType.Drag) {
            flares = car.flaresDrag;
        } else {
            flares = car.flaresSlalom;
        }

        if (flares != null) {
            foreach (var flare in flares) {
                flare.SetActive(true);
            } 
        }
        return car;
    }

    /// <summary>
    /// Grip values indexed by daily stages won.
    /// </summary>
    private static float[] dailyRacesFrictions = new float[] { 0.5f, 0.75f, 1.0f };


    /// <summary>
    /// newRaceStuffing true turns off reuse of saved opponent data for the next build; the current
    /// cars are snapshotted either way.
    /// </summary>
    public static void Restart(bool newRaceStuffing = false)
    {
		_restarted = !newRaceStuffing;
        if (_instance) {
            _instance.PushToPreloaded();
        }
    }

    /// <summary>
    /// Saves the current paint preset for each driver not yet recorded, including the player.
    /// Drivers already stored keep their earlier preset. Variant and time are merged only for names
    /// present in both dictionaries.
    /// </summary>
    private void PushToPreloaded() {
        foreach (var car in cars)
        {
            if (!_opponentsCarInfo.ContainsKey(car.driverName)) {
                var carPaint = car.gameObject.GetComponentInChildren<CarPaint>();
                _opponentsCarInfo.Add(car.driverName, new RestartedCarInfo {
                    presetDescrId = carPaint.Settings.GetCurrentPreset()
                });
            }
        }
        foreach (var kv in _opponentsCarVariantStorage) {
            RestartedCarInfo cinfo;
            if (_opponentsCarInfo.TryGetValue(kv.Key, out cinfo)) {
                cinfo.carVariant = kv.Value.carVariant;
                cinfo.time = kv.Value.time;
            }
        }
    }

    /// <summary>
    /// A non-negative player index marks a player car. The holder only registers the first car
    /// under a driver name, so a later car with the same name stays unregistered. Any preset id of
    /// 0 or more is applied; a player car with the custom preset id first gets custom paint set up.
    /// The car is always appended to cars.
    /// </summary>
    public CarDragRace CreateCar(string carName, string driverName, int playerIdx, int presetId = -1)
    {
        var car = LoadCar(carName);

        bool is_player = playerIdx >= 0;

        car.driverName = driverName;

        car.gameObject.layer = LayerMask.NameToLayer("Cars");
        if (is_player) {
            car.notifyAsPlayerCar(playerIdx);
        }

        var existingCar = CarDragRace.holder.Resolve(car.driverName);
        if (existingCar == null)
        {
            CarDragRace.holder.Register(car, car.driverName);
        }

        car.InitCarX();

        var visual = car.GetComponent<CarVisual.CarVisual>();

        bool doCustomPaint = is_player && presetId == Settings.customPresetId;
        if (presetId >= 0 || doCustomPaint) {
            if (visual) {
                if (doCustomPaint) {
                    visual.carPaint.Settings.InitCustomForCar(carName);
                }
                visual.ApplyPreset(presetId);
            }
        }

        cars.Add(car);

        return car;
    }

    /// <summary>
    /// Adds every listed control when state is true, removes each otherwise.
    /// </summary>
    public void ControlsActivate(List<Controls> controls, bool state)
    {
        foreach (var ctrl in controls)
        {
            if (state)
                enabledControls.Add(ctrl);
            else
                enabledControls.Remove(ctrl);
        }
    }
    
    /// <summary>
    /// Same, but only for controls that also appear in mask.
    /// </summary>
    public void ControlsActivate(List<Controls> controls, List<Controls> mask, bool state)
    {
        foreach (var ctrl in controls)
        {
            if (mask.IndexOf(ctrl) < 0)
                continue;

            if (state)
                enabledControls.Add(ctrl);
            else
                enabledControls.Remove(ctrl);
        }
    }
    
    /// <summary>
    /// Does nothing without a live race or music player. Music fades out while time scale is zero
    /// and back in otherwise; while unpaused every car sound's master pitch is set to 0.
    /// </summary>
    public static void UpdatePitch()
    {
        if (!_instance)
        {
            return;
        }

        if (MusicPlayer.Instance)
        {
            UpdateCarVolume(Time.timeScale == 0.0f);

            if (Time.timeScale != 0.0f)
            {
                foreach (var item in _instance.cars)
                {
                    CarSound csound = item.csound;
                    if (csound)
                    {
                        csound.masterPitch = 0.0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes FadeOut and FadeIn fire only on a change of state; repeated calls with the same state
    /// do nothing.
    /// </summary>
    static bool _faded = false;

    static void UpdateCarVolume(bool fadeOut)
    {
        if (fadeOut)
        {
            if (!_faded)
            {
                _faded = true;
                MusicPlayer.Instance.FadeOut(true);
            }
        }
        else if (_faded)
        {
            _faded = false;
            MusicPlayer.Instance.FadeIn(true);
        }
    }

    public void UpdateCarSounds(float masterVolume)
    {
        foreach (var item in cars)
        {
            // Unity's bool test skips destroyed or null cars.
            if (!item) continue;

            var csound = item.csound;
            if (csound)
            {
                csound.masterVolume = masterVolume;
            }
        }
    }

    private bool ignoreStats = false;

    /// <summary>
    /// Applies only when the first stage is Welcome: GAS is removed from that stage and from the
    /// enabled controls, and true reports that it was done.
    /// </summary>
    public bool DisableStartByInput()
    {
        var welcome = stage as Welcome;
        if (welcome)
        {
            welcome.controls.Remove(Race.Controls.GAS);
            enabledControls.Remove(Race.Controls.GAS);
            return true;
        }
        return false;
    }

    public void ForceStageReady(float timeout)
    {
        var welcome = stage as Welcome;
        if (welcome)
        {
            welcome.ExternRedy(timeout);
        }
    }

    /// <summary>
    /// The events server is told at once; traffic generators are disabled 3 seconds later by the
    /// coroutine.
    /// </summary>
    public void OnRaceFinish()
    {
        EventsServer.onRaceFinish();
        StartCoroutine(_OnRaceFinish());
    }

    IEnumerator _OnRaceFinish()
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds the coroutine here.
        yield return new WaitForSeconds(3.0f);

        foreach (var gen in this.CurrentGenerators)
        {
            gen.enabled = false;
        }
    }

    /// <summary>
    /// Requires a WinConditionalController on the same GameObject.
    /// </summary>
    public bool GetResult()
    {
        var wincond = GetComponent<WinConditionalController>();
        return wincond.CheckWinConditionals();
    }

    /// <summary>
    /// Activates the first stage, as Start does when there is no cut scene.
    /// </summary>
    private void ayh() {
        stage.activate();
    }
}
