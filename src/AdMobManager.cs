/*
 * Shows an AdMob banner at the top of the screen for as long as a hidden, persistent GameObject
 * carrying this component exists. ShowBanner creates that object, and Awake on it builds the
 * banner, hooks its load events and starts the request. HideBanner destroys the object, and
 * OnDestroy then unhooks the events and destroys the banner. Load success or failure, including an
 * exception while building the banner, goes out through the static onShow event.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobManager : MonoBehaviour
{
    private const string APP_ID_BANNER        = "YOUR_ADMOB_BANNER_UNIT_ID";

    static GameObject _instance;

    BannerView bannerView;

    public static event System.Action<bool> onShow;

    /// <summary>
    /// Calling this while a banner object already exists does nothing, so a second call does not
    /// start a second request.
    /// </summary>
    public static void ShowBanner()
    {
        if (_instance == null)
        {
            _instance = new GameObject("AdMobManager", typeof(AdMobManager));
            // Keeps the banner across scene loads until HideBanner removes it.
            DontDestroyOnLoad(_instance);
        }
    }

    public static void HideBanner()
    {
        if (_instance != null)
        {
            // Destroying the object runs OnDestroy, which releases the banner view.
            DestroyImmediate(_instance);
            _instance = null;
        }
    }

    void Awake()
    {
        try
        {
            bannerView = new BannerView(APP_ID_BANNER, AdSize.Banner, AdPosition.Top);
            bannerView.OnAdFailedToLoad += BannerView_OnAdFailedToLoad;
            bannerView.OnAdLoaded += BannerView_OnAdLoaded;
            bannerView.LoadAd(new AdRequest.Builder().Build());
        }
        catch (Exception ex)
        {
            if (onShow != null)
            {
                onShow(false);
            }

            Debug.LogError("AdMob. " + ex.Message);
        }
    }

    void OnDestroy()
    {
        if (bannerView != null)
        {
            // Handlers are removed before Destroy so that no load event reaches a component that
            // is going away.
            bannerView.OnAdLoaded -= BannerView_OnAdLoaded;
            bannerView.OnAdFailedToLoad -= BannerView_OnAdFailedToLoad;
            bannerView.Destroy();
            bannerView = null;
        }
    }

    void BannerView_OnAdLoaded(object sender, EventArgs e)
    {
        Debug.Log("AdMob. BannerView_OnAdLoaded!");
        ReportResult(true);
    }

    void BannerView_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.LogError("AdMob. BannerView_OnAdFailedToLoad! " + e.Message);
        ReportResult(false);
    }

    void ReportResult(bool result)
    {
        if (onShow != null)
        {
            onShow(result);
        }
    }
}
