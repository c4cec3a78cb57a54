/*
 * Shows one daily quest as a row. Setup stores the quest's GameObject name and fills the labels,
 * the icons and the reward sprites. Each later button click looks the quest up again by that name
 * through DailyQuestManager. The reward button grants the reward and repaints the buttons. If an
 * upgrade-card reward is among the rewards, it also opens a reward screen for that quest. Setup
 * must run before either button is clicked, because both handlers depend on the stored name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestRecord : MonoBehaviour
{
	[Serializable]
	public class Icon
	{
		public GameObject icon;
		public string questName;
	}
	public UILabel descriptionLabel;
	public UILabel progressLabel;
	public UILabel moneyLabel;
	public UISprite uncommonPartSprite;
	public UISprite streetPartSprite;
	public UIButton questButton;
	public UIButton getRewardButton;
	public UISprite okSprite;
	public List<Icon> icons = new List<Icon>();
	/// <summary>
	/// Only the quest's name is kept, not a reference, so each click resolves whatever quest the
	/// manager currently holds under it.
	/// </summary>
	string questName;

	void Awake()
	{
		questButton.onClick.Add(new EventDelegate(ShowQuest));
		getRewardButton.onClick.Add(new EventDelegate(GiveReward));
	}

	void ShowQuest()
	{
		var quest = DailyQuestManager.instance.GetQuest(questName);
		if (quest)
		{
			// Pops one screen before showing the quest on the map.
			ScreenController.instance.PopScreen(1);
			quest.ShowQuestOnMap();
		}
	}

	void GiveReward()
	{
		var quest = DailyQuestManager.instance.GetQuest(questName);
		if (quest)
		{
			quest.GiveReward();
			// Repaints right after GiveReward so the three button states match the quest's new
			// state.
			RepaintButtons(quest);

			var upgradeReward = quest.rewards.Find(a => a.IsUpgradeCard);
			if (upgradeReward != null)
			{
				var screen = ScreenController.instance.PushScreen<BlackMarketRewardScreen>();
				screen.SetQuestReward(quest);
			}
		}
	}

	public void Setup(DailyQuest quest)
	{
		questName = quest.gameObject.name;
		foreach (var icon in icons)
		{
			// Only icons whose questName equals the quest's GameObject name are shown.
			icon.icon.SetActive(questName == icon.questName);
		}
		descriptionLabel.text = quest.questDescription;
		// Progress is clamped to the target; e.g. 7 events with count 5 shows 5/5.
		progressLabel.text = string.Format("{0}/{1}", Mathf.Min(quest.GetNumberEvents(), quest.count), quest.count);

		// All money rewards are summed into one label, which is hidden when the sum is zero.
		var moneyRewards = quest.rewards.FindAll(a => a.type == Reward.Type.Money);
		float moneyCount = 0;
		foreach (var moneyReward in moneyRewards)
		{
			moneyCount += moneyReward.money;
		}

		moneyLabel.text = new Money(moneyCount, 0).ToStringCommon();
		moneyLabel.gameObject.SetActive(moneyCount > 0);

		var uncommonPart = quest.rewards.Find(a => a.upgradeGrade == UpgradeData2.UpgradeGrade.Uncommon);
		uncommonPartSprite.gameObject.SetActive(uncommonPart != null);

		var streetReward = quest.rewards.Find(a => a.upgradeGrade == UpgradeData2.UpgradeGrade.Street);
		streetPartSprite.gameObject.SetActive(streetReward != null);
		RepaintButtons(quest);
	}

	void RepaintButtons(DailyQuest quest)
	{
		// Exactly one of three items shows: the quest button while not completed, the reward
		// button when completed and claimable, and the ok sprite when completed but no longer
		// claimable.
		var isCompleted = quest.IsCompleted();
		var canGiveReward = quest.CanGiveReward();
		questButton.gameObject.SetActive(!isCompleted);
		getRewardButton.gameObject.SetActive(isCompleted && canGiveReward);
		okSprite.gameObject.SetActive(isCompleted && !canGiveReward);
	}
}
