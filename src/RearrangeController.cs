using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes a car off its track for a scripted move along a Bezier curve: over to the other route of a
/// RouteChange, or to a given place and heading. While the move runs the car's speed, brakes and
/// heading and the time scale follow its progress, and an optional camera holder shows it; the car
/// is handed back when the curve ends.
/// </summary>
public class RearrangeController : MonoBehaviour
{
    /// <summary>
    /// Camera shown during a move. Start pushes it on the player's camera stack, Stop takes it off
    /// and Update aims it at Poi; timer gathers the move's time until CameraHolderUpdater hands it
    /// to Update.
    /// </summary>
    public class CameraHolder
    {
        public Camera camera;
        public CameraVirtualState camState;
        public float timer;
        internal Transform target;

        public virtual void Start(int playerCarId)
        {
            if (camera != null)
                camState = CamerasStack.Push(camera, playerCarId);
        }

        public virtual void Stop(int playerCarId)
        {
            if (camera != null)
            {
                CamerasStack.Pop(camera, playerCarId);
                camState = null;
            }
        }

        public virtual void Update(float dt)
        {
            if (camera != null)
                camera.transform.LookAt(Poi());
        }

        /// <summary>
        /// The moving car.
        /// </summary>
        public virtual Vector3 Poi()
        {
            return target != null ? target.position : camera.transform.position + camera.transform.forward;
        }
    }

    CarDragRace car;
    BezierRearrange way;
    bool running;
    float startSpeed;
    float speed;
    float timeScale;
    AnimationCurve timeScaleAnimation;
    AnimationCurve additionalRotation;
    float angleRound;
    float camRangeFix;
    Func<float, float, float> speedCorrector;
    Func<float, float> brakesCorrector;
    Action onFinish;
    CameraHolder camHolder;
    CameraHolderUpdater updater;
    List<FxContainer> fxs;
    Vector3 position;
    Vector3 tangent;

    /// <summary>
    /// The curve of the running or last move.
    /// </summary>
    public BezierRearrange Way { get { return way; } }

    /// <summary>
    /// Moves the car over to the route it is not on, landing where it would be after the route's
    /// duration at its present speed. angleRound limits how fast the heading turns (degrees a
    /// second, 0 for none); speedCorrector gives the speed from the start speed and the progress,
    /// brakesCorrector the brake from the progress.
    /// </summary>
    public void Activate(CarDragRace car, RouteChange route, float timeScale = 1f, CameraHolder camHolder = null, float angleRound = 0f, Action onFinish = null,
        Func<float, float, float> speedCorrector = null, Func<float, float> brakesCorrector = null)
    {
        var track = TrackControl.Instance;
        bool toSecond = track == null || car.desiredTrack.trackId < 0 || track.Track(car.desiredTrack.trackId) != route.route2;
        CachedSpline dest = toSecond ? route.route2 : route.route1;
        float destPos = toSecond ? route.posOnRoute2 : route.posOnRoute1;
        float dirMul = (track != null ? track.DirectionMul : 1f) * (route.changeDir ? -1f : 1f);

        Vector3 end, endTangent;
        float ahead = car.rigidbody.velocity.magnitude * route.duration / dest.Length;
        dest.GetPositionOnSpline(destPos + ahead * dirMul, out end, out endTangent);
        endTangent *= dirMul;

        way = route.useKeypoints && route.p1 && route.p2
            ? new BezierRearrange(car.transform.position, end, route.p1.position, route.p2.position)
            : new BezierRearrange(car.transform.position, car.transform.forward, end, endTangent, route.curveParam, route.curveParam2);
        additionalRotation = route.additionalRotation;
        Begin(car, timeScale, null, camHolder, angleRound, 0f, onFinish, speedCorrector, brakesCorrector);
        if (route.fxs)
            fxs = route.fxs.Activate(car);
    }

    /// <summary>
    /// Moves the car to position, arriving along direction; curveParam and curveParam2 shape the
    /// curve as in BezierRearrange. camRangeFix limits how far (degrees) the heading may lag behind
    /// the curve, 0 for no limit; timeScaleAnimation, when set, gives the time scale from the
    /// progress instead of timeScale.
    /// </summary>
    public void Activate(CarDragRace car, Vector3 position, Vector3 direction, float curveParam, float curveParam2, float timeScale,
        Func<float, float, float> speedCorrector = null, float angleRound = 0f, Func<float, float> brakesCorrector = null, Action rearrangeFinish = null,
        float camRangeFix = 0f, AnimationCurve timeScaleAnimation = null, CameraHolder camHolder = null)
    {
        way = new BezierRearrange(car.transform.position, car.transform.forward, position, direction.normalized, curveParam, curveParam2);
        additionalRotation = null;
        Begin(car, timeScale, timeScaleAnimation, camHolder, angleRound, camRangeFix, rearrangeFinish, speedCorrector, brakesCorrector);
    }

    void Begin(CarDragRace car, float timeScale, AnimationCurve timeScaleAnimation, CameraHolder camHolder, float angleRound, float camRangeFix,
        Action onFinish, Func<float, float, float> speedCorrector, Func<float, float> brakesCorrector)
    {
        if (running)
            Finish(false);
        this.car = car;
        this.timeScale = timeScale;
        this.timeScaleAnimation = timeScaleAnimation;
        this.camHolder = camHolder;
        this.angleRound = angleRound;
        this.camRangeFix = camRangeFix;
        this.onFinish = onFinish;
        this.speedCorrector = speedCorrector;
        this.brakesCorrector = brakesCorrector;
        fxs = null;
        startSpeed = speed = car.rigidbody.velocity.magnitude;
        position = car.transform.position;
        tangent = car.transform.forward;
        running = true;
        car.rearrange = this;

        if (camHolder != null)
        {
            camHolder.target = car.transform;
            camHolder.Start(car.playerCarId);
            updater = gameObject.AddComponent<CameraHolderUpdater>();
            updater.holder = camHolder;
        }
    }

    /// <summary>
    /// Ends a running move where the car is, without its finish callback.
    /// </summary>
    public void StopController()
    {
        if (running)
            Finish(false);
    }

    /// <summary>
    /// Sets the car's roll.
    /// </summary>
    public void ZRotation(float angle)
    {
        var euler = transform.eulerAngles;
        euler.z = angle;
        transform.eulerAngles = euler;
    }

    void FixedUpdate()
    {
        if (!running)
            return;
        float dt = Time.fixedDeltaTime;
        float progress = way.Progress;
        speed = speedCorrector != null ? speedCorrector(startSpeed, progress) : startSpeed;
        if (brakesCorrector != null)
            car.carX.brake = brakesCorrector(progress);
        SloMoManager.Set(this, timeScaleAnimation != null && timeScaleAnimation.length > 0 ? timeScaleAnimation.Evaluate(progress) : timeScale);
        if (camHolder != null)
            camHolder.timer += dt;

        if (way.Length <= 0f || !way.Move(speed * dt, ref position, ref tangent))
        {
            Finish(true);
            return;
        }

        Quaternion along = Quaternion.LookRotation(tangent);
        Quaternion heading = along;
        if (additionalRotation != null && additionalRotation.length > 0)
            heading = heading * Quaternion.AngleAxis(additionalRotation.Evaluate(progress), Vector3.up);
        Quaternion current = car.transform.rotation;
        float turn = Quaternion.Angle(current, heading);
        if (angleRound > 0f && turn > angleRound * dt)
            heading = Quaternion.Slerp(current, heading, angleRound * dt / turn);
        float lag = Quaternion.Angle(along, heading);
        if (camRangeFix > 0f && lag > camRangeFix)
            heading = Quaternion.Slerp(along, heading, camRangeFix / lag);

        car.transform.position = position;
        car.transform.rotation = heading;
        car.rigidbody.velocity = tangent * speed;
    }

    void Finish(bool callback)
    {
        running = false;
        SloMoManager.Reset(this);
        car.rigidbody.velocity = car.transform.forward * speed;
        if (camHolder != null)
        {
            camHolder.Stop(car.playerCarId);
            Destroy(updater);
            camHolder = null;
        }
        if (fxs != null)
        {
            fxs.ForEach(fx => fx.Stop());
            fxs = null;
        }
        car.rearrange = null;
        if (callback && onFinish != null)
            onFinish();
    }
}
