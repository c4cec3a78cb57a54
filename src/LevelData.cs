/*
 * Describes one race level as a scene component: race type and distance, opponents, player car
 * slots, comics dialogs, win conditions and rewards. The race distance selects both the player's
 * precomputed drag times and a difficulty range from LevelDataCommon. GetRaceDifficulty compares
 * these against the fastest opponent or a target time. An OpponentCar may name a sentinel car that
 * resolves at play time to the player's current car and upgrades. Serialization hooks are
 * forwarded to every car entry, and extra prefabs are spawned with a shared tag and later
 * destroyed by that tag.
 */
using System.Collections.Generic;
using NetworkModel;
using UnityEngine;
using CarVisual;

public class LevelData : MonoBehaviour, ISerializationCallbackReceiver
{
    /// <summary>
    /// Every instance made by LoadStuffing gets this tag, and UnlodStuffing finds objects to
    /// destroy by it.
    /// </summary>
    private const string TagStr = "RaceStuffing";

    public enum StartType
    {
        Normal,
        Launch
    }

    public enum RaceDifficulty
    {
        Easy,
        Hard,
        Extreme
    }

    /// <summary>
    /// The extra names are aliases with Drag's value, so parsing any of them yields Drag.
    /// </summary>
    public enum RaceType
    {
        Drag,
        Slalom,
        Custom,
        Tutorial,
        drag = Drag,
        DRAG = Drag,
        DragRace = Drag,
        Normal = Drag
    }

    public enum Difficulty
    {
        Nothing,
        Easy,
        Medium,
        Hard
    }

    public Difficulty difficulty;

    public RaceType raceType;
    public bool SplitScreen { get; set; }

    /// <summary>
    /// The values 0 to 2 index both the car's DragTimes and LevelDataCommon's range array for drag
    /// races.
    /// </summary>
    public enum DragDistance
    {
        mile_1 = 0,
        mile_1_2,
        mile_1_4 
    }

    public DragDistance dragDistance;

    public string sceneName;
    public string raceTitle;

    public string raceDescription;
    public Texture picture;
    public bool showAdsBunner = true;

    /// <summary>
    /// For slalom races this is used directly as an index into DragTimes and the difficulty ranges,
    /// and the default of 3 selects slalom_1.
    /// </summary>
    [SerializeField] private int _raceDistance = 3;
    public int RaceDistance { get { return _raceDistance; } set { _raceDistance = value; } }

    public StartType startType;
    public StartDelay opponentsStartDelay = new StartDelay();

    public RaceType CurrentRaceStage { get; set; }
    public bool showDifficultyInMenu = true;

    // if this is Course Race - one or more cars need to repeat the race again
    public bool raceItAgain;

    public bool forceWarmUpWheels;

    public bool forceTC;

    [System.Serializable]
    public class StartDelay
    {
        public float from;
        public float to;
        public float reactionThreshold = 1.5f;
    }

    [System.Serializable]
    public class Comics
    {
        public enum PersonList
        {
            KristineKeller,
            MelFitzwilliam,
            DaFly,
            DontePape,
            ShiraFarias,
            HaruHashimoto,
            NanaYamada,
            TedMorales,
            LolaGomez,
            MarcosGomez,
            GwenWollace,
            JustinCarr,
            FettyWap,
            Monty,
            IncomingCall,
            CustomComics,
            UNDERGROUND,
            Petrov
        }

        [System.Serializable]
        public class Phrase
        {
            public enum PhraseAction
            {
                Nothing,
                AddRewards
            }

            public PersonList person;
            public string text;
            public PhraseAction action = PhraseAction.Nothing;
            public string customComicsName = string.Empty;
            public List<Reward> additionalRewards = new List<Reward>();
            
        }

        public List<Phrase> phrases = new List<Phrase>();

        public GameObject screen;
        public bool showLastButton = true;
        public Style style;
        public PushEvent dialogEvt;
    }

    public Comics comics = new Comics();
    public Comics comicsShort = new Comics();

    public Comics comicsOnWin = new Comics();
    public Comics comicsOnLose = new Comics();

    public Comics.PersonList personOnMap;

    public enum Style
    {
        Village,
        Desert,
        DowntownHills,
        Downtown,
        Forest
    }

    //cars specified by player in team customization
    public static string likePlayerCar = "playerCar";

    [System.Serializable]
    public class OpponentCar:ISerializationCallbackReceiver
    {
        public string name;
        /// <summary>
        /// This static cache is shared by all OpponentCar instances and keyed by car model, so a
        /// successful lookup loads the prefab only once.
        /// </summary>
        private static Dictionary<string,CarPaint> _carPaints = new Dictionary<string, CarPaint>();

        public float RuntimeRating { get; set; }
        public NetworkModel.Car customBodyPaintHolder { get; set;}

        [SerializeField]
        protected string _car;
        public string car
        {
            get
            {
                // The check runs only in play mode, so the sentinel value stays visible and
                // editable outside play.
                if (Application.isPlaying && _car == likePlayerCar)
                {
                    return Settings.Instance.currentCar.Model;
                }
                else
                {
                    return _car;
                }
            }
            set { _car = value; }
        }

        [SerializeField]
        protected UpgradeData2.UpgradeList _upgrades = new UpgradeData2.UpgradeList(false);
        public UpgradeData2.UpgradeList upgrades
        {
            get
            {
                if (Application.isPlaying && _car == likePlayerCar)
                {
                    // A new list is built on each read from the player's saved upgrades for the
                    // resolved car, and _upgrades is left untouched.
                    return new UpgradeData2.UpgradeList(Settings.Instance.GetCarUpgrades(car));
                }
                else
                {
                    return _upgrades;
                }
            }
            set { _upgrades = value; }
        }

        [SerializeField] //time for this car regarding current car
        private float _time;
        public float Time { get { return _time; } set { _time = value; } }

        [SerializeField] //define paintjob for this car
        private bool _definePaint;
        public bool DefinePaint { get { return _definePaint;} set {_definePaint = value; } }

        [SerializeField] //presetid
        private int _presetId;
        public int PresetId { get { return _presetId; } set { _presetId = value; } }

        public bool raceCar;

        public string storyName;

        /// <summary>
        /// Looks up the preset by _presetId in the car's paint settings and falls back to the first
        /// preset when the id is not found.
        /// </summary>
        private CarVisualPreset GetPreset()
        {
            var p = GetCarPaint(_car).Settings.GetPresetById(_presetId);
            if (p == null)
            {
                p = GetCarPaint(_car).Settings.Presets[0];
            }
            return p;
        }

        /// <summary>
        /// Loads the car prefab under CarDragRace and takes the CarPaint from its body child. A
        /// missing component is logged and not cached, so the next call loads the prefab again.
        /// </summary>
        private CarPaint GetCarPaint(string car)
        {
            CarPaint cp = null;
            if (!_carPaints.TryGetValue(car, out cp))
            {
                var go = ResourcesLoader.Load("CarDragRace/" + car) as GameObject;
                cp = go.GetFirstChildByName("body", false).GetComponent<CarPaint>();
                if (cp == null)
                {
                    Debug.LogError("Can't find CarPaint");
                    return null;
                }

                _carPaints.Add(car,cp);
            }

            return cp;
        }

        public OpponentCar(){}

        public OpponentCar(string driver,string carName, string stName)
        {
            name = driver;
            _car = carName;
            storyName = stName;
        }

        /// <summary>
        /// Only the name, the raw car value and storyName are copied; upgrades, time and paint
        /// settings keep their defaults.
        /// </summary>
        public OpponentCar(OpponentCar src)
        {
            name = src.name;
            _car = src._car;
            storyName = src.storyName;

        }

        /// <summary>
        /// Passes the hooks on to the upgrade list; LevelData's own hooks call these for every car
        /// entry.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _upgrades.OnBeforeSerialize();
        }

        public void OnAfterDeserialize()
        {
            _upgrades.OnAfterDeserialize();
        }
    }

    public float carsMasterVolume = 1f;
    public List<OpponentCar> playerData = new List<OpponentCar>();

    //List PlayerCars old serializer legacy
    public List<string> playerCars
    {
        get
        {
            var result = new List<string>();
            foreach (var p in playerData)
            {
                result.Add(p.car);
            }

            return result;
        }
        set
        {
            playerData.Clear();
            setupPlayerUpgrades = false;
            foreach (var v in value)
            {
                playerData.Add(new OpponentCar("player",v,string.Empty));
            }
        }
    }

    public bool setupPlayerUpgrades;
    public List<string> preloadedCars = new List<string>();
    public int requirePlayerCars = 1;
    /// <summary>
    /// This is assigned at run time; while it is null, IsRestartable returns true.
    /// </summary>
    [System.NonSerialized]
    public LevelsSequence levelsSequence;

    public InfoCarData.CarClass carClass;

    [System.Serializable]
    public class Variants
    {
        public List<OpponentCar> variants = new List<OpponentCar>();
    }

    public List<SettingWinConditional> winConditionals = new List<SettingWinConditional>();

    public bool needCompleteAllConditionals;

    public List<OpponentCar> opponentData = new List<OpponentCar>();
    public List<Variants> variants = new List<Variants>();

    public List<Reward> rewards = new List<Reward>();

    public LevelData next;
    public GarageInitializer.SubMenu nextSubmenu = new GarageInitializer.SubMenu();

    [HideInInspector]
    public List<StuffingPrefab> stuffPrefabs = new List<StuffingPrefab>(); 

    public ILevelDataRules modifier;

    public List<Reward> GetRewardsByType(Reward.Type type)
    {
        var result = new List<Reward>();

        foreach (var r in rewards)
        {
            if (r.type == type)
                result.Add(r);
        }

        return result;
    }

    /// <summary>
    /// Gathers the four upgrade-card reward kinds in their original order.
    /// </summary>
    public List<Reward> GetUpgardeCardRewards()
    {
        var result = new List<Reward>();

        foreach (var r in rewards)
        {
            if (r.type == Reward.Type.UpgradeCard ||
                    r.type == Reward.Type.UpgradeCardRandom ||
                    r.type == Reward.Type.UpgradeCardRandomCategory ||
                    r.type == Reward.Type.UpgradeCardRandomGrade)
            {
                result.Add(r);
            }
        }

        return result;
    }

    public void ApplyRewards()
    {
        ApplyRewards(rewards);
    }

    /// <summary>
    /// The double-drop flag is read once and passed to every reward, then the profile is saved once
    /// after all rewards are applied.
    /// </summary>
    public static void ApplyRewards(List<Reward> rewardList)
    {
        var x2reward = Settings.Instance.IsDoubleDrop();
        foreach (var r in rewardList)
        {
            r.Apply(x2reward);
        }

        Settings.Instance.SaveProfile();
    }

    public RaceDifficulty GetRaceDifficulty()
    {
        var opponentsTime = Mathf.Infinity;
        var opponentCarName = string.Empty;

        // Only the first win conditional decides, so the list must hold at least one entry.
        if (winConditionals[0].type == WinConditionalController.Type.Race)
        {
            var timeModificator = modifier ? modifier.OpponentsTimeModificator() : 0f;
            // The opponent time is the fastest opponent's Time plus the modifier's offset, which
            // is zero when no modifier is set.
            foreach (var oppo in opponentData)
            {
                if (oppo.Time + timeModificator < opponentsTime)
                {
                    opponentsTime = oppo.Time + timeModificator;
                    opponentCarName = oppo.car;
                }
            }

            // An empty opponent list, or a fastest opponent with an empty car name, is logged and
            // treated as Easy.
            if (opponentsTime == Mathf.Infinity || opponentCarName == string.Empty)
            {
                Debug.LogError("Can't define difficulty");
                return RaceDifficulty.Easy;
            }
        }
        else if(winConditionals[0].type == WinConditionalController.Type.Time)
        {
            // For a time-based goal, the conditional's argument is the target time.
            opponentsTime = winConditionals[0].arg;
        }
        else
        {
            Debug.LogError("Unsupported  win conditional type");
            return RaceDifficulty.Easy;
        }

        // Slalom indexes by RaceDistance and drag by dragDistance, matching LevelDataCommon.Get.
        var dt = Settings.Instance.currentCar.DragTimes[raceType == RaceType.Slalom?RaceDistance:(int)dragDistance];
        var tType = Settings.TimeType.Basic;
        // Active tournament boosters pick the time column: both boosters give BothBooster, only
        // nitromethane gives NitromethaneBooster, only the improved system gives BoostNitro, and
        // none gives Basic.
        if (Tournament.current)
        {
            var useNM = Tournament.current.boosters.Contains(BoosterData.Type.Nitromethane);
            var nitro = Tournament.current.boosters.Contains(BoosterData.Type.ImprovedNitroSystem);
            if (useNM)
            {
                tType = nitro ? Settings.TimeType.BothBooster : Settings.TimeType.NitromethaneBooster;
            }
            else if (nitro)
            {
                tType = Settings.TimeType.BoostNitro;
            }
        }
        var currentCarTime = (float)dt.TypeTime[(int)tType];

        // A time near zero counts as not yet computed and falls back to entry 0, the same entry
        // CurrentRaceBaseTime reads.
        if (currentCarTime < Mathf.Epsilon)
        {
            currentCarTime = (float)dt.TypeTime[0];
            Debug.Log("Not ready time: " + tType);
        }

        var difficultyRange = LevelDataCommon.Instance.Get(this);

        Debug.Log(string.Format("RaceDifficulty : player {0} , opponent {1}, time range {2} : {3}", currentCarTime, opponentsTime, difficultyRange.from, difficultyRange.to));

        // Example with range -0.05 to 0.15 and a player time of 10.0: an opponent at 10.2 gives
        // Easy, since 10.15 < 10.2. An opponent at 10.1 gives Hard, since 9.95 < 10.1 ≤ 10.15. An
        // opponent at 9.9 gives Extreme.
        if (currentCarTime + difficultyRange.to < opponentsTime)
        {
            return RaceDifficulty.Easy;
        }
        else if (currentCarTime + difficultyRange.from < opponentsTime && opponentsTime <= currentCarTime + difficultyRange.to)
        {
            return RaceDifficulty.Hard;
        }
        else
        {
            return RaceDifficulty.Extreme;
        }
    }

    public float CurrentRaceBaseTime()
    {
        return (float)Settings.Instance.currentCar.DragTimes[raceType == RaceType.Slalom?RaceDistance:(int)dragDistance].TypeTime[0];
    }

    /// <summary>
    /// Unity calls this around serialization, and it forwards the hook to every car in playerData,
    /// opponentData and each variants list so their nested upgrade lists are serialized.
    /// </summary>
    public void OnBeforeSerialize()
    {
        foreach (var p in playerData)
            p.OnBeforeSerialize();

        foreach (var oppo in opponentData)
            oppo.OnBeforeSerialize();

        foreach (var variant in variants)
        {
            foreach (var oponnentCar in variant.variants)
                oponnentCar.OnBeforeSerialize();
        }
    }

    public void OnAfterDeserialize()
    {
        foreach (var p in playerData)
            p.OnAfterDeserialize();

        foreach (var oppo in opponentData)
            oppo.OnAfterDeserialize();

        foreach (var variant in variants)
        {
            foreach (var oponnentCar in variant.variants)
                oponnentCar.OnAfterDeserialize();
        }
    }

    /// <summary>
    /// Resets each reward's random selection so it can be chosen again.
    /// </summary>
    public void CleanUp()
    {
        foreach(var r in rewards)
            r.ResetRandomReward();
    }

    /// <summary>
    /// Restarting is refused only in the OnlineLadder and DailyRaces modes.
    /// </summary>
    public bool IsRestartable()
    {
        if (levelsSequence == null)
            return true;

        if (levelsSequence.mode == LevelsSequence.RaceEventMode.OnlineLadder || levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces)
            return false;
        
        return true;
    }

    public void LoadStuffing()
    {
        foreach (var sp in stuffPrefabs)
        {
            // An entry with an empty Guid ends the loop, so entries after it are not loaded.
            if (sp.Guid.Length == 0)
                return;

            var prefab = sp.Load();

            // A prefab that fails to load is logged and skipped, and the remaining entries are
            // still processed.
            if (!prefab)
            {
                Debug.LogError("Unable to load " + sp.Path);
                continue;
            }

            var stuffing = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            stuffing.tag = TagStr;
        }
    }

    public static bool UnlodStuffing(bool ask)
    {
        // Collects objects with this level's tag and with the traffic tag, destroys them all, and
        // returns true.
        var stuffings = new List<GameObject>(GameObject.FindGameObjectsWithTag(TagStr));
        stuffings.AddRange(GameObject.FindGameObjectsWithTag(TrafficGenerator.trafficStuffingTag));

        foreach (var st in stuffings)
        {
            Destroy(st);
        }

        return true;
    }
}
