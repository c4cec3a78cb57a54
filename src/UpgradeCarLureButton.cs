/*
 * Shows a countdown button while an upgrade lure offer is running and the enclosing screen's name
 * is in allowedScreens. While enabled, it rechecks on every screen stack change and on each lure
 * update from OfferManager. On screens listed in screensForShowPopup, the popup opens by itself if
 * the running lure has not been shown yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpgradeCarLureButton : MonoBehaviour
{
    public UIButton button;
    public TimerContainer timer;

    /// <summary>
    /// One delegate instance is kept so OnDisable removes the same object that OnEnable added.
    /// </summary>
    EventDelegate dlg;

    public List<string> allowedScreens = new List<string>();
    public List<string> screensForShowPopup = new List<string>();

    void Awake()
    {
        // Hidden until CheckOffer finds a running lure.
        button.gameObject.SetActive(false);
        button.onClick.Add(new EventDelegate(ShowPopup));
        dlg = new EventDelegate(CheckOffer);
    }

    void OnEnable()
    {
        ScreenController.instance.onScreenStackChanged.Add(dlg);

        if (OfferManager.instance)
            OfferManager.instance.offerUpgradeCarLure.OnUpdateOfferLure += OnUpdateOfferLure;
    }
    void OnDisable()
    {
        ScreenController.instance.onScreenStackChanged.Remove(dlg);

        if (OfferManager.instance)
            OfferManager.instance.offerUpgradeCarLure.OnUpdateOfferLure -= OnUpdateOfferLure;
    }

    void OnUpdateOfferLure(OfferUpgradeCarLure lure)
    {
        CheckOffer();
    }

    void CheckOffer()
    {
        IScreen screen = transform.GetComponentInParent<IScreen>();
        if (screen == null || !allowedScreens.Contains(screen.name))
        {
            button.gameObject.SetActive(false);
            return;
        }

        if (OfferManager.instance == null || OfferManager.instance.offerUpgradeCarLure == null)
        {
            button.gameObject.SetActive(false);
            return;
        }

        OfferUpgradeCarLure lure = OfferManager.instance.offerUpgradeCarLure.GetRunningLure();

        button.gameObject.SetActive(lure != null);
        if (lure != null)
        {
            // EndDate is read as ticks and compared with unbiased UTC now on each timer tick.
            DateTime endDate = new DateTime(lure.GetOfferData().EndDate);
            timer.StartTimer(() => {
                DateTime now = UnbiasedTime.Instance.Now().ToUniversalTime();
                var timeSpan = endDate.Subtract(now);
                double ts = timeSpan.TotalSeconds;

                // When the remaining time reaches zero or less, the timer stops and the button
                // hides. That tick returns the non-positive count.
                if (ts <= 0)
                {
                    timer.StopAllCoroutines();
                    button.gameObject.SetActive(false);
                }

                return (int)ts;
            }, false);

            // The popup's OnPush sets wasShowed on the running lure, so the automatic opening
            // happens once per lure.
            if (screensForShowPopup.Contains(screen.name) && !lure.wasShowed)
                ShowPopup();
        }
    }

    void ShowPopup()
    {
        ScreenController.instance.PushScreen<UpgradeCarLurePopup>(true, true);
    }
}
