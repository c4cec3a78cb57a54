/*
 * Shows a Unity Ads video and reports through a callback whether the player earns the reward. Show
 * runs a coroutine that initialises the SDK when needed, waits up to timeOut seconds, then shows
 * the zoneId placement. A timeout or an unready placement rewards the player unless requireFullAds
 * is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAds : MonoBehaviour
{
    private static readonly string appId = "YOUR_UNITY_ADS_GAME_ID";

    public static bool isTest = false;

    public static string zoneId = String.Empty;

    public static float timeOut = 5f;

    public static void Show(string resourceName, Action<bool> onGetReward, bool requireFullAds = false)
    {
        CoroutineStarter.StartCoroutine(ShowCorutine(resourceName, onGetReward, requireFullAds));
    }

    public static IEnumerator ShowCorutine(string resourceName, Action<bool> onGetReward, bool requireFullAds = false)
    {
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(appId, isTest);
            // Unscaled time is used so the wait still ends while Time.timeScale is zero, for
            // example during a pause.
            float time = Time.unscaledTime;
            while (!Advertisement.isInitialized) 
            {
                if (Time.unscaledTime - time > timeOut)
                {
                    onGetReward(!requireFullAds);
                    yield break;
                }
                yield return null;
            }
        }

        if (!Advertisement.IsReady(zoneId))
        {
            onGetReward(!requireFullAds);
            yield break;
        }

        Action<ShowResult> handleShowResult = delegate(ShowResult result)
        {
            // && binds tighter than ||, so Finished always rewards, Failed rewards only when full
            // ads are not required, and Skipped never rewards.
            if (result == ShowResult.Finished || result == ShowResult.Failed && !requireFullAds)
            {
                onGetReward(true);
            }
            else
            {
                onGetReward(false);
            }
        };

        ShowOptions options = new ShowOptions { resultCallback = handleShowResult };
        Advertisement.Show(zoneId, options);
        yield break;
    }
}
