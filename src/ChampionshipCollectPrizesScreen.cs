/*
 * Shows the player's final championship rank and the prize for their percentile band, and grants
 * that prize once. Activate calls Repaint, which fills the labels, rolls silver upgrade categories
 * into the shared ChampionshipResult when needed, enables one matching ChampionshipCollectReward
 * and then calls SaveResult. SaveResult and AddRewardOnMapScreen grant cash, car or blueprints,
 * silver cards and crate counts through AddReward, but only when neither UndergroundScreen nor
 * UndergroundPrizeScreen is in the stack. Otherwise NeedToShowOnMapScreen stays set, and the grant
 * happens on a later Repaint outside those screens. The Collect button pops this screen and opens
 * the shop on the won car, or the black market.
 */
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class ChampionshipCollectPrizesScreen : IScreen
{
    [SerializeField]
    private UIButton collectBtn;

    [SerializeField]
    private UIButton okBtn;

    [SerializeField]
    private UILabel placeNumberTxt;

    [SerializeField]
    private UILabel rewardTxt;

    [SerializeField]
    private List<ChampionshipCollectReward> rewardList;

    private string _rewardText;
	/// <summary>
	/// Per-instance guard so AddReward grants the prize at most once, although Repaint can reach it
	/// both through SaveResult and through the NeedToShowOnMapScreen branch.
	/// </summary>
	private bool processedGuard = false;

    private static ChampionshipResult lastResult
    {
        get { return Championship.Instance.LastResult; }
    }

    private static ChampionshipPrize prize
    {
        get { return lastResult == null ? null : lastResult.Prize; }
    }

    private int GetSizeOfGroup(int group)
    {
        return Championship.ChampionshipResult.RankInPercentList[group];
    }

    //------------------------------------------------------------------------------------
    public static bool isValid
    {
        // Returns false without championship status. Once the prize is collected, it is true only
        // while NeedToShowOnMapScreen is still set and no tournament is current. Before that, it
        // is true when the last result exists and has a prize.
        get
        {
            if (Championship.Instance.Status == null) return false;

            if (Championship.IsCollectedPrize)
            {
                return Championship.ChampionshipResult.NeedToShowOnMapScreen
                    && Tournament.current == null;
            }

            if (lastResult == null) return false;
            if (prize == null) return false;

            return true;
        }
    }

    /// <summary>
    /// True while either underground screen is anywhere in the stack; it switches the buttons and
    /// defers the reward grant.
    /// </summary>
    public bool isUndergroundScreen
    {
        get
        {
            return ScreenController.instance.ScreenInStack<UndergroundScreen>()
                || ScreenController.instance.ScreenInStack<UndergroundPrizeScreen>();
        }
    }

    private void Awake()
    {
        // The localized text is kept as a format string, so SetPlayerPercentPlace can refill its
        // placeholder on every Repaint.
        _rewardText = LocaleContainer.Process(rewardTxt.text);
        collectBtn.AddOnClick(OnClickCollect);
    }

    private void OnClickCollect()
    {
        ScreenController sc = ScreenController.instance;
        // This screen is popped before the destination is pushed, so it is not left beneath the
        // shop or black market.
        sc.PopScreen(1);

        if (isWinCar(prize))
        {
            ShopMenu.CarToSelect = Championship.Instance.LastResult.Prize.Car;
            sc.PushScreen<ShopMenu>(hideOtherScreens: true);
        }
        else
        {
            sc.PushScreen<BlackMarketScreen>(hideOtherScreens: true);
        }
    }

    public override void Activate()
    {
        base.Activate();
        Repaint();
    }

    private void Repaint()
    {
        if (!isValid)
        {
            return;
        }

        placeNumberTxt.text = lastResult.Rank.ToString();

        int playerPlacePercent = RanksTable.RankInPercents(lastResult.Rank, lastResult.Participants);
        SetPlayerPercentPlace(playerPlacePercent);

        // Categories are rolled again only when the stored count differs from the prize's
        // SilverMods, so repeated repaints show the same stored rolls until AddReward grants and
        // clears them.
        if (Championship.ChampionshipResult.ReceivedSilverParts.Count != prize.SilverMods)
        {
            Championship.ChampionshipResult.ReceivedSilverParts = AddRandomSilverModes(prize.SilverMods);
        }

        bool isCarWin = isWinCar(prize);
        // Picks the widget to show. For a non-car prize it is the first band in RankInPercentList
        // whose percent is at or above the prize's: with 1, 5, 10, 25 and a prize at 5, the index
        // is 1. Car prizes use the widget that has a car render. A result of -1 hides every
        // widget.
        int prizeIndex = !isCarWin
                            ? Championship.ChampionshipResult.RankInPercentList.FindIndex(p => lastResult.Prize.RankInPercent <= p)
                            : rewardList.FindIndex(r => r.isCarRender == true);

        for (int i = 0; i < rewardList.Count; i++)
        {
            ChampionshipCollectReward reward = rewardList[i];

            if (i != prizeIndex)
            {
                reward.gameObject.SetActive(false);
            }
            else
            {
                reward.gameObject.SetActive(true);
                reward.Show(prize, isCarWin);
                reward.ShowSilverMods(Championship.ChampionshipResult.ReceivedSilverParts);
            }
        }

        // Inside underground flows only the OK button is shown; Collect, which moves on to shop
        // screens, is hidden.
        collectBtn.gameObject.SetActive(!isUndergroundScreen);
        okBtn.gameObject.SetActive(isUndergroundScreen);

        // SaveResult runs first, so a first visit records ChampID and the pending flag. The check
        // below then grants a reward left pending by an earlier underground visit, and
        // processedGuard stops a second grant in the same instance.
        SaveResult();
        if (Championship.ChampionshipResult.NeedToShowOnMapScreen)
        {
            AddRewardOnMapScreen();
        }
    }

    void SaveResult()
	{
		// Already-collected results return here, so ChampID and the pending flag are not
		// overwritten.
		if (Championship.IsCollectedPrize) return;

		Championship.ChampionshipResult.ChampID = lastResult.Id;
		// Stays true when opened from an underground screen, which leaves the grant for a later
		// Repaint outside it.
		Championship.ChampionshipResult.NeedToShowOnMapScreen = isUndergroundScreen;
		AddRewardOnMapScreen();

		Settings.Instance.SaveProfile();
	}

    private void AddRewardOnMapScreen()
    {
        if (!isUndergroundScreen)
        {
            AddReward();
        }
    }

    private void AddReward()
    {
		if (processedGuard) return;
		processedGuard = true;

        // Clearing the flag makes isValid false for a collected prize, so the screen is not
        // offered again.
        Championship.ChampionshipResult.NeedToShowOnMapScreen = false;
        List<int> receivedSilverParts = Championship.ChampionshipResult.ReceivedSilverParts;
        // Each stored category becomes one silver premium upgrade card; the list is emptied
        // afterwards.
        for (int i = 0; i < receivedSilverParts.Count; i++)
        {
            Settings.Instance.AddPremiumUpgradeCard((UpgradeData2.UpgradeCategory)receivedSilverParts[i], UpgradeData2.UpgradeGrade.Silver);
        }
        Championship.ChampionshipResult.ReceivedSilverParts.Clear();

        // SaveCar does nothing for an empty car name, so prizes without a car pass through with no
        // effect.
        SaveCar(prize.Car);
        Money.AddIt(new Money(prize.Cash, 0));

        // Crate counts overwrite the values on the shared result rather than being added to them.
        Championship.ChampionshipResult.IronCrates = prize.IronCrates;
        Championship.ChampionshipResult.PlatinumCrates = prize.PlatinumCrates;
        Settings.Instance.SaveProfile();
    }

    /// <summary>
    /// With all blueprint parts collected, a car the player lacks is added and its blueprints are
    /// filled. It uses the visual preset whose RaceOnly matches whether the car is a Race
    /// modification. A car already owned instead pays its _pricePremiumInternal as the second Money
    /// amount. Without all parts collected, the parts are filled but no car is added.
    /// </summary>
    void SaveCar(string car)
    {
        if(!string.IsNullOrEmpty(car))
        {
            if (CarBlueprints.IsAllPartsCollected(car))
            {
                if(!Settings.Instance.HasCar(car))
                {
                    int carId = 0;
                    CarVisualSettings visualSettings = CarVisualSettings.LoadSettingsByCarName(car, true);
                    bool isRaceMod = InfoCarData.instance.CarInfoByName(car).carMod == InfoCarData.CarModification.Race;
                    carId = visualSettings.Presets.Find(p => p.RaceOnly == isRaceMod).Id;

                    Settings.Instance.AddCar(car, carId, UpgradeData2.UpgradeGrade.Nothing, isFree: false);
                    CarBlueprints.FillAllBlueprintParts(car);
                }
                else
                {
                    Money.AddIt(new Money(0, InfoCarData.instance.CarInfoByName(car)._pricePremiumInternal));  
                }
            }
            else
            {
                CarBlueprints.FillAllBlueprintParts(car);
            }
        }
    }

    /// <summary>
    /// Returns count random upgrade categories as ints; repeats are possible, and a count of zero
    /// or less gives an empty list.
    /// </summary>
    List<int> AddRandomSilverModes(int count)
    {
        List<int> categoryList = new List<int>();
        for (int i = 0; i < count; i++)
        {
            categoryList.Add((int)UpgradeData2.RandomUpgradeCategory());
        }
        return categoryList;
    }

    /// <summary>
    /// A prize counts as a car win when its Car name is non-empty; the prize itself must not be
    /// null.
    /// </summary>
    public static bool isWinCar(ChampionshipPrize prize)
    {
        return !string.IsNullOrEmpty(prize.Car);
    }

    private void SetPlayerPercentPlace(int percent)
    {
        // Fills the placeholder with the percentile, e.g. 5 for a top 5 percent finish.
        rewardTxt.text = string.Format(_rewardText, percent);
    }
}
