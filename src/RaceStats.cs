/*
 * Records per-car results for the current race and writes the player's results to the profile.
 * Stage callbacks time each car's stages into a CarStats kept per CarDragRace, and Update adds
 * jump time every frame. GetDriverStats folds all of a driver's cars into one DriverStats, and
 * GetDriversStats sorts those for standings. Instance points to the last RaceStats to run Awake
 * and is cleared in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dependency;

public class RaceStats : MonoBehaviour
{
	public class CarStats : IComparable<CarStats>
	{
		public string driverName, carName;
		public int carPresetId = 1;
		public float jumpTime;
		public float raiting;
		public float rpmOnStart;
		public float reactionTime;
		public bool crashed;

		internal Boolean _falseStart;
		internal bool _stageSucced = true;
		internal float _raceTime, _stageStart;
		internal bool _inStage;

		public CarStats(CarDragRace car)
		{
			carName = car.name;
			driverName = car.driverName;
			raiting = car.GetComponent <CarUpgradeData>().raiting;
			CarVisual.CarVisual cv = car.GetComponent<CarVisual.CarVisual>();
			carPresetId = !cv ? 1 : cv.carPaint.Settings.GetCurrentPreset();
		}

		/// <summary>
		/// A car succeeds only if every completed stage succeeded, no stage is still running, and
		/// it did not false-start.
		/// </summary>
		public bool success
		{
			get { return _stageSucced && !_inStage && !falseStart; }
		}
			
		public bool falseStart {
			get { return _falseStart; }
			set { _falseStart = value; }
		}

		/// <summary>
		/// A failed car reports a time of 0.
		/// </summary>
		public float raceTime
		{
			get { return !success ? 0f : _raceTime; }
		}

		/// <summary>
		/// Successful cars sort before failed ones, because negating the bool comparison puts true
		/// first. Among cars with the same outcome, the shorter raceTime comes first.
		/// </summary>
		public int CompareTo(CarStats s)
		{
			return (success == s.success) ?
				raceTime.CompareTo(s.raceTime) :
				(-success.CompareTo(s.success));
		}
	}

	public class DriverStats : IComparable<DriverStats>
	{
		public string driverName;
		public List<string> carNames = new List<string>();
		public float raceTime;
		public float reactionTime;
		public bool success;
		public bool isPlayer;

		public DriverStats()
		{
		}

		/// <summary>
		/// Time in whole milliseconds, doubled so that the player's 1-point bias breaks only exact
		/// ties. For example, 12.3456 s gives 24690, or 24689 for the player, which puts the player
		/// ahead.
		/// </summary>
		int compareTime
		{
			get { return 2 * (int)(raceTime * 1000) - (isPlayer ? 1 : 0); }
		}

		public int CompareTo(DriverStats s)
		{
			return (success == s.success) ?
				compareTime.CompareTo(s.compareTime) :
				(-success.CompareTo(s.success));
		}
	}
		
	public Dictionary<CarDragRace, CarStats> stats { get; protected set; }
	public static RaceStats Instance { get; private set; }
	
	WinConditionalController winConditionals;

	void Awake()
	{
		Instance = this;
		stats = new Dictionary<CarDragRace, CarStats>();
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{
		this.ResolveObject<WinConditionalController>(out winConditionals, string.Empty, false);
	}

	public CarStats GetCarStats(CarDragRace car)
	{
		CarStats result;
		return stats.TryGetValue(car, out result) ? result : null;
	}

	/// <summary>
	/// Matches driverName, not carName, and returns the first match in dictionary order.
	/// </summary>
	public CarStats GetCarStats(string name)
	{
		foreach (CarStats result in stats.Values) {
			if (result.driverName == name) return result;
		}
		return null;
	}

	public List<string> GetDriverNames()
	{
		var result = new List<string>();
		foreach (var car in stats.Values) {
			if (!result.Contains(car.driverName))
				result.Add(car.driverName);
		}
		return result;
	}

	/// <summary>
	/// Sums reaction and race times over all of the driver's cars and ANDs success across them,
	/// with the first car setting the starting value. A driver with no cars comes out unsuccessful
	/// with zero times. isPlayer comes from the last matching car.
	/// </summary>
	public DriverStats GetDriverStats(string driverName)
	{
		var result = new DriverStats();
		result.driverName = driverName;
		foreach (var car in stats.Keys) {
			CarStats cs = stats[car];
			if (cs.driverName == driverName) {
				result.carNames.Add(car.name);
				result.isPlayer = car.isPlayerCar;
				if (result.carNames.Count == 1)
					result.success = cs.success;
				else result.success &= cs.success;
				result.reactionTime += cs.reactionTime;
				result.raceTime += cs.raceTime;
			}
		}
		return result;
	}

	public List<DriverStats> GetDriversStats()
	{
		var result = new List<DriverStats>();
		foreach (var driver in GetDriverNames()) {
			result.Add(GetDriverStats(driver));
		}
		result.Sort();
		return result;
	}

	public void OnWarmComplete(CarDragRace car)
	{
		CarStats cs;
		if (!stats.TryGetValue(car, out cs))
			cs = new CarStats(car);
		cs.rpmOnStart = car.carX.rpm;
		stats[car] = cs;
	}

	/// <summary>
	/// While a stage is running, repeated calls keep the first start time.
	/// </summary>
	public void OnStageStart(CarDragRace car)
	{
		CarStats cs;
		if (!stats.TryGetValue(car, out cs)) {
			cs = new CarStats(car);
			stats[car] = cs;
		}
		if (!cs._inStage) {
			cs._inStage = true;
			cs._stageStart = Time.time;
		}
	}

	public void OnReaction(CarDragRace car)
	{
		CarStats cs;
		if (stats.TryGetValue(car, out cs)) {
			if (cs._inStage) {
				cs.reactionTime += Time.time - cs._stageStart;
			}
		}
	}

	/// <summary>
	/// Success is ANDed in even when no stage is open, so a single failure sticks for the whole
	/// race. Time is added only when a stage was open, and in a test race only timeDelta counts.
	/// </summary>
	public void OnStageComplete(CarDragRace car, bool success, float timeDelta = 0)
	{
		CarStats cs;
		if (!stats.TryGetValue(car, out cs)) {
			cs = new CarStats(car);
			stats[car] = cs;
		}
		cs._stageSucced &= success;
		if (!cs._inStage) return;
		cs._inStage = false;

		cs._raceTime += !Race.IsTestRace() ? (Time.time - cs._stageStart + timeDelta) : timeDelta;
		cs.crashed = car.crashed;
	}

	public float GetRaceTime(CarDragRace car)
	{
		CarStats cs;
		if (stats.TryGetValue(car, out cs)) {
			return cs._raceTime + (!cs._inStage ? 0f : (Time.time - cs._stageStart));
		}
		return 0f;
	}

	public float GetRaceTime(string owner)
	{
		float result = 0f;
		foreach (var car in stats.Keys) {
			if (car.driverName == owner) {
				result += GetRaceTime(car);
			}
		}
		return result;
	}

	/// <summary>
	/// Uses the indexer, so the car must already have an entry or a KeyNotFoundException is thrown.
	/// </summary>
	public float GetJumpTime(CarDragRace car)
	{
		CarStats jumpStats = stats[car];
		return jumpStats.jumpTime;
	}

	void Update()
	{
		// This changes fields of the CarStats objects, not the dictionary, so enumerating Keys
		// stays valid.
		foreach (var car in stats.Keys)
		{
			if (car.InJump)
				stats[car].jumpTime += Time.deltaTime;
		}
	}

	public void Reset()
	{
		stats.Clear();
	}

	/// <summary>
	/// Writes the player's time, reaction and UTC timestamp into the level's profile entry,
	/// creating the entry on first play. With no win controller the level counts as won. The career
	/// best time is keyed by car class plus a distance string chosen by race type, and only a
	/// faster successful run lowers it.
	/// </summary>
	public void SaveStatsToProfile()
	{
		if (Settings.Instance == null || Settings.Instance.profile == null) {
			Debug.LogError("Can't find profile!");
			return;
		}
		DriverStats playerStats = GetDriverStats("player");
		LevelData levelData = Settings.Instance.levelData;
		var playerLevelDatas = Settings.Instance.profile.Stats;
		string levelName = levelData.name;
		NetworkModel.LevelStats playerLevelData;
		if (playerLevelDatas.ContainsKey(levelName)) {
			playerLevelData = playerLevelDatas[levelName];
		}
		else {
			playerLevelData = new NetworkModel.LevelStats();
			playerLevelData.LevelName = levelName;
			playerLevelDatas.Add(levelName, playerLevelData);
		}
		playerLevelData.Time = playerStats.raceTime;
		playerLevelData.Reaction = playerStats.reactionTime;
		playerLevelData.LastDate = UnbiasedTime.Instance.Now().ToUniversalTime().Ticks;
		if (winConditionals != null)
			playerLevelData.IsWon = winConditionals.CheckWinConditionals();
		else playerLevelData.IsWon = true;
		if (playerLevelData.IsWon) playerLevelData.WinCount++;

		if (Tournament.current)
			Tournament.current.SetCurrentResult(true, playerLevelData.IsWon);

		if (playerStats.success) {
			List<NetworkModel.TimeStat> careerStats = Settings.Instance.profile.CareerData.TimeStats;

			string carClass = InfoCarData.CurrentCarClass().ToString();
			string distance = string.Empty;
			switch(levelData.raceType)
			{
				case LevelData.RaceType.Drag : distance = levelData.dragDistance.ToString(); break;
				case LevelData.RaceType.Slalom : distance = levelData.RaceDistance.ToString(); break;
				case LevelData.RaceType.Custom : distance = "Custom_" + Career.currentChapter; break;
			}

			NetworkModel.TimeStat findStat = careerStats.Find(elm => 
				elm.CarClass == carClass &&
				elm.Distance == distance);

			if (findStat != null) {
				if (findStat.BestTime > playerStats.raceTime) {
					findStat.BestTime = playerStats.raceTime;
				}
			}
			else {
				findStat = new NetworkModel.TimeStat(carClass, distance, playerStats.raceTime);
				careerStats.Add(findStat);
			}
		}

		Settings.Instance.SaveProfile();

		// Only a level whose parent has a LevelsSequence can queue a chapter completion event.
		LevelsSequence levelsSequence = levelData.transform.parent ?
			levelData.transform.parent.GetComponent<LevelsSequence>() : null;
		ProcessResultEvents(levelsSequence, playerLevelData);
	}

	void ProcessResultEvents(LevelsSequence sequnce, NetworkModel.LevelStats savedStats)
	{
		if (!sequnce) return;
		if(savedStats.IsWon && sequnce.ChapterIsCompleted()) {
			Settings.Instance.profile.ProgressEvents.DelayedEvents.Add((int)sequnce.onComplete);
		}
	}

	/// <summary>
	/// True when no time is stored for this class and distance, or when the time ties or beats the
	/// stored best. The strings must match those that SaveStatsToProfile builds.
	/// </summary>
	public static bool IsNewRecord(double time, string carClass, string distance)
	{
		var careerStats = Settings.Instance.profile.CareerData.TimeStats;

		var findStat = careerStats.Find(elm => 
			elm.CarClass == carClass &&
			elm.Distance == distance);

		return findStat == null ? true : time.CompareTo(findStat.BestTime) <= 0;
	}

	public static bool IsNewRecord(double time, InfoCarData.CarClass carClass, LevelData.DragDistance distance)
	{
		return IsNewRecord(time, carClass.ToString(), distance.ToString());
	}

	public static bool IsNewRecord(double time, InfoCarData.CarClass carClass, int distance)
	{
		return IsNewRecord(time, carClass.ToString(), distance.ToString());
	}
}
