/*
 * Offers to apply a stored upgrade set to the car named carName, paid in premium currency only.
 * carName and upgradeData must be set before the screen is pushed, because OnPush looks the car up
 * in the profile by that name. OnPush shows the car's class, its current and target rating, the
 * price and the thumbnail. Upgrade either spends the price and writes the upgrades onto the car,
 * or opens the bank with the price when spending fails.
 */
using UnityEngine;

public class NewCarUpgradePopup : IScreen
{
    public CarClassLabel carClass;

    public CarRaitingLabel currentRaiting;
    public CarRaitingLabel nextUpgradedRaiting;
    public UITexture icon;

    public UILabel goodPrince;

    public UIButton upgradeBtn;
    public UIButton cancelBtn;

    [HideInInspector]
    public string carName;
    [HideInInspector]
    public CarRating.UpgradesLikeBestCarAnswer upgradeData;

    Money price = new Money();

    void Start()
    {
        upgradeBtn.onClick.Add(new EventDelegate(Upgrade));
    }

    public override void OnPush()
    {
        NetworkModel.Car car = Settings.Instance.profile.Cars.Find(a => a.Model == carName);

        carClass.carClass = InfoCarData.CarClassByName(carName);
        currentRaiting.rating = (float)car.Rating;
        nextUpgradedRaiting.rating = (float)upgradeData.raiting;

        price = UpgradeData2.GetPartsInstallPriceFull(upgradeData.list, carName, upgradeData.list.raceMod);
        // The common part of the cost becomes premium at 200 common per premium unit, rounded
        // down, and is then cleared. For example, common 950 adds floor(950 / 2 / 100) = 4
        // premium.
        price.premium += Mathf.Floor((float)price.common / 2 / 100);
        price.common = 0;

        goodPrince.text = price.ToStringPremium(true);

        // The icon stays hidden until the thumbnail callback supplies a texture.
        icon.gameObject.SetActive(false);
        InfoCarData.instance.carThumbnails.GetThumbnailForCar(carName, car.PaintId, (Texture res) => {
            icon.mainTexture = res;
            icon.gameObject.SetActive(true);
        });
    }

    void Upgrade()
    {
        if (price.SpendIt(Money.SpendType.OfferUpgradeCarLikeBestCar))
        {
            NetworkModel.Car car = Settings.Instance.profile.Cars.Find(a => a.Model == carName);
            
            // The stored upgrade list replaces the car's upgrades and its rating is zeroed. After
            // the screen is popped, UpdateRating is given the offer's target rating.
            car.Upgrades = upgradeData.list.ToNetworkModel();
            car.Rating = 0;

            Settings.Instance.profile.CurrentCar = carName;
            Settings.Instance.SaveProfile();
            PopMe();
            Settings.Instance.UpdateRating(car, Settings.TimeType.Basic, (float)upgradeData.raiting, true, 0.02f);
        } else {
            // When spending fails the car is left unchanged, and the bank is opened with this
            // offer's transition and price.
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.OfferUpgradeCarLikeBestCar, price);
        }
    }
}
