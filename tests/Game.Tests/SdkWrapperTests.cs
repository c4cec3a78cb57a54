/*
 * Tests the ad, login, permission and integer-parsing wrappers one at a time. The ad wrappers
 * answer through a callback or a static onShow event only after frames are stepped, so each ad
 * test steps frames before it asserts. Each JcLogin test first points GAME_DATA_DIR at a new
 * temporary folder, so a Load only sees the PlayerPrefs.json saved or copied into that folder.
 * Listeners added to static events are removed in finally blocks so that later tests get no stray
 * answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SdkWrapperTests
{
    static string NewDataDir()
    {
        // The path is unique for each call but is not created here; the copying test creates its
        // second folder itself before it puts the saved file there.
        string dir = Path.Combine(Path.GetTempPath(), "sdk-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        return dir;
    }

    [Fact]
    public void UnityAdsWithNoAdRewardsOnlyWhenAFullViewIsNotRequired()
    {
        var answers = new List<bool>();
        // The same no-ad case answers false when a full view is required and true when it is not;
        // the list order must match the call order.
        UnityAds.Show("reward", answers.Add, requireFullAds: true);
        UnityAds.Show("reward", answers.Add, requireFullAds: false);
        // Three frames give both queued answers time to arrive before the list is compared.
        Frames.Run(3);

        Assert.Equal(new[] { false, true }, answers);
    }

    [Fact]
    public void AdMobBannerReportsNoFillAndNothingOnceHidden()
    {
        var answers = new List<bool>();
        Action<bool> listener = answers.Add;
        AdMobManager.onShow += listener;
        try
        {
            AdMobManager.ShowBanner();
            // One frame is enough for the no-fill answer, false, to reach the listener.
            Frames.Step();
            Assert.Equal(new[] { false }, answers);

            // Hidden before the answer comes: the banner and its handlers are gone.
            AdMobManager.HideBanner();
            AdMobManager.ShowBanner();
            AdMobManager.HideBanner();
            Frames.Run(2);
            // The count stays at one after two more frames, so the show that was hidden added
            // nothing.
            Assert.Single(answers);
            Assert.Null(GameObject.Find("AdMobManager"));
        }
        finally
        {
            AdMobManager.onShow -= listener;
        }
    }

    [Fact]
    public void AudienceNetworkBannerReportsNoFillToItsListener()
    {
        var answers = new List<bool>();
        Action<bool> listener = answers.Add;
        AudienceNetworkBanner.onShow += listener;
        try
        {
            AudienceNetworkBanner.ShowBanner();
            // A second show before the first answer adds no answer of its own.
            AudienceNetworkBanner.ShowBanner();
            Frames.Step();
            Assert.Equal(new[] { false }, answers);
        }
        finally
        {
            // Hiding in finally leaves no banner behind for the next test, even when an assertion
            // failed.
            AudienceNetworkBanner.HideBanner();
            AudienceNetworkBanner.onShow -= listener;
        }
    }

    [Fact]
    public void JcLoginKeepsTheSavedLoginWhenTheStorageIsReadAgain()
    {
        string first = NewDataDir();
        // A login ending in FakeLoginPostfix counts as temporary; the two arguments are the
        // defaults used when nothing usable is saved.
        JcLogin login = JcLogin.Load("guest" + JcLogin.FakeLoginPostfix, "temp");
        Assert.True(login.IsTempLogin());
        login.Login = "racer@example.com";
        login.Password = "secret";
        login.Save();

        // The next start reads the same file afresh.
        string second = NewDataDir();
        Directory.CreateDirectory(second);
        File.Copy(Path.Combine(first, "PlayerPrefs.json"), Path.Combine(second, "PlayerPrefs.json"));
        // Different defaults are passed here, so the asserted values can only come from the copied
        // file, and the saved login has no postfix, so it is not temporary.
        JcLogin again = JcLogin.Load("other" + JcLogin.FakeLoginPostfix, "other");

        Assert.Equal("racer@example.com", again.Login);
        Assert.Equal("secret", again.Password);
        Assert.False(again.IsTempLogin());
    }

    [Fact]
    public void JcLoginTakesAndSavesTheDefaultsWhenThePasswordIsMissing()
    {
        NewDataDir();
        JcLogin login = JcLogin.Load("guest" + JcLogin.FakeLoginPostfix, "temp");
        login.Login = "racer@example.com";
        // An empty password makes the saved login unusable on the next Load.
        login.Password = "";
        login.Save();

        // This Load falls back to its own defaults, and the Load with "x" and "y" then still
        // returns the login given here, which shows these defaults were saved.
        JcLogin again = JcLogin.Load("new" + JcLogin.FakeLoginPostfix, "fresh");
        Assert.Equal("new" + JcLogin.FakeLoginPostfix, again.Login);
        Assert.Equal("fresh", again.Password);
        Assert.Equal("new" + JcLogin.FakeLoginPostfix, JcLogin.Load("x", "y").Login);
    }

    [Fact]
    public void WriteFilePermissionTakesAGrantOrARationaleAsAccess()
    {
        var permission = new GameObject("permission").AddComponent<WriteFilePermission>();
        try
        {
            // The Java side answers by sending CheckGrantedPermission to the object by name.
            permission.gameObject.SendMessage("CheckGrantedPermission", "PERMISSION_DENIED");
            // A denial ends the request as done, without access; each later message replaces the
            // verdict.
            Assert.True(permission.isDone);
            Assert.False(permission.hasAccess);

            // A rationale answer counts as access, just as a grant does.
            permission.gameObject.SendMessage("CheckGrantedPermission", "PERMISSION_RATIONALE");
            Assert.True(permission.hasAccess);

            permission.gameObject.SendMessage("CheckGrantedPermission", "PERMISSION_GRANTED");
            Assert.True(permission.hasAccess);
        }
        finally
        {
            UnityEngine.Object.DestroyImmediate(permission.gameObject);
        }
    }

    [Fact]
    public void UtilsToIntGivesZeroForTextThatIsNotAnInt()
    {
        Assert.Equal(42, Utils.ToInt("42"));
        Assert.Equal(-7, Utils.ToInt("-7"));
        // ToInt gives zero, without throwing, for null, for decimal text and for a number past the
        // int range.
        Assert.Equal(0, Utils.ToInt(null));
        Assert.Equal(0, Utils.ToInt("4.5"));
        Assert.Equal(0, Utils.ToInt("99999999999"));
    }
}
