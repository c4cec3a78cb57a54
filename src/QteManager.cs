/*
 * Runs a car's quick-time sequence: actions are queued by start time, started as the timer passes
 * them, fed button presses and resolved as success or failure. Each switch toggles the action's
 * controls, slow motion and a camera point of interest through the listener delegates. A failed
 * action notifies the onMiss listeners, and unless skipping is allowed that stops the whole
 * sequence. Rearrange actions report back through one shared QteCallbacks, marking matching route
 * changes activated for the per-frame CheckRearrange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QteManager : CarController
{
    private QteCamHolder camholder;
    public bool canSkipActions;

    [HideInInspector]
    public List<QteAction> actions;

    [HideInInspector]
    public List<RearrangeInfo> rearranges;

    private bool failed;

    private float timer;

    private float prevCarPos;

    private List<QteAction> queued;

    private List<RearrangeInfo> activeRearranges;

    private QteAction current;

    private Action<FixedCamera.CamPOIInfo> settingsReceiver;

    private Func<FixedCamera.CamPOIInfo> defaultGetter;

    private Func<RearrangeInfo, RearrangeController.CameraHolder> rearrangeCamera;

    private Action onRearrangeStart;

    private Action onRearrangeEnd;

    private QteCallbacks rearrangeActivate;

    private List<Action> onMiss = new List<Action>();

    internal void InitCamHolder(QteManager.QteCamHolder camholder)
    {
        this.camholder = camholder;
    }

    public void AddOnMiss(Action act)
    {
        this.onMiss.Add(act);
    }

    public void RemOnMiss(Action act)
    {
        this.onMiss.Remove(act);
    }

    public void SetCameraListeners(Action<FixedCamera.CamPOIInfo> settingsReceiver, Func<FixedCamera.CamPOIInfo> defaultGetter, Func<RearrangeInfo, RearrangeController.CameraHolder> rearrangeCamera)
    {
        // Null listeners fall back to the no-op defaults, while rearrangeCamera is stored as
        // given, so a null is kept.
        this.defaultGetter = ((defaultGetter == null) ? new Func<FixedCamera.CamPOIInfo>(this.SettingsDefault) : defaultGetter);
        this.settingsReceiver = ((settingsReceiver == null) ? new Action<FixedCamera.CamPOIInfo>(this.OnCameraDummy) : settingsReceiver);
        this.rearrangeCamera = rearrangeCamera;
    }

    public void SetRearrangeListeners(Action onOn, Action onOff)
    {
        this.onRearrangeStart = ((onOn == null) ? new Action(this.Dummy) : onOn);
        this.onRearrangeEnd = ((onOff == null) ? new Action(this.Dummy) : onOff);
    }

    public bool InAction
    {
        get
        {
            return !(this.current == null);
        }
    }

    public QteAction Action
    {
        get
        {
            return this.current;
        }
    }

    private void OnCameraDummy(FixedCamera.CamPOIInfo inf)
    {
    }

    private FixedCamera.CamPOIInfo SettingsDefault()
    {
        return default(FixedCamera.CamPOIInfo);
    }

    private void Dummy()
    {
    }

    internal RearrangeController.CameraHolder RRCamera(RearrangeInfo r)
    {
        // Relies on InitCamHolder having run. A rearrange with no cameras gets null; otherwise the
        // one shared holder is reconfigured, so each call replaces the previous camera sequence.
        if (r.cams.Count == 0)
        {
            return null;
        }
        this.camholder.Setup(r.cams);
        return this.camholder;
    }

    private void Awake()
    {
        // Finish reports from this QteCallbacks go to ActivateRearrange, and the same instance is
        // handed to every rearrange action in OnRaceStart and Activate. The no-op listeners below
        // let Update and SwitchTo run before the Set methods replace them.
        this.rearrangeActivate = this.GetOrCreate<QteCallbacks>();
        this.rearrangeActivate.onFinish = new Action<QteAction, bool, float>(this.ActivateRearrange);
        this.settingsReceiver = new Action<FixedCamera.CamPOIInfo>(this.OnCameraDummy);
        this.defaultGetter = new Func<FixedCamera.CamPOIInfo>(this.SettingsDefault);
        this.onRearrangeStart = (this.onRearrangeEnd = new Action(this.Dummy));
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        this.timer = 0f;
        this.failed = false;
        this.prevCarPos = this.car.obstacle.Position();
        this.queued = new List<QteAction>(this.actions);
        // Sorts by from, descending, so the earliest action is last and Update can dequeue from
        // the end. The comparer truncates, so starts 2.00 and 2.05 give 0.05*10 = 0.5, cast to 0,
        // and their relative order is not fixed.
        this.queued.Sort((QteAction a, QteAction b) => (int)((b.from - a.from) * 10f));
        for (int i = this.queued.Count - 1; i >= 0; i--)
        {
            // In descending order, queued[i-1] is the next action in time, so it is passed as the
            // second argument only for a combineWithNext action; only rearrange actions get the
            // callback.
            this.queued[i].Start(null, (i <= 0 || !this.queued[i].combineWithNext) ? null : this.queued[i - 1], (!this.queued[i].RearrangeAction()) ? null : this.rearrangeActivate);
        }
        // This working copy is passed by ref to CheckRearrange each frame, keeping the serialized
        // list separate.
        this.activeRearranges = new List<RearrangeInfo>(this.rearranges);
        if (!this.canSkipActions)
        {
            this.onMiss.Add(new Action(this.OnMiss));
        }
    }

    private void OnMiss()
    {
        // Failure empties the queue and sets failed, which makes Update return at once for the
        // rest of the race.
        if (!this.canSkipActions)
        {
            this.failed = true;
            this.queued.Clear();
        }
    }

    public void Activate(QteAction action, Collider actor)
    {
        if (this.current != null)
        {
            // A lower-priority action is ignored. Equal or higher priority fails the running one,
            // which fires onMiss, before taking over.
            if (action.priority < this.current.priority)
            {
                return;
            }
            this.ProcessActionResult(QteAction.State.Fail);
        }
        QteCallbacks extraCallback = (!action.RearrangeAction()) ? null : this.rearrangeActivate;
        action.Start(actor, null, extraCallback);
        this.SwitchTo(action);
    }

    public void UpdateRearrangeRefPos(float carPos)
    {
        this.prevCarPos = carPos;
    }

    private void Update()
    {
        if (this.failed)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        this.timer += deltaTime;
        if (this.current != null)
        {
            this.ProcessActionResult(this.current.Update(deltaTime));
        }
        // prev is the action to switch to this frame. It is the current one unless the earliest
        // queued start has passed, and at most one action leaves the queue per frame.
        var prev = this.current;
        if (this.queued.Count > 0)
        {
            // num is when the upcoming action's camera is sent early, which can happen before the
            // start only when cameraDelay is not positive. With from 5.0 and cameraDelay -0.4, num
            // is 4.6, so the frame moving the timer from 4.58 to 4.62 sends the camera settings,
            // and the action itself starts once the timer passes 5.0.
            float num = this.queued[this.queued.Count - 1].from + this.queued[this.queued.Count - 1].camera.cameraDelay;
            if (this.queued[this.queued.Count - 1].from < this.timer)
            {
                prev = this.queued[this.queued.Count - 1];
                this.queued.RemoveAt(this.queued.Count - 1);
            }
            else if (this.timer - deltaTime < num && num <= this.timer)
            {
                //try make next animation happen before action given sufficient time for camera change
                QteAction action = this.queued[this.queued.Count - 1];
                settingsReceiver(new FixedCamera.CamPOIInfo(action.camera.ppParams, action.camera.heightOffset, 0f, action.CameraPoi, action.camera.switchTimeIn, 0f, this.car.transform, null, null));
            }
        }
        this.SwitchTo(prev);

        // When CheckRearrange returns true the start listener runs; the end listener is handed to
        // CheckRearrange.
        if (this.CheckRearrange<RearrangeInfo>(ref this.activeRearranges, RearrangeInfo.RI2Route, RearrangeInfo.RI2State, ref this.prevCarPos, this.car.obstacle.Position(), this.track, RearrangeInfo.RI2TimeScale, this.rearrangeCamera, this.onRearrangeEnd))
        {
            this.onRearrangeStart();
        }
    }

    public void ActivateRearrange(QteAction action, bool state, float progress)
    {
        // Only the first active rearrange whose route change matches is marked, and only when the
        // reported state is true.
        if (state && action.routeChange != null)
        {
            foreach (RearrangeInfo rearrangeInfo in this.activeRearranges)
            {
                if (rearrangeInfo.rearrange == action.routeChange)
                {
                    rearrangeInfo.activated = true;
                    break;
                }
            }
        }
    }

    public void ActionPerformed(Race.Controls control, bool isPressed, float pressure)
    {
        if (this.current != null)
        {
            this.ProcessActionResult(this.current.ProcessPress(control, isPressed, pressure));
        }
    }

    private void ProcessActionResult(QteAction.State result)
    {
        switch (result)
        {
            case QteAction.State.Active:
                break;
            case QteAction.State.Success:
                this.SwitchTo(null);
                break;
            case QteAction.State.Fail:
                // Every miss listener runs before the action is cleared, so with skipping
                // disallowed OnMiss has already set failed and SwitchTo takes its failed branch.
                foreach (Action action in this.onMiss)
                {
                    action();
                }
                this.SwitchTo(null);
                break;
            default:
                break;
        }
    }

    public void ResetAction(QteAction action = null)
    {
        action = ((action == null) ? this.current : action);
        // Only the running action is reset, with no camera update and no onMiss call; passing any
        // other action does nothing.
        if (action == this.current && action != null)
        {
            Race.Instance.ControlsActivate(action.controls, false);
            SloMoManager.Reset(this, false);
            this.current = null;
        }
    }

    private void SwitchTo(QteAction next)
    {
        var camInfo = defaultGetter();
        var temp = null as QteAction;
        if (this.current == next)
        {
            return;
        }

        if (this.current != null)
        {
            camInfo.duration = this.current.camera.switchTimeOut;
            // Leaving an action schedules the camera's return: with to 6.0, cameraDelay 0.3 and
            // timer 5.5, the switchTimeOut transition starts 0.8 s later.
            camInfo.delay = this.current.to + this.current.camera.cameraDelay - this.timer;
        }

        if (next != null && next.CameraPoi != null)
        {
            // A next action with a point of interest replaces the settings but keeps the delay
            // computed above.
            camInfo = new FixedCamera.CamPOIInfo(next.camera.ppParams, next.camera.heightOffset, 0f, next.CameraPoi, next.camera.switchTimeIn, camInfo.delay, this.car.transform, null, null);
        }

        if (this.current != null)
        {
            Race.Instance.ControlsActivate(this.current.controls, false);
        }

        if (!this.failed)
        {
            if (next != null)
            {
                Race.Instance.ControlsActivate(next.controls, true);
                SloMoManager.Set(this, next.timeScale, false);
                this.current = next;
            }
            else
            {
                // current is non-null here, because current == next has already returned. If the
                // finished action chains a Next with a point of interest, the camera goes straight
                // to it with no delay instead of to the default.
                temp = this.current.Next;
                SloMoManager.Reset(this, false);
                this.current = next;
                if (temp != null && temp.CameraPoi != null)
                {
                    camInfo = new FixedCamera.CamPOIInfo(temp.camera.ppParams, temp.camera.heightOffset, 0f, temp.CameraPoi, temp.camera.switchTimeIn, 0f, this.car.transform, null, null);
                }
            }
        }
        else
        {
            // After a failure no action is activated, even when next is given.
            SloMoManager.Reset(this, false);
            this.current = null;
        }
        settingsReceiver(camInfo);
    }

    internal class QteCamHolder : RearrangeController.CameraHolder
    {
        private Transform t1;

        private Transform t2;

        private List<RearrangeInfo.RearrangeCamera> cams;

        private float duration;

        public QteCamHolder(Transform t1, Transform t2)
        {
            this.t1 = t1;
            this.t2 = t2;
        }

        private void setNextCam(bool activate)
        {
            if (this.cams.Count < 1)
            {
                return;
            }
            RearrangeInfo.RearrangeCamera rearrangeCamera = this.cams[this.cams.Count - 1];
            // The previous camera is popped from CamerasStack before the next is assigned, and the
            // new one is pushed only when activate is true.
            if (this.camera != null)
            {
                CamerasStack.Pop(this.camera, 0);
                this.camState = null;
            }
            this.camera = rearrangeCamera.cam;
            if (activate)
            {
                this.camState = CamerasStack.Push(this.camera, 0, null, null, false);
            }
            this.duration = rearrangeCamera.duration;
            this.cams.RemoveAt(this.cams.Count - 1);

        }

        internal void Setup(List<RearrangeInfo.RearrangeCamera> cams)
        {
            this.cams = new List<RearrangeInfo.RearrangeCamera>(cams);
            // Reversed so that the first configured camera sits at the end, where setNextCam takes
            // and removes it; Setup assigns it without pushing it.
            this.cams.Reverse();
            setNextCam(false);
        }

        public override void Update(float dt)
        {
            // Counts the current camera's time down and moves to the next camera when it runs out.
            // A duration of zero or less never switches, and an empty list leaves the last camera
            // in place.
            if (this.duration > 0f)
            {
                this.duration -= dt;
                if (this.duration <= 0f)
                {
                    setNextCam(true);
                }
            }
            base.Update(dt);
        }

        public override Vector3 Poi()
        {
            return (this.t1.position + this.t2.position) * 0.5f;
        }
    }
}
