using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's countdowns. Each ends at a global time (seconds of Notifications' clock) kept in the
/// profile; value counts down locally, and completed turns true only when a check against the
/// global time finds the end passed.
/// </summary>
public class TimerEventsContainer : MonoBehaviour
{
	/// <summary>
	/// Seconds before the end of the championship when its median notice is due.
	/// </summary>
	const long MedianBeforeEnd = 2 * 24 * 60 * 60;

	public class TimerAction
	{
		readonly TimerEvents _id;
		long _endTime;
		float _localLeft;
		float _localStart;

		public bool completed { get; private set; }

		public TimerAction(TimerEvents id)
		{
			_id = id;
		}

		/// <summary>
		/// Seconds left on the local count; below zero once it has run out.
		/// </summary>
		public float value
		{
			get { return _localLeft - (Time.unscaledTime - _localStart); }
		}

		/// <summary>
		/// Seconds left by the global time.
		/// </summary>
		public float onlineValue
		{
			get { return _endTime - Notifications.GetGlobalTime(); }
		}

		public void Start(long seconds)
		{
			_endTime = Notifications.GetGlobalTime() + seconds;
			var timers = Settings.Instance.profile.ProgressEvents.OnlineTimers;
			if (timers == null)
			{
				timers = new Dictionary<int, NetworkModel.OnlineTimer>();
				Settings.Instance.profile.ProgressEvents.OnlineTimers = timers;
			}
			timers[(int)_id] = new NetworkModel.OnlineTimer(_endTime);
			Check();
		}

		/// <summary>
		/// Takes the end time again from where the game keeps it.
		/// </summary>
		public void Init()
		{
			_endTime = EndTime();
			Check();
		}

		public void Check()
		{
			_localLeft = onlineValue;
			_localStart = Time.unscaledTime;
			completed = _localLeft <= 0;
		}

		/// <summary>
		/// Checks as soon as the local count has run out.
		/// </summary>
		public void PreemptiveCheck()
		{
			if (!completed && value <= 0)
				Check();
		}

		long EndTime()
		{
			var events = Settings.Instance.profile.ProgressEvents;
			var champ = Championship.NonsafeInstance;
			switch (_id)
			{
				case TimerEvents.DailyRace:
					return events.DailyRace == null ? 0 : events.DailyRace.LastDailyRaceEnd + NotificationEventsRunner.DailyRaceInterval;
				case TimerEvents.PlatinumCrate:
					return events.Blackmarket == null ? 0 : events.Blackmarket.PlatinumDoneTime;
				case TimerEvents.DoubleDrop:
					return events.DoubleDropUntil;
				case TimerEvents.WorkshopProgress:
					return events.Workshop == null ? 0 : events.Workshop.DoneTime;
				case TimerEvents.NextChampionship:
					return champ ? Notifications.GetGlobalTime() + (long)champ.StartsInSeconds : 0;
				case TimerEvents.ChampionshipMedian:
					return champ ? Notifications.GetGlobalTime() + (long)champ.ChampionshipEndsInSeconds - MedianBeforeEnd : 0;
			}
			NetworkModel.OnlineTimer timer = null;
			if (events.OnlineTimers != null)
				events.OnlineTimers.TryGetValue((int)_id, out timer);
			return timer == null ? 0 : timer.EndTime;
		}
	}

	static Dictionary<TimerEvents, TimerAction> _timers = new Dictionary<TimerEvents, TimerAction>();

	public static TimerAction Get(TimerEvents id)
	{
		TimerAction timer;
		if (!_timers.TryGetValue(id, out timer))
		{
			timer = new TimerAction(id);
			timer.Init();
			_timers.Add(id, timer);
		}
		return timer;
	}

	/// <summary>
	/// After the global time was set again, every timer takes its end time anew.
	/// </summary>
	public static void ReInit()
	{
		foreach (var timer in _timers.Values)
			timer.Init();
	}

	void Update()
	{
		foreach (var timer in _timers.Values)
			timer.PreemptiveCheck();
	}
}
