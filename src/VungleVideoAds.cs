/*
 * Wraps the Vungle SDK in a lazily created singleton that survives scene loads and plays one
 * rewarded video at a time. Show creates the object on first use, and ShowAds stores the callback
 * and moves the state from WaitForUser to WaitForProvider. The coroutine then polls until an ad is
 * available or three seconds pass. The SDK's start event mutes music and moves the state to
 * WaitForAdsCompletion. The end event restores music and reports the result. ReportResult is the
 * shared exit that invokes the callback and resets the state, so a new request is accepted only
 * after it runs.
 */
using System.Collections;
using UnityEngine;

public class VungleVideoAds : MonoBehaviour
{
    private enum State
    {
        WaitForUser,
        WaitForProvider,
        WaitForAdsCompletion
    }

    private const float TimeOut = 3f;

    private static readonly string AndroidAppId = "YOUR_VUNGLE_ANDROID_APP_ID";
    
    private static readonly string IOSAppId = "YOUR_VUNGLE_IOS_APP_ID";
    
    /// <summary>
    /// Set by the first Awake; any later instance only logs an error and never subscribes to SDK
    /// events.
    /// </summary>
    private static VungleVideoAds _instance;

    private System.Action<bool> _onGetReward;

    private bool _requireFullAds;

    private State _state;

    private float _timeStamp;

    /// <summary>
    /// Music setting captured when an ad starts so it can be restored when the ad ends.
    /// </summary>
    private bool _prevMusicValue;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            Vungle.init(AndroidAppId, IOSAppId, string.Empty);
            Vungle.onAdStartedEvent += OnAdStarted;
            Vungle.onAdEndedEvent += OnAdEnded;
            Vungle.onAdViewedEvent += OnAdViewed;
        }
        else
        {
            Debug.LogError("Only one instance of VungeVideoAds is possible");
        }
    }

    public static void Show(string resourceName, System.Action<bool> onGetReward, bool requireFullAds = false)
    {
        if (_instance == null)
        {
            // Creating the GameObject with this component runs Awake at once, which assigns
            // _instance before the next line uses it.
            new GameObject("VungleVideoAds", typeof(VungleVideoAds));
        }
        
        _instance.ShowAds(resourceName, onGetReward, requireFullAds);
    }

    private void ShowAds(string resourceName, System.Action<bool> onGetReward, bool requireFullAds)
    {
        if (_state == State.WaitForUser)
        {
            _requireFullAds = requireFullAds;
            _onGetReward = onGetReward;
            
            _state = State.WaitForProvider;
            _timeStamp = Time.realtimeSinceStartup;
            StartCoroutine(ShowCoroutine());
        }
        else
        {
            Debug.LogError("VungleVideoAds is called before completion of previous call");
        }
    }
    
    /// <summary>
    /// Maps how the request ended to a reward. A user close gives false, and a timeout or technical
    /// error gives !_requireFullAds, so these are rewarded only when full ads are not required. A
    /// normal finish gives true. The callback is skipped when no request is pending.
    /// </summary>
    private void ReportResult(bool technicalError = false, bool closedByUser = false, bool timeOut = false)
    {
        PopRewardInfo();

        if ((_onGetReward != null) && _state != State.WaitForUser)
        {
            if (closedByUser)
            {
                _onGetReward(false);
            }
            else if (timeOut)
            {
                _onGetReward(!_requireFullAds);
            }
            else if (technicalError)
            {
                _onGetReward(!_requireFullAds);
            }
            else
            {
                _onGetReward(true);
            }
        }

        _state = State.WaitForUser;
    }

    private bool CheckTimeOut()
    {
        // Counts only while waiting for the provider; once the ad starts, its length is not
        // limited.
        return (_state == State.WaitForProvider && (Time.realtimeSinceStartup - _timeStamp > TimeOut));
    }

    private IEnumerator ShowCoroutine()
    {       
        // With no network the request ends at once as a technical error instead of waiting out the
        // timeout.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ReportResult(technicalError: true);
            yield break;
        }

        while (_state == State.WaitForProvider && !Vungle.isAdvertAvailable())
        {
            if (CheckTimeOut())
            {
                ReportResult(timeOut: true);
                yield break;
            }

            // Availability is checked once per physics step until the timeout.
            yield return new WaitForFixedUpdate();
        }

        Vungle.playAd(false, string.Empty, 6);
    }

    private void OnAdStarted()
    {
        _prevMusicValue = Settings.Instance.musicEnabled;
        Settings.Instance.musicEnabled = false;

        _state = State.WaitForAdsCompletion;
        Debug.Log("Vungle.OnAdStarted");
    }

    private void OnAdEnded()
    {
        Settings.Instance.musicEnabled = _prevMusicValue;
         
        Debug.Log("Vungle.OnAdEnded");

        if (_state == State.WaitForAdsCompletion)
        {
            ReportResult();
        }
    }

    private void OnAdViewed(double viewedSize, double fullSize)
    {
        Debug.Log("Vungle.OnAdViewed: " + viewedSize + " of " + fullSize);
    }

    private void PopRewardInfo()
    {
    }
}
