/*
 * Lists the day's quests. Repaint refreshes DailyQuestManager and moves the all-quests quest into
 * the top progress panel. It then grows or shrinks a pool of cloned rows to match the remaining
 * quests and sets each row up. Repaint runs on activation and whenever the countdown timer
 * completes, and it restarts that timer from the manager's remaining time. The super box button
 * claims the all-quests reward and opens the black market screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestScreen : IScreen
{
	public UIGrid grid;
	public DailyQuestRecord prototype;
	public UILabel allDescriptonLabel;
	public UILabel allProgressLabel;
	public UISprite allProgressBar;
	public UISprite allProgressBarBgk;
	public UIButton getSuperBoxButton;
	public UILabel doneLabel;
	public TimerContainer timer;
	List<DailyQuestRecord> questRecords = new List<DailyQuestRecord>();

	void Awake()
	{
		getSuperBoxButton.onClick.Add(new EventDelegate(GiveAllQuestReward));
		// Timer completion triggers Repaint, which restarts the timer, so the list refreshes at
		// each countdown end.
		timer.OnComplete += Repaint;
	}

	public override void Activate()
	{
		Repaint();
	}

	void Repaint()
	{
		DailyQuestManager.instance.CheckQuests();
		var quests = DailyQuestManager.instance.quests;
		// The all-quests quest is removed from the list before rows are built, so it gets no row
		// of its own.
		var allQuestQuest = quests.Find(a => a is DailyQuestCompletedAll);
		if (allQuestQuest != null)
		{
			quests.Remove(allQuestQuest);
			RepaintAllQuest(allQuestQuest);
		}

		// Clones the prototype until there is one record per quest. Each clone gets a numeric name
		// suffix and the prototype's local rotation and scale under the grid.
		while (questRecords.Count < quests.Count)
		{
			var newAction = Instantiate(prototype);
			newAction.name += (questRecords.Count + 1).ToString();
			newAction.transform.parent = grid.transform;
			newAction.transform.localPosition = Vector3.zero;
			newAction.transform.localRotation = prototype.transform.localRotation;
			newAction.transform.localScale = prototype.transform.localScale;
			newAction.gameObject.SetActive(true);
			questRecords.Add(newAction);
		}

		// Surplus records are destroyed from the end, so records are reused across repaints and
		// only the count changes.
		while (questRecords.Count > quests.Count)
		{
			Destroy(questRecords[questRecords.Count - 1].gameObject);
			questRecords.RemoveAt(questRecords.Count - 1);
		}

		for (int i = 0; i < quests.Count; ++i)
		{
			questRecords[i].Setup(quests[i]);
		}
		// Records are set up in list order, then the grid lays them out.
		grid.Reposition();

		// Counts down the manager's remaining time in whole seconds.
		this.timer.StartTimer(()=> (int)DailyQuestManager.instance.leftTime.TotalSeconds, false);
	}

	void RepaintAllQuest(DailyQuest quest)
	{
		allDescriptonLabel.text = quest.questDescription;

		var nbrEvent = quest.GetNumberEvents();
		var needEvent = quest.count;

		allProgressLabel.text = string.Format("{0}/{1}", nbrEvent, needEvent);
		// Fill is the events-to-target fraction; e.g. 3 of 4 events gives 0.75.
		allProgressBar.fillAmount = nbrEvent / (float)needEvent;
		var isCompleted = quest.IsCompleted();
		var tookReward = quest.TookReward();

		// The bar shows while in progress, the button when completed but unclaimed, and the done
		// label once the reward is taken.
		allProgressBar.gameObject.SetActive(!isCompleted && !tookReward);
		allProgressBarBgk.gameObject.SetActive(!isCompleted && !tookReward);
		getSuperBoxButton.gameObject.SetActive(isCompleted && !tookReward);
		doneLabel.gameObject.SetActive(tookReward);
	}

	void GiveAllQuestReward()
	{
		var allQuestQuest = DailyQuestManager.instance.quests.Find(a => a is DailyQuestCompletedAll);

		// Claims only when the reward can still be given; otherwise the click does nothing.
		if (allQuestQuest != null && allQuestQuest.CanGiveReward())
		{
			allQuestQuest.GiveReward();
			RepaintAllQuest(allQuestQuest);

			ScreenController.instance.PushScreen<BlackMarketScreen>();
		}
	}
}
