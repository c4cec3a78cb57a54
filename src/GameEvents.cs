using System;
using System.Collections.Generic;

/// <summary>
/// The game's event log: every pushed event goes to analytics, and each event reached is kept
/// in the profile, so tutorials and once-only events can ask whether it happened.
/// </summary>
public static class GameEvents
{
	public enum Event
	{
		TutorialRace1Nitro,
		TutorialRace1Win,
		TutorialRace2Block1,
		TutorialRace2Block2,
		TutorialRace2Block3,
		TutorialRace2Block4,
		TutorialRace2Win,
		TutorialRace3Change1,
		TutorialRace3Change2,
		TutorialRace3Win,
		TutorialRace4Win,
		TutorialRace5Win,
		TutorialRace6Win,
		TutorialRace7Win,
		TutorialUpgradeScreenOpen,
		TutorialUpgradeTapChange1,
		TutorialUpgradeTapChange2,
		TutorialUpgrade1Drag,
		TutorialUpgrade2Drag,
		TutorialUpgrade3Drag,
		TutorialUpgrade1Install,
		TutorialUpgrade2Install,
		TutorialUpgrade3Install,
		TutorialUpgradeScreenExit,
		TutorialWorkshopOpen,

		Race8Start_v2,
		Race9Start_v2,
		Race10Start_v2,
		Race11Start_v2,
		Race12Start_v2,
		Race13Start_v2,
		Race14Start_v2,
		Race15Start_v2,

		RaceStartChapter,
		RaceFinishStory,
		RaceWinStory,
		RaceFinishDivision,
		RaceWinDivision,
		RaceFinishProStreet,
		RaceWinProStreet,
		RaceFinishStreetRaces,
		RaceWinStreetRaces,
		RaceFinishUnderground,
		RaceWinUnderground1,
		RaceWinUnderground2,
		RaceWinUnderground3,
		RaceWinUnderground4,
		RaceWinUnderground5,
		RaceWinUnderground6,
		RaceWinUnderground7,
		RaceWinUnderground8,
		RaceWinUnderground9,
		RaceWinUnderground10,
		RaceFinishOnlineLadder,
		RaceWinOnlineLadder,
		RaceFinishStoryBoss,
		RaceWinStoryBoss,
		RaceFinishDailyRace,
		RaceWinDailyRace,
		RaceLoseDrag,
		RaceLoseInsideCircuit,
		RaceLoseUnderground,
		RestartOnlineLadder,
		RestartDailyRace,
		BuyRaceRestart,
		TakeRewardUnderground,
		LevelUp,
		LevelStats,
		InstallUpgrade,
		UnityVideoAds,

		BuyMoney1,
		BuyMoney2,
		BuyMoney3,
		BuyMoney4,
		BuyMoney5,
		BuyMoney6,
		АddMoneyPackFail,
		BuyCar,
		BuyCarE_FT,
		BuyCarC_FT,
		BuyCarB_FT,
		BuyCarA_FT,
		BuyCarS_FT,
		BuyCarM_FT,
		BuyGas,
		BuyStyling,
		BuyUpgradePackStreet,
		BuyUpgradePackRace,
		BuyUpgradePackPro,
		BuyUpgradePackCustom,
		BuyBoosterNitromethane,
		BuyBoosterSuperNitro,
		BuyBoosterInsurance,
		BuyBoosterProtection,
		BuyBoosterVP,
		DeliveryToTrash,

		BetFromCar,
		CoinsCollectedRacer,

		SpendCash,
		SpendCashAfterPurchace,
		SpendCashAfterPurchaceFT,
		SpendGold,
		SpendGoldAfterPurchace,
		SpendGoldAfterPurchaceFT,
		PotentialPurchase,
		GasOut,
		GasOutFT,

		BoosterExpireNitromethane,
		BoosterExpireSuperNitro,
		BoosterExpireInsurance,
		BoosterExpireRestart,
		BoosterExpireVP,

		Last
	}

	/// <summary>
	/// Finish (0) and win (1) events by LevelsSequence.RaceEventMode. The underground win is the
	/// first of one event a round.
	/// </summary>
	public static readonly Event[,] modeEvents =
	{
		{ Event.RaceFinishStory, Event.RaceWinStory },
		{ Event.RaceFinishDivision, Event.RaceWinDivision },
		{ Event.RaceFinishProStreet, Event.RaceWinProStreet },
		{ Event.RaceFinishStreetRaces, Event.RaceWinStreetRaces },
		{ Event.RaceFinishUnderground, Event.RaceWinUnderground1 },
		{ Event.RaceFinishOnlineLadder, Event.RaceWinOnlineLadder },
		{ Event.RaceFinishStoryBoss, Event.RaceWinStoryBoss },
		{ Event.RaceFinishDailyRace, Event.RaceWinDailyRace },
	};

	/// <summary>
	/// Indexed by BoosterData.Type.
	/// </summary>
	public static readonly Event[] BoosterExpireEvent =
	{
		Event.BoosterExpireNitromethane,
		Event.BoosterExpireSuperNitro,
		Event.BoosterExpireInsurance,
		Event.BoosterExpireRestart,
		Event.BoosterExpireVP,
	};

	static List<BoosterData.Type> _checks = new List<BoosterData.Type>();

	static List<int> Reached
	{
		get
		{
			var events = Settings.Instance.profile.ProgressEvents;
			if (events.Tutorial == null)
				events.Tutorial = new List<int>();
			return events.Tutorial;
		}
	}

	public static bool EventState(Event evt)
	{
		return Reached.Contains((int)evt);
	}

	public static void Push(Event evt)
	{
		Push(evt, false, new string[0]);
	}

	public static void Push(Event evt, bool once)
	{
		Push(evt, once, new string[0]);
	}

	public static void Push(Event evt, params string[] parms)
	{
		Push(evt, false, parms);
	}

	public static void Push(Event evt, string[] parms, bool once)
	{
		Push(evt, once, parms);
	}

	public static void Push(Event evt, List<Tuple<string, string>> parms, bool once = false)
	{
		var flat = new List<string>();
		foreach (var p in parms)
		{
			flat.Add(p._1);
			flat.Add(p._2);
		}
		Push(evt, once, flat.ToArray());
	}

	/// <summary>
	/// Last is no event. With once set, an event already reached is not pushed again.
	/// </summary>
	public static void Push(Event evt, bool once, params string[] parms)
	{
		if (evt == Event.Last)
			return;
		CheckBoosters();
		if (once && EventState(evt))
			return;
		var reached = Reached;
		if (!reached.Contains((int)evt))
		{
			reached.Add((int)evt);
			Settings.Instance.profile.ProgressEvents.LastTutorEvent = (int)evt;
		}
		JAnalytics.SendEvent(evt, parms);
		if (FlurryBridge.Instance)
			FlurryBridge.Instance.LogEvent(evt.ToString(), parms);
	}

	/// <summary>
	/// Steps of one sequence: pushes the first event not reached yet.
	/// </summary>
	public static void Push(params Event[] steps)
	{
		foreach (var step in steps)
		{
			if (!EventState(step))
			{
				Push(step, true);
				return;
			}
		}
	}

	/// <summary>
	/// Once the event after has been reached, pushes the first event from first to last that
	/// was not reached yet.
	/// </summary>
	public static void PushSequence(Event first, Event last, Event after, params string[] parms)
	{
		if (!EventState(after))
			return;
		for (var evt = first; evt <= last; evt++)
		{
			if (!EventState(evt))
			{
				Push(evt, true, parms);
				return;
			}
		}
	}

	/// <summary>
	/// Watches a timed booster; its expire event is pushed with the next event after it runs out.
	/// </summary>
	public static void AddCheck(BoosterData.Type type)
	{
		if (!_checks.Contains(type))
			_checks.Add(type);
	}

	static void CheckBoosters()
	{
		if (_checks.Count == 0)
			return;
		var pending = new List<BoosterData.Type>(_checks);
		_checks.Clear();
		foreach (var type in pending)
		{
			if (!Tournament._boosters.CheckForExpire(type))
				_checks.Add(type);
		}
	}
}
