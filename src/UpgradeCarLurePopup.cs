/*
 * Presents the running upgrade lure offer. It shows the money rewards, the number of race-grade
 * parts, the car thumbnail, a countdown, the real price and the saving. OnPush closes the popup at
 * once when no lure is running. Otherwise it fills the UI and marks the lure as shown. The get
 * button closes the popup only when TryBuyOffer succeeds.
 */
using System;
using System.Linq;
using UnityEngine;

public class UpgradeCarLurePopup : IScreen
{
    public UITexture icon;
    public UILabel dollar;
    public UILabel gold;
    public UILabel upgradeNum;
    public Animator rewardAnimator;

    public UILabelLegacy savingLbl;
    public UILabelLegacy priceRealLbl;
    public TimerContainer timer;

    public UIButton getButton;

    OfferUpgradeCarLure data;

    void Awake()
    {
        getButton.onClick.Add(new EventDelegate(ByuOffer));
    }

    public override void OnPush()
    {
        data = OfferManager.instance.offerUpgradeCarLure.GetRunningLure();
        if (data == null)
        {
            PopMe();
            return;
        }

        // The offer's car is found in the profile by model name, and its model and paint are used
        // below.
        NetworkModel.Car car = Settings.Instance.profile.Cars.Find(a => a.Model == data.GetOfferData().CarName);

        dollar.text = data.addMoney.ToStringCommon(false);
        gold.text = data.addMoney.ToStringPremium(true);

        int upgrade = 0;
        // Race-grade mods are summed over the categories from Engine through Tuning in enum order.
        // For example, two race engine parts and one race tuning part show "x3".
        for(UpgradeData2.UpgradeCategory cat = UpgradeData2.UpgradeCategory.Engine; cat <= UpgradeData2.UpgradeCategory.Tuning; ++cat)
            upgrade += data.modsList.Count(cat, UpgradeData2.UpgradeGrade.Race);
        upgradeNum.text = "x" + upgrade.ToString();
        // Chapter is 3 when there are no race parts and 4 when there is at least one.
        rewardAnimator.SetInteger("Chapter", 3 + Mathf.Clamp(upgrade, 0, 1));

        int pId = data.GetOfferData().PresetId;
        CarVisualSettings cvs = CarVisualSettings.LoadSettingsByCarName(car.Model, true);
        // When the offer's paint preset is missing for this car, the car's own paint is used for
        // the thumbnail.
        if(cvs == null || cvs.GetPresetById(pId) == null)
        {
            pId = car.PaintId;
        }

        icon.gameObject.SetActive(false);
        InfoCarData.instance.carThumbnails.GetThumbnailForCar(car.Model, pId, (Texture res) => {
            icon.mainTexture = res;
            icon.gameObject.SetActive(true);
        });

        DateTime endDate = new DateTime(data.GetOfferData().EndDate);
        timer.StartTimer(() => {
            DateTime now = UnbiasedTime.Instance.Now().ToUniversalTime();
            var timeSpan = endDate.Subtract(now);
            return (int)timeSpan.TotalSeconds;
        }, false);

        string priceString = ShopDescription.GetPriceByItem(data.product.GetItem());
        // If the store gives no price, the product's default price is shown with two decimals and
        // a "$" suffix, such as "4.99$".
        if (priceString == null || priceString.Length == 0)
            priceString = data.product.defaultPrice.ToString("F2") + "$";
        priceRealLbl.text = priceString;

        priceString = data.GetSavingPrice(car.Model);
        // An empty saving text falls back to a fixed "1.00$".
        if (priceString == null || priceString.Length == 0 )
            priceString = "1.00$";
        savingLbl.text = priceString;

        data.wasShowed = true;
    }

    void ByuOffer()
    {
        if (data.TryBuyOffer())
            PopMe();
    }
}
