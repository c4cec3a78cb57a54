/*
 * Adapts Unity Ads to the rewarded video provider interface using the static zoneId. WarmUp
 * initializes the SDK once, and IsVideoAvailable requires both initialization and a ready zone.
 * ShowVideo passes a result callback in the show options that maps Failed to Failed, Skipped to
 * Cancelled and Finished to Succeeded. It returns true once Show is called; the actual outcome
 * arrives only through the callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsProvider : RewardedVideoProvider<UnityAdsProvider>
{
    public static string zoneId = string.Empty;

    private static readonly string appId = "YOUR_UNITY_ADS_GAME_ID";

    public override void WarmUp()
    {
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(appId);
        }
    }

    public override bool IsVideoAvailable
    {
        get
        {
            return Advertisement.isInitialized && Advertisement.IsReady(zoneId);
        }
    }

    public override bool ShowVideo(OnRewardedVideoFinished onVideoFinished)
    {
        System.Action<ShowResult> onShowResult = (result) =>
        {
            // A null callback makes the show proceed with its outcome discarded.
            if (onVideoFinished != null)
            {
                if (result == ShowResult.Failed)
                {
                    onVideoFinished(RewardedVideoShowResult.Failed);
                }
                else if (result == ShowResult.Skipped)
                {
                    onVideoFinished(RewardedVideoShowResult.Cancelled);
                }
                else if (result == ShowResult.Finished)
                {
                    onVideoFinished(RewardedVideoShowResult.Succeeded);
                }
            }
        };

        ShowOptions options = new ShowOptions
        {
            resultCallback = onShowResult
        };
        Advertisement.Show(zoneId, options);
        return true;
    }
}
