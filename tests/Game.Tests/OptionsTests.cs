/*
 * Drives the options screen, the fuel tank's notifications, a gas reward, the rate popup and the
 * audio player screen through a stepped frame loop under xUnit. Each test builds only the scene
 * parts it needs: Make records root objects for Dispose to destroy, Prefab parks prototypes under
 * the inactive holder, and Controller passes them to a screen controller. Console output is
 * captured from construction on, so tests assert on the platform calls the game logs, such as
 * Android bridge calls and opened URLs. Settings are dropped before and after each test so that no
 * test sees another's state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static ScenePart;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor and Dispose wrap every test with
/// its own holder, list and log.
/// </summary>
public class OptionsTests : IDisposable
{
    // Screen prototypes sit under an inactive holder, as prefabs do: they wake only when copied.
    readonly GameObject prefabs = new GameObject("OptionsTestsPrefabs");
    /// <summary>
    /// Only root objects made through Make land here; objects made by Prefab are children of the
    /// holder and go when it is destroyed.
    /// </summary>
    readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// Everything written to Console while the test runs is collected here, and tests search its
    /// text for expected calls.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Taken at field initialisation, before the constructor redirects Console, so Dispose can put
    /// the real writer back.
    /// </summary>
    readonly TextWriter console = Console.Out;

    public OptionsTests()
    {
        // A fresh temporary data directory per test keeps one test's saved settings out of the
        // next.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        DropSettings();
        prefabs.SetActive(false);
        // Redirected last, so the log holds only what the test itself provokes.
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        UnityEngine.Object.DestroyImmediate(prefabs);
        // The sound test hands a music asset under this path; handing null here keeps a later test
        // from loading it.
        Resources.Hand("EvtaTix/garage", null);
        // The sound test switches the static vibration flag off, so it is turned back on for the
        // tests that follow.
        HapticIntegration.UpdateVibraState(true);
        DropSettings();
    }

    static void DropSettings()
    {
        // Unity's object truth test is false for null and for destroyed objects, so this only
        // destroys a live settings object, together with its game object.
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, bool active = true)
    {
        var go = new GameObject(name);
        // An inactive object defers its components' Awake until activated, which lets callers such
        // as Desk fill references first.
        go.SetActive(active);
        made.Add(go);
        return go;
    }

    T Prefab<T>(string name) where T : IScreen
    {
        var go = new GameObject(name);
        // Under the inactive holder the added screen stays inactive in the hierarchy, so its Awake
        // and OnEnable wait until it is copied.
        go.transform.parent = prefabs.transform;
        return go.AddComponent<T>();
    }

    // The screen controller with its prototypes linked as in the inspector; screens are made when first asked for.
    ScreenController Controller(params IScreen[] screens)
    {
        return ScenePart.Controller(Make("OptionsTestsUI", false), screens.Select(s => s.gameObject));
    }

    // The car table with the fuel tank, as the garage scene holds them.
    GasData Garage()
    {
        // InfoCarData's gasData is linked to the GasData beside it; the returned GasData is the
        // tank tests spend from.
        GameObject data = Make("InfoCarData");
        data.AddComponent<CarThumbnails>();
        GasData gas = data.AddComponent<GasData>();
        data.AddComponent<InfoCarData>().gasData = gas;
        return gas;
    }

    // The top bar the options screen hands the bank button to.
    void Desk()
    {
        // Made inactive so every reference, including the non-public gasCountTxt set through Wire,
        // is in place before the desk wakes.
        GameObject go = Make("CarInfoDesk", false);
        var desk = go.AddComponent<CarInfoDesk>();
        desk.backButton = Child<UIButton>(desk, "back");
        desk.backTxt = Child<UILabel>(desk, "backTxt");
        desk.backToGarageTxt = Child<UILabel>(desk, "backToGarage");
        desk.optionsButton = Child<UIButton>(desk, "options");
        desk.bankButton = Child<UIButton>(desk, "bank");
        desk.bankCommonButton = Child<UIButton>(desk, "bankCommon");
        desk.fameLabel = Child<UILabel>(desk, "fame");
        desk.fameSlider = Child<UISlider>(desk, "fameSlider");
        Wire(desk, "gasCountTxt", Child<UILabel>(desk, "gas"));
        go.SetActive(true);
    }

    OptionsScreen Options()
    {
        var options = Prefab<OptionsScreen>("options_popup");
        foreach (string name in new[] { "sound", "music", "vibration", "metric", "imperial", "settings", "languages" })
        {
            // Each toggle is a child named after the private field it is wired into, and carries
            // an Animator and a BoxCollider.
            var toggle = Child<UIToggle>(options, name);
            toggle.gameObject.AddComponent<Animator>();
            toggle.gameObject.AddComponent<BoxCollider>();
            Wire(options, name, toggle);
        }
        Field<UIToggle>(options, "vibration").gameObject.AddComponent<AnimatorState>();
        // The sound toggle clicks when it turns the sound on.
        Field<UIToggle>(options, "sound").gameObject.AddComponent<PlaySound2>();
        Wire(options, "titleLabel", Child<UILabel>(options, "title"));
        Wire(options, "version", Child<UILabel>(options, "version"));
        Wire(options, "moreGameButton", Child<UIButton>(options, "moreGames"));
        Wire(options, "settingsGroup", Child<Transform>(options, "settingsGroup").gameObject);
        Wire(options, "languagesGroup", Child<Transform>(options, "languagesGroup").gameObject);
        options.langTouggles = new List<OptionsScreen.LangToggle>();
        return options;
    }

    static T Field<T>(object component, string field)
    {
        // Finds only non-public instance fields declared on the component's own type; an unknown
        // name makes GetField return null and the call throw.
        return (T)component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);
    }

    [Fact]
    public void SoundMusicAndVibrationOffReachTheCheckersTheMusicAndHapticsAndAreSaved()
    {
        GameObject ambience = Make("ambience");
        ambience.AddComponent<AudioSource>().volume = 0.8f;
        ambience.AddComponent<SoundSettingChecker>();
        var tracks = ScriptableObject.CreateInstance<MusicControllerAsset>();
        tracks.musicClips = new List<AudioClip> { Resources.Load<AudioClip>("garage_theme") };
        Resources.Hand("EvtaTix/garage", tracks);
        // Kept inactive until looping and the asset name are set, so the controller starts with
        // both in place.
        GameObject music = Make("garageMusic", false);
        music.AddComponent<AudioSource>().loop = true;
        music.AddComponent<MusicController>().assetName = "garage";
        music.SetActive(true);
        Garage();
        ScreenController controller = Controller(Options());
        // Made after the controller but before the push, so the options screen finds the desk when
        // it opens.
        Desk();
        OptionsScreen options = controller.PushScreen<OptionsScreen>();
        // Three frames let the garage music start; its source is then found under the music
        // player.
        Frames.Run(3);
        AudioSource track = MusicPlayer.Instance.GetComponentInChildren<AudioSource>();
        Assert.True(track.volume > 0f);

        Field<UIToggle>(options, "sound").value = false;
        Field<UIToggle>(options, "music").value = false;
        Field<UIToggle>(options, "vibration").value = false;
        // One frame passes before the volumes and the haptics flag are checked.
        Frames.Step();

        Assert.Equal(0f, ambience.GetComponent<AudioSource>().volume);
        Assert.Equal(0f, track.volume);
        Assert.False((bool)typeof(HapticIntegration).GetField("vibraEnabled", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        // Destroying the live settings makes Settings.Instance build a new object, so the next
        // asserts read the saved values rather than the ones held in memory.
        DropSettings();
        Assert.False(Settings.Instance.soundEnabled);
        Assert.False(Settings.Instance.musicEnabled);
        Assert.False(Settings.Instance.vibraEnabled);

        // The music was toggled while the sound was off; sound on brings the checked volume back.
        Field<UIToggle>(options, "sound").value = true;
        // The checker restores the volume it recorded, 0.8, not a full 1.
        Assert.Equal(0.8f, ambience.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void AGasRefillSchedulesItsNotificationThroughTheBridgeAndALaterSpendMovesIt()
    {
        Make("Notifications").AddComponent<Notifications>();
        GasData gas = Garage();
        NotificationEventsRunner.Process();
        Frames.Step();

        Assert.True(gas.SpendGas(3));
        // Eleven simulated seconds let the spend reach the Android bridge, whose call lands in the
        // log.
        Frames.RunFor(11f);

        Assert.Contains("AndroidJNI com/selsario/notifications/AlarmService.AddTimeoutNotification(gas, ", log.ToString());

        // The tank is now empty: the refill takes 10 / 8.5 hours.
        Assert.True(gas.SpendGas(7));
        Frames.RunFor(11f);

        // The second spend first removes the pending gas notification, then schedules a new one.
        Assert.Contains("AndroidJNI com/selsario/notifications/AlarmService.RemoveNotification(gas)", log.ToString());
        // Collects the delay argument of each gas notification; one call is expected per spend.
        var delays = System.Text.RegularExpressions.Regex.Matches(log.ToString(), @"AddTimeoutNotification\(gas, .*, (\d+), True, True\)")
            .Select(m => int.Parse(m.Groups[1].Value)).ToList();
        Assert.Equal(2, delays.Count);
        // 10 units at 8.5 an hour take 10 / 8.5 * 3600, about 4235 seconds; the lower bound leaves
        // room for time passed while the test runs.
        Assert.InRange(delays[1], 4200, 4236);
    }

    [Fact]
    public void ADoubledOneGasRewardAddsTwoUnitsToTheFuelBuiltUpSinceTheLastStamp()
    {
        GasData gas = Garage();
        // 2 units stored half an hour ago, since when 4.25 more have built up at 8.5 an hour.
        Settings.Instance.profile.Inventory.Gas = 2;
        // Written in the round-trip "o" format under the invariant culture, so the stamp reads
        // back the same on any machine.
        Settings.Instance.profile.TimeStamp = DateTime.UtcNow.AddMinutes(-30).ToString("o", System.Globalization.CultureInfo.InvariantCulture);

        new Reward(Reward.Type.OneGas).Apply(true);

        // 2 stored plus 4.25 built up gives 6.25; the doubled reward adds 2 for 8.25, whose whole
        // part is 8.
        Assert.Equal(8, gas.GetAmountInt());
    }

    [Fact]
    public void AfterTheWinningRacesTheRatePopupShowsAndItsRateButtonOpensTheStorePage()
    {
        var prefab = Prefab<RateUsPopup>("RateUsPopUp");
        prefab.rateButton = Child<UIButton>(prefab, "rate");
        prefab.laterButton = Child<UIButton>(prefab, "later");
        ScreenController controller = Controller(prefab, Prefab<IScreen>("result"));
        controller.PushScreen("result");
        NetworkHelper.UpdateStatus();
        var clock = Stopwatch.StartNew();
        // Waits up to three seconds for reachability, stepping frames meanwhile; the test goes on
        // either way.
        while (!NetworkHelper.internetReachability && clock.Elapsed.TotalSeconds < 3)
        {
            Frames.Step();
            Thread.Sleep(10);
        }
        int next = 0;

        for (int win = 1; win < RateUsPopup.firstMessageWins; win++)
            RateUsPopup.CheckAndShow(true, () => next++);
        RateUsPopup.CheckAndShow(false, () => next++);
        // Every win below the threshold and the loss each call the continuation once,
        // firstMessageWins calls in all, and none shows the popup.
        Assert.Equal(RateUsPopup.firstMessageWins, next);
        Assert.Equal("result", controller.current.name);
        // This win reaches the threshold and shows the popup instead of staying on the result
        // screen.
        RateUsPopup.CheckAndShow(true, () => next++);

        var popup = Assert.IsType<RateUsPopup>(controller.current);
        Assert.Equal(1, Settings.Instance.profile.CareerData.RateUsPopupCounter);
        Press(popup.rateButton);
        Assert.Contains("Application.OpenURL market://details?id=", log.ToString());
        // Pressing rate closes the popup and returns to the screen beneath it.
        Assert.Equal("result", controller.current.name);
    }

    [Fact]
    public void AWinAfterTheRatePopupWasSeenUnderAnotherRegionFormatGoesOn()
    {
        // The popup was last seen with a German region format; the device now uses the US one.
        Settings.Instance.profile.CareerData.RateUsPopupCounter = 1;
        // The German format writes the day first with dots, unlike the US format the check now
        // runs under.
        Settings.Instance.profile.CareerData.RateUsTimestamp = new DateTime(2026, 12, 25, 18, 30, 0).ToString(new System.Globalization.CultureInfo("de-DE"));
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        try
        {
            int next = 0;
            RateUsPopup.CheckAndShow(true, () => next++);
            Assert.Equal(1, next);
        }
        finally
        {
            // Restored in finally so a failed assert doesn't leave the culture changed for other
            // tests.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TheAudioPlayerScreenPlaysPausesAndSeeks()
    {
        var prefab = Prefab<FettyAudioPlayerScreen>("FettyAudioPlayer");
        Wire(prefab, "rootPlayer", Child<Transform>(prefab, "player").gameObject);
        Wire(prefab, "rootLoading", Child<Transform>(prefab, "loading").gameObject);
        Wire(prefab, "playBtn", Child<UIButton>(prefab, "play"));
        Wire(prefab, "pauseBtn", Child<UIButton>(prefab, "pause"));
        AudioSource source = Child<AudioSource>(prefab, "source");
        source.loop = true;
        Wire(prefab, "audioSource", source);
        Wire(prefab, "currentTimeTxt", Child<UILabel>(prefab, "current"));
        Wire(prefab, "allTimeTxt", Child<UILabel>(prefab, "all"));
        Wire(prefab, "slider", Child<UISlider>(prefab, "slider"));
        // The track ships encrypted among the streaming assets.
        string track = Path.GetTempFileName();
        File.WriteAllBytes(track, new byte[] { 1, 2, 3 });
        Directory.CreateDirectory(Application.streamingAssetsPath);
        // The player reads the track from this encrypted copy in the streaming assets.
        Encryptor.EncryptFile(track, Path.Combine(Application.streamingAssetsPath, "encrypted_android.remy_boyz"));

        ScreenController controller = Controller(prefab, Prefab<IScreen>("garage"));
        controller.PushScreen("garage");
        var screen = (FettyAudioPlayerScreen)controller.PushScreen("FettyAudioPlayer");
        Frames.RunFor(2f);
        // The pushed screen is a copy of the prototype, and Unity points the copy's field at the
        // copy's own source, so the prototype's source is not the one playing.
        source = Field<AudioSource>(screen, "audioSource");
        Assert.Equal("REMY BOYZ", source.clip.name);
        Assert.True(source.isPlaying);
        // While the player plays, the music setting is off.
        Assert.False(Settings.Instance.musicEnabled);
        Assert.True(source.time > 1f);

        UIButton pause = Field<UIButton>(screen, "pauseBtn");
        Press(pause);
        Assert.False(source.isPlaying);
        Assert.False(pause.gameObject.activeSelf);
        Press(Field<UIButton>(screen, "playBtn"));
        Assert.True(source.isPlaying);
        // Finishing a drag with the slider unmoved seeks the track back near its start.
        Field<UISlider>(screen, "slider").onDragFinished();
        Assert.True(source.time < 0.1f);

        // Closed and opened again, the track goes on from where it was left.
        Frames.RunFor(2f);
        // Popping pauses the track; after two more seconds of play, pushing again resumes it past
        // 1.5 seconds.
        controller.PopScreen();
        Assert.False(source.isPlaying);
        controller.PushScreen("FettyAudioPlayer");
        Assert.True(source.isPlaying);
        Assert.True(source.time > 1.5f);
    }
}
