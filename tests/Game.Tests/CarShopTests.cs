/*
 * Runs the car shop as the garage uses it: the car table behind InfoCarData, the bank and its
 * pack, buying a car with cash or gold through CarBuyNotInStore, and an upgrade part's price and
 * its effect on CarX. The constructor gives each test a new temporary folder, drops any settings,
 * clears cached car visuals and shop listeners, and makes the InfoCarData object, so the profile
 * starts empty. Screens are built inactive, wired, then activated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CarX;
using UnityEngine;
using Xunit;
using static ScenePart;

public class CarShopTests : IDisposable
{
    readonly List<GameObject> made = new List<GameObject>();

    public CarShopTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        CarVisualSettings.CleanupSettingsCache();
        // The loading screen touches the shop first, which registers the store's currencies and packs.
        ShopDescription.ClearListeners();
        GameObject data = Make("InfoCarData");
        data.AddComponent<CarThumbnails>();
        data.AddComponent<InfoCarData>();
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        // Settings made during the test are dropped, so the next test loads a new profile from its
        // own folder.
        UnityEngine.Object.DestroyImmediate(Settings.Instance.gameObject);
    }

    GameObject Make(string name, bool active = true, GameObject parent = null)
    {
        var go = new GameObject(name);
        // An object made inactive can have its components and fields set before SetActive(true)
        // lets them start.
        go.SetActive(active);
        if (parent != null)
            go.transform.parent = parent.transform;
        else
            made.Add(go);
        return go;
    }

    T Child<T>(GameObject parent) where T : Component
    {
        // The child object is named after its component type.
        return Make(typeof(T).Name, true, parent).AddComponent<T>();
    }

    // The garage's screen controller with the bank and its lack-of-money popup, whose pack sells
    // pack_common_small.
    ScreenController Screens()
    {
        GameObject bankPrefab = Make("Bank", false);
        var bank = bankPrefab.AddComponent<BankScreen>();
        bank.commonRoot = Make("common", true, bankPrefab);
        bank.premiumRoot = Make("premium", true, bankPrefab);
        bank.commonTab = Child<UIButton>(bankPrefab);
        bank.premiumTab = Child<UIButton>(bankPrefab);
        bank.closeButton = Child<UIButton>(bankPrefab);
        var product = Child<ShopProduct>(bankPrefab);
        product.productMarketId = "pack_common_small";
        product.common = 20000;
        bank.uiPacks.Add(new BankScreen.UiPack { product = product, button = Child<UIButton>(bankPrefab), price = Child<UILabel>(bankPrefab), amount = Child<UILabel>(bankPrefab) });
        GameObject popupPrefab = Make("GoToBank", false);
        popupPrefab.AddComponent<GoToBank>();

        GameObject go = Make("GarageUI", false);
        var screens = go.AddComponent<ScreenController>();
        // Both lists are filled in the same order, Bank then GoToBank.
        screens.linked_prefabs_screens.AddRange(new[] { bankPrefab, popupPrefab });
        screens.screensByName.AddRange(new[] { "Bank", "GoToBank" });
        go.SetActive(true);
        return screens;
    }

    [Fact]
    public void TheCarTableLoadsThroughInfoCarData()
    {
        InfoCarData.CarInfo muscle = InfoCarData.instance.CarInfoByName("muscle");
        // The muscle car costs 40000 cash or 150 gold and is a Chapter2 car, shown as class B.
        Assert.Equal(40000, muscle.priceCommon);
        Assert.Equal(150, muscle.pricePremium);
        Assert.Equal(InfoCarData.CarClass.Chapter2, InfoCarData.CarClassByName("muscle"));
        Assert.Equal("B", InfoCarData.CarClassToClassName(muscle.carClass));
        Assert.Equal(InfoCarData.CarModification.Race, InfoCarData.instance.CarInfoByName("hyper").carMod);

        // An unknown name gives no row and class Last.
        Assert.Null(InfoCarData.instance.CarInfoByName("nope"));
        Assert.Equal(InfoCarData.CarClass.Last, InfoCarData.CarClassByName("nope"));
        Assert.False(InfoCarData.IsLocked("hatch"));
        Assert.True(InfoCarData.IsLocked("hyper"));
    }

    [Fact]
    public void APackBoughtForRealMoneyInTheBankStaysUnpaid()
    {
        ScreenController screens = Screens();
        screens.ShowBank(ScreenController.Transition2Bank.ShopCommon, Money.Type.Common);
        var bank = (BankScreen)screens.current;
        Assert.True(bank.commonRoot.activeSelf);

        Press(bank.uiPacks[0].button);

        // After the press, the pack's balance, the fund and the car list are all still empty.
        Assert.Equal(0, bank.uiPacks[0].product.GetItem().GetBalance());
        Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
        Assert.Empty(Settings.Instance.profile.Cars);
    }

    [Fact]
    public void ACarBoughtWithCashCostsItsPriceOnceAndARaceCarWithoutGoldOpensTheBank()
    {
        ScreenController screens = Screens();
        // 50000 cash against the 40000 price leaves the 10000 checked after the purchase.
        Money.AddIt(new Money(50000, 0));
        GameObject go = Make("CarBuy", false);
        var buy = go.AddComponent<CarBuyNotInStore>();
        var cash = Child<UIButton>(go);
        var gold = Child<UIButton>(go);
        var cashText = Child<UILabel>(go);
        Wire(buy, "cashBtn", cash);
        Wire(buy, "goldBtn", gold);
        Wire(buy, "cashTxt", cashText);
        Wire(buy, "goldTxt", Child<UILabel>(go));
        Wire(buy, "carTexture", Child<CarTexture>(go));
        go.SetActive(true);
        buy.Repaint("muscle");
        // Repaint shows the price with a dollar sign and thousands separators.
        Assert.Equal("$ 40,000", cashText.text);

        Press(cash);

        NetworkModel.Car car = Settings.Instance.GetMyCar("muscle");
        // A car bought with cash is a street car with paint 6 and a maximum upgrade count of 5.
        // Its price is taken once.
        Assert.False(car.Upgrades.RaceMod);
        Assert.Equal(6, car.PaintId);
        Assert.Equal(5, new UpgradeData2.UpgradeList(car.Upgrades).maxUpgradeCount);
        Assert.Equal(new Money(10000, 0), Settings.Instance.fund);
        Assert.False(cash.gameObject.activeSelf);

        // With no gold the race car is not bought: the car stays street and cash is untouched. The
        // GoToBank popup opens with the bank set to premium money.
        Press(gold);

        Assert.False(Settings.Instance.GetMyCar("muscle").Upgrades.RaceMod);
        Assert.Single(Settings.Instance.profile.Cars);
        Assert.Equal(new Money(10000, 0), Settings.Instance.fund);
        Assert.IsType<GoToBank>(screens.current);
        Assert.Equal(Money.Type.Premium, screens.GetScreen<BankScreen>().moneyType);
    }

    [Fact]
    public void AnOwnedStreetCarBoughtAsRaceCarWithGoldHidesTheGoldButton()
    {
        Settings.Instance.AddCar("muscle", 6, UpgradeData2.UpgradeGrade.Nothing);
        Money.AddIt(new Money(0, 1000));
        GameObject go = Make("CarBuy", false);
        var buy = go.AddComponent<CarBuyNotInStore>();
        var gold = Child<UIButton>(go);
        // This setting lets a car already owned as a street car be offered again as a race car.
        Wire(buy, "needBuyBothCarType", true);
        Wire(buy, "cashBtn", Child<UIButton>(go));
        Wire(buy, "goldBtn", gold);
        Wire(buy, "cashTxt", Child<UILabel>(go));
        Wire(buy, "goldTxt", Child<UILabel>(go));
        Wire(buy, "carTexture", Child<CarTexture>(go));
        go.SetActive(true);
        buy.Repaint("muscle");
        Assert.True(gold.gameObject.activeSelf);

        Press(gold);

        // The race version is set on the car already owned instead of adding a second car, and the
        // gold button hides.
        Assert.True(Settings.Instance.GetMyCar("muscle").Upgrades.RaceMod);
        Assert.Single(Settings.Instance.profile.Cars);
        Assert.False(gold.gameObject.activeSelf);
    }

    [Fact]
    public void AnUpgradePartCostsWhatTheTablesSayAndRaisesTheCarXFigures()
    {
        Settings.Instance.AddCar("muscle", 6, UpgradeData2.UpgradeGrade.Nothing);
        Settings.Instance.profile.CurrentCar = "muscle";
        var screen = Make("Upgrade", false).AddComponent<UpgradeScreen>();
        screen.upgradeCategorySelector = Child<UpgradeCategorySelector>(screen.gameObject);
        screen.upgradeCategorySelector.savePosition = false;
        screen.upgradeCategorySelector.categories.AddRange(new[] { UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeCategory.Induction });
        screen.carUpgradeSlots = Child<CarUpgradeSlots>(screen.gameObject);

        // A Street part of a class B car: the grade's 2000 times the class's price factor 2.
        screen.carUpgradeSlots.upgradeList.SetUpgrade(UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Street, 0);
        Assert.Equal(new Money(4000, 0), screen.GetCurrentUpgradesCost());
        // Induction parts wait for the turbo system: 5000 times 2.
        screen.upgradeCategorySelector.currentCategory = UpgradeData2.UpgradeCategory.Induction;
        Assert.Equal(new Money(10000, 0), screen.GetCurrentUpgradesCost());

        // The fitted part, as the race reads it from the profile.
        NetworkModel.Car car = Settings.Instance.currentCar;
        // The part is fitted by rewriting the profile car's upgrades, which CarUpgradeData is
        // given below.
        var fitted = new UpgradeData2.UpgradeList(car.Upgrades);
        fitted.SetUpgrade(UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Street, 0);
        car.Upgrades = fitted.ToNetworkModel();
        GameObject racer = Make("muscle");
        racer.AddComponent<Rigidbody>();
        var carX = racer.AddComponent<CARXCar>();
        CarDesc stock;
        // Stock figures are read before the upgrades are applied, so the change can be measured.
        carX.GetCarDesc(out stock);
        float torque = stock.engine.maxTorque, mass = stock.weight.mass;
        var upgradeData = racer.AddComponent<CarUpgradeData>();
        upgradeData.upgrades = new UpgradeData2.UpgradeList(car.Upgrades);
        // ApplyPlayer puts the upgrades on the CarX car. A Street engine part raises max torque by
        // 3 percent, so 400 would become 412, and adds 75 to the mass.
        upgradeData.ApplyPlayer();

        CarDesc raced;
        carX.GetCarDesc(out raced);
        Assert.Equal(torque * 1.03f, raced.engine.maxTorque, 0.01f);
        Assert.Equal(mass + 75f, raced.weight.mass, 0.01f);
        // With only an engine part fitted, nitroCount stays 0.
        Assert.Equal(0, upgradeData.nitroCount);
    }
}
