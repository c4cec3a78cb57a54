// Stand-in for the Vungle SDK: never has an advert available; playAd shows nothing, so no ad events are raised.
using System;
using UnityEngine;

public static class Vungle
{
    public static event Action onAdStartedEvent;

    public static event Action onAdEndedEvent;

    // Seconds viewed and full length of the advert.
    public static event Action<double, double> onAdViewedEvent;

    public static void init(string androidAppId, string iosAppId, string windowsAppId)
    {
        Debug.Log("Vungle: initialised; no adverts will be served");
    }

    public static bool isAdvertAvailable()
    {
        return false;
    }

    public static void playAd(bool incentivized, string user, int orientation)
    {
        Debug.Log("Vungle: no advert available to play");
    }
}
