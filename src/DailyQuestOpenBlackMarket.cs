/*
 * While enabled, counts opened black market boxes, but only from packs priced in the configured
 * money type. The quest is available whenever the black market chapter is.
 */
using System;
using UnityEngine;

public class DailyQuestOpenBlackMarket : DailyQuest 
{
	public LevelsSequence blackMarket;
	public Money.Type blackPackType = Money.Type.Premium;
	
	public override bool isAvailable
	{
		get
		{
			return blackMarket.ChapterIsAvailable(true);
		}
	}

	void OnEnable()
	{
		EventsServer.onOpenBlackMarketBox += OnBuyBlackMarketBox;
	}

	void OnDisable()
	{
		EventsServer.onOpenBlackMarketBox -= OnBuyBlackMarketBox;
	}

	void OnBuyBlackMarketBox(BlackMarketPack pack)
	{
		if(pack.priceType == blackPackType)
		{
			// Adds the pack's box count, so a pack of five boxes counts as five events.
			AddNumberEvents(pack.count);
		}
	}

	public override void ShowQuestOnMap()
	{
		if(isAvailable)
		{
			ScreenController.instance.PushScreen<BlackMarketScreen>(true, true);
		}
	}
}
