using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorkshopTests : IDisposable
{
    readonly List<GameObject> made = new List<GameObject>();

    public WorkshopTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, bool active = true, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null)
            go.transform.parent = parent.transform;
        else
            made.Add(go);
        return go;
    }

    static T Child<T>(GameObject parent) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    // The screen controller with the given prototypes, held under an inactive holder as prefabs are.
    ScreenController Screens(params GameObject[] prefabs)
    {
        GameObject go = Make("UI", false);
        var screens = go.AddComponent<ScreenController>();
        screens.lazyInitialization = true;
        typeof(ScreenController).GetField("_preloadList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screens, new List<string>());
        screens.linked_prefabs_screens.AddRange(prefabs);
        go.SetActive(true);
        return screens;
    }

    GameObject MsgBoxPrefab()
    {
        GameObject prefab = Make("WarningPopup", false);
        var box = prefab.AddComponent<MsgBox>();
        box.label = Child<UILabel>(prefab);
        box.button = Child<UIButton>(prefab);
        return prefab;
    }

    [Fact]
    public void TheLadderSignsInToConnectAndStopsThereWhenSignInIsRefused()
    {
        ScreenController screens = Screens(MsgBoxPrefab());
        // Sign-in was tried once before and cloud saves are off, so only the ladder asks for one.
        Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried = true;
        Settings.Instance.profile.Account.ConnectToGooglePlus = false;
        Make("Social").AddComponent<SocialHelper>();
        OnlineLadder ladder = OnlineLadder.Instance;
        made.Add(ladder.gameObject);

        Frames.RunFor(1f);

        Assert.Equal("You should authorize to proceed.", screens.GetScreen<MsgBox>(false).label.text);
        Assert.Equal("WarningPopup", screens.currentScreen);
        Assert.True(ladder.Connecting);
        Assert.Null(ladder.Player);
    }
}
