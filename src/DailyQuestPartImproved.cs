/*
 * Adds one event per part improvement received while enabled, whatever the class, category or
 * grade, and opens the workshop popup when asked to show the quest.
 */
using UnityEngine;

public class DailyQuestPartImproved : DailyQuest 
{
	public LevelsSequence workshop;
	
	public override bool isAvailable
	{
		get
		{
			return workshop.ChapterIsAvailable(true);
		}
	}
	
	void OnEnable()
	{
		EventsServer.onUpgradePartImproved += OnUpgradePartImproved;
	}
	
	void OnDisable()
	{
		EventsServer.onUpgradePartImproved -= OnUpgradePartImproved;
	}

	void OnUpgradePartImproved(InfoCarData.CarClass carClass, UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
	{
		AddNumberEvents(1);
	}

	public override void ShowQuestOnMap()
	{
		if(isAvailable)
		{
			ScreenController.instance.PushPopup<WorkshopScreen>();
		}
	}
}
