// Stand-in for the Google Mobile Ads SDK (AdMob): a banner never fills; loading raises OnAdFailedToLoad with a "No fill" message on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top
    }

    public class AdSize
    {
        // The standard 320x50 banner.
        public static readonly AdSize Banner = new AdSize();

        AdSize()
        {
        }
    }

    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        readonly string adUnitId;
        bool destroyed;

        /// <summary>
        /// adSize and position are ignored here, since no banner is ever shown; the SDK uses them
        /// to size and place the banner view.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            Debug.Log("AdMob: banner " + adUnitId + " requested; no fill");
            SdkSupport.Later.NextFrame(() =>
            {
                EventHandler<AdFailedToLoadEventArgs> handler = OnAdFailedToLoad;
                if (!destroyed && handler != null)
                {
                    handler(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                }
            });
        }

        public void Destroy()
        {
            destroyed = true;
        }
    }
}
