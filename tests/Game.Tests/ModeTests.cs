using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NetworkModel;
using Thrift.Transport;
using UnityEngine;
using Xunit;

public class ModeTests : IDisposable
{
    // Prototypes sit under an inactive holder, as prefabs do: they wake only when copied.
    readonly GameObject prefabs = new GameObject("ModeTestsPrefabs");
    readonly List<GameObject> made = new List<GameObject>();
    readonly List<string> handed = new List<string>();
    ScreenController controller;

    public ModeTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        DropSettings();
        prefabs.SetActive(false);
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        if (controller)
            UnityEngine.Object.DestroyImmediate(controller.gameObject);
        UnityEngine.Object.DestroyImmediate(prefabs);
        foreach (string path in handed)
            Resources.Hand(path, null);
        DropSettings();
    }

    static void DropSettings()
    {
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        made.Add(go);
        return go;
    }

    static T Child<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    T Prefab<T>(string name) where T : IScreen
    {
        var go = new GameObject(name);
        go.transform.parent = prefabs.transform;
        return go.AddComponent<T>();
    }

    // The screen controller with its prototypes linked as in the inspector; screens are made when first asked for.
    ScreenController Controller(params IScreen[] screens)
    {
        var go = new GameObject("ModeTestsUI");
        go.SetActive(false);
        controller = go.AddComponent<ScreenController>();
        controller.lazyInitialization = true;
        typeof(ScreenController).GetField("_preloadList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, new List<string>());
        foreach (var screen in screens)
            controller.linked_prefabs_screens.Add(screen.gameObject);
        go.SetActive(true);
        return controller;
    }

    void Hand(string path, UnityEngine.Object asset)
    {
        Resources.Hand(path, asset);
        handed.Add(path);
    }

    static void Press(Component button)
    {
        button.gameObject.SendMessage("OnClick");
    }

    // A clip of the given length in seconds, as its asset holds it.
    static AudioClip Clip(string name, float length)
    {
        var clip = new AudioClip { name = name };
        typeof(AudioClip).GetProperty("length").SetValue(clip, length);
        return clip;
    }

    // A music controller as a scene holds it, with its clip list asset; enabling it pushes it.
    MusicController Music(string name, int priority, params AudioClip[] clips)
    {
        var asset = ScriptableObject.CreateInstance<MusicControllerAsset>();
        asset.musicClips = clips.ToList();
        Hand("EvtaTix/" + name, asset);
        var music = Make(name, false).AddComponent<MusicController>();
        music.assetName = name;
        music.priority = priority;
        music.gameObject.SetActive(true);
        return music;
    }

    static AudioSource Heard()
    {
        return MusicPlayer.Instance.GetComponentsInChildren<AudioSource>().OrderByDescending(s => s.volume).First();
    }

    [Fact]
    public void TheTopControllerPlaysItsClipsCrossFadingToTheNextUntilMusicIsOff()
    {
        AudioClip menu = Clip("menu", 100f), race1 = Clip("race1", 3f), race2 = Clip("race2", 3f);
        Music("map", 100, menu);
        Frames.RunFor(1.1f);
        Assert.Same(menu, Heard().clip);
        Assert.Equal(1f, Heard().volume);

        MusicController race = Music("race", 200, race1, race2);
        Music("low", 50, menu);
        Frames.RunFor(1.1f);
        Assert.Equal("race", MusicPlayer.Instance.CurrentController);
        AudioClip first = Heard().clip;
        Assert.Contains(first, new[] { race1, race2 });
        Assert.Equal(1f, Heard().volume);

        // A second before the clip ends the other one fades in.
        Frames.RunFor(2.1f);
        Assert.NotSame(first, Heard().clip);
        Assert.Contains(Heard().clip, new[] { race1, race2 });

        race.gameObject.SetActive(false);
        Frames.RunFor(1.1f);
        Assert.Equal("map", MusicPlayer.Instance.CurrentController);
        Assert.Same(menu, Heard().clip);

        Settings.Instance.musicEnabled = false;
        Frames.Step();
        Assert.Equal(0f, Heard().volume);
    }

    SaveDataConflictScreen.StateGroup Group(SaveDataConflictScreen screen, SaveDataConflictScreen.State state)
    {
        var group = new SaveDataConflictScreen.StateGroup { state = state, group = new GameObject(state.ToString()) };
        group.group.transform.parent = screen.transform;
        group.yes = Child<UIButton>(screen, "yes");
        group.no = Child<UIButton>(screen, "no");
        return group;
    }

    [Fact]
    public void ASaveFromAnotherDeviceDiffersAndThePlayersChoiceKeepsTheLocalOneOrRestoresIt()
    {
        var proto = Prefab<SaveDataConflictScreen>("SaveDataConflict");
        proto.saveConflictQuestion = Group(proto, SaveDataConflictScreen.State.Question);
        proto.saveFromCloud = Group(proto, SaveDataConflictScreen.State.ConfirmationRestore);
        proto.saveFromDevice = Group(proto, SaveDataConflictScreen.State.ConfirmationOverwrite);
        proto.deviceSaveDate = Child<UILabel>(proto, "device");
        proto.iCloudSaveDate = Child<UILabel>(proto, "cloud");
        Controller(proto, Prefab<IScreen>("GarageScreen")).PushScreen("GarageScreen");
        var social = Make("Social").AddComponent<SocialHelper>();
        Frames.Run(3);
        Assert.False(social.isSignIn);
        Assert.True(Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried);
        Assert.False(social.cloudSaveEnabled);

        SocialBase platform = social.GetComponent<SocialBase>();
        GoogleSave local = Settings.Instance.CreateNetworkSave();
        Assert.False(platform.SaveDataMismatches(local));
        var other = TMemoryBuffer.DeSerialize<GoogleSave>(TMemoryBuffer.Serialize(local));
        other.DeviceId = "another device";
        other.CommonMoney = 5000;
        other.Profile.CurrentCar = "muscle";
        Assert.True(platform.SaveDataMismatches(other));

        // What the platform does with the answer: a restore takes the cloud profile.
        var answers = new List<bool>();
        Action<bool> restoreOrSave = restore =>
        {
            answers.Add(restore);
            if (restore)
                platform.StartCoroutine(SocialBase.CheckAndSetProfileForceStatic(other, false));
        };
        SaveDataConflictScreen.Show(DateTime.Parse(other.Profile.TimeStamp), restoreOrSave);
        var screen = Assert.IsType<SaveDataConflictScreen>(controller.current);
        Press(screen.saveConflictQuestion.no);
        Assert.True(screen.saveFromDevice.group.activeSelf);
        Assert.False(screen.saveConflictQuestion.group.activeSelf);
        Press(screen.saveFromDevice.yes);
        Assert.Equal(new[] { false }, answers);
        Assert.Equal("GarageScreen", controller.currentScreen);
        Assert.NotEqual("muscle", Settings.Instance.profile.CurrentCar);

        SaveDataConflictScreen.Show(DateTime.Parse(other.Profile.TimeStamp), restoreOrSave);
        Press(screen.saveConflictQuestion.yes);
        // Going back from the confirmation answers nothing.
        Press(screen.saveFromCloud.no);
        Assert.True(screen.saveConflictQuestion.group.activeSelf);
        Press(screen.saveConflictQuestion.yes);
        Press(screen.saveFromCloud.yes);
        Frames.Step();
        Assert.Equal(new[] { false, true }, answers);
        Assert.Equal("muscle", Settings.Instance.profile.CurrentCar);
        Assert.Equal(5000, Settings.Instance.UpdateAndGetFund().common);
        Assert.Equal("GarageScreen", controller.currentScreen);
    }
}
