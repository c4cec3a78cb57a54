/*
 * Wraps the AdColony SDK as a rewarded video provider for one zone. WarmUp configures the SDK and
 * subscribes to its finish event, and does both only while AdColony is not yet configured.
 * ShowVideo stores the caller's callback in a field before asking the SDK to play. When the SDK
 * event later arrives, OnVideoFinishedInternal maps its flag onto a RewardedVideoShowResult for
 * that stored callback.
 */
using System;
using UnityEngine;

public class AdColonyProvider : RewardedVideoProvider<AdColonyProvider>
{   
    private const string VERSION = "1.0";
    private const string APP_ID = "YOUR_ADCOLONY_APP_ID";
    private const string ZONE_ID1 = "YOUR_ADCOLONY_ZONE_ID";

    private OnRewardedVideoFinished _onVideoFinished;

    public static event Action<bool> OnShowed;

    public override void WarmUp()
    {
        if (!AdColony.configured)
        {
            // Subscribing inside the same guard as Configure keeps the handler from being attached
            // twice when WarmUp is called again.
            AdColony.OnVideoFinished += OnVideoFinishedInternal;
            AdColony.Configure(VERSION, APP_ID, new string[] { ZONE_ID1 });
        }
    }

    public override bool IsVideoAvailable
    {
        get
        {
            return AdColony.configured && AdColony.IsVideoAvailable(ZONE_ID1);
        }
    }

    public override bool ShowVideo(OnRewardedVideoFinished onVideoFinished)
    {
        var res = false;

        try
        {
            // The callback is stored before the SDK call so that the finish event, which arrives
            // later through the SDK, can find it.
            _onVideoFinished = onVideoFinished;

            res = AdColony.ShowVideoAd(ZONE_ID1);
        }
        catch (Exception ex)
        {
            Debug.LogError("AdColony. " + ex.Message);
            _onVideoFinished(RewardedVideoShowResult.Failed);
        }

        return res;
    }

    private void OnVideoFinishedInternal(bool adWasShown)
    {
        if (_onVideoFinished != null)
        {
            // The SDK only reports whether the ad was shown, so true becomes Succeeded and false
            // becomes Failed; no Cancelled result is produced here.
            _onVideoFinished(adWasShown ? RewardedVideoShowResult.Succeeded : RewardedVideoShowResult.Failed);
        }
    }
}
