/*
 * Checks the analytics path: money spending and game events become UserAction records in the
 * profile, reach Flurry (read here from console output), and are filed by the analytics server
 * while one runs. Each test gets a new temporary data folder through GAME_DATA_DIR, a fresh
 * settings object and a console redirected into log. Dispose undoes all three.
 */
using System;
using System.IO;
using System.Linq;
using com.selsario.analytics;
using GameServers;
using Thrift.Transport;
using UnityEngine;
using Xunit;

public class AnalyticsTests : IDisposable
{
    readonly GameObject analytics = new GameObject("AnalyticsTests");
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public AnalyticsTests()
    {
        // A new folder per test keeps a profile saved by one test from loading in the next.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        DropSettings();
        ShopDescription.ClearObsoleteCurrencies();
        // Set last, so log holds only what the test body writes, and the Flurry checks search only
        // that.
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
        // Only a settings object that exists is destroyed. The next Settings.Instance makes a new
        // one, which in the first test loads the profile saved before.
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
        // The 2500 cash added first lets the 500 upgrade spend below succeed.
        Money.AddIt(new Money(2500, 0));

        Assert.True(new Money(500, 0).SpendIt(Money.SpendType.Upgrade));
        Settings.Instance.SaveProfile();

        UserAction kept = Settings.Instance.profile.Analytics.LastAction;
        Assert.Equal((int)GameEvents.Event.SpendCash, kept.Action);
        string uid = Settings.Instance.profile.Version.StrId;
        Assert.False(string.IsNullOrEmpty(uid));
        Assert.Equal(uid, kept.Uid);
        Assert.NotEmpty(Settings.Instance.profile.Version.OnlineUid);
        // Flurry gets the parameters as one flat name and value list. The group's value varies, so
        // only the text around it is matched.
        Assert.Contains("com.selsario.flurry.Proxy.LogEvent(SpendCash, [Group, ", log.ToString());
        Assert.Contains("PurchaseType, Upgrade, Real, False]", log.ToString());

        // Dropping and reloading settings shows that the last action and its uid were saved to
        // disk.
        DropSettings();
        Assert.Equal(uid, Settings.Instance.profile.Analytics.LastAction.Uid);
        Assert.Equal(uid, Settings.Instance.profile.Version.StrId);
    }

    // The actions the analytics server keeps in a folder; a file still being written is left for later.
    static int[] Received(string folder)
    {
        return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.action").Where(file => new FileInfo(file).Length > 0)
            .Select(file => TMemoryBuffer.DeSerializeCompact<UserAction>(File.ReadAllBytes(file)).Action).ToArray() : new int[0];
    }

    [Fact]
    public void EventsReachTheAnalyticsServerOnceOnlineAndMoneyEventsStayInTheProfileInFullWithoutIt()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        AnalyticsStorage kept = Settings.Instance.profile.Analytics;
        using (new Servers(data))
        {
            analytics.AddComponent<JAnalytics>();
            Frames.Step();
            GameEvents.Push(GameEvents.Event.BuyGas, "Amount", "10");
            // BuyGas is a money event, so it waits in MonetizationAction until the server takes
            // it, and the queue then empties.
            Assert.Single(kept.MonetizationAction);
            ServerTests.Until(() => kept.MonetizationAction.Count == 0);
            Money.AddIt(new Money(2500, 0));
            Assert.True(new Money(500, 0).SpendIt(Money.SpendType.Upgrade));

            string uid = Settings.Instance.profile.Version.StrId;
            string folder = Path.Combine(data, "analytics", uid);
            ServerTests.Until(() => Received(folder).Contains((int)GameEvents.Event.SpendCash));
            Assert.Contains((int)GameEvents.Event.BuyGas, Received(folder));
        }
        // A new JAnalytics is made after the servers are gone. The wait lasts until it sees the
        // network as unreachable, so the next events are kept offline.
        UnityEngine.Object.DestroyImmediate(analytics.GetComponent<JAnalytics>());
        analytics.AddComponent<JAnalytics>();
        ServerTests.Until(() => JAnalytics.Instance && !JAnalytics.Instance.NetworkAvailable);
        Frames.Step();
        GameEvents.Push(GameEvents.Event.BuyGas, "Amount", "20");
        GameEvents.Push(GameEvents.Event.BuyGas, "Amount", "30");
        Frames.Step();
        // Both offline events stay in order, each with its amount as the parameter after its name.
        Assert.Equal(new[] { "20", "30" }, kept.MonetizationAction.Select(action => action.Params[1]));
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
        // While saving is off, the event is held back from Flurry. Turning saving on sends it.
        Settings.Instance.DisableSaving();

        GameEvents.Push(GameEvents.Event.BuyGas, "Amount", "10");
        Assert.DoesNotContain("LogEvent(BuyGas", log.ToString());
        Settings.EnableSaving();

        Assert.Contains("com.selsario.flurry.Proxy.LogEvent(BuyGas, [Group, " + Settings.Instance.groupStr + ", Amount, 10])", log.ToString());
    }
}
