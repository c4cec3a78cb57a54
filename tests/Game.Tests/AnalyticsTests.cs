using System;
using System.IO;
using com.selsario.analytics;
using UnityEngine;
using Xunit;

public class AnalyticsTests : IDisposable
{
    readonly GameObject analytics = new GameObject("AnalyticsTests");
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public AnalyticsTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        DropSettings();
        ShopDescription.ClearObsoleteCurrencies();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        UnityEngine.Object.DestroyImmediate(analytics);
        DropSettings();
    }

    static void DropSettings()
    {
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    [Fact]
    public void ASpendOnANewProfileIsKeptWithTheProfilesUidSavedAndHandedToFlurry()
    {
        analytics.AddComponent<JAnalytics>();
        analytics.AddComponent<FlurryBridge>();
        Frames.Step();
        Assert.Null(Settings.Instance.profile.Analytics.LastAction);
        Money.AddIt(new Money(2500, 0));

        Assert.True(new Money(500, 0).SpendIt(Money.SpendType.Upgrade));
        Settings.Instance.SaveProfile();

        UserAction kept = Settings.Instance.profile.Analytics.LastAction;
        Assert.Equal((int)GameEvents.Event.SpendCash, kept.Action);
        string uid = Settings.Instance.profile.Version.StrId;
        Assert.False(string.IsNullOrEmpty(uid));
        Assert.Equal(uid, kept.Uid);
        Assert.NotEmpty(Settings.Instance.profile.Version.OnlineUid);
        Assert.Contains("com.selsario.flurry.Proxy.LogEvent(SpendCash, [Group, ", log.ToString());
        Assert.Contains("PurchaseType, Upgrade, Real, False]", log.ToString());

        DropSettings();
        Assert.Equal(uid, Settings.Instance.profile.Analytics.LastAction.Uid);
        Assert.Equal(uid, Settings.Instance.profile.Version.StrId);
    }

    [Fact]
    public void AConvertedProfileGetsItsIdsAndNoEmptyLastAction()
    {
        NetworkModel.Profile profile = Settings.ConvertProfile(new NetworkModel.ProfileLegacy());

        Assert.NotEmpty(profile.Version.OnlineUid);
        Assert.False(string.IsNullOrEmpty(profile.Version.StrId));
        Assert.Null(profile.Analytics.LastAction);
    }

    [Fact]
    public void EventsPushedWhileSavingIsOffReachFlurryOnceSavingIsBack()
    {
        analytics.AddComponent<FlurryBridge>();
        Settings.Instance.DisableSaving();

        GameEvents.Push(GameEvents.Event.BuyGas, "Amount", "10");
        Assert.DoesNotContain("LogEvent(BuyGas", log.ToString());
        Settings.EnableSaving();

        Assert.Contains("com.selsario.flurry.Proxy.LogEvent(BuyGas, [Group, " + Settings.Instance.groupStr + ", Amount, 10])", log.ToString());
    }
}
