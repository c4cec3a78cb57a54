using System;

/// <summary>
/// Shows a rewarded video from the first provider that has one ready, and reports once through the
/// callback whether the reward is earned.
/// </summary>
public static class RewardedVideoManager
{
    static IRewardedVideoProvider[] providers
    {
        get { return new IRewardedVideoProvider[] { UnityAdsProvider.instance, AdColonyProvider.instance, AppLovinProvider.instance }; }
    }

    /// <summary>
    /// A finished video always earns the reward and a skipped one never does. A failed video, or no
    /// video ready at all, earns it only when requireFullAds is off.
    /// </summary>
    public static void Show(Action<bool> onGetReward, bool requireFullAds = false)
    {
        foreach (var provider in providers)
        {
            if (provider.IsVideoAvailable)
            {
                provider.ShowVideo(result => onGetReward(result == RewardedVideoShowResult.Succeeded || (result == RewardedVideoShowResult.Failed && !requireFullAds)));
                return;
            }
        }
        onGetReward(!requireFullAds);
    }
}
