// Stand-in for Facebook's Audience Network SDK: a banner never fills; LoadAd calls adViewDidFailWithError with "No fill" on the next frame.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeCallback();

    public delegate void FBAdViewBridgeErrorCallback(string error);

    public enum AdSize
    {
        BANNER_HEIGHT_50
    }

    public sealed class AdView : IDisposable
    {
        readonly string placementId;
        bool disposed;

        public AdView(string placementId, AdSize size)
        {
            this.placementId = placementId;
        }

        public FBAdViewBridgeCallback AdViewDidLoad { get; set; }

        public FBAdViewBridgeErrorCallback adViewDidFailWithError { get; set; }

        public void Register(GameObject gameObject)
        {
        }

        public void LoadAd()
        {
            Debug.Log("Audience Network: banner " + placementId + " requested; no fill");
            SdkSupport.Later.NextFrame(() =>
            {
                FBAdViewBridgeErrorCallback callback = adViewDidFailWithError;
                if (!disposed && callback != null)
                {
                    callback("No fill");
                }
            });
        }

        // Nothing is loaded, so there is never anything to show.
        public bool Show(double y)
        {
            return false;
        }

        public void Dispose()
        {
            disposed = true;
        }

        public static implicit operator bool(AdView adView)
        {
            return adView != null && !adView.disposed;
        }
    }
}
