/*
 * Tests the store, bank, advert and dialog screens by building their prototypes as objects under
 * an inactive holder and linking them into a screen controller. Each test builds its prototypes,
 * pushes or shows a screen, presses buttons with ScenePart.Press and then checks the screen stack,
 * the labels and the profile's fund. The constructor and Dispose reset static and shared state:
 * the data folder, the Settings object, the store currencies and Money.BeforePurchase. That way
 * each test starts with no money and no leftover objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static ScenePart;

public class ScreenTests : IDisposable
{
    // Screen prototypes sit under an inactive holder, as prefabs do: they wake only when copied.
    readonly GameObject prefabs = new GameObject("ScreenTestsPrefabs");
    ScreenController controller;

    public ScreenTests()
    {
        // Each test instance sets GAME_DATA_DIR to a new empty temporary folder.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        prefabs.SetActive(false);
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
    }

    public void Dispose()
    {
        // Only tests that call Controller set this field; the advert tests never do, so it can be
        // null here.
        if (controller)
            UnityEngine.Object.DestroyImmediate(controller.gameObject);
        UnityEngine.Object.DestroyImmediate(prefabs);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        // This static flag outlives the test objects, so it is reset for the next test.
        Money.BeforePurchase = false;
    }

    /// <summary>
    /// The component is added after parenting, so it is created under the inactive holder.
    /// </summary>
    T Prefab<T>(string name) where T : IScreen
    {
        var go = new GameObject(name);
        go.transform.parent = prefabs.transform;
        return go.AddComponent<T>();
    }

    // The screen controller with its prototypes linked as in the inspector; screens are made when first asked for.
    ScreenController Controller(params IScreen[] screens)
    {
        // The holder starts inactive so ScenePart.Controller can set the controller's fields
        // before activating it; storing the result lets Dispose destroy it.
        var go = new GameObject("ScreenTestsUI");
        go.SetActive(false);
        return controller = ScenePart.Controller(go, screens.Select(s => s.gameObject));
    }

    BankScreen Bank()
    {
        // One common pack is priced 4.99 and gives 50000 common money; the label is expected to
        // read "4.99$".
        var bank = Prefab<BankScreen>("Bank");
        bank.commonRoot = new GameObject("common");
        bank.commonRoot.transform.parent = bank.transform;
        bank.premiumRoot = new GameObject("premium");
        bank.premiumRoot.transform.parent = bank.transform;
        bank.commonTab = Child<UIButton>(bank, "commonTab");
        bank.premiumTab = Child<UIButton>(bank, "premiumTab");
        bank.closeButton = Child<UIButton>(bank, "close");
        var pack = new BankScreen.UiPack();
        pack.button = Child<UIButton>(bank.commonRoot.transform, "buy");
        pack.product = pack.button.gameObject.AddComponent<ShopProduct>();
        pack.product.productMarketId = "pack_common_small";
        pack.product.defaultPrice = 4.99f;
        pack.product.common = 50000;
        pack.price = Child<UILabel>(pack.button, "price");
        pack.amount = Child<UILabel>(pack.button, "amount");
        bank.uiPacks.Add(pack);
        return bank;
    }

    // The black market with its reward and bank screens; each crate of either pool holds the given reward.
    BlackMarketScreen BlackMarket(Reward reward)
    {
        var market = Prefab<BlackMarketScreen>("black_market");
        market.packs = market.gameObject.AddComponent<BlackMarketPacks>();
        // Money takes common then premium: the first test spends Money(1000, 0) from 2500 and is
        // left with 1500 common.
        market.packs.ironX1 = new BlackMarketPack { price = new Money(500, 0), count = 1 };
        market.packs.ironX10 = new BlackMarketPack { price = new Money(1000, 0), count = 10 };
        market.packs.platinumX1 = new BlackMarketPack { price = new Money(0, 20), count = 1 };
        market.packs.platinumX10 = new BlackMarketPack { price = new Money(0, 150), count = 10 };
        market.ironRewards = Child<BlackMarketRewards>(market, "ironRewards");
        market.ironRewards.rewards = new List<Reward> { reward };
        market.platinumRewards = Child<BlackMarketRewards>(market, "platinumRewards");
        market.platinumRewards.rewards = new List<Reward> { reward };
        // Each UI pack is assigned to its market field and to the array at once, so the loop below
        // fills all four.
        BlackMarketScreen.UiPack[] packs = { market.ironX1 = new BlackMarketScreen.UiPack(), market.ironX10 = new BlackMarketScreen.UiPack(),
            market.platinumX1 = new BlackMarketScreen.UiPack(), market.platinumX10 = new BlackMarketScreen.UiPack() };
        foreach (var pack in packs)
        {
            pack.button = Child<UIButton>(market, "crate");
            pack.price = Child<UILabel>(pack.button, "price");
            pack.freeRoot = new GameObject("free");
            pack.freeRoot.transform.parent = pack.button.transform;
        }
        market.ironTimer = Child<TimerContainer>(market, "ironTimer");
        market.ironTimer.label = Child<UILabel>(market.ironTimer, "time");
        market.platinumTimer = Child<TimerContainer>(market, "platinumTimer");
        market.platinumTimer.label = Child<UILabel>(market.platinumTimer, "time");

        var rewards = Prefab<BlackMarketRewardScreen>("black_market_reward");
        rewards.grid = Child<UIGrid>(rewards, "grid");
        rewards.okButton = Child<UIButton>(rewards, "ok");
        rewards.prototype = Child<UndegroundPrizeBox>(rewards, "box");
        // The box prototype is inactive; the reward grid is checked for one child per crate.
        rewards.prototype.gameObject.SetActive(false);
        rewards.prototype.animator = rewards.prototype.gameObject.AddComponent<Animator>();
        rewards.prototype.moneyLabel = Child<UILabel>(rewards.prototype, "money");
        rewards.prototype.premiumLabel = Child<UILabel>(rewards.prototype, "premium");

        // The GoToBank popup is linked so a crate the player cannot pay for has a screen to open.
        Controller(market, rewards, Bank(), Prefab<GoToBank>("LackOfMoneyPopup"));
        return controller.PushScreen<BlackMarketScreen>();
    }

    [Fact]
    public void APaidCrateSpendsItsPriceOnceAndPutsItsRewardsInTheProfile()
    {
        BlackMarketScreen market = BlackMarket(new Reward(Reward.Type.Premium) { premium = 3 });
        // The player starts with 2500 common money.
        Money.AddIt(new Money(2500, 0));

        Press(market.ironX10.button);

        // 2500 minus the 1000 price of ten iron crates leaves 1500.
        Assert.Equal(1500, Settings.Instance.fund.common);
        // Ten crates each give 3 premium, so premium is 30.
        Assert.Equal(30, Settings.Instance.fund.premium);
        var shown = Assert.IsType<BlackMarketRewardScreen>(controller.current);
        Assert.Equal(10, shown.grid.transform.childCount);
        Assert.Equal("3", shown.grid.transform.GetChild(0).GetComponent<UndegroundPrizeBox>().premiumLabel.text);
    }

    [Fact]
    public void TheFreeCrateRestartsItsTimerAndThenCostsWhatThePlayerLacks()
    {
        BlackMarketScreen market = BlackMarket(new Reward(Reward.Type.Money) { money = 100 });
        // An active free root means the free iron crate is on offer when the market opens.
        Assert.True(market.ironX1.freeRoot.activeSelf);

        Press(market.ironX1.button);
        // The free crate costs nothing, so the fund is just its 100 reward.
        Assert.Equal(100, Settings.Instance.fund.common);
        // The next free crate is due one ironFreePeriod after the press.
        Assert.Equal(Notifications.GetGlobalTime() + market.ironFreePeriod, Settings.Instance.profile.ProgressEvents.Blackmarket.IronDoneTime);
        Assert.False(market.ironX1.freeRoot.activeSelf);
        Assert.Equal("$ 500", market.ironX1.price.text);

        // Popping the reward screen returns to the market; the second press must now pay 500 with
        // only 100 in the fund.
        controller.PopScreen();
        Press(market.ironX1.button);
        Assert.IsType<GoToBank>(controller.current);
        Assert.Equal("BlackMarketCrate", BankScreen.Transition);
        Assert.Equal(Money.Type.Common, controller.GetScreen<BankScreen>().moneyType);
        // The market stays active under the popup, and the fund is left unchanged at 100.
        Assert.True(market.gameObject.activeSelf);
        Assert.Equal(100, Settings.Instance.fund.common);
    }

    [Fact]
    public void TheBankShowsItsPacksAndABuyStaysUnpaid()
    {
        BankScreen proto = Bank();
        Controller(proto);
        // Asking for common money should open the common tab, as the next two asserts check.
        controller.ShowBank(ScreenController.Transition2Bank.RefillGas, Money.Type.Common);
        var bank = Assert.IsType<BankScreen>(controller.current);
        BankScreen.UiPack pack = bank.uiPacks[0];
        Assert.True(bank.commonRoot.activeSelf);
        Assert.False(bank.premiumRoot.activeSelf);
        Assert.Equal("4.99$", pack.price.text);
        int succeeded = 0;
        ShopDescription.OnPurchaseSucceeded += item => succeeded++;

        Press(pack.button);

        // Pressing buy raises no success event, adds no item balance and adds no money.
        Assert.Equal(0, succeeded);
        Assert.Equal(0, pack.product.GetItem().GetBalance());
        Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
        ShopDescription.ClearListeners();
        // Switching tabs turns the premium root on and the common root off.
        Press(bank.premiumTab);
        Assert.True(bank.premiumRoot.activeSelf);
        Assert.False(bank.commonRoot.activeSelf);
    }

    [Fact]
    public void WithNoVideoReadyTheRewardFollowsOnlyWhetherAFullViewIsRequired()
    {
        var answers = new List<bool>();
        // The first call requires a full view and the second does not; answers are collected in
        // call order.
        RewardedVideoManager.Show(answers.Add, requireFullAds: true);
        RewardedVideoManager.Show(answers.Add);
        // The answers are checked only after three frames have run.
        Frames.Run(3);

        // With no video ready, a required full view gives false and the default gives true.
        Assert.Equal(new[] { false, true }, answers);
    }

    [Fact]
    public void TheBannerFallsBackToAudienceNetworkAndShowsNothing()
    {
        var adMob = new List<bool>();
        var audience = new List<bool>();
        Action<bool> onAdMob = adMob.Add, onAudience = audience.Add;
        AdMobManager.onShow += onAdMob;
        AudienceNetworkBanner.onShow += onAudience;
        // The handlers are static events, so finally hides the banner and unsubscribes even when
        // an assert fails.
        try
        {
            AdBannerManager.Show();
            Frames.Run(3);

            Assert.Equal(new[] { false }, adMob);
            Assert.Equal(new[] { false }, audience);
            // After the fallback, no objects with either banner's name are left in the scene.
            Assert.Null(GameObject.Find("AdMobManager"));
            Assert.Null(GameObject.Find("AudienceNetworkBanner"));
        }
        finally
        {
            AdBannerManager.Hide();
            AdMobManager.onShow -= onAdMob;
            AudienceNetworkBanner.onShow -= onAudience;
        }
    }

    [Fact]
    public void TheCongratDialogPopsUpOverTheScreenAndClosesBeforeItsCallback()
    {
        var proto = Prefab<CongratDialog>("x2rate_Popup");
        proto.titleLabel = Child<UILabel>(proto, "title");
        // The title set on the prototype acts as the default that ShowDialog keeps when it is
        // given no title.
        proto.titleLabel.text = "CONGRATULATIONS";
        proto.messageLabel = Child<UILabel>(proto, "message");
        proto.okButton = Child<UIButton>(proto, "ok");
        // A bare IScreen named GarageScreen stands as the screen the dialog opens over.
        Controller(proto, Prefab<IScreen>("GarageScreen"));
        IScreen garage = controller.PushScreen("GarageScreen");
        var heard = new List<string>();

        // The callback records the current screen name, which shows whether the dialog had already
        // closed when it ran.
        CongratDialog.ShowDialog("Double money!", () => heard.Add(controller.currentScreen));
        var dialog = Assert.IsType<CongratDialog>(controller.current);
        Assert.Equal("CONGRATULATIONS", dialog.titleLabel.text);
        Assert.Equal("Double money!", dialog.messageLabel.text);
        // The garage stays visible under the dialog but stops taking input.
        Assert.True(garage.gameObject.activeSelf);
        Assert.False(garage.input.inputAccept);

        Press(dialog.okButton);
        // The callback saw GarageScreen, so the dialog was closed before the callback ran.
        Assert.Equal(new[] { "GarageScreen" }, heard);
        Assert.False(dialog.gameObject.activeSelf);
        Assert.True(garage.input.inputAccept);

        // A second dialog reuses the same instance, takes the given title and accepts a null
        // callback.
        CongratDialog.ShowDialog("Saved game is older", null, "ATTENTION!");
        Assert.Same(dialog, controller.current);
        Assert.Equal("ATTENTION!", dialog.titleLabel.text);
    }
}
