// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): initialises, but never has an ad ready; a show answers Failed through the options' callback.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            Debug.Log("Unity Ads: initialised for game " + gameId + (testMode ? " (test mode)" : "") + "; no ads will be served");
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            // Always false here, whereas the real SDK reports true once an ad for the placement
            // has loaded.
            return false;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads: no ad ready for placement '" + placementId + "'");
            Action<ShowResult> callback = options != null ? options.resultCallback : null;
            if (callback != null)
            {
                SdkSupport.Later.NextFrame(() => callback(ShowResult.Failed));
            }
        }
    }
}
