/*
 * Controls a button that opens the giftgaming popup only while a sponsor is available. Populate
 * stores the gift and close callbacks, hides the button and, when enabled, asks GiftGamingManager
 * for availability; the answer shows the button if it is positive and the button is still enabled.
 * Enabling the component schedules a repeat of Populate once 20 seconds have passed since the last
 * answer, and clicking hides the button after opening the popup.
 */
using System;
using System.Collections;
using UnityEngine;

public class GiftGamingShowButton : MonoBehaviour
{
    public const float RepopulateDelaySeconds = 20;
    public UIButton buttonShowGift;

    private Coroutine _repupulateCoroutine;
    private Action _getGift;
    private Action _popupClose;
    private bool _isEnable;
    /// <summary>
    /// MinValue makes the first repopulate after enabling run without waiting.
    /// </summary>
    private DateTime _lastPopulateTime = DateTime.MinValue;

    private void Start()
    {
        buttonShowGift.onClick.Add(ShowGift());
    }

    public void Populate(bool isEnable, Action getGift, Action popupClose)
    {
        _isEnable = isEnable;
        // Stopping a pending repopulate here keeps an earlier scheduled call from overwriting
        // these new arguments.
        if (_repupulateCoroutine != null)
        {
            StopCoroutine(_repupulateCoroutine);
        }

        _getGift = getGift;
        _popupClose = popupClose;

        HideButton();
        if (isEnable)
        {
            GiftGamingManager.CheckSponsorAvailable(SponsorAvailableOnResult, Screen.width, Screen.height);
        }
    }

    private void SponsorAvailableOnResult(bool result)
    {
        // The time of the answer, not of the request, sets the next repopulate delay.
        _lastPopulateTime = DateTime.Now;
        if (result && _isEnable)
        {
            if (_repupulateCoroutine != null)
            {
                StopCoroutine(_repupulateCoroutine);
            }

            ShowButton();
        }
    }
    
    void OnEnable()
    {
        _repupulateCoroutine = StartCoroutine(RepopulateWithDelayAsync(RepopulateDelaySeconds));
    }

    private IEnumerator RepopulateWithDelayAsync(float delaySeconds)
    {
        // Example: an answer 5 seconds ago with a 20 second delay gives 15 seconds to wait; an
        // answer over 20 seconds ago gives a negative value and no wait.
        double delay = (_lastPopulateTime + TimeSpan.FromSeconds(delaySeconds) - DateTime.Now).TotalSeconds;
        if (delay > 0)
        {
            yield return new WaitForSeconds((float) delay);
        }

        Populate(_isEnable, _getGift, _popupClose);
    }

    private void HideButton()
    {
        buttonShowGift.SetActiveSafe(false);
    }

    private void ShowButton()
    {
        buttonShowGift.SetActiveSafe(true);
    }

    private EventDelegate ShowGift()
    {
        return new EventDelegate(() =>
        {
            GiftGamingManager.ShowGetGiftPopup(_getGift, _popupClose);

            HideButton();
        });
    }
}
