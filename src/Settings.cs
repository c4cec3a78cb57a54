using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using NetworkModel;
using Soomla.Store;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

/// <summary>
/// The game's persistent singleton: the player's profile, saved to a file in the data folder and
/// read back on the next start, the chosen level, the options, the money fund, and the mode flags.
/// Created on first use and kept across scene loads.
/// </summary>
public class Settings : MonoBehaviour
{
    /// <summary>
    /// Kinds of drag time kept per distance in a car's DragTime.TypeTime, by booster use. The
    /// nitromethane booster is the fuel booster, so its names share the slots.
    /// </summary>
    public enum TimeType
    {
        Basic = 0,
        BoostFuel = 1,
        BoostNitro = 2,
        BoostFuelNitro = 3,
        NitromethaneBooster = BoostFuel,
        BothBooster = BoostFuelNitro
    }

    /// <summary>
    /// Values handed from one scene to the next, a stack per key: Push adds on top, Pop takes the
    /// top one off (default when there is none).
    /// </summary>
    public class LevelSharedData
    {
        private readonly Dictionary<string, Stack<object>> values = new Dictionary<string, Stack<object>>();

        public void Push<T>(string key, T value)
        {
            Stack<object> stack;
            if (!values.TryGetValue(key, out stack))
            {
                stack = new Stack<object>();
                values.Add(key, stack);
            }
            stack.Push(value);
        }

        public object Pop(string key)
        {
            Stack<object> stack;
            if (!values.TryGetValue(key, out stack))
                return null;
            var value = stack.Pop();
            if (stack.Count == 0)
                values.Remove(key);
            return value;
        }

        public T Pop<T>(string key)
        {
            var value = Pop(key);
            return value is T ? (T)value : default(T);
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Clean()
        {
            values.Clear();
        }
    }

    /// <summary>
    /// Preset, paint, wheel paint and decal set id of a car's own custom look; regular ids are
    /// positive.
    /// </summary>
    public const int customPresetId = -1;

    /// <summary>
    /// Version of the save format; a save written by a later version can't be read.
    /// </summary>
    public const int saverVersion = 1;

    /// <summary>
    /// File name of the save, locally in the data folder and in the cloud.
    /// </summary>
    public const string saveName = "profile.dat";

    public static readonly string[] LocationAndroidPermissions = { "android.permission.ACCESS_FINE_LOCATION", "android.permission.ACCESS_COARSE_LOCATION" };

    /// <summary>
    /// Set when the location permission is missing, to ask for it in the garage.
    /// </summary>
    public static bool NoFineLocationPermission;

    /// <summary>
    /// Set once a cloud save from a later save format was seen; the game then asks for an update
    /// and leaves the saves alone.
    /// </summary>
    public static bool UnsupportedSave { get; private set; }

    /// <summary>
    /// True once the application is quitting; Instance then creates no new object.
    /// </summary>
    public static bool Exiting { get; private set; }

    private const string MetricKey = "Settings.metric";
    private const string VibraKey = "Settings.vibra";
    private const string GiftGamingKey = "GiftGamingPlayerKey";
    private const string CardsKey = "cards.";
    private const string PremiumCardsKey = "cards.premium";
    private const int TimeTypeSlots = 4;
    private const int ModeSlots = 8;

    /// <summary>
    /// Optional parts of the profile whose null means "none" (no tournament running, no workshop
    /// job, ...); completing a profile leaves them null.
    /// </summary>
    private static readonly HashSet<string> noneWhenNull = new HashSet<string> { "CurrentTournament", "Workshop", "Selected", "FettyPrize", "FettyChampWinerPrize", "LastAction" };

    private static Settings instance;

    public static Settings Instance
    {
        get
        {
            if (!instance && !Exiting)
            {
                new GameObject("Settings").AddComponent<Settings>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The instance if one exists, without creating it.
    /// </summary>
    public static Settings WeakInstance
    {
        get { return instance; }
    }

    public static bool TvVersion
    {
        get { return Application.platform == RuntimePlatform.tvOS; }
    }

    /// <summary>
    /// The chosen level is raced by two players on a split screen.
    /// </summary>
    public static bool SplitScreen
    {
        get { return instance && instance.levelData && instance.levelData.SplitScreen; }
    }

    /// <summary>
    /// A race of the ATV pin: a single race with a chosen star, or the split series.
    /// </summary>
    public static bool isATVMode
    {
        get { return ATVPlayer.current != ATVPlayerType.None || ATVRaceInfoHolder.Instance != null; }
    }

    public static bool LowMemDevice
    {
        get { return SystemInfo.systemMemorySize <= 1024; }
    }

    public static string DeviceId
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    public static void SetUnsupportedSave()
    {
        UnsupportedSave = true;
    }

    /// <summary>
    /// A new unique id for a request to the game server.
    /// </summary>
    public static byte[] CreateNetworkId()
    {
        return Guid.NewGuid().ToByteArray();
    }

    /// <summary>
    /// Turns saving back on and saves at once; analytics events held while saving was off are sent.
    /// </summary>
    public static void EnableSaving()
    {
        Instance.savingDisabled = false;
        Instance.SaveProfile();
        if (FlurryBridge.Instance)
        {
            FlurryBridge.Instance.EmitDelayed();
        }
    }

    /// <summary>
    /// A profile of the old save format in the current one; it keeps its unique save id.
    /// </summary>
    public static Profile ConvertProfile(ProfileLegacy legacy)
    {
        var profile = new Profile();
        profile.Version = new ProfileVersion { SaverVersion = saverVersion, UniqSaveId = legacy.UniqSaveId ?? Guid.NewGuid().ToString() };
        profile.Account = legacy.Account;
        profile.Cars = legacy.Cars;
        profile.CurrentCar = legacy.CurrentCar;
        profile.Inventory = legacy.Inventory;
        profile.Options = legacy.Options;
        profile.Stats = legacy.Stats;
        profile.CareerData = legacy.CareerData;
        profile.TimeStamp = legacy.TimeStamp;
        profile.Tournaments = legacy.Tournaments;
        if (legacy.CurrentTournament != null)
            profile.CurrentTournament = legacy.CurrentTournament;
        profile.ProgressEvents = legacy.ProgressEvents;
        profile.Boosters = legacy.Boosters;
        profile.Info = legacy.Info;
        profile.DeviceId = legacy.DeviceId;
        profile.LangSelected = legacy.LangSelected;
        Complete(profile);
        return profile;
    }

    public Profile profile { get; private set; }

    public LevelData levelData;

    /// <summary>
    /// The cars of a local two-player race; built by LocalMultiplayerCarSettings, not saved.
    /// </summary>
    public List<NetworkModel.Car> LocalMultiplayerCars;

    public LevelSharedData SharedData = new LevelSharedData();

    /// <summary>
    /// The profile came from the old save format; the garage tells the player once.
    /// </summary>
    public bool WasConverted { get; set; }

    /// <summary>
    /// Set when the first save of this format goes to the cloud, to warn that older versions of the
    /// game can't read it.
    /// </summary>
    public bool ShowLeagcyWarning { get; set; }

    public event Action OnSave;
    public event Action OnProfileChanged;
    public event Action<string> OnAddCar;
    public event Action<string> OnUpgradeCarToRace;

    private bool savingDisabled;
    private int ratingUpdates;
    private Money _fund;

    private static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, saveName); }
    }

    private void Awake()
    {
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        profile = LoadProfile();
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            SaveProfile();
        }
    }

    private void OnApplicationQuit()
    {
        SaveProfile();
        Exiting = true;
    }

    /// <summary>
    /// The saved profile, or a new one when there is none. A save of the old format is converted;
    /// one that can't be read at all is kept beside as .bad and a new profile starts.
    /// </summary>
    private Profile LoadProfile()
    {
        string path = SavePath;
        if (!File.Exists(path))
            return NewProfile();

        byte[] data = File.ReadAllBytes(path);
        try
        {
            var loaded = TMemoryBuffer.DeSerialize<Profile>(data);
            Complete(loaded);
            return loaded;
        }
        catch (Exception)
        {
            try
            {
                var converted = ConvertProfile(TMemoryBuffer.DeSerialize<ProfileLegacy>(data));
                WasConverted = true;
                return converted;
            }
            catch (Exception e)
            {
                Debug.LogError("Settings: the saved profile can't be read, a new one is started: " + e.Message);
                File.Copy(path, path + ".bad", true);
                return NewProfile();
            }
        }
    }

    private static Profile NewProfile()
    {
        var profile = new Profile();
        profile.Version = new ProfileVersion { SaverVersion = saverVersion, UniqSaveId = Guid.NewGuid().ToString() };
        profile.CurrentCar = string.Empty;
        profile.DeviceId = DeviceId;
        // The fuel timestamp starts long ago, so a new player starts with a full tank.
        profile.TimeStamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToString("o", CultureInfo.InvariantCulture);
        Complete(profile);
        profile.Account.CurrencyConversion = 1;
        profile.Options.MusicEnabled = true;
        profile.Options.SoundEnabled = true;
        profile.CareerData.CurrentChapter.Chapter = 1;
        profile.CareerData.CurrentChapter.MaxChapter = 1;
        return profile;
    }

    /// <summary>
    /// Fills what a profile lacks: missing lists, maps and parts get empty ones, missing required
    /// strings and byte strings become empty, the version gets its online and string ids, and the
    /// chapter progress gets a slot per career mode.
    /// </summary>
    private static void Complete(Profile profile)
    {
        Complete((object)profile);
        if (profile.Version.OnlineUid == null)
            profile.Version.OnlineUid = CreateNetworkId();
        if (profile.Version.StrId == null)
            profile.Version.StrId = Guid.NewGuid().ToString();
        var modes = profile.CareerData.CurrentChapter.ModeProgress;
        while (modes.Count < ModeSlots)
            modes.Add(0);
    }

    private static void Complete(object obj)
    {
        var isset = obj.GetType().GetField("__isset");
        foreach (var property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                continue;
            var type = property.PropertyType;
            var value = property.GetValue(obj);
            if (value == null)
            {
                bool optional = isset != null && isset.FieldType.GetField(char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1)) != null;
                if (type == typeof(string) || type == typeof(byte[]))
                {
                    if (!optional)
                        property.SetValue(obj, type == typeof(string) ? (object)string.Empty : new byte[0]);
                    continue;
                }
                if (!type.IsClass || type.IsArray || noneWhenNull.Contains(property.Name) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                value = Activator.CreateInstance(type);
                property.SetValue(obj, value);
            }
            if (value is TBase)
                Complete(value);
        }
    }

    /// <summary>
    /// Writes the profile to the save file, unless saving is off; listeners of OnSave follow.
    /// </summary>
    public void SaveProfile()
    {
        if (savingDisabled)
            return;
        string path = SavePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path + ".tmp", TMemoryBuffer.Serialize(profile));
        File.Copy(path + ".tmp", path, true);
        File.Delete(path + ".tmp");
        if (OnSave != null)
            OnSave();
    }

    /// <summary>
    /// Saving is off (during a race and while a profile is swapped); EnableSaving turns it on.
    /// </summary>
    public bool SaveDelayed
    {
        get { return savingDisabled; }
    }

    public void DisableSaving()
    {
        savingDisabled = true;
    }

    /// <summary>
    /// Takes a profile loaded from elsewhere (the cloud, support) in place of the current one.
    /// </summary>
    public void SetProfile(Profile newProfile, bool wasConverted)
    {
        Complete(newProfile);
        profile = newProfile;
        if (wasConverted)
            WasConverted = true;
        SaveProfile();
        if (OnProfileChanged != null)
            OnProfileChanged();
    }

    /// <summary>
    /// Starts over with a new profile, as for a new account.
    /// </summary>
    public void ClearProfile()
    {
        profile = NewProfile();
        SaveProfile();
        if (OnProfileChanged != null)
            OnProfileChanged();
    }

    /// <summary>
    /// Before the first cloud save of this format the profile is marked, and the player warned once,
    /// that older versions of the game can't read it.
    /// </summary>
    public void CheckOldVersionBeforeCloudSave()
    {
        if (!profile.Version.UnsupportedOldBuildWarning)
        {
            profile.Version.UnsupportedOldBuildWarning = true;
            ShowLeagcyWarning = true;
            SaveProfile();
        }
    }

    /// <summary>
    /// The save for the cloud: the profile with the money, split into earned and bought.
    /// </summary>
    public GoogleSave CreateNetworkSave()
    {
        Money money = UpdateAndGetFund();
        var save = new GoogleSave(DeviceId, money.common_ingame_part, money.premium_ingame_part, profile);
        save.CommonMoney_bought = money.common - money.common_ingame_part;
        save.PremiumMoney_bought = money.premium - money.premium_ingame_part;
        return save;
    }

    /// <summary>
    /// The player's money as last read from the store; UpdateAndGetFund reads it again.
    /// </summary>
    public Money fund
    {
        get { return _fund ?? UpdateAndGetFund(); }
    }

    public Money UpdateAndGetFund()
    {
        _fund = new Money(Balance("currency_common_bought"), Balance("currency_premium10_bought"),
                          Balance("currency_common"), Balance("currency_premium10"));
        return _fund;
    }

    private static int Balance(string itemId)
    {
        return StoreInfo.GetItemByItemId(itemId).GetBalance();
    }

    public NetworkModel.Car currentCar
    {
        get { return GetMyCar(profile.CurrentCar); }
    }

    public NetworkModel.Car GetMyCar(string carName)
    {
        return profile.Cars.Find(c => c.Model == carName);
    }

    public bool HasCar(string carName)
    {
        return GetMyCar(carName) != null;
    }

    public bool HasCarClass(InfoCarData.CarClass carClass)
    {
        return profile.Cars.Exists(c => InfoCarData.CarClassByName(c.Model) == carClass);
    }

    public Upgrades GetCarUpgrades(string carName)
    {
        return GetMyCar(carName).Upgrades;
    }

    /// <summary>
    /// Adds the car with every upgrade slot at grade and starts working out its rating; a race car
    /// is announced through OnAddCar. isFree tells a gift from a car bought or won.
    /// </summary>
    public void AddCar(string carName, int presetId, UpgradeData2.UpgradeGrade grade, bool raceMod = false, bool isFree = true)
    {
        var upgradeList = new UpgradeData2.UpgradeList(raceMod);
        upgradeList.Fill(grade);
        var upgrades = upgradeList.ToNetworkModel();
        upgrades.RaceMod = raceMod;

        var dragTimes = new List<DragTime>();
        for (int i = 0; i < Opponents.Distance.Lengths.Length; i++)
            dragTimes.Add(new DragTime(new List<double>(new double[TimeTypeSlots])));

        var car = new NetworkModel.Car(carName, presetId, upgrades, dragTimes, 0);
        profile.Cars.Add(car);
        Debug.Log(string.Format("Settings: car {0} added ({1})", carName, isFree ? "free" : "paid or won"));
        SaveProfile();
        UpdateRating(car, TimeType.Basic, -1, true);
        if (raceMod && OnAddCar != null)
            OnAddCar(carName);
    }

    /// <summary>
    /// Turns an owned street car into its race version with the given preset; its rating is worked
    /// out again.
    /// </summary>
    public void UpgradeCarToRace(string carName, int presetId)
    {
        var car = GetMyCar(carName);
        car.Upgrades.RaceMod = true;
        car.PaintId = presetId;
        car.Rating = 0;
        UpdateRating(car, TimeType.Basic, -1, true);
        if (OnUpgradeCarToRace != null)
            OnUpgradeCarToRace(carName);
    }

    /// <summary>
    /// Removes cars the game no longer has; the current car moves to the first one left.
    /// </summary>
    public void ProcessDeletedCars()
    {
        int removed = profile.Cars.RemoveAll(c => !InfoCarData.instance.carInfoDict.ContainsKey(c.Model));
        if (removed == 0)
            return;
        if (currentCar == null && profile.Cars.Count > 0)
            profile.CurrentCar = profile.Cars[0].Model;
        SaveProfile();
    }

    /// <summary>
    /// True while a car's drag times and rating are being worked out.
    /// </summary>
    public bool IsRatingUpdating
    {
        get { return ratingUpdates > 0; }
    }

    public void UpdateRating(NetworkModel.Car car, TimeType type, float rating, bool adjust, float timeout = 0.02f)
    {
        StartCoroutine(UpdateRatingRoutine(car, type, rating, adjust, timeout));
    }

    /// <summary>
    /// Races the car with its upgrades and the boosters of type through a mile in the race
    /// simulator, spending at most timeout seconds a frame, and keeps the time of every distance in
    /// the type's slot. With adjust, a basic run also sets the car's rating: rating when it is 0 or
    /// more, else the one its quarter- and half-mile times give. Runs one at a time.
    /// </summary>
    public IEnumerator UpdateRatingRoutine(NetworkModel.Car car, TimeType type, float rating, bool adjust, float timeout = 0.02f)
    {
        ratingUpdates++;
        while (ratingUpdates > 1 && simulating)
            yield return null;
        simulating = true;
        try
        {
            var boosters = new BoosterData.BoostersContainer();
            BoosterData.Add(type, boosters);
            var simulator = new RaceSimulator(processingTime: timeout);
            simulator.Start(Opponents.Distance.Mile, car.Model, new UpgradeData2.UpgradeList(car.Upgrades), boosters);
            while (!simulator.Finished)
                yield return null;

            for (int i = 0; i < simulator.Stats.Length; i++)
            {
                while (car.DragTimes.Count <= i)
                    car.DragTimes.Add(new DragTime(new List<double>()));
                var times = car.DragTimes[i].TypeTime;
                while (times.Count < TimeTypeSlots)
                    times.Add(0.0);
                var stats = simulator.Stats[i];
                times[(int)type] = stats == null || stats.raceFail ? 0.0 : stats.Time;
            }

            if (adjust && type == TimeType.Basic)
            {
                car.Rating = rating >= 0 ? rating : Opponents.GetRating((float)car.DragTimes[Opponents.Distance.Quart].TypeTime[0],
                                                                       (float)car.DragTimes[Opponents.Distance.Half].TypeTime[0]);
            }
            SaveProfile();
        }
        finally
        {
            simulating = false;
            ratingUpdates--;
        }
    }

    private bool simulating;

    /// <summary>
    /// A daily race set is open and has a race not yet played.
    /// </summary>
    public bool IsDailyRaceActive()
    {
        var dailyRace = profile.ProgressEvents.DailyRace;
        return dailyRace.Activated && dailyRace.Elements.Exists(e => !e.Played);
    }

    /// <summary>
    /// Rewards are doubled now (by the global clock).
    /// </summary>
    public bool IsDoubleDrop()
    {
        long now = Notifications.GetGlobalTime();
        var events = profile.ProgressEvents;
        return events.DoubleDropStart <= now && now < events.DoubleDropUntil;
    }

    /// <summary>
    /// The opponents of the chosen level.
    /// </summary>
    public List<LevelData.OpponentCar> opponents
    {
        get { return levelData.opponentData; }
    }

    /// <summary>
    /// Upgrade cards the player holds for cars of one class, by category and grade; every
    /// category and grade is present, with 0 where there is no card.
    /// </summary>
    public Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> GetFreeUpgradeCardsByClass(string carClass)
    {
        return CountCards(CardsKey + carClass);
    }

    /// <summary>
    /// Premium upgrade cards (championship prizes), which fit a car of any class.
    /// </summary>
    public Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> premiumCards
    {
        get { return CountCards(PremiumCardsKey); }
    }

    public void AddUpgradeCard(InfoCarData.CarClass carClass, UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        Cards(CardsKey + carClass).Add(Card(category, grade));
        SaveProfile();
    }

    public void AddPremiumUpgradeCard(UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        Cards(PremiumCardsKey).Add(Card(category, grade));
        SaveProfile();
    }

    /// <summary>
    /// Takes one card, from the class's cards first, else from the premium ones; false when there
    /// is none.
    /// </summary>
    public bool SpendUpgradeCard(InfoCarData.CarClass carClass, UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        string card = Card(category, grade);
        if (!Cards(CardsKey + carClass).Remove(card) && !Cards(PremiumCardsKey).Remove(card))
            return false;
        SaveProfile();
        return true;
    }

    /// <summary>
    /// A holder's cards are kept in the profile as a virtual good whose payloads list one
    /// "Category/Grade" entry per card.
    /// </summary>
    private List<string> Cards(string key)
    {
        VirtualGood good;
        if (!profile.ProgressEvents.VirtualGoods.TryGetValue(key, out good))
        {
            good = new VirtualGood(key, new List<string>());
            profile.ProgressEvents.VirtualGoods.Add(key, good);
        }
        return good.Payloads;
    }

    private static string Card(UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        return category + "/" + grade;
    }

    private Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> CountCards(string key)
    {
        var cards = Cards(key);
        var result = new Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>>();
        foreach (UpgradeData2.UpgradeCategory category in Enum.GetValues(typeof(UpgradeData2.UpgradeCategory)))
        {
            var byGrade = new Dictionary<UpgradeData2.UpgradeGrade, int>();
            foreach (UpgradeData2.UpgradeGrade grade in Enum.GetValues(typeof(UpgradeData2.UpgradeGrade)))
            {
                string card = Card(category, grade);
                byGrade[grade] = cards.FindAll(c => c == card).Count;
            }
            result[category] = byGrade;
        }
        return result;
    }

    public bool soundEnabled
    {
        get { return profile.Options.SoundEnabled; }
        set { profile.Options.SoundEnabled = value; }
    }

    public bool musicEnabled
    {
        get { return profile.Options.MusicEnabled; }
        set { profile.Options.MusicEnabled = value; }
    }

    /// <summary>
    /// Music is heard: the option is on and no music of another player is playing.
    /// </summary>
    public bool MusicEnabled
    {
        get { return musicEnabled && !ExternalMusicPlayer.isPlaying; }
    }

    /// <summary>
    /// Kept on the device; on by default.
    /// </summary>
    public bool vibraEnabled
    {
        get { return PlayerPrefs.GetInt(VibraKey, 1) != 0; }
        set { PlayerPrefs.SetInt(VibraKey, value ? 1 : 0); }
    }

    /// <summary>
    /// Kilometres rather than miles; kept on the device, by default as the device's region uses.
    /// </summary>
    public bool metric
    {
        get { return PlayerPrefs.GetInt(MetricKey, RegionInfo.CurrentRegion.IsMetric ? 1 : 0) != 0; }
        set { PlayerPrefs.SetInt(MetricKey, value ? 1 : 0); }
    }

    /// <summary>
    /// Puts the sound option in force for the interface, notification and checked object sounds;
    /// car sounds and music read the options each frame.
    /// </summary>
    public void Apply()
    {
        PlaySound2.disableSound = !soundEnabled;
        Notifications.SetSound(soundEnabled);
        SoundSettingChecker.SetSound(soundEnabled);
    }

    public string GiftGamingPlayerKey
    {
        get { return profile.GetInfo(GiftGamingKey); }
        set
        {
            profile.Info[GiftGamingKey] = value;
            SaveProfile();
        }
    }

    /// <summary>
    /// The player's test group for analytics, "A" or "B", fixed by the profile's unique save id.
    /// </summary>
    public string groupStr
    {
        get
        {
            string id = profile.Version.UniqSaveId;
            return id.Length > 0 && id[id.Length - 1] % 2 == 1 ? "B" : "A";
        }
    }

    /// <summary>
    /// When the fuel was last counted (UTC).
    /// </summary>
    public DateTime GetTimeStamp()
    {
        return DateTime.Parse(profile.TimeStamp, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    public void SetTimeStamp()
    {
        profile.TimeStamp = UnbiasedTime.Instance.Now().ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
        SaveProfile();
    }

    /// <summary>
    /// Stores the global time now as the last one seen.
    /// </summary>
    public void ResetLastGlobal()
    {
        profile.ProgressEvents.GlobalElapsed = Notifications.GetGlobalTime();
        SaveProfile();
    }

    /// <summary>
    /// Takes the global time again from the device, e.g. after the game was in the background.
    /// </summary>
    public void ReinitGlobalTimer()
    {
        Notifications.ReinitGlobalTimer();
    }

    /// <summary>
    /// Beating a chapter's boss opens the next chapter.
    /// </summary>
    public void OnBossWin()
    {
        var chapter = profile.CareerData.CurrentChapter;
        chapter.MaxChapter = Mathf.Max(chapter.MaxChapter, chapter.Chapter + 1);
        SaveProfile();
    }

    /// <summary>
    /// Drops what the last scene cached: the per-car visual settings.
    /// </summary>
    public void ClearStuff()
    {
        CarVisualSettings.CleanupSettingsCache();
    }
}
