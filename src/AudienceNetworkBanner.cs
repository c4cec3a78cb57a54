using UnityEngine;
using AudienceNetwork;
using System;

public class AudienceNetworkBanner : MonoBehaviour
{
    /// <summary>
    /// Single banner host object, null while no banner is shown.
    /// </summary>
    static GameObject _instance;

    AdView adView;

    public static event Action<bool> onShow;

    public static void ShowBanner()
    {
        if (!_instance)
        {
            // Adding this component runs Awake, which creates and loads the ad, so creating the
            // object is all ShowBanner does.
            _instance = new GameObject(nameof(AudienceNetworkBanner), typeof(AudienceNetworkBanner));
            // Keeps the banner across scene loads until HideBanner runs.
            DontDestroyOnLoad(_instance);
        }
    }

    public static void HideBanner()
    {
        if (_instance)
        {
            // Destroying the host runs OnDestroy, which disposes the ad view.
            DestroyImmediate(_instance);
            _instance = null;
        }
    }

    void Awake()
    {
        adView = new AdView("YOUR_PLACEMENT_ID", AdSize.BANNER_HEIGHT_50);
        adView.Register(gameObject);

        adView.adViewDidFailWithError = (err) =>
        {
            Debug.LogError(nameof(adView) + ". " + nameof(adView.adViewDidFailWithError) + ". " + err);
            // Subscribers get false on a load failure, or Show's result once loading succeeds.
            onShow?.Invoke(false);
        };

        adView.AdViewDidLoad = () =>
        {
            Debug.LogWarning(nameof(adView) + ". " + nameof(adView.AdViewDidLoad));
            var value = adView.Show(0d);
            onShow?.Invoke(value);
        };

        adView.LoadAd();
    }

    void OnDestroy()
    {
        // Skipped when no view was assigned.
        if (adView)
            adView.Dispose();
    }
}
