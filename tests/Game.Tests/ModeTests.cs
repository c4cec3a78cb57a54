using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
}
