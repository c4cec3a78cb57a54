/*
 * Singleton that resets the daily quests. Once 24 hours have passed since the stored start time,
 * it moves the start to today at the configured hour and minute, clears all counters and reward
 * flags, and saves. A stored value of 0 is DateTime.MinValue, so the first check resets at once.
 * It then activates each child quest only if both the manager and that quest are available, which
 * starts or stops the quests' event subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using NetworkModel;
using System;

public class DailyQuestManager : MonoBehaviour 
{
	public static DailyQuestManager instance;

	[Header("Start new quests time")]
	public int hours;
	public int minutes;

	DateTime startDate;
	
	void Awake()
	{
		if(instance)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
			CheckQuests();
		}
	}

	public void CheckQuests()
	{
		DateTime currentTime = UnbiasedTime.Instance.Now();
		DailyQuestData dailyQuestData = Settings.Instance.profile.CareerData.DailyQuest;
		startDate = new DateTime(dailyQuestData.StartQuestsDate);
		if((currentTime - startDate).TotalHours >= 24)
		{
			// With hours 9, a start of 09:00 yesterday and a current time of 10:00 gives a new
			// start of 09:00 today; a check at 08:00 instead sets a start time later today.
			startDate = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, hours, minutes, 0);
			dailyQuestData.StartQuestsDate = startDate.Ticks;
			dailyQuestData.Counters.Clear();
			dailyQuestData.GiveReward.Clear();
			Settings.Instance.SaveProfile();
		}
		foreach(DailyQuest quest in GetComponentsInChildren<DailyQuest>(true))
		{
			quest.gameObject.SetActive(isAvailable && quest.isAvailable);
		}
	}

	public bool isAvailable
	{
		get
		{
			return TutorialPresentAfterFirstSlalomWithBlackMarket.isBlackMarketShowed || CheatMenu.unlockAll;
		}
	}

	public TimeSpan leftTime
	{
		get
		{
			// Time left until the next reset, measured from startDate as last set by CheckQuests.
			return (startDate.AddDays(1) - UnbiasedTime.Instance.Now());
		}
	}

	public List<DailyQuest> quests
	{
		get
		{
			// Inactive quests are left out, because GetComponentsInChildren is called without
			// includeInactive.
			return new List<DailyQuest>(GetComponentsInChildren<DailyQuest>());
		}
	}

	public DailyQuest GetQuest(string questName)
	{
		return quests.Find(a => a.name == questName);
	}
}
