/*
 * On enable, refreshes quests, enables the button only when quests exist, and shows the mark when
 * any reward is claimable. Clicking pushes the quest screen.
 */
using UnityEngine;

public class DailyQuestButton : MonoBehaviour
{
	public UIButton button;
	public UIWidget markQuestCompleted;

	void OnEnable()
	{
		DailyQuestManager.instance.CheckQuests();
		button.isEnabled = DailyQuestManager.instance.quests.Count > 0;

		DailyQuest quest = DailyQuestManager.instance.quests.Find(a => a.CanGiveReward());
		markQuestCompleted.gameObject.SetActive(quest != null);
	}

	void OnClick()
	{
		ScreenController.instance.PushScreen<DailyQuestScreen>();
	}
}
