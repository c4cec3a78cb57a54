/*
 * Adapts AppLovin interstitials to the rewarded video provider interface. WarmUp registers this
 * GameObject's name as the SDK's listener, initializes the SDK and preloads an interstitial, and
 * IsVideoAvailable reports whether that preload is ready. ShowVideo stores the callback and starts
 * the ad. The SDK then reports progress as strings to onAppLovinEventReceived, which turns the
 * first finishing event into a result and clears the callback.
 */
using System;
using UnityEngine;

public class AppLovinProvider : RewardedVideoProvider<AppLovinProvider>
{
    private OnRewardedVideoFinished _onVideoFinished;

    public override bool IsVideoAvailable
    {
        get
        {
            return AppLovin.HasPreloadedInterstitial();
        }
    }

    public override bool ShowVideo(OnRewardedVideoFinished onVideoFinished)
    {
        Debug.LogError("AppLovinProvider ShowVideo");
        this._onVideoFinished = onVideoFinished;
        try
        {
            AppLovin.ShowInterstitial();
        }
        catch (Exception ex)
        {
            // On an exception the stored field is cleared, but the callback still gets Failed
            // through the parameter.
            _onVideoFinished = null;
            Debug.LogError(ex.Message);
            if (onVideoFinished != null)
            {
                onVideoFinished(RewardedVideoShowResult.Failed);
            }
            return false;
        }
        // Returns true once showing has started; the callback fires on a later event.
        return true;
    }

    public override void WarmUp()
    {
        AppLovin.SetUnityAdListener(name);
        AppLovin.InitializeSdk();
        AppLovin.PreloadInterstitial();
    }

    /// <summary>
    /// Only strings containing VIDEOSTOPPED (success) or FAILED (failure) finish a show; any other
    /// event returns early and leaves the callback waiting.
    /// </summary>
    public void onAppLovinEventReceived(string evnt)
    {   
        Debug.LogWarning("AppLovinProvider.onAppLovinEventReceived " + evnt);

        var success = false;
        if (evnt.Contains("VIDEOSTOPPED"))
        {
            success = true;
        }
        else if (evnt.Contains("FAILED"))
        {
            success = false;
        }
        else
        {
            Debug.LogWarning("Wait result...");
            return;
        }

        if (_onVideoFinished != null)
        {
            _onVideoFinished(success ? RewardedVideoShowResult.Succeeded : RewardedVideoShowResult.Failed);
            // Clearing after the call means a later finishing event cannot report a second result
            // for the same show.
            _onVideoFinished = null;
        }
    }
}
