using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A quick-time action: for its window (from and to on the QteManager's race clock; for an action
/// started by a trigger only its length counts) the listed controls are on, and pressing one of
/// them performs it. A hold action must instead be held from the first press to the window's end.
/// A window that runs out, or a released hold, fails the action. Its own callback and the extra
/// callbacks given at Start hear of its start and finish; progress is the share of the window that
/// had passed when it failed, 1 on success.
/// </summary>
[Serializable]
public class QteAction
{
    public enum State
    {
        Active,
        Success,
        Fail,
    }

    /// <summary>
    /// Camera for the action: the point it turns to, its post-processing and height, the switch
    /// times in and out, and how long before the window (and after it) the switch happens.
    /// </summary>
    [Serializable]
    public class CameraInfo
    {
        public Transform poi;
        public PostProcessorParams ppParams;
        public float heightOffset;
        public float switchTimeIn = 0.3f;
        public float switchTimeOut = 0.3f;
        public float cameraDelay;
    }

    public float from;
    public float to;
    public int priority;
    public bool combineWithNext;
    public bool hold;
    public List<Race.Controls> controls = new List<Race.Controls>();
    public float timeScale = 1f;
    public float gapValue;
    public float gapTime;
    public RouteChange routeChange;
    public CameraInfo camera = new CameraInfo();
    public QteCallbacks callback;

    QteCallbacks extraCallback;
    float elapsed;
    bool started;
    bool held;

    public Collider Actor { get; private set; }
    public QteAction Next { get; private set; }
    public Transform CameraPoi { get { return camera.poi; } }

    /// <summary>
    /// Time left in the window.
    /// </summary>
    public float TimeLeft { get { return Mathf.Max(0f, to - from - elapsed); } }

    /// <summary>
    /// A rearrange action moves the car over its route change when it succeeds.
    /// </summary>
    public bool RearrangeAction()
    {
        return routeChange != null;
    }

    /// <summary>
    /// Readies the action for a new run by actor; next is the action that follows it.
    /// </summary>
    public void Start(Collider actor, QteAction next, QteCallbacks extraCallback)
    {
        Actor = actor;
        Next = next;
        this.extraCallback = extraCallback;
        elapsed = 0f;
        started = false;
        held = false;
    }

    public State Update(float dt)
    {
        Begin();
        elapsed += dt;
        if (elapsed < to - from)
            return State.Active;
        return Finish(hold && held ? State.Success : State.Fail);
    }

    public State ProcessPress(Race.Controls control, bool isPressed, float pressure)
    {
        Begin();
        if (!controls.Contains(control))
            return State.Active;
        if (!hold)
            return isPressed ? Finish(State.Success) : State.Active;
        if (isPressed)
        {
            held = true;
            return State.Active;
        }
        return held ? Finish(State.Fail) : State.Active;
    }

    void Begin()
    {
        if (started)
            return;
        started = true;
        if (callback)
            callback.OnStart(this);
        if (extraCallback)
            extraCallback.OnStart(this);
    }

    State Finish(State result)
    {
        float progress = result == State.Success ? 1f : (to - from > 0f ? Mathf.Clamp01(elapsed / (to - from)) : 1f);
        if (callback)
            callback.OnFinish(this, result, progress);
        if (extraCallback)
            extraCallback.OnFinish(this, result, progress);
        return result;
    }
}
