/*
 * Black market pin that never counts as completed, so its toggle stays usable while available.
 * Each frame it shows freeGroup when the iron or platinum timer has completed or the profile holds
 * platinum crates.
 */
using UnityEngine;

public class MapPinBlackMarket : MapPin
{
    [SerializeField]
    private GameObject freeGroup;

    public override bool isCompleted
    {
        get
        {
            return false;
        }
    }

    private BlackMarketTimer blackMarketTimer
    {
        get
        {
            return BlackMarketTimer.instance;
        }
    }

    private void Update()
    {
        if (freeGroup)
        {
            bool enable = false;
            enable |= blackMarketTimer.IsIronTimerComplete;
            enable |= blackMarketTimer.IsPlatinumTimerComplete;
            enable |= Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates > 0;
            freeGroup.SetActive(enable);
        }
    }
}
