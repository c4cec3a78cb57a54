/*
 * Base daily quest. Each quest keeps a counter and a reward-taken flag in the profile's daily
 * quest data, keyed by its GameObject name, and saves the profile after each change. Subclasses
 * feed the counter through AddNumberEvents and may override availability, target count and map
 * navigation.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using NetworkModel;
using UnityEngine;

public class DailyQuest : MonoBehaviour 
{
	public string questName;
	[Multiline]
	public string questDescription;
	[SerializeField]
	protected int _count;
	[HideInInspector]
	public ObscuredFloat addMoneyCommonPerCity;

	public virtual int count { get { return _count; } }
	[HideInInspector]
	public List<Reward> __rewards;

	public List<Reward> rewards
	{
		get
		{
			// Copies the configured rewards and adds one money reward scaled by the highest
			// chapter; for example 100 per city at max chapter 3 adds 300.
			var rewards = new List<Reward>(__rewards);
			var addMoney = new Reward(Reward.Type.Money);

			addMoney.money = addMoneyCommonPerCity * Career.maxChapter;
			rewards.Add(addMoney);

			return rewards;
		}
	}

	public virtual bool isAvailable { get { return true; } }

	string key { get { return name; } }
	DailyQuestData dailyQuestData{ get { return Settings.Instance.profile.CareerData.DailyQuest; } }

	protected void AddNumberEvents(int val)
	{
		// CheckQuests runs first, so a counter left over from an expired day is cleared before
		// this event is counted.
		DailyQuestManager.instance.CheckQuests();
		if(!dailyQuestData.Counters.ContainsKey(key))
		{
			dailyQuestData.Counters.Add(key, 0);
		}
		dailyQuestData.Counters[key] += val;
		Settings.Instance.SaveProfile();
	}

	public virtual int GetNumberEvents()
	{
		if(!dailyQuestData.Counters.ContainsKey(key))
		{
			return 0;
		}
		return (int)dailyQuestData.Counters[key];
	}

	public virtual bool IsCompleted()
	{
		return GetNumberEvents() >= count;
	}

	public virtual bool TookReward()
	{
		// A key with no entry counts as not yet taken.
		return dailyQuestData.GiveReward.ContainsKey(key) && dailyQuestData.GiveReward[key];
	}

	public virtual bool CanGiveReward()
	{
		if(TookReward())
		{
			return false;
		}
		
		return IsCompleted();
	}

	public virtual void GiveReward()
	{
		// CanGiveReward blocks a second payout once the flag is set.
		if(CanGiveReward())
		{
			LevelData.ApplyRewards(rewards);
			if(dailyQuestData.GiveReward.ContainsKey(key))
			{
				dailyQuestData.GiveReward[key] = true;
			}
			else
			{
				dailyQuestData.GiveReward.Add(key, true);
			}
			Settings.Instance.SaveProfile();
		}
	}

	public virtual void ShowQuestOnMap()
	{
		
	}
}
