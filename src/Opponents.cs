/*
 * Stores cached race results for each car and each race distance, and answers lookups on them: how
 * strong an opponent must be to finish in a given time, what time a given strength gives, and a
 * rating that combines quarter- and half-mile times. Two copies of the asset are loaded lazily
 * through Instance and RaceInstance. Reload keeps the car list in step with the car prefabs on
 * disk and pads per-distance lists to the current distance count. Each car holds one RaceCache per
 * distance index. In each cache, QuotaStat samples pair a quota with a race time, and GetQuota,
 * GetTime and GetCarsForTime read them under assumed sort orders.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;


public class Opponents : ScriptableObject
{
    public const string GeneratedPath = "Assets/Generated/Resources/";
    /// <summary>
    /// Relative to a Resources folder, so the singletons load "Opponents/Opponents" and
    /// "Opponents/RaceOpponents".
    /// </summary>
    public const string ResourcesPath = "Opponents/";
    /// <summary>
    /// Resolves to "Assets/Generated/Resources/Opponents/", and SettingsFile below to that folder
    /// plus "Opponents.asset".
    /// </summary>
    public const string SettingsPath = GeneratedPath + ResourcesPath;
    public const string FileName = "Opponents";
    public const string RaceFileName = "RaceOpponents";
    public const string SettingsFile = SettingsPath + FileName + ".asset";
    public const string RaceSettingsFile = SettingsPath + RaceFileName + ".asset";
    /// <summary>
    /// Starts with a slash because Reload appends it directly to Application.dataPath.
    /// </summary>
    public const string CarsPath = "/Generated/Resources/CarDragRace";
    public const string ScenesPath = "/Scenes/Build/";
    public const string BuildScenesPath = "Assets/Scenes/Build/";


    // ========================================================================================
    // ========================================================================================

    public static class Distance
    {
        /// <summary>
        /// These constants index into Names, Lengths and each car's RaceData and Enabled lists;
        /// Slalom is the first of the entries from index 3 onward.
        /// </summary>
        public const int Mile = 0;
        public const int Half = 1;
        public const int Quart = 2;
        public const int Slalom = 3;

        /// <summary>
        /// Parallel to _lengths, with one entry per distance index; the array length decides how
        /// many RaceCache and Enabled entries each car gets.
        /// </summary>
        static string[] _names = new string[] {
            "Mile", "Half", "Quart", "Slalom1", "Slalom2", "Slalom3", "Slalom4", "Slalom5", "Slalom2RW", "Slalom3_flat", "Slalom3_f_short"
        };

        /// <summary>
        /// The first three values are one mile, a half mile and a quarter mile expressed in metres.
        /// </summary>
        static float[] _lengths = new float[] {
            1609.344f, 804.672f, 402.336f, 1299.174f, 1957.539f, 1632.717f, 2064.508f, 1736.586f, 1613.689f, 1649.736f, 1178.864f
        };

        /// <summary>
        /// Returns the static array itself rather than a copy, so writing into it changes it for
        /// every caller.
        /// </summary>
        public static string[] Names { get { return _names; } }
        
        public static float[] Lengths { get { return _lengths; } }
    }

    
    // ========================================================================================
    // ========================================================================================
    #region Car

    [Serializable]
    public class Car {
        [SerializeField] string _name;
        /// <summary>
        /// Holds one cache per distance index, kept parallel to _enabled.
        /// </summary>
        [SerializeField] List<RaceCache> _raceData = new List<RaceCache>();
        [SerializeField] List<bool> _enabled = new List<bool>();
        public List<GearInfo> GearData = new List<GearInfo>();

        /// <summary>
        /// Sizes both per-distance lists to Distance.Lengths.Length; Reload pads cars whose stored
        /// lists are shorter.
        /// </summary>
        public Car() {
            for (int i = 0; i < Distance.Lengths.Length; ++i) {
                _raceData.Add(new RaceCache());
                _enabled.Add(true);
            }
        }
        
        
        public string Name { get { return _name; } set { _name = value; } }
        public List<RaceCache> RaceData { get { return _raceData; } set { _raceData = value; } }
        public List<bool> Enabled { get { return _enabled; } set { _enabled = value; } }

        
    }

    [Serializable]
    public class GearInfo
    {
        public float gearCoeff;
        public float time;
    }

    #endregion

    // ========================================================================================
    // ========================================================================================
    #region Quota

    [Serializable]
    public class Quota {
        public float overallValue;
        public float upgradesValue;
        public bool forcedTurbo;
        public bool forcedNitro;

        public Opponents.Quota Copy() {
            Opponents.Quota copy = new Quota();
            copy.overallValue = overallValue;
            copy.upgradesValue = upgradesValue;
            copy.forcedNitro = forcedNitro;
            copy.forcedTurbo = forcedTurbo;
            return copy;
        }

        /// <summary>
        /// Produces text like "t:1 n:0 q:0.500 u:0.250", using three decimals for the two values.
        /// </summary>
        public string ToString(string format)
        {
            return string.Format("t:{0} n:{1} q:{2:f3} u:{3:f3}", forcedTurbo ? "1" : "0", forcedNitro ? "1" : "0", 
                overallValue, upgradesValue);
        }

        /// <summary>
        /// Takes the forced turbo and nitro flags from q1 only and blends the two values;
        /// Mathf.Lerp clamps t to the range 0..1. With q1.overallValue 0.2, q2.overallValue 0.6 and
        /// t 0.25, the result is 0.3.
        /// </summary>
        public static Quota Lerp(Quota q1, Quota q2, float t) {
            Quota q = new Quota();
            q.forcedNitro = q1.forcedNitro;
            q.forcedTurbo = q1.forcedTurbo;
            q.overallValue = Mathf.Lerp(q1.overallValue, q2.overallValue, t);
            q.upgradesValue = Mathf.Lerp(q1.upgradesValue, q2.upgradesValue, t);
            return q;
        }

        /// <summary>
        /// This is the same blend read from two cache samples; their time is dropped. GetQuota uses
        /// this overload.
        /// </summary>
        public static Quota Lerp(Opponents.QuotaStat q1, Opponents.QuotaStat q2, float t) {
            Quota q = new Quota();
            q.forcedNitro = q1.forcedNitro;
            q.forcedTurbo = q1.forcedTurbo;
            q.overallValue = Mathf.Lerp(q1.overallValue, q2.overallValue, t);
            q.upgradesValue = Mathf.Lerp(q1.upgradesValue, q2.upgradesValue, t);
            return q;
        }
    }

    [Serializable]
    public class StatsPair
    {
        public QuotaStat info;
        public int nitroGear;
        public AiDrag.SwitchState switchState;


        /// <summary>
        /// The copy carries over only info; nitroGear and switchState keep their default values.
        /// </summary>
        public Opponents.StatsPair Copy()
        {
            return new Opponents.StatsPair()
            {
                info = info.Copy(1f)
            };
        }
    }

    [Serializable]
    public class RaceCache {
        public bool opponentStatsWithFails;
        public bool playerStatsWithFails;

        /// <summary>
        /// Lookups assume this list runs from slowest to fastest, with index 0 holding the longest
        /// time, and that overallValue rises along it in the same order.
        /// </summary>
        [SerializeField]
        public List<QuotaStat> raceCache = new List<QuotaStat>();

        /// <summary>
        /// GetPlayerTime searches this list by upgrade value and both forced flags rather than by
        /// interpolation.
        /// </summary>
        public List<StatsPair> playerBaseStats = new List<StatsPair>();

        /// <summary>
        /// RaceStats and Quotas both return the same list, so code reads time through one name and
        /// quota through the other.
        /// </summary>
        public List<QuotaStat> RaceStats { get { return raceCache; } }

        public List<QuotaStat> Quotas { get { return raceCache; } }
        
        public void Reset() {
            raceCache.Clear();
            playerBaseStats.Clear();
            opponentStatsWithFails = false;
            playerStatsWithFails = false;
        }

        /// <summary>
        /// This is a deep copy: each sample and each pair gets its own copy, so editing the copy
        /// leaves the source cache untouched.
        /// </summary>
        public RaceCache Copy() {
            RaceCache copy = new RaceCache();
            for (int i = 0; i < raceCache.Count; ++i) {
                copy.raceCache.Add(raceCache[i].Copy(1f));
            }
            for (int i = 0; i < playerBaseStats.Count; ++i) {
                copy.playerBaseStats.Add(playerBaseStats[i].Copy());
            }
            copy.playerStatsWithFails = playerStatsWithFails;
            copy.opponentStatsWithFails = opponentStatsWithFails;
            return copy;
        }
    }

    [Serializable]
    public struct QuotaStat {
        public float time;
        public float overallValue;
        public float upgradesValue;
        public bool forcedTurbo;
        public bool forcedNitro;

        /// <summary>
        /// Always takes the time from s, so s must not be null. A null quota leaves every quota
        /// field at zero and both flags off.
        /// </summary>
        public QuotaStat(Quota q, Stats s) {
            time = s.Time;
            if (q != null) {
                overallValue = q.overallValue;
                upgradesValue = q.upgradesValue;
                forcedTurbo = q.forcedTurbo;
                forcedNitro = q.forcedNitro;
            } else {
                overallValue = 0f;
                upgradesValue = 0f;
                forcedTurbo = false;
                forcedNitro = false;
            }
        }

        public QuotaStat(float time) {
            this.time = time;
            
            this.overallValue = 0f;
            this.upgradesValue = 0f;
            this.forcedTurbo = false;
            this.forcedNitro = false;
        }

        public float Time
        {
            get { return time; }
        }

        /// <summary>
        /// Only overallValue is scaled. For example, 0.8 with normalize 0.5 becomes 0.4, while time
        /// and upgradesValue are copied as they are.
        /// </summary>
        public Opponents.QuotaStat Copy(float normalize = 1f)
        {
            return new QuotaStat()
            {
                time = time,
                overallValue = overallValue * normalize,
                upgradesValue = upgradesValue,
                forcedNitro = forcedNitro,
                forcedTurbo = forcedTurbo
            };
        }

        /// <summary>
        /// Unlike Quota.Lerp, this also blends time; the flags still come from q1.
        /// </summary>
        public static QuotaStat Lerp(QuotaStat q1, QuotaStat q2, float t) {
            QuotaStat q = new QuotaStat();
            q.forcedNitro = q1.forcedNitro;
            q.forcedTurbo = q1.forcedTurbo;
            q.overallValue = Mathf.Lerp(q1.overallValue, q2.overallValue, t);
            q.upgradesValue = Mathf.Lerp(q1.upgradesValue, q2.upgradesValue, t);
            q.time = Mathf.Lerp(q1.time, q2.time, t);
            return q;
        }
        
        public string ToString(string format)
        {
            return string.Format("T:{0:f3} t:{1} n:{2} q:{3:f3} u:{4:f3}", time, forcedTurbo ? "1" : "0", forcedNitro ? "1" : "0",
                overallValue, upgradesValue);
        }
    }

    #endregion

    // ========================================================================================
    // ========================================================================================
    #region Singleton

    static Opponents _instance;
    /// <summary>
    /// Loads on first access. If loading gives null, the next access tries again.
    /// </summary>
    public static Opponents Instance {
        get {
            if (null == _instance) {
                _instance = ResourcesLoader.Load<Opponents>(ResourcesPath + FileName);
            }
            return _instance;
        }
    }
    
    static Opponents _instanceRace;
    public static Opponents RaceInstance {
        get {
            if (null == _instanceRace) {
                _instanceRace = ResourcesLoader.Load<Opponents>(ResourcesPath + RaceFileName);
            }
            return _instanceRace;
        }
    }

    public static Opponents Create(bool raceCars) {
        return null;
    }

    #endregion


    // ========================================================================================
    // ========================================================================================
    #region Cars management

    [SerializeField] List<Opponents.Car> _cars;
    public List<Opponents.Car> Cars {
        get { return _cars; }
        set { _cars = value; }
    }
    
    /// <summary>
    /// Reload leaves this list untouched.
    /// </summary>
    [SerializeField] List<CarRaitingData> _carRaitingData;
    public List<Opponents.CarRaitingData> CarsRaitingData {
        get { return _carRaitingData; }
        set { _carRaitingData = value; }
    }

    /// <summary>
    /// Holds one flag per car. Reload rebuilds it whenever its size no longer matches the car list.
    /// </summary>
    [SerializeField] List<bool> _markers;
    public List<bool> Markers {
        get { return _markers; }
        set { _markers = value; }
    }

    [SerializeField] int _divIndex;
    public int DivIndex {
        get { return _divIndex; }
        set { _divIndex = value; }
    }

    
    /// <summary>
    /// Reads the file system directly, so it needs the project's asset folder on disk.
    /// Directory.GetFiles throws if the cars folder is missing.
    /// </summary>
    public void Reload() {
        if (null == _cars) {
            _cars = new List<Car>();
        }
        // Scans only the top level of the folder, and each prefab file name without its extension
        // becomes a car name.
        string[] carsList = Directory.GetFiles(Application.dataPath + CarsPath, "*.prefab", SearchOption.TopDirectoryOnly);
        for (int i = 0; i < carsList.Length; ++i) {
            carsList[i] = Path.GetFileNameWithoutExtension(carsList[i]);
        }
        
        
        // Добавляем обнаруженные машины
        for (int i = 0; i < carsList.Length; ++i) {
            // New cars are appended at the end, and their constructor gives them one fresh cache
            // per distance.
            if (null == _cars.Find(x => x.Name == carsList[i])) {
                Car c = new Car();
                c.Name = carsList[i];
                _cars.Add(c);
            }
        }
        
        // Удаляем отсутствующие
        for (int i = _cars.Count - 1; i >= 0; --i) {
            // Walks backwards so that RemoveAt does not shift cars that have not been checked yet.
            // Array.Find returns null for a name that has no matching prefab.
            if (null == Array.Find(carsList, x => x == _cars[i].Name)) {
                _cars.RemoveAt(i);
                continue;
            }
            
            // Компенсируем разницу в кол-ве дистанций
            int amount = Distance.Lengths.Length - _cars[i].RaceData.Count;
            for (int n = 0; n < amount; ++n) {
                _cars[i].RaceData.Add(new RaceCache());
            }
            
        }
        
        // Гарантируем что список маркеров машин будет того же размера
        if (null == _markers || _markers.Count != _cars.Count) {
            _markers = new List<bool>();
            for (int i = 0; i < _cars.Count; ++i) {
                _markers.Add(false);
            }    
        }
        
        
        // Гарантируем что у всех машин будет список дистанций нужного размера
        foreach (Car car in _cars) {
            // This pads Enabled as well, which the loop above does not; new entries default to
            // enabled.
            while (car.RaceData.Count < Distance.Lengths.Length) {
                car.RaceData.Add(new RaceCache());
            }
            while (car.Enabled.Count < Distance.Lengths.Length) {
                car.Enabled.Add(true);
            }
        }
    }

    
    public void Save() {
    }

    #endregion

    
    // ========================================================================================
    // ========================================================================================
    #region Cars race stats

    public Car GetCar(string name) {
        // Returns the first car with that exact name, or null when there is none.
        return _cars.Find(x => x.Name == name);
    }

    public RaceCache GetRaceCache(string name, int distance) {
        Car car = GetCar(name);
        // An unknown name gives a null car and throws here. A distance outside 0..10 throws an
        // out-of-range exception.
        return car.RaceData[distance];
    }

    /// <summary>
    /// Finds the time between two neighbouring samples and blends their quotas. With sample times
    /// [12, 11, 10] and a time of 10.5, index 2 is the first sample faster than the target, so idx1
    /// is 2 and idx2 is 1. The factor is (10.5 - 10) / (11 - 10) = 0.5, giving a quota halfway
    /// between the two samples.
    /// </summary>
    public Quota GetQuota(string name, int distance, float time) {
        RaceCache raceCache = GetRaceCache(name, distance);
        int idx1 = -1;
        int idx2 = -1;
        for (int i = 0; i < raceCache.RaceStats.Count; ++i) {
            var raceStat = raceCache.RaceStats[i];
            // An exact hit points both indices at the same sample, so the delta below is zero and
            // that sample's quota is returned as it is.
            if (Mathf.Approximately(raceStat.Time, time)) {
                idx1 = idx2 = i;
                break;
            }
            var stat = raceCache.RaceStats[i];
            if (stat.Time < time) {
                // If this happens at index 0, idx2 becomes -1. That means the target is slower
                // than every sample, and it falls through to the clamping below.
                idx1 = i; idx2 = i-1;
                break;
            }
        }
        if (-1 == idx1 || -1 == idx2) {
            if (raceCache.RaceStats.Count > 0) {
                Debug.LogError(string.Format("Can't find quota for {0}, TimeRange = {1} - {2}, Time = {3}",
                    name, raceCache.RaceStats[0].Time, raceCache.RaceStats.Last().Time, time));
                // Clamps to the nearest end after logging. A target slower than the first sample
                // uses index 0; otherwise the target is faster than all samples and the last one
                // is used.
                if (raceCache.RaceStats[0].Time < time) {
                    idx1 = 0;
                    idx2 = 0;
                } else {
                    idx2 = raceCache.RaceStats.Count - 1;
                    idx1 = idx2;
                }
            } else {
                Debug.LogError(string.Format("Can't find quota for {0}, RaceCache is empty.", name));
                // With no samples this returns null, and callers that read the result directly,
                // such as GetRating, then throw.
                return null;
            }
        }

        float deltaSpeedTime = raceCache.RaceStats[idx2].Time - raceCache.RaceStats[idx1].Time;
        float lerpSpeedValue = 0f;
        // This guard keeps equal indices or near-equal times from dividing by zero; the factor
        // then stays 0 and idx1's quota is used.
        if (deltaSpeedTime > 0.001) {
            lerpSpeedValue = (time - raceCache.RaceStats[idx1].Time) / deltaSpeedTime;
        }
        return Quota.Lerp(raceCache.Quotas[idx1], raceCache.Quotas[idx2], lerpSpeedValue);
    }
    
    /// <summary>
    /// Works as the inverse of GetQuota: it finds the first sample whose overallValue reaches the
    /// target and blends time from the previous sample. With values [0, 0.5, 1] and a target of
    /// 0.75, idx2 is 2 and idx1 is 1, so the factor is 0.5 and the time lies halfway between
    /// samples 1 and 2.
    /// </summary>
    public float GetTime(string name, int distance, float overallQuotaValue) {
        RaceCache raceCache = GetRaceCache(name, distance);
        int idx1 = 0;
        int idx2 = -1;
        for (int i = 0; i < raceCache.Quotas.Count; ++i) {
            var stat = raceCache.Quotas[i];
            if (stat.overallValue >= overallQuotaValue) {
                idx2 = i;
                // A match at index 0 leaves idx1 at 0 as well, so that sample's time is returned
                // without blending.
                if (idx2 > 0) idx1 = i - 1;
                break;
            }
        }
        if (-1 == idx2) {
            if (raceCache.Quotas.Count > 0) {
                Debug.LogError(string.Format("Can't find time for {0}, QuotaRange = {1} - {2}, Time = {3}",
                    name, raceCache.Quotas[0].overallValue, raceCache.Quotas.Last().overallValue, overallQuotaValue));
            } else {
                Debug.LogError(string.Format("Can't find time for {0}, RaceCache is empty. distance = {1}", name, distance));
            }
            // A target above every sample, or an empty cache, returns 0 rather than clamping the
            // way GetQuota does.
            return 0f;
        }

        float deltaSpeedTime = raceCache.Quotas[idx2].overallValue - raceCache.Quotas[idx1].overallValue;
        float lerpSpeedValue = 0f;
        if (deltaSpeedTime > 0.001) {
            lerpSpeedValue = (overallQuotaValue - raceCache.Quotas[idx1].overallValue) / deltaSpeedTime;
        }
        return Mathf.Lerp(raceCache.RaceStats[idx1].Time, raceCache.RaceStats[idx2].Time, lerpSpeedValue);
    }

    /// <summary>
    /// Returns the first stored player result whose upgrade value is within 0.001 of quota and
    /// whose two flags both match; otherwise it logs and returns 0.
    /// </summary>
    public float GetPlayerTime(string name, int distance, float quota, bool hasNitro, bool hasTurbo) {
        RaceCache raceCache = GetRaceCache(name, distance);
        for (int i = 0; i < raceCache.playerBaseStats.Count; ++i) {
            if (Mathf.Abs(raceCache.playerBaseStats[i].info.upgradesValue - quota) < 0.001f
                && raceCache.playerBaseStats[i].info.forcedNitro == hasNitro
                && raceCache.playerBaseStats[i].info.forcedTurbo == hasTurbo) {
                return raceCache.playerBaseStats[i].info.Time;
            }
        }
        Debug.LogError("Unable get player stats for " + name);
        return 0f;
    }

    /// <summary>
    /// First turns the time into a quota on this distance, then rates that quota across the
    /// quarter- and half-mile caches.
    /// </summary>
    public float GetRating(string name, int distance, float time) {
        Quota quota = GetQuota(name, distance, time);
        return GetRatingByQuota(name, quota.overallValue);
    }
    
    public float GetRatingByQuota(string name, float quota) {
        float quartTime = GetTime(name, Distance.Quart, quota);
        float halfTime = GetTime(name, Distance.Half, quota);
        return GetRating(quartTime, halfTime);
    }

    static float maxTimeQuartFixed = 17.7f;
    static float minTimeQuartFixed = 6.5f;
    static float maxTimeHalfFixed = 27.2f;
    static float minTimeHalfFixed = 10.5f;
    /// <summary>
    /// Each term is 0 at the slow bound and 1 at the fast bound, so within the bounds the rating
    /// runs from 100 to 1100. For example, quart 12.1 gives (17.7 - 12.1) / 11.2 = 0.5, and half
    /// 18.85 gives (27.2 - 18.85) / 16.7 = 0.5, so the rating is 100 + 500 × 1 = 600. Times are not
    /// clamped, so times outside the bounds push the rating beyond that range.
    /// </summary>
    public static float GetRating(float quartTime, float halfTime) {
        const float Range = 500f;
        float maxTimeHalf = maxTimeHalfFixed;
        float minTimeHalf = minTimeHalfFixed;
        float maxTimeQuart = maxTimeQuartFixed;
        float minTimeQuart = minTimeQuartFixed;
        float RatingValue = (maxTimeHalf - halfTime) / (maxTimeHalf - minTimeHalf) + 
            (maxTimeQuart - quartTime) / (maxTimeQuart - minTimeQuart);
        float rating = 100f + Range * RatingValue;
        // Rounds to one decimal place, so 612.34 becomes 612.3.
        rating = Mathf.Round(rating * 10f) / 10f;
        return rating;
    }

    /// <summary>
    /// Uses exact stored player results rather than interpolated opponent samples, and a missing
    /// entry reads as time 0.
    /// </summary>
    public float GetPlayerRating(string name, float quota, bool hasNitro, bool hasTurbo) {
        float quartTime = GetPlayerTime(name, Distance.Quart, quota, hasNitro, hasTurbo);
        float halfTime = GetPlayerTime(name, Distance.Half, quota, hasNitro, hasTurbo);
        return GetRating(quartTime, halfTime);
    }

    /// <summary>
    /// With no upgrades, a race car forces both nitro and turbo. For any other car, nitro is off
    /// and turbo follows the car's isTC flag.
    /// </summary>
    public float GetBaseRating(string name, bool raceCar) {
        return GetPlayerRating(name, 0f, raceCar, raceCar || GameAssetLoader.Instance.CarXInfo(name).isTC);
    }
    public float GetTurboRating(string name) {
        return GetPlayerRating(name, 0f, false, true);
    }
    public float GetNitroRating(string name) {
        return GetPlayerRating(name, 0f, true, GameAssetLoader.Instance.CarXInfo(name).isTC);
    }
    public float GetMaxRating(string name) {
        return GetPlayerRating(name, 1f, true, true);
    }

    /// <summary>
    /// An empty cache leaves maxTime at 0 and minTime at positive infinity.
    /// </summary>
    public void GetMaxMinTime(string name, int distance, out float maxTime, out float minTime) {
        maxTime = 0f;
        minTime = float.PositiveInfinity;
        RaceCache carCache = GetRaceCache(name, distance);
        foreach (QuotaStat qs in carCache.RaceStats) {
            if (qs.Time > maxTime) {
                maxTime = qs.Time;
            }
            if (qs.Time < minTime) {
                minTime = qs.Time;
            }
        }
    }

    /// <summary>
    /// Same as the overload above, but spans every car's cache for one distance.
    /// </summary>
    public void GetMaxMinTime(int distance, out float maxTime, out float minTime) {
        maxTime = 0f;
        minTime = float.PositiveInfinity;
        foreach (Opponents.Car car in _cars) {
            foreach (QuotaStat qs in car.RaceData[distance].RaceStats) {
                if (qs.Time > maxTime) {
                    maxTime = qs.Time;
                }
                if (qs.Time < minTime) {
                    minTime = qs.Time;
                }
            }
        }
    }

    /// <summary>
    /// Each result holds the car, its quota at desiredTime (null unless quota limits are active)
    /// and its class as an int.
    /// </summary>
    public List<Tuple<Car, Quota, int>> GetCarsForTime(float desiredTime, int distance, int minClass = 0, int maxClass = 17, float minQuota = -1f, float maxQuota = 1.1f, bool checkNotLocked = false) {
        List<Tuple<Car, Quota, int>> res = new List<Tuple<Car, Quota, int>>();
        var carsInfo = InfoCarData.instance.carInfoDict;
        // The class filter is active only when the range is narrower than the default 0..17.
        bool useClass = minClass > 0 || maxClass < 17;
        // The quota filter is active only for minQuota above -1 or maxQuota below 1, so a maxQuota
        // between 1 and 1.1 does not turn it on.
        bool useQuota = minQuota > -1f + float.Epsilon || maxQuota + float.Epsilon < 1f;

        foreach (Car car in _cars) {
            // Cars with these names are always skipped.
            if (car.Name == "ford_mustang_boss_302" || car.Name.ToLower().Contains("fetty") || car.Name.ToLower().Contains("monty")) {
                continue;
            }
            if (checkNotLocked && InfoCarData.IsLocked(car.Name)) continue;
            List<QuotaStat> raceStats = car.RaceData[distance].RaceStats;
            // Keeps only cars whose sample range covers the time, reading the last sample as the
            // fastest and the first as the slowest, as GetQuota does.
            if (raceStats.Count == 0 || desiredTime < raceStats[raceStats.Count-1].Time || desiredTime > raceStats[0].Time) continue;

            InfoCarData.CarInfo carInfo;
            // Cars with no entry in the car info dictionary are skipped.
            if (!carsInfo.TryGetValue(car.Name, out carInfo)) continue;
            if (useClass && ((int)carInfo.carClass < minClass || (int)carInfo.carClass > maxClass)) 
                continue;

            Quota quota = null;
            if (useQuota) {
                // The quota lookup happens only here, and the time is already known to lie inside
                // the cache's range.
                quota = GetQuota(car.Name, distance, desiredTime);
                if (quota.overallValue < minQuota || quota.overallValue > maxQuota) {
                    continue;
                }
            }

            res.Add(Tuple.Create(car, quota, (int)carInfo.carClass));
        }

        return res;
    }

    #endregion



    // ========================================================================================
    // ========================================================================================
    #region Car stats race

    [Serializable]
    public class Stats {                          // Техническая информация для заезда
        [SerializeField] float _time;                                       // Время заезда
        [SerializeField] float _speed;                                      // Скорость в конце заезда
        [SerializeField] float _accel;
        [SerializeField] float _accel2;
        public bool raceFail;
        [SerializeField] List<KeyValuePair<float,float>> _speedByTime = new List<KeyValuePair<float, float>>();   // Скорость по времени

        public float Time {
            get { return _time; }
            set { _time = value; }
        }

        public float Speed {
            get { return _speed; }
            set { _speed = value; }
        }

        public float Accel {
            get { return _accel; }
            set { _accel = value; }
        }

        public float Accel2 {
            get { return _accel2; }
            set { _accel2 = value; }
        }

        public List<KeyValuePair<float, float>> SpeedByTime {
            get { return _speedByTime; }
            set { _speedByTime = value; }
        }

        public Opponents.Stats Copy() {
            Opponents.Stats stats = new Opponents.Stats();
            stats.Accel = Accel;
            stats.Accel2 = Accel2;
            stats.Time = Time;
            stats.Speed = Speed;
            // The new list holds the same pairs; since they are value types, the copy can be
            // edited without touching the source.
            stats.SpeedByTime = SpeedByTime != null ? new List<KeyValuePair<float, float>>(SpeedByTime) : null;
            stats.raceFail = raceFail;
            return stats;
        }
    }
    
    #endregion


    [System.Serializable]
    public class CarRaitingData
    {
        public string name;
        public List<RaitingData> raitingByUpgrade = new List<RaitingData>();

        [System.Serializable]
        public class RaitingData
        {
            public double raiting;
            public bool forcedTurbo;
            public bool forcedNitro;
            public int upgradeGrade;
            public int upgradeNum;
        }
    }
}
