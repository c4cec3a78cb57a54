using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows opened rewards that are already in the profile: a black market crate's, or a daily
/// quest's upgrade cards. Closing it shows the rarest one again in the win popup.
/// </summary>
public class BlackMarketRewardScreen : IScreen
{
	public UIGrid grid;
	public UndegroundPrizeBox prototype;
	public UIButton okButton;

	/// <summary>
	/// Rewards rarer than this (Reward.WantedValue) win the popup.
	/// </summary>
	public int rarePrizeBound = (int)UpgradeData2.UpgradeGrade.Race;

	List<Reward> rewards = new List<Reward>();
	List<UndegroundPrizeBox> boxes = new List<UndegroundPrizeBox>();

	void Awake()
	{
		okButton.onClick.Add(new EventDelegate(Close));
	}

	public void SetQuestReward(DailyQuest quest)
	{
		SetRewards(quest.rewards.FindAll(a => a.IsUpgradeCard));
	}

	public void SetRewards(List<Reward> list)
	{
		rewards = list;

		// One opened box a reward, made from the prototype or destroyed to match the count.
		while (boxes.Count < rewards.Count)
		{
			var box = Instantiate(prototype);
			box.transform.parent = grid.transform;
			box.transform.localPosition = Vector3.zero;
			box.transform.localScale = prototype.transform.localScale;
			box.gameObject.SetActive(true);
			boxes.Add(box);
		}
		while (boxes.Count > rewards.Count)
		{
			Destroy(boxes[boxes.Count - 1].gameObject);
			boxes.RemoveAt(boxes.Count - 1);
		}

		for (int i = 0; i < rewards.Count; ++i)
		{
			boxes[i].reward = rewards[i];
			boxes[i].Open();
		}
		grid.Reposition();
	}

	void Close()
	{
		PopMe();

		Reward best = null;
		foreach (var reward in rewards)
		{
			if (best == null || reward.WantedValue() > best.WantedValue())
				best = reward;
		}
		if (best != null && best.WantedValue() > rarePrizeBound)
			ScreenController.instance.PushPopup<BlackMarketWinPopUp>().Show(best);
	}
}
