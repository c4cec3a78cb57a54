using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per player, the cameras pushed over the player's main camera; the top one is shown and the
/// others are switched off. A virtual entry (always so in split screen) is shown through the main
/// camera instead: the main camera takes the pushed camera's place and field of view, and gets its
/// own back when the entry goes. An entry's onDeactivate runs when it is popped.
/// </summary>
public static class CamerasStack
{
    class Entry
    {
        public Camera camera;
        public CameraVirtualState state;
        public Action onDeactivate;
        public Vector3 mainPosition;
        public Quaternion mainRotation;
        public float mainFov;
    }

    static readonly Dictionary<int, List<Entry>> stacks = new Dictionary<int, List<Entry>>();
    static Camera lastMain;

    public static CameraVirtualState Push(Camera cam, int playerId, PostProcessorParams ppParams = null, Action onDeactivate = null, bool virtualCamera = false)
    {
        var main = Main(playerId);
        var entry = new Entry { camera = cam, onDeactivate = onDeactivate, state = cam.gameObject.GetOrCreate<CameraVirtualState>() };
        entry.state.virtualState = virtualCamera || SplitScreen();
        if (entry.state.virtualState && main != null)
        {
            entry.mainPosition = main.transform.position;
            entry.mainRotation = main.transform.rotation;
            entry.mainFov = main.fieldOfView;
            main.transform.position = cam.transform.position;
            main.transform.rotation = cam.transform.rotation;
            main.fieldOfView = cam.fieldOfView;
        }
        Stack(playerId).Add(entry);
        if (ppParams)
            ppParams.Activate();
        Refresh(playerId);
        return entry.state;
    }

    /// <summary>
    /// Takes cam off the player's stack. Popping the main camera takes off the top virtual entry,
    /// which the main camera is showing.
    /// </summary>
    public static void Pop(Camera cam, int playerId)
    {
        var stack = Stack(playerId);
        var main = Main(playerId);
        int i = stack.Count - 1;
        while (i >= 0 && stack[i].camera != cam && !(cam == main && stack[i].state.virtualState))
            --i;
        if (i < 0)
            return;
        var entry = stack[i];
        stack.RemoveAt(i);
        if (entry.camera != main)
            Show(entry.camera, false);
        if (entry.state.virtualState && main != null)
        {
            // The next virtual entry up saved the place this one gave the main camera, so it takes
            // over this entry's saved place; with none above, the main camera goes back.
            int above = stack.FindIndex(i, e => e.state.virtualState);
            if (above >= 0)
            {
                stack[above].mainPosition = entry.mainPosition;
                stack[above].mainRotation = entry.mainRotation;
                stack[above].mainFov = entry.mainFov;
            }
            else
            {
                main.transform.position = entry.mainPosition;
                main.transform.rotation = entry.mainRotation;
                main.fieldOfView = entry.mainFov;
            }
        }
        Refresh(playerId);
        if (entry.onDeactivate != null)
            entry.onDeactivate();
    }

    /// <summary>
    /// The camera the player is shown through.
    /// </summary>
    public static Camera Top(int playerId = 0)
    {
        var stack = Stack(playerId);
        var top = stack.Count > 0 ? stack[stack.Count - 1] : null;
        return top == null || top.state.virtualState ? Main(playerId) : top.camera;
    }

    static Camera Main(int playerId)
    {
        var race = Race.Instance;
        if (race && race.MainCameras != null && playerId < race.MainCameras.Length)
            return race.MainCameras[playerId];
        // Camera.main skips a disabled camera, and the main camera is disabled while a pushed one shows.
        if (Camera.main != null)
            lastMain = Camera.main;
        return lastMain;
    }

    static bool SplitScreen()
    {
        var race = Race.Instance;
        return race && race.MainCameras != null && race.MainCameras.Length > 1;
    }

    static List<Entry> Stack(int playerId)
    {
        List<Entry> stack;
        if (!stacks.TryGetValue(playerId, out stack))
        {
            stack = new List<Entry>();
            stacks[playerId] = stack;
        }
        // Cameras of an earlier scene are gone.
        stack.RemoveAll(e => e.camera == null);
        return stack;
    }

    static void Refresh(int playerId)
    {
        var shown = Top(playerId);
        var main = Main(playerId);
        foreach (var e in Stack(playerId))
        {
            if (e.camera != main)
                Show(e.camera, e.camera == shown);
        }
        if (main != null)
            main.enabled = main == shown;

        var pp = PostProcessor.instance;
        if (pp && shown != null && playerId < pp.ContextCount)
        {
            int prev = pp.SelectActiveContext(playerId);
            pp.activeCamera = null;
            pp.activeCamera = shown;
            pp.SelectActiveContext(prev);
        }
    }

    static void Show(Camera cam, bool state)
    {
        cam.enabled = state;
        var listener = cam.GetComponent<AudioListener>();
        if (listener)
            listener.enabled = state;
    }
}
