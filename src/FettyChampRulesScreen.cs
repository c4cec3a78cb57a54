/*
 * Rules screen for the Fetty championship. It fills the description with the current week car's
 * name, shows buy, select or a selected marker, and shows the main prize car. Selecting, either
 * directly or after a successful buy, makes the week car the profile's current car. Inside a
 * tournament, it also prepares opponents again and returns to the underground screen before
 * repainting.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class FettyChampRulesScreen : IScreen
{
    [SerializeField]
    private UILabel descriptionLabel;

    [SerializeField]
    private GameObject hasCarRoot;

    [SerializeField]
    private UIButton selectBtn;

    [SerializeField]
    private UIButton buyBtn;

    [SerializeField]
    private CarTexture carTextureMainPrize;



    private string descriptionTextCached;

    void Awake()
    {
        // The template with the %car% marker is kept, since each repaint overwrites the label and
        // would otherwise lose the marker.
        descriptionTextCached = descriptionLabel.text;
        selectBtn.AddOnClick(new EventDelegate(onSelectClick));
        buyBtn.AddOnClick(new EventDelegate(ByuOffer));
    }

    private void onSelectClick()
    {
        UpdateUnderground();

        Repaint();
    }

    private void ByuOffer()
    {
        FettyChampOfferManager.BuyCurrentWeekOffer(onBuyResult);
    }

    private void onBuyResult(bool success)
    {
        if (success)
        {
            onSelectClick();
        }
    }

    /// <summary>
    /// The current car is set before any check, so it changes even outside a tournament. Returns
    /// true only when it popped back to an underground screen and repainted it.
    /// </summary>
    private bool UpdateUnderground()
    {
        Settings.Instance.profile.CurrentCar = Championship.fettyChampSettings.currentWeekCar.id;
        if (!Tournament.current)
        {
            return false;
        }
        // Opponents are prepared again after the car switch.
        Tournament.PrepareOpponents(Tournament.current, true);
        if (ScreenController.instance.ScreenInStack<UndergroundScreen>())
        {
            ScreenController.instance.PopScreenTo<UndergroundScreen>();
            // After PopScreenTo, the current screen is taken to be the underground screen.
            var screen = ScreenController.instance.current as UndergroundScreen;
            screen.Repaint();
            return true;
        }
        return false;
    }

    public override void OnPush()
    {
        base.OnPush();

        Repaint();
    }

    private void Repaint()
    {
        var carID = Championship.fettyChampSettings.currentWeekCar.id;
        var carName = InfoCarData.instance.CarInfoByName(carID).fullName;
        descriptionLabel.text = descriptionTextCached.Replace("%car%", carName);
        
        bool hasCar = Settings.Instance.HasCar(carID);
        // Three states: not owned shows buy, owned but not current shows select, and owned and
        // current shows hasCarRoot.
        bool selected = hasCar && Settings.Instance.profile.CurrentCar == carID;

        hasCarRoot.SetActive(selected);
        
        selectBtn.gameObject.SetActive(hasCar && !selected);
        buyBtn.gameObject.SetActive(!hasCar);
        
        // The main prize is the prize whose RankInPercent is 1, shown in its Street modification.
        SetMainPrize(Championship.Instance.Status.Prizes.Find(p => p.RankInPercent == 1));

    }

    private void SetMainPrize(ChampionshipPrize mainPrize)
    {
        if (mainPrize == null)
            return;
        var car = mainPrize.Car;
        carTextureMainPrize.FillAllCarInfoById(car, InfoCarData.CarModification.Street);
    }
}
