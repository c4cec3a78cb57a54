/*
 * Popup offering the current week's car for the cash and gold in its settings offer. The purchase
 * goes through FettyChampOfferManager, and the popup closes only after a successful buy.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;


public class FettyChampCarOfferPopup : IScreen
{
    [SerializeField]
    private UILabel cashLabel;

    [SerializeField]
    private UILabel goldLabel;

    [SerializeField, Space(10)]
    private UIButton getButton;

    void Awake()
    {
        getButton.onClick.Add(new EventDelegate(ByuOffer));
    }
    
    private void ByuOffer()
    {
        FettyChampOfferManager.BuyCurrentWeekOffer(onBuyResult);
    }

    private void onBuyResult(bool success)
    {
        // On failure the popup stays open for another try.
        if (success)
        {
            ScreenController.instance.PopScreen();
        }
    }

    public override void OnPush()
    {
        base.OnPush();

        Repaint();
    }

    void Repaint()
    {
        // Values are read at push time, so a week change while the popup is open is not reflected.
        FettyChampSetting.Offer offer = Championship.fettyChampSettings.currentWeekCar.offer;

        cashLabel.text = offer.cash.ToString();
        goldLabel.text = offer.gold.ToString();
    }
}
