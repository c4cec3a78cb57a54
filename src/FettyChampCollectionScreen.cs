/*
 * Shows the four weekly Fetty cars as buy slots and switches between a collect-all offer and its
 * replacement object. Slots are filled on enable; a purchase in any slot refreshes only the offer
 * switch.
 */
using System.Collections.Generic;
using UnityEngine;

public class FettyChampCollectionScreen : IScreen
{
    [SerializeField]
    private List<CarBuyNotInStore> cars;

    [SerializeField]
    private GameObject collectAllOfferRoot;

    [SerializeField]
    private GameObject insteadOfferGO;

    void Awake()
    {
        for (int i = 0; i < cars.Count; ++i)
        {
            cars[i].onBuyCar += Item_onBuyCar;
        }
    }

    private void Item_onBuyCar(string carId)
    {
        RepaintOfferButton();
    }

    void OnEnable()
    {
        Repaint();
    }

    private void Repaint()
    {
        if (!Championship.isFettyChamp)
            return;
        for (int i = 0; i < cars.Count; ++i)
        {
            var carNotInStore = cars[i];
            // Slot i maps to week car i, so the cars list must not exceed the four week cars.
            var weekCar = Championship.fettyChampSettings.weekCars[i];
            carNotInStore.Repaint(weekCar.id);
        }

        RepaintOfferButton();
    }

    private void RepaintOfferButton()
    {
        int hasCarCount = 0;
        for (int i = 0; i < cars.Count; ++i)
        {
            if (cars[i].HasRaceCar)
                hasCarCount++;
        }
        // The collect offer stays while fewer than two race cars are owned: with one owned it
        // shows, and with two or more insteadOfferGO shows.
        bool show = hasCarCount < 2;
        collectAllOfferRoot.SetActive(show);
        insteadOfferGO.SetActive(!show);
    }
}
