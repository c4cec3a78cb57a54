/*
 * Drives a chase camera each frame. It reads the car's speed in miles per hour and samples
 * speed-keyed curves from a default settings block. It blends that toward a selected additional
 * block, then toward a nitro block, and places the controlled transform behind the point of
 * interest, looking at it, with shake, field of view and vignette values applied. Height, distance
 * and horizontal angle offsets are a base value plus stacks of time-driven values, and a
 * persistent value folds its last sample back into the base when it finishes. SetSecondPOI changes
 * the followed and looked-at targets at once, over a duration, or after a delay that Update counts
 * down. Awake must run before any offset setter or SetSecondPOI because it creates the three
 * stacks, and OnEnable resolves the car and builds the rotation helper that Update relies on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class FixedCamera : FollowerBase
{
    /// <summary>
    /// Each instance registers here under carName in OnEnable and is unregistered in OnDisable.
    /// </summary>
    public static SingletonesHolder<FixedCamera> holder = new SingletonesHolder<FixedCamera>();

    /// <summary>
    /// Captured in LateUpdate, so it holds the position after this frame's placement and shake.
    /// </summary>
    public Vector3 PrevPostion
    {
        get { return _prevPostion; }
    }

    public Quaternion PrevRotation
    {
        get { return _prevRotation; }
    }

    public float PrevFov
    {
        get { return _prevFov; }
    }


    #region ChangableValue
    /// <summary>
    /// Contract for a value sampled once per frame: Get advances the value's own clock by the given
    /// delta and returns the current sample, and IsActive tells a ValuesStack whether to keep it.
    /// When persistent is set, the stack hands the last sample to its accessor on removal.
    /// </summary>
    public abstract class ChangableValue
    {
        internal bool persistent;
        public abstract float Get(float deltaTime);
        public abstract bool IsActive();
        public bool IsPersistent
        {
            get { return persistent; }
        }
    }

    /// <summary>
    /// Plays a curve from time zero at frame-time pace and stays active until the timer reaches the
    /// Duration() read once at construction; a null curve gives duration 0, so it is inactive from
    /// the start.
    /// </summary>
    public class AnimValue : ChangableValue
    {
        AnimationCurve value;
        float animTimer;
        float duration;
        public AnimValue(AnimationCurve value, bool persistent = false)
        {
            this.persistent = persistent;
            this.value = value;
            this.animTimer = 0;
            this.duration = value == null ? 0 : value.Duration();
        }
        public override float Get(float deltaTime)
        {
            // The timer advances before sampling, so the first sample is taken at deltaTime, not
            // at zero.
            this.animTimer += deltaTime;
            return value.Evaluate(animTimer);
        }
        /// <summary>
        /// Rewinds to the curve start so the same instance can be added again; duration keeps its
        /// constructor value.
        /// </summary>
        public void Reset()
        {
            this.animTimer = 0;
        }
        public override bool IsActive()
        {
            return animTimer < duration;
        }
    }
    /// <summary>
    /// Plays a curve over normalized time 0..1, scaled by an amplitude. Amplitude and duration
    /// start at zero, so IsActive stays false until Restart gives a positive duration.
    /// </summary>
    public class AmplifiedValue : ChangableValue
    {
        AnimationCurve value;
        float amplification;
        float amplificationTimer;
        float duration;
        public AmplifiedValue(AnimationCurve value, bool persistent = false)
        {
            this.persistent = persistent;
            this.value = value;
            this.amplificationTimer = 0;
            this.amplification = 0;
        }
        public void Restart(float amplification, float duration, float bound)
        {
            // Clamps the amplitude's magnitude to bound and keeps its sign: amplification -5 with
            // bound 3 gives abs 5 and -5 / 5 * 3 = -3. A value already within bound is kept as it
            // is.
            float abs = Mathf.Abs(amplification);
            if (bound < abs)
                amplification = amplification / abs * bound;
            this.amplification = amplification;
            this.duration = duration;
            this.amplificationTimer = 0;
        }
        public override float Get(float deltaTime)
        {
            amplificationTimer += deltaTime;
            // Dividing by duration reads the curve over 0..1 whatever the length: with duration 2
            // and 0.5 s elapsed, the curve is sampled at 0.25.
            return amplification * value.Evaluate(amplificationTimer / duration);
        }
        public override bool IsActive()
        {
            return amplificationTimer < duration;
        }
    }
    /// <summary>
    /// Sums the samples of every queued value each frame and drops the ones that have finished; the
    /// stack itself is always active. The accessor receives the final sample of a finished
    /// persistent value, and the FixedCamera lambdas add it into the matching base offset field.
    /// </summary>
    public class ValuesStack : ChangableValue
    {
        Action<float> originalValueAccessor;
        List<ChangableValue> stack = new List<ChangableValue>();
        public ValuesStack(Action<float> accessor)
        {
            this.originalValueAccessor = accessor;
        }
        public override float Get(float deltaTime)
        {
            float result = 0;
            // Walks from the end so that RemoveAt does not shift entries still to be visited. A
            // finished value still adds its final sample to this frame's sum before it is removed.
            for (int i = stack.Count; i > 0; --i)
            {
                var sample = stack[i - 1].Get(deltaTime);
                bool isActive = stack[i - 1].IsActive();
                result += sample;
                if (!isActive)
                {
                    // Update reads the base field before calling Get. A persistent value is
                    // therefore counted once this frame through the returned sum, and from the
                    // next frame on through the base field.
                    if (stack[i - 1].persistent)
                        originalValueAccessor(sample);
                    stack.RemoveAt(i-1);
                }
            }
            return result;
        }
        
        public override bool IsActive()
        {
            return true;
        }
        public void Add(ChangableValue value)
        {
            // Null is ignored, so callers may pass optional values straight through.
            if (value != null)
                stack.Add(value);
        }
        /// <summary>
        /// Replaces all entries, including unfinished persistent ones, without folding their
        /// samples into the base.
        /// </summary>
        public void Set(ChangableValue value)
        {
            stack.Clear();
            if (value != null)
                stack.Add(value);
        }
    }
    #endregion

    public CameraSettings defaultSettings = new CameraSettings();
    public CameraSettings nitroSettings = new CameraSettings();
    public List<CameraSettings> additionalSettings = new List<CameraSettings>();
    /// <summary>
    /// Built in Awake with defaultSettings at index 0 and additionalSettings[i] at index i + 1, so
    /// additionalSet 0 means the default block.
    /// </summary>
    private List<CameraSettings> settingsSet;

    private delegate float SettingGetter(CameraSettings s, float speed);

    private delegate Color SettingGetterColor(CameraSettings s, float speed);

    /// <summary>
    /// Seconds for a blend weight to rise from 0 to 1. Update uses it for both the nitro weight and
    /// the additional-settings weight, just as fromNitroSettingsDuration sets how fast both fall.
    /// The inspector range keeps it above zero, which matters because Update divides by it.
    /// </summary>
    [Range(0.01f, 10f)]
    public float toNitroSettingsDuration = 2f;

    [Range(0.01f, 10f)]
    public float fromNitroSettingsDuration = 0.5f;
    /// <summary>
    /// Nitro blend weight in 0..1, moved toward 1 while turbo is active and toward 0 otherwise.
    /// </summary>
    private float toNitroSettingsParam = 0f;
    private bool additionalSetActivated = false;
    /// <summary>
    /// Stays at its last index after DeactivateSettings, so the weight can fade out of the block
    /// that was in use.
    /// </summary>
    private int additionalSet = 0;
    private float additionalSetParam = 0f;

    /// <summary>
    /// These three are passed to AcceleratedRotation in OnEnable, so later changes take effect only
    /// after the component is enabled again.
    /// </summary>
    public float angleAcc = 100f;
    public float thresholdAng = 2f;
    public float thresholdSpeedComptensation = 10f;

    private AcceleratedRotation rotation = null;
    /// <summary>
    /// One-shot: Update snaps the heading once and clears it.
    /// </summary>
    public bool instantSwitch = false;
    public bool instantRotation = false;
    public float instantRotationSpeed = 0;

    public SpeedIncrease increase = new SpeedIncrease();
    /// <summary>
    /// 0 uses scaled frame time and 1 uses unscaled time; values in between blend the two, so 0.5
    /// with a paused deltaTime of 0 and an unscaled 0.016 gives 0.008.
    /// </summary>
    public float unscaledTimeCoeff = 0;

    private float horizontalAngleOffset = 0f;
    private ValuesStack horizontalAngleOffset_c;
    public float heightOffset = 0f;
    private ValuesStack heightOffset_c;
    /// <summary>
    /// The Prev fields hold the values at the moment of a switch and serve as start points for the
    /// transition lerp in Update.
    /// </summary>
    private float heightOffsetPrev = 0f;
    private float distanceOffset = 0f;
    private ValuesStack distanceOffset_c;
    private float distanceOffsetPrev = 0f;
    /// <summary>
    /// The stack values from the last applied CamPOIInfo, kept so that a repeated identical request
    /// can be recognized.
    /// </summary>
    private ChangableValue heightOffsetApplied = null;
    private ChangableValue distanceOffsetApplied = null;
    private float poiYOffsetOffset = 0f;
    /// <summary>
    /// Full camera rotation captured at a switch; the instantRotation mode lerps from it during the
    /// transition.
    /// </summary>
    private Quaternion rotationPrev = Quaternion.identity;
    protected Transform poi = null;

    private Camera controlledCam;
    private Transform secondPoi = null;
    private Transform poiPrev = null;

    /// <summary>
    /// Counts down from switchDuration in Update; the transition runs while it is above the frame
    /// delta.
    /// </summary>
    private float switchTime = 0f;
    private float switchDuration = 0f;

    private CameraShaker _cameraShaker = new CameraShaker();

    private Vector3 _prevPostion = new Vector3(0, 0, 0);
    private Quaternion _prevRotation = new Quaternion(0, 0, 0, 0);
    private float _prevFov = 0;

    /// <summary>
    /// Adds on top of any values already running; the stack exists only after Awake.
    /// </summary>
    public void SetHO(ChangableValue hov)
    {
        heightOffset_c.Add(hov);
    }

    public void SetDO(ChangableValue dov)
    {
        distanceOffset_c.Add(dov);
    }

    public void SetAO(ChangableValue aov)
    {
        horizontalAngleOffset_c.Add(aov);
    }

    /// <summary>
    /// Swaps the primary point at once, with no transition, and returns the previous one.
    /// </summary>
    public Transform SwitchPoi(Transform newPoi)
    {
        Transform result = poi;
        poi = newPoi;
        return result;
    }

    public Transform Poi
    {
        get { return poi; }
    }

    /// <summary>
    /// Redirects both the transform that is moved and the Camera whose field of view is set, and
    /// returns the previously controlled Camera so it can be passed back later.
    /// </summary>
    public override Camera SubstituteCamera(Camera cam)
    {
        Camera ret = controlledCam;
        controlled = cam.transform;
        controlledCam = cam;
        return ret;
    }

    /// <summary>
    /// Treats a missing value as a zero contribution.
    /// </summary>
    float Delta(ChangableValue v, float dt)
    {
        return v == null ? 0 : v.Get(dt);
    }

    public Transform SecondPoi
    {
        get { return secondPoi; }
    }

    /// <summary>
    /// A null primary point falls back to the car's transform.
    /// </summary>
    public Transform PrimaryPoi(Transform p)
    {
        return p != null ? p : car.transform;
    }

    /// <summary>
    /// idx 0 selects settingsSet[1], the first additional block. Any out-of-range index deactivates
    /// instead, and Update then ramps the blend weight accordingly.
    /// </summary>
    public void ActivateSettings(int idx)
    {
        if (0 <= idx && idx < additionalSettings.Count)
        {
            additionalSetActivated = true;
            additionalSet = idx + 1;
        }
        else additionalSetActivated = false;
    }

    public void DeactivateSettings()
    {
        additionalSetActivated = false;
    }

    public void SwitchPP(PostProcessorParams newPpParams)
    {
        // Activates only when a different reference is passed, so repeated calls with the same
        // parameters do nothing.
        if (newPpParams != ppParams)
        {
            ppParams = newPpParams;
            ppParams.Activate(false, 0, false, 0);
        }
    }

    protected PostProcessorParams ppParams;

    /// <summary>
    /// Describes one target switch: new offsets and stacks, a second point to look toward, a
    /// primary point to follow, post-processing parameters, a transition duration and a delay
    /// before the switch.
    /// </summary>
    public struct CamPOIInfo
    {
        public CamPOIInfo(PostProcessorParams newParams, float heightOffset = 0.0f, float distanceOffset = 0.0f, Transform secPoi = null, float duration = 0.0f, float delay = 0.0f, Transform primaryPoi = null, ChangableValue heightOffset_c = null, ChangableValue distanceOffset_c = null)
        {
            this.heightOffset = heightOffset;
            this.distanceOffset = distanceOffset;
            this.secPoi = secPoi;
            this.duration = duration;
            this.delay = delay;
            this.primaryPoi = primaryPoi;
            this.heightOffset_c = heightOffset_c;
            this.distanceOffset_c = distanceOffset_c;
            this.ppParams = newParams;
        }

        public float heightOffset;
        public float distanceOffset;
        public Transform secPoi;
        public float duration;
        public float delay;
        public Transform primaryPoi;
        public ChangableValue heightOffset_c;
        public ChangableValue distanceOffset_c;
        public PostProcessorParams ppParams;
    }

    /// <summary>
    /// Holds a pending switch; a delay above epsilon means Update is still counting it down.
    /// </summary>
    protected CamPOIInfo delayedInfo = new CamPOIInfo(null, 0.0f, 0.0f, null);

    public bool showPoiLog;

    public void SetSecondPOI(CamPOIInfo info)
    {
        // A null primary is replaced by the car before comparing, so null and the car's transform
        // count as the same request.
        info.primaryPoi = PrimaryPoi(info.primaryPoi);
        // A request matching the current state changes nothing except cancelling a pending delayed
        // switch. Duration and ppParams are not part of this comparison.
        if (secondPoi == info.secPoi && poi == info.primaryPoi && heightOffset == info.heightOffset && distanceOffset == info.distanceOffset && heightOffsetApplied == info.heightOffset_c &&
            distanceOffsetApplied == info.distanceOffset_c)
        {
            delayedInfo.delay = 0;
            return;
        }
        if (showPoiLog)
        {
            Debug.Log(" : rt " + Time.realtimeSinceStartup + " : delay  " + info.delay + " dur: " + info.duration + " : h " + info.heightOffset + " Poi " + info.secPoi.name);
        }
        // A delayed request replaces any earlier pending one. Update later calls back with the
        // delay at or below epsilon, which takes the immediate branch.
        if (info.delay > Mathf.Epsilon)
        {
            delayedInfo = info;
        }
        else
        {
            // Clearing the delay stops Update from firing this request again.
            delayedInfo.delay = 0;
            // The current state is snapshotted before it is overwritten, because these values are
            // the start points of the transition.
            heightOffsetPrev = heightOffset;
            distanceOffsetPrev = distanceOffset;
            rotationPrev = controlled != null ? controlled.transform.rotation : Quaternion.identity;
            // With no current point, the new primary point is also the start, so the position does
            // not travel during the transition.
            poiPrev = poi ? poi : info.primaryPoi;
            heightOffset = info.heightOffset;
            distanceOffset = info.distanceOffset;
            // Set discards any values still running in the stacks.
            heightOffset_c.Set(info.heightOffset_c);
            distanceOffset_c.Set(info.distanceOffset_c);
            heightOffsetApplied = info.heightOffset_c;
            distanceOffsetApplied = info.distanceOffset_c;
            switchDuration = info.duration;
            // A zero duration makes the check in Update fail at once, so the switch is instant.
            switchTime = info.duration;
            secondPoi = info.secPoi;
            poi = info.primaryPoi;
            // Only a present and different parameter set is applied. With a positive duration it
            // goes through the PostParamsSwitch coroutine; otherwise the blur factor is set to 1
            // and the parameters are activated at once.
            if (info.ppParams && info.ppParams != ppParams)
            {
                ppParams = info.ppParams;
                if (switchDuration > 0)
                    StartCoroutine(PostParamsSwitch(switchDuration, ppParams));
                else
                {
                    insideSwitch = false;

                    PostProcessor.instance.BlurFactor = 1;
                    ppParams.Activate(false, 0, false, 0);
                }
            }

        }
    }

    void Awake()
    {
        if (Settings.isATVMode)
        {
            // Curve distance minus a negative offset pulls the camera 2 units closer in ATV mode.
            distanceOffset = Settings.isATVMode ? -2 : 0;
        }
        settingsSet = new List<CameraSettings>(additionalSettings.Count + 1);
        settingsSet.Add(defaultSettings);
        settingsSet.AddRange(additionalSettings);
        // The lambdas capture this instance, so a finished persistent value adds its last sample
        // into these fields.
        horizontalAngleOffset_c = new ValuesStack((float delta) => { horizontalAngleOffset += delta; });
        heightOffset_c = new ValuesStack((float delta) => { heightOffset += delta; });
        distanceOffset_c = new ValuesStack((float delta) => { distanceOffset += delta; });
    }

    protected virtual void OnEnable()
    {
        holder.Register(this, carName);
        // Falls back to the main camera when no transform was assigned.
        if (controlled == null)
        {
            controlled = Camera.main.transform;
        }
        controlledCam = controlled.gameObject.GetComponent<Camera>();
        var l = controlled.GetComponent<AudioListener>();
        // The camera moves in Update rather than in physics steps, so the listener tracks its
        // velocity per frame.
        if (l)
            l.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;

        // Enabling resets to the default block and makes the car the primary point again, dropping
        // any earlier primary point.
        additionalSetActivated = false;
        additionalSet = 0;

        car = CarDragRace.holder.Resolve(carName);
        poi = car.transform;

        rotation = new AcceleratedRotation(angleAcc, thresholdSpeedComptensation, thresholdAng, 0f, 1f);
    }

    void OnDisable()
    {
        holder.Unregister(this);
    }
   
    /// <summary>
    /// These per-setting getters are virtual so subclasses can derive values differently; the
    /// constant-valued ones ignore speed.
    /// </summary>
    protected virtual float distanceBySpeed(CameraSettings s, float speed)
    {
        return s.distanceBySpeed.Evaluate(speed);
    }

    protected virtual float heightBySpeed(CameraSettings s, float speed)
    {
        return s.heightBySpeed.Evaluate(speed);
    }

    protected virtual float horizontalAngleBySpeed(CameraSettings s, float speed)
    {
        return s.horizontalAngleBySpeed.Evaluate(speed);
    }

    protected virtual float poiYOffsetBySpeed(CameraSettings s, float speed)
    {
        return s.poiYOffsetBySpeed.Evaluate(speed);
    }

    protected virtual float fovBySpeed(CameraSettings s, float speed)
    {
        return s.fovBySpeed.Evaluate(speed);
    }

    protected virtual float shakeFactorBySpeed(CameraSettings s, float speed)
    {
        return s.shakeFactorBySpeed.Evaluate(speed);
    }

    protected virtual float shakeAngleHorzSpeedBySpeed(CameraSettings s, float speed)
    {
        return s.shakeAngleHorzSpeed;
    }

    protected virtual float shakeAngleVertSpeedBySpeed(CameraSettings s, float speed)
    {
        return s.shakeAngleVertSpeed;
    }

    protected virtual float shakeAngleHorzMaxBySpeed(CameraSettings s, float speed)
    {
        return s.shakeAngleHorzMax;
    }

    protected virtual float shakeAngleVertMaxBySpeed(CameraSettings s, float speed)
    {
        return s.shakeAngleVertMax;
    }

    protected virtual float shakeLengthBySpeed(CameraSettings s, float speed)
    {
        return s.shakeLength;
    }

    protected virtual float speedOffsetForNitroBySpeed(CameraSettings s, float speed)
    {
        return s.speedOffsetForNitro;
    }

    protected virtual float vignetteBeginBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteBeginBySpeed.Evaluate(speed);
    }

    protected virtual float vignetteExpandBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteExpandBySpeed.Evaluate(speed);
    }

    protected virtual Color vignetteColorBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteColor;
    }

    /// <summary>
    /// Two-stage blend: default 5 and additional 7 at weight 0.5 give 6, then nitro 10 at weight
    /// 0.2 gives 6.8. With no block selected, index 0 is the default itself.
    /// </summary>
    float GetValue(SettingGetter get, float speed)
    {
        var additional = Mathf.Lerp(get(defaultSettings, speed), get(settingsSet[additionalSet], speed), additionalSetParam);
        return Mathf.Lerp(additional, get(nitroSettings, speed), toNitroSettingsParam);
    }

    Color GetColorValue(SettingGetterColor get, float speed)
    {
        var additional = Color.Lerp(get(defaultSettings, speed), get(settingsSet[additionalSet], speed), additionalSetParam);
        return Color.Lerp(additional, get(nitroSettings, speed), toNitroSettingsParam);
    }

    protected virtual void Update()
    {
        // Frame step used for every timer and blend in this frame.
        float delta = Mathf.Lerp(Time.deltaTime, Time.unscaledDeltaTime, unscaledTimeCoeff);
        // When the countdown expires, the stored request is applied with a delay at or below
        // epsilon, which makes it take effect immediately.
        if (delayedInfo.delay > Mathf.Epsilon)
        {
            delayedInfo.delay -= delta;
            if (delayedInfo.delay <= Mathf.Epsilon)
                SetSecondPOI(delayedInfo);
        }

        // With toNitroSettingsDuration 2 and a delta of 0.5, the weight rises by 0.25 per frame;
        // the clamp keeps it in 0..1.
        additionalSetParam += !additionalSetActivated ? -delta / fromNitroSettingsDuration : delta / toNitroSettingsDuration;
        additionalSetParam = Mathf.Clamp(additionalSetParam, 0, 1);

        toNitroSettingsParam += !car.IsTurboChargeActive ? -delta / fromNitroSettingsDuration : delta / toNitroSettingsDuration;
        toNitroSettingsParam = Mathf.Clamp(toNitroSettingsParam, 0, 1);

        // All curves are keyed by this speed value.
        float speed = car.carX.speedMPH;
        float distancePOI;
        float height;
        float horizontalAngle;
        float poiYOffset;
        float fov;
        float shakeFactor;
        float shakeAngleHorzSpeed;
        float shakeAngleVertSpeed;
        float shakeAngleHorzMax;
        float shakeAngleVertMax;
        float shakeLength;
        float vignetteBegin;
        float vignetteExpand;
        Color vignetteColor;
        float speedOffsetForNitro;
        // Same order as GetValue: default toward the additional block, then toward nitro. Each
        // stage is skipped when its weight is at or below epsilon, so the result equals the
        // unblended source.
        if (Mathf.Epsilon < additionalSetParam)
        {
            distancePOI = Mathf.Lerp(distanceBySpeed(defaultSettings, speed), distanceBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            height = Mathf.Lerp(heightBySpeed(defaultSettings, speed), heightBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            horizontalAngle = Mathf.Lerp(horizontalAngleBySpeed(defaultSettings, speed), horizontalAngleBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            poiYOffset = Mathf.Lerp(poiYOffsetBySpeed(defaultSettings, speed), poiYOffsetBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            fov = Mathf.Lerp(fovBySpeed(defaultSettings, speed), fovBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeFactor = Mathf.Lerp(shakeFactorBySpeed(defaultSettings, speed), shakeFactorBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeAngleHorzSpeed = Mathf.Lerp(shakeAngleHorzSpeedBySpeed(defaultSettings, speed), shakeAngleHorzSpeedBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeAngleVertSpeed = Mathf.Lerp(shakeAngleVertSpeedBySpeed(defaultSettings, speed), shakeAngleVertSpeedBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeAngleHorzMax = Mathf.Lerp(shakeAngleHorzMaxBySpeed(defaultSettings, speed), shakeAngleHorzMaxBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeAngleVertMax = Mathf.Lerp(shakeAngleVertMaxBySpeed(defaultSettings, speed), shakeAngleVertMaxBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeLength = Mathf.Lerp(shakeLengthBySpeed(defaultSettings, speed), shakeLengthBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            vignetteBegin = Mathf.Lerp(vignetteBeginBySpeed(defaultSettings, speed), vignetteBeginBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            vignetteExpand = Mathf.Lerp(vignetteExpandBySpeed(defaultSettings, speed), vignetteExpandBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            vignetteColor = Color.Lerp(vignetteColorBySpeed(defaultSettings, speed), vignetteColorBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            speedOffsetForNitro = Mathf.Lerp(speedOffsetForNitroBySpeed(defaultSettings, speed), speedOffsetForNitroBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            if (Mathf.Epsilon < toNitroSettingsParam)
            {
                distancePOI = Mathf.Lerp(distancePOI, distanceBySpeed(nitroSettings, speed), toNitroSettingsParam);
                height = Mathf.Lerp(height, heightBySpeed(nitroSettings, speed), toNitroSettingsParam);
                horizontalAngle = Mathf.Lerp(horizontalAngle, horizontalAngleBySpeed(nitroSettings, speed), toNitroSettingsParam);
                poiYOffset = Mathf.Lerp(poiYOffset, poiYOffsetBySpeed(nitroSettings, speed), toNitroSettingsParam);
                fov = Mathf.Lerp(fov, fovBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeFactor = Mathf.Lerp(shakeFactor, shakeFactorBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleHorzSpeed = Mathf.Lerp(shakeAngleHorzSpeed, shakeAngleHorzSpeedBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleVertSpeed = Mathf.Lerp(shakeAngleVertSpeed, shakeAngleVertSpeedBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleHorzMax = Mathf.Lerp(shakeAngleHorzMax, shakeAngleHorzMaxBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleVertMax = Mathf.Lerp(shakeAngleVertMax, shakeAngleVertMaxBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeLength = Mathf.Lerp(shakeLength, shakeLengthBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteBegin = Mathf.Lerp(vignetteBegin, vignetteBeginBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteExpand = Mathf.Lerp(vignetteExpand, vignetteExpandBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteColor = Color.Lerp(vignetteColor, vignetteColorBySpeed(nitroSettings, speed), toNitroSettingsParam);
                speedOffsetForNitro = Mathf.Lerp(speedOffsetForNitro, speedOffsetForNitroBySpeed(nitroSettings, speed), toNitroSettingsParam);
            }
        }
        else
        {
            distancePOI = distanceBySpeed(defaultSettings, speed);
            height = heightBySpeed(defaultSettings, speed);
            horizontalAngle = horizontalAngleBySpeed(defaultSettings, speed);
            poiYOffset = poiYOffsetBySpeed(defaultSettings, speed);
            fov = fovBySpeed(defaultSettings, speed);
            shakeFactor = shakeFactorBySpeed(defaultSettings, speed);
            shakeAngleHorzSpeed = shakeAngleHorzSpeedBySpeed(defaultSettings, speed);
            shakeAngleVertSpeed = shakeAngleVertSpeedBySpeed(defaultSettings, speed);
            shakeAngleHorzMax = shakeAngleHorzMaxBySpeed(defaultSettings, speed);
            shakeAngleVertMax = shakeAngleVertMaxBySpeed(defaultSettings, speed);
            shakeLength = shakeLengthBySpeed(defaultSettings, speed);
            vignetteBegin = vignetteBeginBySpeed(defaultSettings, speed);
            vignetteExpand = vignetteExpandBySpeed(defaultSettings, speed);
            vignetteColor = vignetteColorBySpeed(defaultSettings, speed);
            speedOffsetForNitro = speedOffsetForNitroBySpeed(defaultSettings, speed);
            if (Mathf.Epsilon < toNitroSettingsParam)
            {
                distancePOI = Mathf.Lerp(distancePOI, distanceBySpeed(nitroSettings, speed), toNitroSettingsParam);
                height = Mathf.Lerp(height, heightBySpeed(nitroSettings, speed), toNitroSettingsParam);
                horizontalAngle = Mathf.Lerp(horizontalAngle, horizontalAngleBySpeed(nitroSettings, speed), toNitroSettingsParam);
                poiYOffset = Mathf.Lerp(poiYOffset, poiYOffsetBySpeed(nitroSettings, speed), toNitroSettingsParam);
                fov = Mathf.Lerp(fov, fovBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeFactor = Mathf.Lerp(shakeFactor, shakeFactorBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleHorzSpeed = Mathf.Lerp(shakeAngleHorzSpeed, shakeAngleHorzSpeedBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleVertSpeed = Mathf.Lerp(shakeAngleVertSpeed, shakeAngleVertSpeedBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleHorzMax = Mathf.Lerp(shakeAngleHorzMax, shakeAngleHorzMaxBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleVertMax = Mathf.Lerp(shakeAngleVertMax, shakeAngleVertMaxBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeLength = Mathf.Lerp(shakeLength, shakeLengthBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteBegin = Mathf.Lerp(vignetteBegin, vignetteBeginBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteExpand = Mathf.Lerp(vignetteExpand, vignetteExpandBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteColor = Color.Lerp(vignetteColor, vignetteColorBySpeed(nitroSettings, speed), toNitroSettingsParam);
                speedOffsetForNitro = Mathf.Lerp(speedOffsetForNitro, speedOffsetForNitroBySpeed(nitroSettings, speed), toNitroSettingsParam);
            }
        }

        var a_distancePOI = distancePOI;
        var a_height = height;
        var a_horizontalAngle = horizontalAngle;
        var a_poiYOffset = poiYOffset;
        var a_fov = fov;
        var a_shakeFactor = shakeFactor;
        var a_shakeAngleHorzSpeed = shakeAngleHorzSpeed;
        var a_shakeAngleVertSpeed = shakeAngleVertSpeed;
        var a_shakeAngleHorzMax = shakeAngleHorzMax;
        var a_shakeAngleVertMax = shakeAngleVertMax;
        var a_shakeLength = shakeLength;

        // Vignette and speed offset are pushed to the post processor every frame, regardless of
        // which block supplied them.
        PostProcessor.instance.VignetteBeginRadius = vignetteBegin;
        PostProcessor.instance.VignetteExpandRadius = vignetteExpand;
        PostProcessor.instance.VignetteColor = vignetteColor;
        PostProcessor.instance.SpeedOffset = speedOffsetForNitro;

        Vector3 lookPoint = Vector3.zero;
        float totalOffsetHA;
        // Without a second point, the heading is the primary point's forward rotated around up by
        // the curve angle plus the offsets. With a second point, it is the direction toward that
        // point. Either way it is flattened to horizontal and normalized.
        if (secondPoi == null)
        {
            totalOffsetHA = horizontalAngleOffset + Delta(horizontalAngleOffset_c, delta);
            lookPoint = Quaternion.AngleAxis(a_horizontalAngle + totalOffsetHA, Vector3.up) * poi.transform.forward;
        }
        else
        {
            lookPoint = secondPoi.transform.position - poi.transform.position;
        }
        lookPoint.y = 0;
        lookPoint = lookPoint.normalized;

        Vector3 targetLook;

        Vector3 targetPosition = poi.transform.position;
        float targetHeight = heightOffset;
        float targetDistance = distanceOffset;

        // n runs from 0 to 1 during the transition: with duration 1 and 0.75 s left, n is 0.25.
        // Once switchTime is not above delta it stops decreasing, and the final values are used
        // unchanged.
        if (switchTime > delta)
        {
            switchTime -= delta;
            var n = 1f - switchTime / switchDuration;
            targetHeight = Mathf.Lerp(heightOffsetPrev, heightOffset, n);
            targetPosition = Vector3.Lerp(poiPrev.transform.position, targetPosition, n);
            targetDistance = Mathf.Lerp(distanceOffsetPrev, distanceOffset, n);
        }
        // Stack samples are added on top of the base offsets or the interpolated ones.
        targetHeight += Delta(heightOffset_c, delta);
        targetDistance += Delta(distanceOffset_c, delta);
        if (instantSwitch)
        {
            targetLook = lookPoint;
            instantSwitch = false;
        }
        else if (instantRotation)
        {
            // With zero speed and no transition running, the heading snaps to the target.
            if (instantRotationSpeed < Mathf.Epsilon && switchTime < delta)
            {
                targetLook = lookPoint;
            }
            else
            {
                // Compares the camera's flattened current heading with the target heading to get
                // the angle still to turn.
                var thisFrame = Quaternion.LookRotation(lookPoint);
                var camLook = controlled.transform.forward;
                camLook.y = 0;
                var thisPrev = Quaternion.LookRotation(camLook.normalized);
                float angle = Quaternion.Angle(thisPrev, thisFrame);
                if (angle < Mathf.Epsilon)
                {
                    targetLook = lookPoint;
                }
                else
                {
                    // During a transition, the rotation is lerped from the rotation captured at
                    // the switch, not from the current heading.
                    if (switchTime > delta)
                    {
                        var n = 1f - switchTime / switchDuration;
                        targetLook = (Quaternion.Lerp(rotationPrev, thisFrame, n) * Vector3.forward);
                    }
                    else
                    {
                        // increase returns degrees per second, and delta turns that into degrees
                        // for this frame: with 6 degrees left to turn out of an angle of 30, the
                        // lerp factor is 0.2, capped at 1.
                        var rotationSpeed = increase.Update(angle, delta, instantRotationSpeed) * delta;
                        targetLook = (Quaternion.Lerp(thisPrev, thisFrame, Mathf.Min(rotationSpeed / angle, 1)) * Vector3.forward);
                    }
                }
            }
        }
        else
        {
            // Default mode: the accelerated rotation helper turns from the current forward toward
            // the target heading.
            targetLook = rotation.Calculate(controlled.transform.forward, lookPoint, delta).normalized;
        }

        // The camera is set back from the target along the heading by the curve distance plus the
        // offset; its height is replaced just below.
        Vector3 resultPosition = targetPosition - targetLook * (a_distancePOI + targetDistance);
        Vector3 targetPoi = targetPosition;

        // The look target is raised by the poi Y offset, and the camera height is measured from
        // that raised point.
        float totalPoiYOffset = a_poiYOffset + poiYOffsetOffset;
        targetPoi.y += totalPoiYOffset;
        resultPosition.y = targetPoi.y + a_height + targetHeight;
        controlled.position = resultPosition;

        // LookAt runs before the shaker, which then moves and rotates the camera on top of the
        // aimed pose.
        controlled.LookAt(targetPoi);

        _cameraShaker.Update(controlled, delta, shakeFactor, a_shakeAngleHorzSpeed, a_shakeAngleVertSpeed, a_shakeAngleHorzMax, a_shakeAngleVertMax, a_shakeLength);

        // A field of view at or below epsilon, for example from a curve that yields 0, leaves the
        // camera's current value unchanged.
        if ((controlledCam != null) && (fov > Mathf.Epsilon))
        {
            controlledCam.fieldOfView = fov;
        }
    }

    /// <summary>
    /// Runs after Update, so the snapshot includes placement and shake.
    /// </summary>
    void LateUpdate()
    {
        _prevPostion = controlled.position;
        _prevRotation = controlled.rotation;
        var camera = controlled.GetComponent<Camera>();
        if (camera)
            _prevFov = camera.fieldOfView;
    }

    /// <summary>
    /// Picks a rotation speed in degrees per second. It returns at most the speed that turns the
    /// remaining angle in fullRotationDesiredTime. While more speed is needed, it waits `after`
    /// seconds and then ramps from baseSpeed to untilValue over `duration`.
    /// </summary>
    [Serializable]
    public class SpeedIncrease
    {
        public float fullRotationDesiredTime = 0.3f;
        public float untilValue;
        public float after;
        public float duration;
        private float timer;
        private float last;

        public float Update(float angle, float deltaTime, float baseSpeed)
        {
            // If the cap is not above the base speed, no ramp applies.
            if (untilValue <= baseSpeed)
                return baseSpeed;
            last = Mathf.Max(last, baseSpeed);
            float desired = angle / fullRotationDesiredTime;
            // When the desired speed fits, it is used and the ramp timer restarts.
            if (desired <= last)
            {
                last = desired;
                timer = 0;
            }
            else
            {
                timer += deltaTime;
                // With base 90, untilValue 360, after 0.2 and duration 0.4, a timer of 0.4 gives
                // factor 0.5 and a speed of 225.
                if (timer >= after + duration)
                {
                    last = untilValue;
                }
                else if (timer > after)
                    last = Mathf.Lerp(baseSpeed, untilValue, (timer - after) / duration);
            }
            return last;
        }
    }

    /// <summary>
    /// One camera profile; each curve is evaluated at speed in miles per hour.
    /// </summary>
    [Serializable]
    public class CameraSettings
    {
        public float speedOffsetForNitro = 0;
        public AnimationCurve distanceBySpeed = new AnimationCurve();
        public AnimationCurve heightBySpeed = new AnimationCurve();
        public AnimationCurve horizontalAngleBySpeed = new AnimationCurve();
        public AnimationCurve poiYOffsetBySpeed = new AnimationCurve();
        public AnimationCurve fovBySpeed = new AnimationCurve();
        public AnimationCurve shakeFactorBySpeed = new AnimationCurve();
        public float shakeAngleHorzSpeed = 7f;
        public float shakeAngleVertSpeed = 7f;
        public float shakeAngleHorzMax = 0.3f;
        public float shakeAngleVertMax = 0.6f;
        public float shakeLength = 0.3f;
        public AnimationCurve vignetteBeginBySpeed = new AnimationCurve();
        public AnimationCurve vignetteExpandBySpeed = new AnimationCurve();
        public Color vignetteColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        public CameraSettings()
        {
        }

        /// <summary>
        /// Curves go through Duplicate(); scalars and the color are assigned directly.
        /// </summary>
        public CameraSettings(CameraSettings src)
        {
            distanceBySpeed = src.distanceBySpeed.Duplicate();
            heightBySpeed = src.heightBySpeed.Duplicate();
            horizontalAngleBySpeed = src.horizontalAngleBySpeed.Duplicate();
            poiYOffsetBySpeed = src.poiYOffsetBySpeed.Duplicate();
            fovBySpeed = src.fovBySpeed.Duplicate();
            shakeFactorBySpeed = src.shakeFactorBySpeed.Duplicate();
            shakeAngleHorzSpeed = src.shakeAngleHorzSpeed;
            shakeAngleVertSpeed = src.shakeAngleVertSpeed;
            shakeAngleHorzMax = src.shakeAngleHorzMax;
            shakeAngleVertMax = src.shakeAngleVertMax;
            shakeLength = src.shakeLength;
            speedOffsetForNitro = src.speedOffsetForNitro;
            vignetteBeginBySpeed = src.vignetteBeginBySpeed.Duplicate();
            vignetteExpandBySpeed = src.vignetteExpandBySpeed.Duplicate();
            vignetteColor = src.vignetteColor;
        }
    }

    /// <summary>
    /// Each shake angle ping-pongs between random targets on opposite sides of zero. The angles
    /// drive both a small positional offset and a roll and pitch of the camera.
    /// </summary>
    private class CameraShaker
    {
        private float _cameraShakeAngleHorz = 0f;
        private float _cameraShakeAngleHorzDesired = 0f;
        private float _cameraShakeAngleVert = 0f;
        private float _cameraShakeAngleVertDesired = 0f;

        public void Update(Transform targetTransform,
                           float deltaTime,
                           float shakeFactor,
                           float shakeAngleHorzSpeed,
                           float shakeAngleVertSpeed,
                           float shakeAngleHorzMax,
                           float shakeAngleVertMax,
                           float shakeLength)
        {
            ProcessShakeAngleAnimation(deltaTime, shakeFactor, shakeAngleHorzSpeed, shakeAngleHorzMax, ref _cameraShakeAngleHorz, ref _cameraShakeAngleHorzDesired);
            ProcessShakeAngleAnimation(deltaTime, shakeFactor, shakeAngleVertSpeed, shakeAngleVertMax, ref _cameraShakeAngleVert, ref _cameraShakeAngleVertDesired);

            // x follows the sine of the horizontal angle and z the sine of the vertical angle. y
            // is the product of the two (1 - cos) terms, which is much smaller for small angles.
            Vector3 cameraShake = new Vector3(shakeLength * Mathf.Sin(_cameraShakeAngleHorz * Mathf.Deg2Rad),
                                              shakeLength * (1f - Mathf.Cos(_cameraShakeAngleHorz * Mathf.Deg2Rad)) * (1f - Mathf.Cos(_cameraShakeAngleVert * Mathf.Deg2Rad)),
                                              shakeLength * Mathf.Sin(_cameraShakeAngleVert * Mathf.Deg2Rad));

            targetTransform.position += cameraShake;
            // The rotations are applied after the offset, around the transform's forward and right
            // axes, by the current angles in degrees.
            targetTransform.Rotate(targetTransform.forward, _cameraShakeAngleHorz);
            targetTransform.Rotate(targetTransform.right, _cameraShakeAngleVert);
        }

        private static void ProcessShakeAngleAnimation(float deltaTime, float factor, float angleSpeed, float angleMax, ref float shakeAngle, ref float shakeAngleDesired)
        {
            // The angle moves toward its target at factor times speed degrees per second. Once it
            // passes the target, it snaps there and picks a new target on the other side: after
            // falling, in 0 to max times factor; after rising, in minus max times factor to 0. A
            // factor of 0 freezes the angle.
            if (shakeAngle > shakeAngleDesired)
            {
                shakeAngle -= factor * angleSpeed * deltaTime;
                if (shakeAngle < shakeAngleDesired)
                {
                    shakeAngle = shakeAngleDesired;
                    shakeAngleDesired = UnityEngine.Random.Range(0f, angleMax * factor);
                }
            }
            else
            {
                shakeAngle += factor * angleSpeed * deltaTime;
                if (shakeAngle > shakeAngleDesired)
                {
                    shakeAngle = shakeAngleDesired;
                    shakeAngleDesired = UnityEngine.Random.Range(-angleMax * factor, 0f);
                }
            }
        }
    }
}
