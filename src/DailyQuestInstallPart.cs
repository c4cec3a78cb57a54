/*
 * While enabled, counts installed upgrade cards toward the quest; the quest is available only once
 * the upgrade button is active.
 */
using System.Collections.Generic;
using NetworkModel;
using UnityEngine;

public class DailyQuestInstallPart : DailyQuest 
{
	public override bool isAvailable
	{
		get
		{
			return Career.upgradeActive;
		}
	}

	void OnEnable()
	{
		EventsServer.onInstallParts += OnInstallParts;
	}

	void OnDisable()
	{
		EventsServer.onInstallParts -= OnInstallParts;
	}

	void OnInstallParts(List<UpgradeCard> toInstall)
	{
		// Cards of grade 0 are not counted, so installing three cards, one of which has grade 0,
		// adds 2.
		int commonCount = toInstall.FindAll(a => a.Grade != 0).Count;
		AddNumberEvents(commonCount);
	}

	public override void ShowQuestOnMap()
	{
		if(isAvailable)
		{
			ScreenController.instance.PushScreen<UpgradeScreen>(true, true);
		}
	}
}
