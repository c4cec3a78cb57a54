/*
 * Screen asking for the current week's car: it repaints the buy slot and offer on each push and
 * closes itself once that car is bought.
 */
using UnityEngine;

public class FettyChampNeedCarScreen : IScreen
{

    [SerializeField]
    private CarBuyNotInStore carNotInStore;
    

    [SerializeField]
    private GameObject carOfferRoot;

    void Awake()
    {
        carNotInStore.onBuyCar += CarNotInStore_onBuyCar;
    }

    private void CarNotInStore_onBuyCar(string carID)
    {
        ScreenController.instance.PopScreen();
    }

    public override void OnPush()
    {
        base.OnPush();
        Repaint();
    }

    private void Repaint()
    {
        bool hasCar = Settings.Instance.HasCar(Championship.fettyChampSettings.currentWeekCar.id);
        // The offer root shows only while the current week car is not owned.
        carOfferRoot.SetActive(!hasCar);
        carNotInStore.Repaint(Championship.fettyChampSettings.currentWeekCar.id);
    }
}
