/*
 * Meta quest whose target is the number of other active quests under the manager and whose
 * progress is how many of them are complete. Paying it out also sets one platinum crate and opens
 * the black market screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestCompletedAll : DailyQuest 
{
	public List<DailyQuest> allQuests
	{
		get
		{
			// The manager builds a fresh list on each call, so removing this quest leaves the
			// manager untouched; inactive quests are not in that list.
			List<DailyQuest> quests = DailyQuestManager.instance.quests;
			quests.Remove(this);
			return quests;
		}
	}

	public override int count
	{
		get
		{
			return allQuests.Count;
		}
	}

	public override bool isAvailable { get { return count > 0; } }

	public override int GetNumberEvents()
	{
		int n = 0;
		foreach(DailyQuest quest in allQuests)
		{
			if(quest.IsCompleted())
			{
				n++;
			}
		}
		return n;
	}

	public override bool IsCompleted()
	{
		return isAvailable && GetNumberEvents() >= count;
	}

	public override void GiveReward()
	{
		if(CanGiveReward())
		{
			base.GiveReward();
			Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates = 1;
			Settings.Instance.SaveProfile();
			ScreenController.instance.PushScreen<BlackMarketScreen>(true, true);
		}
	}
}
