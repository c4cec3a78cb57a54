// Stand-in for the AdColony SDK: configures, but never has a video available; a show returns false and raises OnVideoFinished(false) on the next frame.
using UnityEngine;

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool adWasShown);

    public static event VideoFinishedDelegate OnVideoFinished;

    public static bool configured { get; private set; }

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        Debug.Log("AdColony: configured app " + appId + " with " + (zoneIds != null ? zoneIds.Length : 0) + " zone(s); no videos will be served");
        configured = true;
    }

    public static bool IsVideoAvailable(string zoneId)
    {
        return false;
    }

    public static bool ShowVideoAd(string zoneId)
    {
        Debug.Log("AdColony: no video available in zone " + zoneId);
        SdkSupport.Later.NextFrame(() =>
        {
            VideoFinishedDelegate handler = OnVideoFinished;
            if (handler != null)
            {
                handler(false);
            }
        });
        return false;
    }
}
