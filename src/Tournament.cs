/*
 * Runs a multi-round drag-race tournament against a fixed set of opponents, keeping live state on
 * a Unity object that survives scene loads and mirroring progress into the profile's
 * CurrentTournament record. StartNewTournament spends a ticket, clears old data and generates
 * opponents, while RestoreTournament rebuilds them from the profile; both go through BaseSetup,
 * which clones the tournament data, computes rewards and pushes music. CalculateOpponents runs as
 * a coroutine that picks a car, target time, paint and fake rating per slot, writes them into the
 * profile, then sets opponentsRedy and fires onOpponentsRedy. A round goes StartRound, NextRound,
 * SetCurrentResult, while StateSaver persists boosters and versus state and ClearTournamentData
 * records stats and tears everything down.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Tournament : MonoBehaviour
{
	/// <summary>
	/// UseTicket treats a ticket count at or above this value as full.
	/// </summary>
	public const int MaxTickets = 3;


	public TournamentData tournamentData;

	public List<string> driverNames = new List<string>();
	/// <summary>
	/// Reads through to the cloned tournament level, so it is only valid after BaseSetup has
	/// assigned tournamentData.
	/// </summary>
	public List<LevelData.OpponentCar> opponentCars { get { return tournamentData.tournamentLevel.opponentData; } }
	/// <summary>
	/// Static, so the booster set is shared across tournament instances and outlives any one of
	/// them; ResetData replaces it and RestoreBoosters fills it from the profile.
	/// </summary>
	public static BoosterData.BoostersContainer _boosters = new BoosterData.BoostersContainer();
	public BoosterData.BoostersContainer boosters { get { return _boosters; } }
	/// <summary>
	/// Index into Profile.Opponents; it is not serialized by Unity and is persisted only through
	/// Profile.InVersus.
	/// </summary>
	[NonSerialized]
	public int opponentSelected = 0;
	public NetworkModel.TournamentOpponent opponentData
	{
		// Yields null for a negative or out-of-range index; with 3 opponents, index 3 gives null.
		get { return opponentSelected >= 0 && Profile.Opponents.Count > opponentSelected ? Profile.Opponents[opponentSelected] : null; }
	}
	/// <summary>
	/// Versus state lives only in the profile: InVersus holds the selected opponent index while in
	/// versus and -1 otherwise, so set opponentSelected before setting this to true.
	/// </summary>
	public bool VersusMode
	{
		get	{
			return Profile.InVersus >= 0;
		}
		set	{
			Profile.InVersus = value ? opponentSelected : -1;
		}
	}
	public int falseStartCount
	{
		get{ return Profile.FalseStartCount; }
		set{ Profile.FalseStartCount = value; }
	}
	/// <summary>
	/// True while the count is within the allowance; with an allowance of 1, counts 0 and 1 are
	/// free and 2 is not.
	/// </summary>
	public bool freeFalseStart { get { return falseStartCount <= tournamentData.freeFalseStart; } }
	public int defeatCount
	{
		get{ return Profile.DefeatsNum; }
		set{ Profile.DefeatsNum = value; }		
	}
	public bool freeRestart { get { return defeatCount <= tournamentData.freeRestart; } } 

    /// <summary>
    /// False while CalculateOpponents is running; set true at its end, or at once by
    /// RestoreTournament. The default empty lambda lets it be invoked without a null check.
    /// </summary>
    [NonSerialized]
    public bool opponentsRedy = false;
    [NonSerialized]
    public Action onOpponentsRedy = () => { };

	[NonSerialized]
	public List <TournamentData.RoundReward> roundRewards = new List<TournamentData.RoundReward>();
	[NonSerialized]
	public LevelsSequence sequnce;

	/// <summary>
	/// Copied from the source data's opponent list in BaseSetup.
	/// </summary>
	private int _opponentsCount = 0;
    public int RoundCount { get { return _opponentsCount; } }

    /// <summary>
    /// Used both to name the per-round level clones and to find their stats entries for deletion in
    /// ClearTournamentData.
    /// </summary>
    public static string tournamentRoundPrefix = "TournamentRound";
	public bool LaunchRestart = false;

	private MusicController tournamentMusic;

    /// <summary>
    /// A rating of -1 means no fake rating has been chosen; CalculateOpponents and
    /// GetCurrentOpponentRating test for a negative value.
    /// </summary>
    public class OpponentFakeInfo
    {
        public float rating = -1f;
        public BoosterData.BoostersContainer boosters = new BoosterData.BoostersContainer();
    }

	[NonSerialized]
	public List<OpponentFakeInfo> fakeInfo = new List<OpponentFakeInfo>();

	/// <summary>
	/// Re-read from the settings singleton on every access, so members that read Profile need
	/// CurrentTournament to be non-null.
	/// </summary>
	public NetworkModel.TournamentInfo Profile { get { return Settings.Instance.profile.CurrentTournament; } }

    #region Events

	/// <summary>
	/// Defeated is set only when the round was both played and won. A win leaves versus mode, a
	/// played loss enters it so the same opponent is rematched, and an unplayed call leaves
	/// VersusMode unchanged.
	/// </summary>
	public void SetCurrentResult( bool isPlayed, bool isWon )
    {
        var opponetRaceData = Profile.Opponents[opponentSelected];
        opponetRaceData.IsPlayed = isPlayed;
        opponetRaceData.Defeated = isPlayed && isWon;
       
        if (isWon)
            VersusMode = false;
        else if(isPlayed)
            VersusMode = true;
    }

    #endregion

    #region Static functions
    
    /// <summary>
    /// Set by BaseSetup and cleared by ResetData and ClearTournamentData; the static helpers test
    /// it with Unity's bool conversion, which is also false for a destroyed object.
    /// </summary>
    private static Tournament instance;
    public static Tournament current { get { return instance; } protected set { instance = value; } }
    
    public static string TournamentRoundName(int i)
    {
        return tournamentRoundPrefix + i;
    }

    /// <summary>
    /// No tournament, an out-of-range index or an unplayed round gives NotPlayedYet; a played round
    /// is Won if Defeated, otherwise Lost.
    /// </summary>
    public static RoundState GetRoundState(int i) {
        var roundRes = current && current.Profile.Opponents.Count > i ? current.Profile.Opponents[i] : null;
        return (roundRes != null && roundRes.IsPlayed) ? (roundRes.Defeated ? RoundState.Won : RoundState.Lost) : RoundState.NotPlayedYet;
    }
    
    /// <summary>
    /// Counts defeated opponents in any order; NextRound uses it for the race number and
    /// GetResultRewards for the reward index.
    /// </summary>
    public int RoundWon()
    {
        int res = 0;
        foreach (var op in Profile.Opponents)
            if (op.Defeated)
                res += 1;

        return res;
    }

    public int RoundPlayed() {
        int res = 0;
        foreach (var op in Profile.Opponents)
            if (op.IsPlayed)
                res += 1;

        return res;
    }

    /// <summary>
    /// An empty or negative count is clamped to 0 and refused. A full count, such as 3 of 3 or 5,
    /// drops to MaxTickets - 1 and restarts the refill timer at the current time; otherwise one
    /// ticket is taken and a running timer is left alone, so 2 becomes 1.
    /// </summary>
    private static bool UseTicket() {
        var uInfo = Settings.Instance.profile.ProgressEvents.Undergrounds;
        if (uInfo.TicketsCount <= 0) {
            uInfo.TicketsCount = 0;
            return false;
        }

        if (MaxTickets <= uInfo.TicketsCount) {
            uInfo.TicketsCount = MaxTickets - 1;
            uInfo.TicketCounterStarted = Notifications.GetGlobalTime();
        } else {
            uInfo.TicketsCount -= 1;
        }

        return true;
    }

    /// <summary>
    /// Forgets the current tournament without destroying its GameObject.
    /// </summary>
    public static void ResetData()
    {
        _boosters = new BoosterData.BoostersContainer();
        current = null;
    }

    /// <summary>
    /// If a tournament exists with at least one round played, it is counted in per-name stats; a
    /// win needs no lost round and at least racesCountToWin played. With 3 played, 3 won and a
    /// target of 3 it is a win; with 3 played and 2 won it is only counted. Round stats and the
    /// profile record are removed and saved even when no tournament exists.
    /// </summary>
    public static void ClearTournamentData()
    {
        if (current)
        {
            int played = current.RoundPlayed();
            if (played > 0)
            {
                // SetCurrentResult sets Defeated only for played rounds, so more played than won
                // means at least one loss.
                bool anyRoundLost = (played > current.RoundWon());

                // BaseSetup copied the source object's name onto the clone, so stats are keyed by
                // that name rather than Unity's "(Clone)" name.
                var tName = current.tournamentData.name;
                NetworkModel.TournamentStats tstat = null;
                if (!Settings.Instance.profile.Tournaments.TryGetValue(tName, out tstat))
                    tstat = new NetworkModel.TournamentStats();

                tstat.TournamentsPlayed += 1;
                if (!anyRoundLost && played >= current.tournamentData.racesCountToWin)
                {
                    tstat.Wins += 1;
                    if (current.tournamentData.tutorialTournament)
                        Championship.Instance.SetTututorState();
                }
                Settings.Instance.profile.Tournaments[tName] = tstat;
            }
            
            // Unity defers destruction to the end of the frame, so current's fields are still read
            // below.
            DestroyObject(current.gameObject);

            //Очень сомнительное удаление музыки по завершению турнира. По сути, никаким образом не зависящее от того, какую музыку как включили при старте турнира,
            //чем дальше, тем больше напоминало Sideeffect. Результат - Мы очищаем данные турнира - музыка из турнира выключается (а не предыдущая, которая играла до включения турнира).
            //но игрок по прежнему в турнирной локации и чтобы выйти из нее необходимо ручное вмешательсто вроде выключения и включения музыки :(
            if (current.tournamentMusic)
            {
                MusicPlayer.Pop(current.tournamentMusic);
            }

            current = null;
        }
		Dictionary<string, NetworkModel.LevelStats> stats = Settings.Instance.profile.Stats;
		var removeList = new List<string>();
		// Keys are collected first and removed in a second loop because changing a Dictionary
		// while enumerating its Keys throws.
		foreach (var key in stats.Keys)
		{
			if (key.StartsWith(tournamentRoundPrefix))
			{
				removeList.Add(key);
			}
		}
		for (int i = removeList.Count-1; i >= 0; i--)
		{
			stats.Remove(removeList[i]);
		}

		Settings.Instance.profile.CurrentTournament = null;
		Settings.Instance.SaveProfile();
    }

	/// <summary>
	/// Marks the selected round as unplayed and drops the stats of the active level, which
	/// InitScene named with the round prefix; needs current to be non-null.
	/// </summary>
	public static void ClearCurrent()
	{
		current.Profile.Opponents[current.opponentSelected].IsPlayed = false;
		current.Profile.Opponents[current.opponentSelected].Defeated = false;
		Dictionary<string, NetworkModel.LevelStats> stats = Settings.Instance.profile.Stats;
		stats.Remove(Settings.Instance.levelData.name);
	}

    /// <summary>
    /// Creates the tournament object, clones the data object under it with the source name, finds
    /// the LevelsSequence on the source's parent, builds rewards and keeps the object across scene
    /// loads.
    /// </summary>
    private static Tournament BaseSetup(TournamentData data, MusicController tournamentMusic)
    {
        current = new GameObject("Tournament").AddComponent<Tournament>();
        current.tournamentData = (Instantiate(data.gameObject) as GameObject).GetComponent<TournamentData>();
        current.tournamentData.name = data.gameObject.name;
        current.tournamentData.transform.parent = current.transform;
        // Stays null when the source data object has no parent.
        current.sequnce = data.gameObject.transform.parent ? data.gameObject.transform.parent.GetComponent<LevelsSequence>() : null;
        PrepareRewards(current);
        // Needed because NextRound loads a new scene, and the cloned data and round levels are
        // parented under this object.
        DontDestroyOnLoad(current.gameObject);

        current._opponentsCount = data.tournamentLevel.opponentData.Count;

        if (tournamentMusic) {
            current.tournamentMusic = tournamentMusic;
            MusicPlayer.Push(tournamentMusic);
        }

        return current;
    }

    public enum RestoreResult { Restored, Interrupted, Unrecoverable }
    
    /// <summary>
    /// A missing record or an empty opponent list clears the record and gives Unrecoverable. A
    /// round whose Defeated differs from IsPlayed blocks the restore unless free restarts are
    /// allowed, in which case lost rounds are reset first. Otherwise the saved opponents are copied
    /// back instead of being regenerated, so cars, times, paints and fake ratings match the saved
    /// run.
    /// </summary>
    public static RestoreResult RestoreTournament(TournamentData data, MusicController tournamentMusic)
    {
        NetworkModel.TournamentInfo info = Settings.Instance.profile.CurrentTournament;
        if (info == null || info.Opponents.Count == 0) {
            Settings.Instance.profile.CurrentTournament = null;
            return RestoreResult.Unrecoverable;
        }

        foreach( var r in info.Opponents)
            if (r.Defeated != r.IsPlayed) {
                if (data.freeRestart > 0) {
                    RestoreTournamentData();
                } else {
                    return RestoreResult.Interrupted;
                }
                // One reset covers every lost round, so the scan stops at the first mismatch.
                break;
            }

        BaseSetup(data, tournamentMusic);

        LevelData levelData = data.tournamentLevel;
        current.driverNames = new List<string>();
        current.fakeInfo = new List<OpponentFakeInfo>();
        // Saved opponent i goes into level slot i, so the level needs at least as many opponent
        // entries as were saved.
        for (int i = 0; i < info.Opponents.Count; i++) {
            var op = info.Opponents[i];
            current.driverNames.Add(op.Name);
            current.fakeInfo.Add( new OpponentFakeInfo { rating = (float)op.FakeRating, boosters = BoosterData.BoostersContainer.FromSimple(op.FakeBoosters) } );
            levelData.opponentData[i].car = op.Car;
            levelData.opponentData[i].Time = (float)op.Time;
            levelData.opponentData[i].PresetId = op.PaintId;
            levelData.opponentData[i].raceCar = op.RaceCar;
        }

        // Without a saved versus opponent, opponentSelected keeps its default of 0.
        if (info.InVersus >= 0)
            current.opponentSelected = info.InVersus;

        // Opponents are already known here, so the flag is set directly and onOpponentsRedy is not
        // invoked.
        current.opponentsRedy = true;

        return RestoreResult.Restored;
    }
    
    /// <summary>
    /// Adds saved boosters to the existing set without clearing it: counted items are added, owned
    /// round boosters are re-added, and timed ones get their remaining time recomputed from the
    /// saved UTC start ticks.
    /// </summary>
    public static void RestoreBoosters() {
        //Сохранили буты в простом формате, восстанавливаем
        foreach (var nb in Settings.Instance.profile.Boosters)
        {
			if (nb.Items > 0)
			{
				_boosters.Add((BoosterData.Type)nb.Id, 0, nb.Items);
			}
            else if (nb.TimeLeft > Mathf.Epsilon)
            {
                var deltaTicks = DateTime.UtcNow.Ticks - nb.StartTime;
                // A start time after the current clock gives negative elapsed time, and that
                // booster is skipped.
                if (deltaTicks < 0)
                {
                    Debug.Log("Boosters cheating");
                    continue;
                }
                var delta = new TimeSpan(deltaTicks);

                // Takes the smaller of the saved remainder and the time left by the clock; with a
                // duration of 600 s, a start 100 s ago and 450 s saved, min(500, 450) = 450.
                var timeLeft = Mathf.Min((float)(nb.Duration - delta.TotalSeconds), (float)nb.TimeLeft);
                _boosters.RestoreTimed((BoosterData.Type)nb.Id, (float)nb.Duration, timeLeft, nb.StartTime, nb.RacesNum, nb.UsagesNum);
            }
            else if (nb.Owned)
            {
                _boosters.AddRound((BoosterData.Type)nb.Id);
            }
        }
    }

    /// <summary>
    /// Unless force is set, a ticket must be spent or null is returned. Opponents are generated by
    /// a coroutine, so callers must wait for opponentsRedy or onOpponentsRedy before reading
    /// Profile.Opponents.
    /// </summary>
    public static Tournament StartNewTournament(TournamentData data, MusicController tournamentMusic, bool force)
    {
        var tName = data.name;
        if (!force && !UseTicket())
            return null;

        ClearTournamentData();

        // The new record must be in the profile before PrepareOpponents, because
        // CalculateOpponents appends to Profile.Opponents.
        var info = new NetworkModel.TournamentInfo(tName, new List<NetworkModel.TournamentOpponent>(), -1);
        Settings.Instance.profile.CurrentTournament = info; 

        BaseSetup(data, tournamentMusic);

        // Driver names are seeded with the new component's instance ID.
        current.driverNames = InfoCarData.instance.driverNames.GetRandomNames(current._opponentsCount, current.GetInstanceID());

        PrepareOpponents(current, false);

		EventsServer.onStartTournament.Invoke();

		return current;
    }

    /// <summary>
    /// With updateUnderground, only unplayed slots get fresh fake info and played ones keep theirs;
    /// otherwise one fresh entry is made per driver name. The method clears the ready flag and
    /// returns as soon as the coroutine has started.
    /// </summary>
    public static Tournament PrepareOpponents(Tournament tournament, bool updateUnderground)
    {
        if (updateUnderground)
        {
            //reset tournament fake info for unpleayed room
            for(int i=0; i<tournament.fakeInfo.Count; i++)
            {
                if (GetRoundState(i) == RoundState.NotPlayedYet)
                    tournament.fakeInfo[i] = new OpponentFakeInfo();
            }
        }
        else
        {
            //init fake info
            tournament.fakeInfo = new List<OpponentFakeInfo>();
            for (int i = 0; i < tournament.driverNames.Count; i++)
            {
                tournament.fakeInfo.Add(new OpponentFakeInfo());
            }
        }

        tournament.opponentsRedy = false;
		tournament.StartCoroutine(tournament.CalculateOpponents(tournament.tournamentData, updateUnderground));

		return  tournament;
    }


    /// <summary>
    /// Skips a booster type whose drag time is already positive; otherwise waits for the settings
    /// rating routine to fill it in.
    /// </summary>
    private IEnumerator ComputeForBooster(NetworkModel.DragTime dragTime, Settings.TimeType type)
    {
        //Compute if not exist
        if (dragTime.TypeTime[(int)type] > Mathf.Epsilon)
            yield break;

        yield return Settings.Instance.UpdateRatingRoutine(Settings.Instance.currentCar, type, -1f, false, 0.04f); //So big taimeout because there is writing to file!
    }

	/// <summary>
	/// Starts at a random index and walks circularly, returning the first car name not yet in used.
	/// Failing that, with checkRace it returns one whose used value is not -1, meaning the car was
	/// picked only as a street car. Otherwise it returns def, or variants[startIdx] when def is
	/// null, because i equals Count after the loops; with 4 variants, startIdx 2 and all used, that
	/// is variants[2].
	/// </summary>
	private Tuple<Opponents.Car, Opponents.Quota, int> SelectVariant(List<Tuple<Opponents.Car, Opponents.Quota, int>> variants, Dictionary<string, int> used, Tuple<Opponents.Car, Opponents.Quota, int> def, bool checkRace = false)
    {
        if (variants.Count == 0)
            return def;
        int startIdx = UnityEngine.Random.Range(0, variants.Count);
        int i = 0;

		for (i = 0; i < variants.Count; i++)
        {
            int idx = (startIdx + i) % variants.Count;
			if (!used.ContainsKey(variants[idx]._1.Name))
                return variants[idx];
        }
        
		if (checkRace)
        {
			for (i = 0; i < variants.Count; i++)
			{
				int idx = (startIdx + i) % variants.Count;
				// Every name is already in used once the first loop fails, so this lookup finds
				// its key.
				if (used[variants[idx]._1.Name] != -1)
					return variants[idx];
			}
        }

		return def == null ? variants[(startIdx + i) % variants.Count] : def;
    }

    /// <summary>
    /// Only drag races produce opponents; for other race types the coroutine ends without setting
    /// opponentsRedy or invoking the callback.
    /// </summary>
    private IEnumerator CalculateOpponents(TournamentData tournamentData, bool updateUnderground)
    {
		LevelData levelData = tournamentData.tournamentLevel;
        


        int distIdx = 0;
		// The distance index selects both the player's drag times and each car's race data; any
		// other distance keeps index 0.
		switch (levelData.dragDistance)
        {
			case LevelData.DragDistance.mile_1: 	distIdx = 0; break;
            case LevelData.DragDistance.mile_1_2:	distIdx = 1; break;
			case LevelData.DragDistance.mile_1_4: 	distIdx = 2; break;
        }
		if (levelData.raceType == LevelData.RaceType.drag)
		{
            float playerBestTime;
            float playerBestTimeBoosted;
            float timeBoostersEffect;

            var dragTime = Settings.Instance.currentCar.DragTimes[distIdx];
			InfoCarData.CarClass playerClass = InfoCarData.instance.carInfoDict[Settings.Instance.currentCar.Model].carClass;

            // Sequential yields make sure all three boosted times exist before they are read.
            yield return StartCoroutine(ComputeForBooster(dragTime, Settings.TimeType.BoostFuelNitro));
            yield return StartCoroutine(ComputeForBooster(dragTime, Settings.TimeType.BoostFuel));
            yield return StartCoroutine(ComputeForBooster(dragTime, Settings.TimeType.BoostNitro));

            // The booster effect is the unboosted time minus the fully boosted one, for example
            // 12.0 - 11.2 = 0.8 s.
            playerBestTime = (float)dragTime.TypeTime[0];
            playerBestTimeBoosted = (float)dragTime.TypeTime[(int)Settings.TimeType.BoostFuelNitro];
            timeBoostersEffect = playerBestTime - playerBestTimeBoosted;
		    var opponentTimes = tournamentData.opponentTimes;
            var opponentBoostFactors = tournamentData.opponentBoostersTimeFactors;
            var opponentReactions = tournamentData.opponentReactionTimes;

 			var oppFakeBoost = tournamentData.fakeBoosters;

            // Marks slots already assigned; in an update, played slots are marked up front so they
            // keep their opponents.
            bool[] used = new bool[levelData.opponentData.Count];
            for (int i = 0; i < levelData.opponentData.Count; i++)
                 used[i] = updateUnderground ? GetRoundState(i) != RoundState.NotPlayedYet : false;



			var randomCars = new Dictionary<string, int>();

            // The loop runs Count - stopAt times, which equals the number of free slots, so the
            // free-slot probe below always finds one.
            int stopAt = updateUnderground ? RoundPlayed() : 0;
			int[] carClasses = new int[levelData.opponentData.Count];

            // i is the difficulty tier that indexes the per-tier tables, while rI is a random
            // slot, so tiers are shuffled across slots; an update skips the tiers below stopAt.
            for (int i = levelData.opponentData.Count - 1; i >= stopAt; i--)
            {
                // Player time plus tier offset plus tier factor times booster effect; 12.0 + 0.2 +
                // 0.5 × 0.8 = 12.6.
                float minTime = playerBestTime + opponentTimes[i].minTime + opponentBoostFactors[i].minTime * timeBoostersEffect;
                float maxTime = playerBestTime + opponentTimes[i].maxTime + opponentBoostFactors[i].maxTime * timeBoostersEffect;
                
				// An empty or inverted range falls back to maxTime.
				float desiredTime = minTime < maxTime - Mathf.Epsilon ? UnityEngine.Random.Range(minTime, maxTime) : maxTime;
				bool raceCar = false;

				Opponents opponents = Opponents.Instance;
				List<Tuple<Opponents.Car, Opponents.Quota, int>> variants = opponents.GetCarsForTime(desiredTime, distIdx, (int)playerClass - 1, (int)playerClass + 1, 0, 1.1f, false);
				var randomCar = SelectVariant(variants, randomCars, null);

				// Tiers beyond the probability array use 0.2.
				float raceOpponentProbability = i >= tournamentData.raceOpponentProbability.Length ? 0.2f : tournamentData.raceOpponentProbability[i];
				// The street pick is passed as the default, so an equal result means no race car
				// was found and the street pick stays.
				if (randomCar == null || UnityEngine.Random.Range(0f, 1f) < raceOpponentProbability)
				{
					List<Tuple<Opponents.Car, Opponents.Quota, int>> raceVariants = Opponents.RaceInstance.GetCarsForTime(desiredTime, distIdx, (int)playerClass - 1, (int)playerClass + 1, 0, 1.1f, false);
					var raceCarVariant = SelectVariant(raceVariants, randomCars, randomCar, true);
					if (raceCarVariant != randomCar) //Fail check
					{
						opponents = Opponents.RaceInstance;
						randomCar = raceCarVariant;
						raceCar = true;
					}
				}

				// Searches again with different bounds and takes a random entry from the result.
				if (randomCar == null)
                    randomCar = opponents.GetCarsForTime(desiredTime, distIdx, (int)playerClass - 1, (int)playerClass, -0.3f, 1.1f, false).Random();

                // Random slot, then a linear probe to the next free slot, wrapping at the end.
                int rI = UnityEngine.Random.Range(0, levelData.opponentData.Count);
                while (used[rI])
                    rI = (rI + 1) % levelData.opponentData.Count;
                used[rI] = true;

                levelData.opponentData[rI].car = randomCar._1.Name;
                levelData.opponentData[rI].Time = desiredTime;
				levelData.opponentData[rI].name = i.ToString() + "(" + maxTime.ToString() + ";" + minTime.ToString() + ")";
				levelData.opponentData[rI].raceCar = raceCar;
				carClasses[rI] = randomCar._3;
                // When the car's quota is above the tier minimum and a roll succeeds with the tier
                // probability, a booster type 1 to 3 is picked, its player time gain is added to
                // the target time, and a fake rating is taken from that time if it is no slower
                // than the car's first race stat.
                if (randomCar._2.overallValue > oppFakeBoost[i].minQuota)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > 1f - oppFakeBoost[i].probability)
                    {
                        //select booster type
                        int boosterType = UnityEngine.Random.Range(1, 4);
                        double timeDelta = playerBestTime - dragTime.TypeTime[boosterType];

                        //get fake race time
                        var raceTimes = randomCar._1.RaceData[distIdx].RaceStats;
                        float fakeTime = (float)(desiredTime + timeDelta);
                        if (fakeTime <= raceTimes[0].Time)
                        {
                            fakeInfo[rI].rating = opponents.GetRating(randomCar._1.Name, distIdx, fakeTime);
                            BoosterData.Add((Settings.TimeType)boosterType, fakeInfo[rI].boosters);
                        }
                    }
                }

                // With no fake rating chosen, the rating comes from the real target time.
                if (fakeInfo[rI].rating < 0)
                    fakeInfo[rI].rating = opponents.GetRating(randomCar._1.Name, distIdx, desiredTime);

                var paintData = CarVisualSettings.LoadSettingsByCarName(randomCar._1.Name);
                levelData.opponentData[rI].DefinePaint = true;
                int presetId = 1;

				// The walk starts at a random preset. A street car stops at the first UseInRandom
				// preset; a race car stops at the first RaceOnly one, else it remembers the last
				// UseInRandom seen. After a full walk, firstAvailable is used; with 3 presets,
				// start 1 and only preset 2 UseInRandom, a race car gets index 2.
				if (paintData != null && paintData.Presets.Count > 0)
				{
					int paintNum = UnityEngine.Random.Range(0, paintData.Presets.Count);
					int offset = 0;
					int firstAvailable = paintNum;
					while (offset < paintData.Presets.Count)
					{
                        CarVisualPreset paint = paintData.Presets[(paintNum + offset) % paintData.Presets.Count];
                        if (raceCar && paint.RaceOnly)
                        {
                            break;
                        }
                        if (paint.UseInRandom)
                        {
							firstAvailable = (paintNum + offset) % paintData.Presets.Count;
							if (!raceCar)
								break;
                        }
						offset++;
					}
					int index = offset != paintData.Presets.Count ? (paintNum + offset) % paintData.Presets.Count : firstAvailable;
					presetId = paintData.Presets[index].Id;
				}

				// Records a race-car pick as -1, which SelectVariant uses to stop a race car from
				// being reused.
				randomCars[randomCar._1.Name] = raceCar ? -1 : presetId;
                levelData.opponentData[rI].PresetId = presetId;
            }

            // An update rebuilds the list and copies played flags by index from the old one; a new
            // tournament appends to its empty list.
            var prevOpponents = Profile.Opponents;
            if (updateUnderground)
                Profile.Opponents = new List<NetworkModel.TournamentOpponent>();
            
            for (int i = 0; i < levelData.opponentData.Count; i++)
            {
                var opData = levelData.opponentData[i];
                var opFake = fakeInfo[i];
                var opponent = new NetworkModel.TournamentOpponent(opData.car, driverNames[i], false, false, (double)opData.Time, (double)opFake.rating, opFake.boosters.AsSimple(), opData.PresetId, (double)opponentReactions[i].minTime, (double)opponentReactions[i].maxTime, carClasses[i]);
				opponent.RaceCar = opData.raceCar;
				Profile.Opponents.Add(opponent);

                if (updateUnderground)
                {
                    //restore played states
                    opponent.IsPlayed = prevOpponents[i].IsPlayed;
                    opponent.Defeated = prevOpponents[i].Defeated;
                }
            }

            opponentsRedy = true;
            onOpponentsRedy();
		}
	}

	/// <summary>
	/// Money per round is floor((1000 + 200 × classIdx) × (1 + rating / maxRating) × coef);
	/// classIdx 2, rating 50 of 100 and coef 1.5 give 1400 × 1.5 × 1.5 = 3150. Rounds past the
	/// coefficient list keep the reward's default amount, and rewards are appended without clearing
	/// the list.
	/// </summary>
	public static Tournament PrepareRewards(Tournament tournament)
	{
		TournamentData data = tournament.tournamentData;
		float playerRating = (float)Settings.Instance.currentCar.Rating;
		InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(Settings.Instance.currentCar.Model);
		bool isRacingCar = Settings.Instance.currentCar.Upgrades.RaceMod;
		var ratingTables = isRacingCar ? carInfo.raceRaiting : carInfo.defaultRaiting;
		float maxRaiting = ratingTables.maxRaiting;
		int carClassIdx = (int)carInfo.carClass - 11;

		for (int i = 0; i < data.roundRewards.Count; i++)
		{
			Reward moneyReward = new Reward(Reward.Type.Money);
			if (i < data.rewardCoef_New.Count)
			{
				moneyReward.money = Mathf.Floor((1000f + 200f * carClassIdx) * (1f + playerRating / maxRaiting) * data.rewardCoef_New[i]);
			}

			TournamentData.RoundReward roundReward = new TournamentData.RoundReward();
			roundReward.rewards.Add(moneyReward);
			foreach (var addReward in data.roundRewards[i].rewards)
			{
				roundReward.rewards.Add(addReward);
			}
			tournament.roundRewards.Add(roundReward);
		}

        return tournament;
	}



	public void StartRound()
    {
        InitScene();
        
        ScreenController.instance.PushScreen("underground_VS", true, true);

		// Entering versus stores opponentSelected in the profile, which RestoreVersus reads back.
		VersusMode = true; //So that restart can change opponent (to show right opponent on shop screen)

		StartStatSaver();
    }

	/// <summary>
	/// Clones the tournament level for the selected round, keeps it across loads under this object
	/// and replaces its opponent list with the selected opponent alone; opponentData must not be
	/// null.
	/// </summary>
	private void InitScene()
	{
        var levelData = Instantiate(tournamentData.tournamentLevel) as LevelData;
		var opponent = opponentData;
        DontDestroyOnLoad(levelData.gameObject);
        levelData.name =  TournamentRoundName(opponentSelected);
        levelData.transform.parent = transform; //IMPORTANT

        levelData.opponentData = new List<LevelData.OpponentCar>(new []{new LevelData.OpponentCar("opponent1", opponent.Car, opponent.Name)});
        levelData.opponentData[0].DefinePaint = true;
        levelData.opponentData[0].PresetId = opponent.PaintId;
        levelData.opponentData[0].Time = (float)opponent.Time;
        levelData.opponentData[0].raceCar = opponent.RaceCar;
        levelData.levelsSequence = sequnce;

        Settings.Instance.levelData = levelData;
    }

	/// <summary>
	/// Does nothing for a round already played. In versus mode, spending gas leaves versus, stops
	/// the saver, stores boosters, sets up race number RoundWon() + 1 and loads the level; without
	/// gas, a popup retries this method. Outside versus it starts the round instead.
	/// </summary>
	public void NextRound()
	{
        if (GetRoundState(opponentSelected) == RoundState.NotPlayedYet)
        {
            if (VersusMode)
            {
	            if(GasData.SpendGasForRace())
	            {
		            VersusMode = false;
		            // The saver loop exits at its next check.
		            stateSaverStopped = true;

		            LaunchRestart = false;
		            // The booster snapshot is stored before SetupRound changes the set.
		            Settings.Instance.profile.Boosters = boosters.AsNetwork(true);
		            boosters.SetupRound();

		            Championship.Instance.SetupRace(RoundWon() + 1, (int)opponentData.FakeRating, Settings.Instance.currentCar, boosters.Contains(BoosterData.Type.VPBooster));
		            ActionButton.LoadScene(Settings.Instance.levelData.sceneName, Settings.Instance.levelData);
	            }
	            else
	            {
		            GasPopup.Show (() =>
		            {
			            NextRound();
		            });
	            }
            }
            else
            {
				StartRound();
            }
        }
    }

	public void RestoreVersus()
    {
        // Requires a saved versus index of 0 or more.
        opponentSelected = Profile.InVersus;
        StartRound();
    }
    //When round is did 
    public void RoundFinished()
    {
        boosters.ResetRound();
    }


    public void StartStatSaver()
    {
        current.StartCoroutine(StateSaver());
    }

    /// <summary>
    /// Each saver takes the next generation number, and older loops see a mismatch and exit, so
    /// only the newest keeps running.
    /// </summary>
    private bool stateSaverStopped = false;
    private int saverIdx = 0;
    private IEnumerator StateSaver()
    {
        stateSaverStopped = false;
        float prevBoostersTime = -1f;
        bool prevInVS = false;

        int currSaver = ++saverIdx;
        
        while (!stateSaverStopped && currSaver == saverIdx)
        {
            // Waits a frame while the opponents are not yet generated.
            if (Profile.Opponents == null || Profile.Opponents.Count == 0) {
                yield return null;
                continue;
            }

            float boostersTime = 0f;
            for (int bi = 0; bi < 5; bi++)
            {
                boostersTime += boosters.TimeLeft((BoosterData.Type)bi);
            }
            // Polls every 10 s and saves only when the summed booster time or the versus state has
            // changed; the -1 start differs from any non-negative sum, so the first pass saves.
            if (Math.Abs(prevBoostersTime - boostersTime) > Mathf.Epsilon || VersusMode != prevInVS)
            {
				Settings.Instance.profile.Boosters = current.boosters.AsNetwork(false);
                Profile.InVersus = VersusMode ? opponentSelected : -1;
				Settings.Instance.SaveProfile();
            }
            prevInVS = VersusMode;
            prevBoostersTime = boostersTime;
            yield return new WaitForSeconds(10f);
            
        }
    }



	/// <summary>
	/// The default offset of -1 gives the reward of the latest win: with 2 wins, index 1. An
	/// out-of-range index gives an empty list; otherwise the stored list itself is returned.
	/// </summary>
	public List<Reward> GetResultRewards(int offset = -1)
	{
		List<Reward> rewards = new List<Reward>();
		int roundIdx = RoundWon() + offset;
		if (roundIdx >= 0 && roundIdx < roundRewards.Count)
		{
			rewards = roundRewards[roundIdx].rewards;
		}
		return rewards;
	}

    /// <summary>
    /// Truncates each reward's money to int, sums them, and doubles the total during double drop.
    /// </summary>
    public int GetMoneyReward()
    {
        int result = 0;

		List<Reward> rewards = current.GetResultRewards();
        foreach (var r in rewards)
        {
            result += (int)r.money;
        }
            if (Settings.Instance.IsDoubleDrop())
                result *= 2;

        return result;
    }

    public bool UseBooster(BoosterData.Type type)
    {
		return boosters.Consume(type);
    }

    //Rating
    public static bool GetCurrentOpponentRating(ref float rating)
    {
        if (!current || current.fakeInfo[current.opponentSelected].rating < 0f)
            return false;  
        rating = current.fakeInfo[current.opponentSelected].rating;
        return true;
    }

    #endregion

	/// <summary>
	/// Marks every lost round as unplayed so it can be replayed; wins are kept and
	/// CurrentTournament must be non-null.
	/// </summary>
	public static void RestoreTournamentData()
	{
		foreach (var op in Settings.Instance.profile.CurrentTournament.Opponents) {
			if (op.IsPlayed && !op.Defeated)
				op.IsPlayed = false;
		}
	}

    public enum RoundState
    {
        NotPlayedYet,
        Won,
        Lost
    }
}
