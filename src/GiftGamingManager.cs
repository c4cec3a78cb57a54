/*
 * Drives the giftgaming sponsor flow: checking whether a gift is available, then showing it in a
 * web view inside a popup. CheckSponsorAvailable starts a coroutine that obtains a player key,
 * from a field, saved settings or a network request, and then asks the prefetch endpoint, racing
 * it against a timer. ShowGetGiftPopup pushes a popup whose open action places the web view over
 * the popup's rect and loads the gift page, and whose close action hides it. All coroutines run on
 * a single persistent instance that the private getter creates on demand.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GiftGamingManager : MonoBehaviour
{
    public const float CloseButtonShowDelaySeconds = 2.5f;
    public const float RequestTimeOutSeconds = 3f;

    private const string GiftGamingScreenName = "GiftGamingPopup";

    public const string GiftGamingApiKey = "YOUR_GIFTGAMING_API_KEY";
    public const string AdId = "ADVERTISING_IDENTIFIER_HERE";
    private const string SponsorAvailableKey = "SPONSOR_AVAILABLE";

    private string _playerKey;

    private static GiftGamingManager _instance;
    private static GiftGamingManager instance
    {
        get
        {
            // Creating the GameObject runs OnEnable on the new component, which assigns _instance
            // before the getter returns it; a web view object is created alongside.
            if (_instance == null)
            {
                new GameObject("GiftGamingManager", typeof(GiftGamingManager));
                new GameObject("GiftGamingView", typeof(ggWebView));
            }

            return _instance;
        }
    }

    public static void CheckSponsorAvailable(Action<bool> onResult, int width, int heigth)
    {
        if (onResult == null)
        {
            throw new NullReferenceException("onResult action not assigned");
        }

        // On the TV build the answer is always false and no request is made.
        if (Settings.TvVersion)
        {
            onResult(false);
        }
        else
        {
            CheckSponsorAvailableWithTimeOut(onResult, RequestTimeOutSeconds, width, heigth);
        }
    }

    public static void ShowGetGiftPopup(Action getGiftAction, Action getGiftPopupCloseAction)
    {
        var screen = ScreenController.instance.GetScreenByName<GiftGamingPopup>(GiftGamingScreenName, true);
        // Popup callbacks are set before PushPopup so that the open action can receive the web
        // view rect.
        screen.screenOnPushAction = (webViewRect) =>
        {
            OnGiftGamingPopupOpen(screen, getGiftAction, webViewRect);
        };

        screen.screenOnCloseAction = () =>
        {
            OnGiftGamingPopupClose(getGiftPopupCloseAction);
        };

        ScreenController.instance.PushPopup(screen);
    }

    private static void OnGiftGamingPopupClose(Action getGiftPopupCloseAction)
    {
        if (getGiftPopupCloseAction != null)
        {
            getGiftPopupCloseAction();
        }

        ggWebView.hide();
    }

    private static void OnGiftGamingPopupOpen(GiftGamingPopup screen, Action getGiftAction, Rect webViewRect)
    {
        // Margins are distances from each screen edge; right and bottom come from the popup offset and size.
        // For example, a 1920-wide screen with an 800-wide rect at x 560 gives a right margin of 560.
        ggWebView.setMargin(
            (int)webViewRect.x, 
            (int)webViewRect.y, 
            Screen.width - (int)webViewRect.x - (int)webViewRect.width,
            Screen.height - (int)webViewRect.y - (int)webViewRect.height);

        // The same player key and rect size used for placement go into the gift URL.
        var url = string.Format("http://api.giftgaming.com/gift?playerkey={0}&width={1}&height={2}{3}",
                instance._playerKey,
                webViewRect.width,
                webViewRect.height,
                GetAdPostfix());

        ggWebView.loadURL(url);
        ggWebView.show();

        if (getGiftAction != null)
        {
            getGiftAction();
        }

        // The close button appears only after the 2.5 second delay.
        screen.ShowCloseButtonAfterDelay(CloseButtonShowDelaySeconds);
    }

    private static IEnumerator CheckSponsorAvailableAsync(Action<bool> onResult, int width, int heigth)
    {
        if (Settings.TvVersion)
        {
            onResult(false);
        }

        yield return instance.LoadPlayerKey();
        if (string.IsNullOrEmpty(instance._playerKey))
        {
            onResult(false);
            yield break;
        }

        var url = string.Format("http://api.giftgaming.com/prefetch?playerkey={0}&width={1}&height={2}{3}",
            instance._playerKey,
            width,
            heigth,
            GetAdPostfix());

        using (var www = new WWW(url))
        {
            yield return www;
            // Availability needs both a request without error and a body equal to the
            // SponsorAvailableKey constant; any other body counts as unavailable.
            if (!string.IsNullOrEmpty(www.error) || www.text != SponsorAvailableKey)
            {
                onResult(false);
                yield break;
            }

            onResult(true);
        }
    }

    /// <summary>
    /// Whichever of the check and the timer finishes first stops the other, so with the 3 second
    /// timeout a check still pending after 3 seconds reports false.
    /// </summary>
    private static void CheckSponsorAvailableWithTimeOut(Action<bool> onResult, float timeOut, int width, int heigth)
    {
        Coroutine waitAsyncCoroutine = null;
        Coroutine checkSponsorAvailableAsyncCoroutine = instance.StartCoroutine(CheckSponsorAvailableAsync(result =>
        {
            onResult(result);

            if (waitAsyncCoroutine != null)
            {
                instance.StopCoroutine(waitAsyncCoroutine);
            }
        }, width, heigth));

        waitAsyncCoroutine = instance.StartCoroutine(instance.WaitAsync(delegate
        {
            instance.StopCoroutine(checkSponsorAvailableAsyncCoroutine);
            onResult(false);
        }, timeOut));
    }

    private IEnumerator WaitAsync(Action result, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (result != null)
        {
            result.Invoke();
        }
    }

    /// <summary>
    /// The key is looked up in order: this field, then saved settings, then a network request whose
    /// result is saved to the profile. On a request error nothing is stored, and the caller then
    /// sees an empty key.
    /// </summary>
    private IEnumerator LoadPlayerKey()
    {
        if (!string.IsNullOrEmpty(_playerKey))
        {
            yield break;
        }

        _playerKey = Settings.Instance.GiftGamingPlayerKey;
        if (!string.IsNullOrEmpty(_playerKey))
        {
            yield break;
        }

        using (var loader = new GiftGamingPlayerKeyLoader(GiftGamingApiKey))
        {
            yield return loader;
            if (!string.IsNullOrEmpty(loader.Error))
            {
                yield break;
            }

            Settings.Instance.GiftGamingPlayerKey = loader.PlayerKey;
            Settings.Instance.SaveProfile();

            _playerKey = loader.PlayerKey;
        }
    }

    private static string GetAdPostfix()
    {
        return string.Empty;
    }
    
    /// <summary>
    /// A second instance destroys itself at once, so only the first one keeps the static reference
    /// and survives scene loads.
    /// </summary>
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
    }

    void OnDisable()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
