/*
 * Runs one Playtem ad request at a time on a persistent singleton. RequestAds stores the caller's
 * callbacks and asks the SDK to load; a successful load starts a coroutine that waits each frame
 * until the caller is ready, then reports the start and shows the ad. Closing the ad or
 * StopRequest reports the finish. A start counter makes onStart and onFinish fire once per shown
 * ad, and only as a pair.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlaytemIntegration : MonoBehaviour
{
    private static PlaytemIntegration _instance;

    private bool _showAds;
    private Action _onStart;
    private Action _onFinish;
    private Action<bool> _onAdLoaded;
    private Func<bool> _checkIfCallerIsReadyToShowAds;

    private int _onStartCount;

    private static PlaytemIntegration instance
    {
        get
        {
            if (_instance == null)
            {
                new GameObject("PlaytemIntegration", typeof(PlaytemIntegration));
            }

            return _instance;
        }
    }

    public static void RequestAds(Action onStart, Action onFinish, Action<bool> onAdLoaded, Func<bool> checkIfCallerIsReadyToShowAds)
    {
        // Reading instance creates the object if needed, and its OnEnable initializes the SDK
        // before the load request.
        if (instance != null)
        {
            instance._showAds = true;
            instance._onStart = onStart;
            instance._onFinish = onFinish;
            instance._onAdLoaded = onAdLoaded;
            instance._checkIfCallerIsReadyToShowAds = checkIfCallerIsReadyToShowAds;
            instance.Playtem_TryLoadAd();
        }
    }

    public static void StopRequest()
    {
        if (instance != null)
        {
            instance.StopAllCoroutines();
            // The finish callback runs before the callbacks are cleared, so a caller whose ad had
            // started still gets onFinish.
            instance.CallOnFinish();
            instance._showAds = false;
            instance._onStart = null;
            instance._onFinish = null;
            instance._onAdLoaded = null;
            instance._checkIfCallerIsReadyToShowAds = null;
            instance.Playtem_CloseAd();
        }
    }

    void OnEnable()
    {
        if (_instance != null)
        {
            Debug.LogError("Multiple instances of this behaviour not supported");
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        _instance = this;
        // Initialization happens only in the surviving instance, after the duplicate check.
        Playtem.Init("YOUR_PLAYTEM_API_KEY", Settings.DeviceId);
    }

    void OnDisable()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void OnAdLoaded(bool success, string error)
    {
        if (_onAdLoaded != null)
        {
            _onAdLoaded(success);
        }

        if (success)
        {
            StartCoroutine(WaitForCallerIsReadyToShowAds());
        }
        else
        {
            Debug.Log(error);
        }
    }

    private IEnumerator WaitForCallerIsReadyToShowAds()
    {
        // The loop ends without showing anything once StopRequest clears _showAds; a null
        // readiness check means show on the first pass.
        while (_showAds)
        {
            if (_checkIfCallerIsReadyToShowAds == null || _checkIfCallerIsReadyToShowAds())
            {
                CallOnStart();
                Playtem_ShowAd();
                yield break;
            }
            yield return null;
        }
    }
        
    private void OnAdClicked()
    {
    }

    private void OnAdClosed()
    {
        CallOnFinish();
    }

    private void CallOnStart()
    {
        // Only the first start since the last finish calls onStart; repeated starts just raise the
        // count.
        if (_onStartCount == 0 && _onStart != null)
        {
            _onStart();
        }
        _onStartCount++;
    }

    private void CallOnFinish()
    {
        // With a count of zero nothing was started, so no onFinish is sent.
        if (_onStartCount > 0)
        {
            _onStartCount = 0;
            if (_onFinish != null)
            {
                _onFinish();
            }
        }
    }

    private void Playtem_TryLoadAd()
    {
        Playtem.TryToLoadAd(OnAdLoaded, OnAdClicked, OnAdClosed);
    }

    private void Playtem_CloseAd()
    {
        Playtem.CloseAd();
    }

    private void Playtem_ShowAd()
    {
        Playtem.ShowAd();
    }
}
