/*
 * Drives a drag-race camera by sampling animation clips that move four marker objects (camera
 * position, point of interest and two car front points) and by turning car progress into
 * normalized clip time. In play mode, SetTrackPoints builds one animator per clip from the cars.
 * Each Update then adds their samples, applies the start inertia, shake and gear-shift offsets,
 * and turns the result into a look rotation and a position in this object's local space for the
 * camera. NotifyCloseUpCameraRequested switches to a close-up state machine that slows time before
 * the finish, pauses, then restores it, blended in from the race camera. In the editor, Update
 * rebuilds animators, spawns preview cars and previews single clips or captures the close-up
 * layout. Awake disables the component until SetTrackPoints enables it.
 */
using UnityEngine;
using dependency;

[ExecuteInEditMode]
public class SplineDrivenCameraController : DragRaceCameraController
{
    /// <summary>
    /// Feeds timing and car data to CloseUpCameraEffect, so the same effect can run on live race
    /// data (RuntimeCloseUpCameraDataBridge) or on a bridge supplied by the CloseUpCameraDebugger
    /// component.
    /// </summary>
    public interface ICloseUpCameraDataBridge
    {
        float timeBeforeFinish { get; }
        float deltaTime { get; }
        /// <summary>
        /// Write-only: the effect pushes its slow-motion factor through it and never reads it back.
        /// </summary>
        float timeScale {set; }
        /// <summary>
        /// Unscaled frame time; the pause and fade-out timers use it because scaled time stops
        /// while the time scale is 0.
        /// </summary>
        float deltaTimeReal { get; }
        float car1_speedKMH { get; }
        Vector3 car1_frontPointPosition { get; }

        /// <summary>
        /// Called once at the start of each effect update, before any property is read, so
        /// per-frame values such as deltaTimeReal are current.
        /// </summary>
        void Update();
    }

    [SerializeField]
    DebugMode _debugMode = DebugMode.None;
    [SerializeField]
    private CarDragRace _debugCarPrefab;
    [SerializeField]
    private AnimationClip _basePathClip;
    [SerializeField]
    private float _basePathDistance;
    [SerializeField]
    private float _relativePositionDistance;
    [SerializeField]
    private float _nitroDistance;
    [SerializeField]
    private GameObject _carFrontPointGO;
    [SerializeField]
    private GameObject _carFrontPointGO2;
    [SerializeField]
    private GameObject _cameraPositionGO;
    [SerializeField]
    private GameObject _cameraPointOfInterestGO;
    [SerializeField]
    private GameObject _cameraRotation;
    [SerializeField]
    private Transform _closeUpCameraTransform;
    [SerializeField, HideInInspector]
    private Quaternion _closeUpCameraRotation;
    [SerializeField, HideInInspector]
    private Vector3 _closeUpCameraRelativePosition;
    [SerializeField]
    private float _closeUpCameraDistMoveBeforeFinish;
    [SerializeField]
    private AnimationCurve _closeUpCameraSlowMotionFadeInTimeScale;
    [SerializeField]
    private float _closeUpCameraSlowMotionFadeInVirtualTime;
    [SerializeField]
    private float _closeUpCameraSlowMotionPauseRealTime;
    [SerializeField]
    private AnimationCurve _closeUpCameraSlowMotionFadeOutTimeScale;
    [SerializeField]
    private float _closeUpCameraSlowMotionFadeOutRealTime;
    [SerializeField]
    private float _speedFilterDistance = 10f;
    [SerializeField]
    private float _speedFilterSpeedMph = 100f;

    private CameraShaker _cameraShaker;
    /// <summary>
    /// Length of the blend from the race camera into the close-up camera; not serialized, so it
    /// keeps this value.
    /// </summary>
    private float _closeUpCameraFadeInTime = 0.65f;
    [SerializeField]
    private float _closeUpCameraZoombackTime = 1f;
    /// <summary>
    /// Time since the close-up was requested; it drives the blend and is reset in
    /// NotifyCloseUpCameraRequested.
    /// </summary>
    private float _closeUpCameraTime;
    [SerializeField]
    private float _cameraInertiaOnStartTime1 = 1.3f;
    /// <summary>
    /// The start inertia stays in its first phase until the car has moved this far from its launch
    /// point.
    /// </summary>
    [SerializeField]
    private float _cameraInertiaOnStartWaitDist = 5.0f;
    [SerializeField]
    private float _cameraInertiaOnStartWaitPow = 0.7f;
    [SerializeField]
    private float _cameraInertiaOnStartWaitFactor = 0.7f;

    [SerializeField]
    private float _cameraInertiaOnGearShiftTime1 = 0.05f;
    [SerializeField]
    private float _cameraInertiaOnGearShiftTime2 = 0.1f;
    [SerializeField]
    private float _cameraInertiaOnGearShiftAmp = 0.12f;

    [SerializeField]
    private float _cameraShakeFactor = 0.0025f;
    [SerializeField]
    private float _cameraShakeBoostFactor = 2.5f;
    [SerializeField]
    private float _cameraShakeStartSpeedMph = 40.0f;
    /// <summary>
    /// Shake angle limits are in degrees; the speeds set how fast the jitter moves toward its
    /// target.
    /// </summary>
    [SerializeField]
    private float _cameraShakeAngleHorzMax = 0.3f;
    [SerializeField]
    private float _cameraShakeAngleHorzSpeed = 7.0f;
    [SerializeField]
    private float _cameraShakeAngleVertMax = 0.6f;
    [SerializeField]
    private float _cameraShakeAngleVertSpeed = 7.0f;
    [SerializeField]
    private float _cameraShakeLength = 0.3f;

    [SerializeField]
    private float _cameraFinishMaxCarVelocity = 20f;

    private CloseUpCameraEffect _closeUpCameraEffect;

    private Camera _camera;
    private Sampler _sampler;

    /// <summary>
    /// Starts at 1 so that the first change of brake from 1 to 0 counts as a launch and triggers
    /// the start inertia.
    /// </summary>
    private float _prevBrake = 1f;

    /// <summary>
    /// Bundles the four marker local positions. The operators make it behave like a vector, so the
    /// animators' samples can be added, scaled and averaged component by component.
    /// </summary>
    struct Sample
    {
        public Vector3 cameraPosition;
        public Vector3 cameraPoi;
        public Vector3 carFrontPoint;
        public Vector3 carFrontPoint2;

        public static Sample operator +(Sample v1, Sample v2)
        {
            return new Sample
            {
                cameraPosition = v1.cameraPosition + v2.cameraPosition,
                cameraPoi = v1.cameraPoi + v2.cameraPoi,
                carFrontPoint = v1.carFrontPoint + v2.carFrontPoint,
                carFrontPoint2 = v1.carFrontPoint2 + v2.carFrontPoint2
            };
        }

        public static Sample operator -(Sample v1, Sample v2)
        {
            return new Sample
            {
                cameraPosition = v1.cameraPosition - v2.cameraPosition,
                cameraPoi = v1.cameraPoi - v2.cameraPoi,
                carFrontPoint = v1.carFrontPoint - v2.carFrontPoint,
                carFrontPoint2 = v1.carFrontPoint2 - v2.carFrontPoint2
            };
        }

        public static Sample operator *(Sample v, float s)
        {
            return new Sample
            {
                cameraPosition = s * v.cameraPosition,
                cameraPoi = s * v.cameraPoi,
                carFrontPoint = s * v.carFrontPoint,
                carFrontPoint2 = s * v.carFrontPoint2
            };
        }
    }

    enum DebugMode
    {
        BasePath,
        RelativePosition,
        Nitro,
        CloseUp,
        None,
    }

    /// <summary>
    /// Evaluates one clip on the controller's GameObject, which moves the marker objects, then
    /// reads their local positions. Sampling therefore changes the scene markers, and they keep the
    /// last sampled pose.
    /// </summary>
    class Sampler
    {
        public Sampler(SplineDrivenCameraController parent, string clipName)
        {
            _carFrontPoint = parent._carFrontPointGO.transform;
            _carFrontPoint2 = parent._carFrontPointGO2.transform;
            _cameraPosition = parent._cameraPositionGO.transform;
            _cameraPoi = parent._cameraPointOfInterestGO.transform;
            _sampleGO = parent.gameObject;
            Animation animation = parent.GetComponent<Animation>();
            // Looks up the clip through the Animation component's state named clipName.
            _animationClip = animation[clipName].clip;
            _animationClipLength = _animationClip.length;
        }

        public float getClipLenght()
        {
            return _animationClipLength;
        }

        public Sample sample(float normalizedTime, bool useExternalAnimationSample = false)
        {
            // With useExternalAnimationSample set, nothing is evaluated and the markers are
            // returned as they stand, for example as posed in the editor.
            if (!useExternalAnimationSample)
            {
                // Clamping keeps the time within the clip; for a 4 s clip, 0.25 samples at 1 s and
                // 1.3 samples at 4 s.
                _animationClip.SampleAnimation(_sampleGO, Mathf.Clamp01(normalizedTime) * _animationClipLength);
            }
            return new Sample
            {
                cameraPosition = _cameraPosition.localPosition,
                cameraPoi = _cameraPoi.localPosition,
                carFrontPoint = _carFrontPoint.localPosition,
                carFrontPoint2 = _carFrontPoint2.localPosition
            };
        }

        /// <summary>
        /// Writes a sample back onto the markers; the edit-mode preview uses it to undo the
        /// movement caused by sampling.
        /// </summary>
        public void applySample(Sample sample)
        {
            _cameraPosition.localPosition = sample.cameraPosition;
            _cameraPoi.localPosition = sample.cameraPoi;
            _carFrontPoint.localPosition = sample.carFrontPoint;
            _carFrontPoint2.localPosition = sample.carFrontPoint2;
        }

        private Transform _carFrontPoint;
        private Transform _carFrontPoint2;
        private Transform _cameraPosition;
        private Transform _cameraPoi;
        private GameObject _sampleGO;
        private AnimationClip _animationClip;
        private float _animationClipLength;
    }

    /// <summary>
    /// Maps how far car 1 has travelled along x since construction onto normalized time in the base
    /// clip. The scale comes from how far the clip moves its first front point along x.
    /// </summary>
    class CarPathCameraAnimator
    {
        public CarPathCameraAnimator(SplineDrivenCameraController parent, CarDragRace car1 = null)
        {
            _parent = parent;
            _sampler = new Sampler(parent, parent._basePathClip.name);
            // If the clip moves the front point from x 0 to x 400, _InvDistance is 1/400, so a car
            // 100 units past its start samples at 0.25.
            _InvDistance = 1f / (_sampler.sample(1.0f).carFrontPoint.x - _sampler.sample(0f).carFrontPoint.x);
            if (car1 != null)
            {
                _carFrontPoint = car1.frontPoint;
                // The car's x at construction becomes distance 0, so SetTrackPoints must be called
                // while the car is at its start.
                _carStartX = _carFrontPoint.position.x;
                _car = car1.carX;
            }
        }

        public Sample sample(float? distance = null)
        {
            if (_carFrontPoint != null)
            {
                // The filter window grows linearly with speed up to the limit. At 0 mph both
                // sample times are equal and the average is a plain sample.
                float speedFilterX = Mathf.Clamp01(_car.speedMPH / _parent._speedFilterSpeedMph) * _parent._speedFilterDistance;

                float normalizedTime1 = Mathf.Clamp01((_carFrontPoint.position.x + speedFilterX - _carStartX) * _InvDistance);
                float normalizedTime2 = Mathf.Clamp01((_carFrontPoint.position.x - speedFilterX - _carStartX) * _InvDistance);

                // Averaging two poses around the car smooths the camera path at speed; at the ends
                // of the clip both times clamp and the window shrinks.
                return (_sampler.sample(normalizedTime1) + _sampler.sample(normalizedTime2)) * 0.5f;


            }
            else if (distance != null)
            {
                // Preview mode: the given distance is converted the same way as live car travel.
                return _sampler.sample(Mathf.Clamp01(distance.GetValueOrDefault() * _InvDistance));
            }
            else
            {
                // With neither a car nor a distance, the current marker pose is returned without
                // sampling.
                return _sampler.sample(0f, true);
            }
        }

        private CarX.Car _car;
        private Transform _carFrontPoint;
        private Sampler _sampler;
        private float _carStartX;
        private float _InvDistance;
        private SplineDrivenCameraController _parent;
    }

    /// <summary>
    /// Drives the "RelativePosition" clip from the x gap between the two cars' front points. The
    /// clip's own gap at time 0 is the zero point and its gap range sets the scale.
    /// </summary>
    class CarRelativePositionCameraAnimator
    {
        public CarRelativePositionCameraAnimator(SplineDrivenCameraController parent, CarDragRace car1 = null, CarDragRace car2 = null)
        {
            _sampler = new Sampler(parent, "RelativePosition");
            // Both the zero point and the scale come from the clip's own front point positions,
            // sampled at the constructor's start.
            _carDeltaXStart = sampleDeltaX(0);
            _InvDistance = 1f / (sampleDeltaX(1.0f) - sampleDeltaX(0));
            if (car1 != null && car2 != null)
            {
                _carFrontPoint1 = car1.frontPoint;
                _carFrontPoint2 = car2.frontPoint;
            }
        }

        private float sampleDeltaX(float normalizedTime)
        {
            Sample s = _sampler.sample(normalizedTime);
            return s.carFrontPoint.x - s.carFrontPoint2.x;
        }

        public Sample sample(float? deltaX = null)
        {
            if (_carFrontPoint1 !=  null && _carFrontPoint2 != null)
            {
                // When the front points are more than 10 units apart along z, the time-zero pose
                // is used instead of the gap.
                if (Mathf.Abs(_carFrontPoint1.position.z - _carFrontPoint2.position.z) > 10f)
                {
                    return _sampler.sample(0);
                }
                float _deltaX = _carFrontPoint1.position.x - _carFrontPoint2.position.x;
                // If the clip's gap goes from 0 to 20 and car 1 leads by 5, normalized time is
                // 0.25; a trailing car gives a negative value, which clamps to 0.
                float normalizedTime = Mathf.Clamp01((_deltaX - _carDeltaXStart) * _InvDistance);

                return _sampler.sample(normalizedTime);
            }
            else if (deltaX != null)
            {
                return _sampler.sample(Mathf.Clamp01((deltaX.GetValueOrDefault() - _carDeltaXStart) * _InvDistance));
            }
            else
            {
                return _sampler.sample(0f, true);
            }
        }

        private Transform _carFrontPoint1;
        private Transform _carFrontPoint2;
        private Sampler _sampler;
        private float _carDeltaXStart;
        private float _InvDistance;
    }

    /// <summary>
    /// Plays the "Nitro" clip from the car's relative nitro time, which is negative while nitro is
    /// off. A latch decides whether the clip is shown.
    /// </summary>
    class CarNitroCameraAnimator
    {
        public CarNitroCameraAnimator(SplineDrivenCameraController parent, CarDragRace car1)
        {
            _sampler = new Sampler(parent, "Nitro");
            _car1 = car1;
        }

        public Sample sample(float? nitro = null)
        {
            if (_car1 != null)
            {
                float nitroRelativeTime = _car1.getNitroRelativeTime();
                // Activation happens only on the frame the nitro value rises from negative to
                // non-negative while enabled. A nitro that starts while disabled stays hidden
                // until the value drops below zero and rises again.
                if (_prevNitroValue < 0f && nitroRelativeTime >= 0f && _isEnabled)
                {
                    _isActive = true;
                }
                else if (_prevNitroValue >= 0f && nitroRelativeTime < 0f)
                {
                    _isActive = false;
                }

                _prevNitroValue = nitroRelativeTime;
                // While inactive the clip is held at time 0; while active the nitro value is used
                // directly as clamped normalized time.
                return _sampler.sample(!_isActive ? 0 : Mathf.Clamp01(nitroRelativeTime));
            }
            else if (nitro != null)
            {
                // Preview mode: the value is normalized time and the sampler clamps it.
                return _sampler.sample(nitro.GetValueOrDefault());
            }
            else
            {
                return _sampler.sample(0f, true);
            }

        }

        /// <summary>
        /// Switched off by Update while the start inertia runs.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            _isEnabled = isEnabled;
        }

        private CarDragRace _car1;
        private Sampler _sampler;
        private bool _isActive = false;
        private bool _isEnabled = true;
        private float _prevNitroValue = -1f;
    }

    /// <summary>
    /// Plays the "Finish" clip by elapsed seconds rather than distance. It starts after the finish
    /// once the car is slow enough, or right after a crash.
    /// </summary>
    class CarFinishCameraAnimator
    {
        public CarFinishCameraAnimator(SplineDrivenCameraController parent, CarDragRace car1)
        {
            _parent = parent;
            _sampler = new Sampler(parent, "Finish");
            _car1 = car1;
            _finished = false;
            _crashed = false;
            _elapsed = 0f;
            // Turns seconds into normalized time: for a 2 s clip the step is 0.5, so 1 s elapsed
            // samples at 0.5, and anything past 2 s holds the last frame.
            _step = 1f / _sampler.getClipLenght();
        }

        private float sampleDeltaX(float normalizedTime)
        {
            Sample s = _sampler.sample(normalizedTime, false);
            return s.cameraPosition.x;
        }

        public void onFinish()
        {
            _finished = true;
        }

        public void OnCrash()
        {
            _crashed = true;
        }

        public void Update()
        {
            // Elapsed time accumulates only while the condition holds. If the car speeds back
            // above the limit after finishing, elapsed resets to 0 and the clip snaps back to its
            // start.
            if ((_finished && _car1.carX.speedMPH <= _parent._cameraFinishMaxCarVelocity) || _crashed)
            {
                _elapsed += Time.deltaTime;
            }
            else
            {
                _elapsed = 0f;
            }
        }

        public Sample sample(float? elapsed = null)
        {
            if (elapsed == null)
            {
                // Without an argument the animator's own elapsed time is used; Update passes 0 to
                // get the clip's first pose.
                elapsed = _elapsed;
            }
            return _sampler.sample(elapsed.GetValueOrDefault() * _step);
        }

        private SplineDrivenCameraController _parent;
        private CarDragRace _car1;
        private Sampler _sampler;
        private bool _finished;
        private bool _crashed;
        private float _elapsed;
        private float _step;
    }

    /// <summary>
    /// Shared by InertiaOnStart and CameraGearShiftAffector; Wait means idle.
    /// </summary>
    enum InertiaEffectState
    {
        Wait,
        Phase1,
        Phase2,
        Phase3
    }

    /// <summary>
    /// Adds a launch effect. The camera position is pinned to a base position and the point of
    /// interest lags behind the car while it covers the first few units. Then both ease back to the
    /// live sample over _cameraInertiaOnStartTime1.
    /// </summary>
    class InertiaOnStart
    {

        public InertiaOnStart(SplineDrivenCameraController parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Called from Update when the brake is released; the front point's x at this moment is the
        /// reference for the lag.
        /// </summary>
        public void Start(Transform frontPoint, Vector3 baseCameraPosition)
        {
            _time = 0;
            _state = InertiaEffectState.Phase1;
            _frontPoint = frontPoint;
            _frontPointStartX = _frontPoint.position.x;
            _baseCameraPosition = baseCameraPosition;
        }

        public Sample Update(Sample sample)
        {
            if (_state != InertiaEffectState.Wait)
            {
                _time += Time.deltaTime;
                if (_state == InertiaEffectState.Phase1)
                {
                    // dx is the negative distance travelled (for example -2.5 after 2.5 units).
                    // Backward motion clamps to 0, so it gives no offset.
                    float dx = Mathf.Min(_frontPointStartX - _frontPoint.position.x, 0f);
                    // With the defaults (factor 0.7, distance 5, power 0.7) and dx -2.5: 0.5^0.7 ≈
                    // 0.616, so the offset is -2.5 × (1 - 0.431) ≈ -1.42, and the lag grows more
                    // slowly than the travel.
                    float poiOffset = dx * (1.0f - _parent._cameraInertiaOnStartWaitFactor * Mathf.Pow(-dx/_parent._cameraInertiaOnStartWaitDist,_parent._cameraInertiaOnStartWaitPow));
                    sample.cameraPoi.x += poiOffset;
                    sample.cameraPosition = _baseCameraPosition;

                    // Past the wait distance the offset is frozen (about -1.5 with the defaults at
                    // exactly 5 units) and the easing phase starts from time 0.
                    if (dx < -_parent._cameraInertiaOnStartWaitDist)
                    {
                        _state = InertiaEffectState.Phase2;
                        _basePoiOffset = poiOffset;
                        _time = 0;
                    }
                }
                else
                {
                    // Clamping the time means the last frame uses t = 1 exactly, so it returns the
                    // full live sample before going idle.
                    if (_time > _parent._cameraInertiaOnStartTime1)
                    {
                        _time = _parent._cameraInertiaOnStartTime1;
                        _state = InertiaEffectState.Wait;
                    }

                    // SmoothStep eases both ways: at half of Time1, t is 0.5, so half the frozen
                    // offset remains and the position lies halfway between the base and the live
                    // sample.
                    float t = Mathf.SmoothStep(0, 1, _time / _parent._cameraInertiaOnStartTime1);
                    float poiOffset = _basePoiOffset * (1f - t);
                    sample.cameraPosition = _baseCameraPosition + t * (sample.cameraPosition - _baseCameraPosition);
                    sample.cameraPoi.x += poiOffset;
                }
            }

            return sample;
        }

        public bool isActive()
        {
            return _state != InertiaEffectState.Wait;
        }

        private float _time;
        private InertiaEffectState _state;
        private Transform _frontPoint;
        private float _frontPointStartX;
        private float _basePoiOffset;
        private Vector3 _baseCameraPosition;
        private SplineDrivenCameraController _parent;
    }

    /// <summary>
    /// The position passes through this object's transform in applyCamera; the rotation is used as
    /// is.
    /// </summary>
    struct CameraState
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    enum State
    {
        RaceCamera,
        CloseUpCamera
    }

    /// <summary>
    /// Set by SetTrackPoints at runtime, or to spawned preview cars in the editor.
    /// </summary>
    CarDragRace _car1;
    CarDragRace _car2;

    CarPathCameraAnimator _carPathCameraAnimator;
    CarRelativePositionCameraAnimator _carRelativePositionCameraAnimator;
    CarNitroCameraAnimator _carNitroCameraAnimator;
    CarFinishCameraAnimator _carFinishCameraAnimator;
    InertiaOnStart _inertiaOnStart;
    CameraGearShiftAffector _gearShiftAffector;

    /// <summary>
    /// Starts as RaceCamera; only NotifyCloseUpCameraRequested changes it.
    /// </summary>
    State _state;

    DebugMode _prevDebugMode = DebugMode.None;

    /// <summary>
    /// These return null when the marker objects are not assigned.
    /// </summary>
    public Transform frontPoint1 { get { return _carFrontPointGO != null ? _carFrontPointGO.transform : null; } }
    public Transform frontPoint2 { get { return _carFrontPointGO2 != null ? _carFrontPointGO2.transform : null; } }

    /// <summary>
    /// A random back-and-forth walk. The value moves toward its target at speed × elapsed. On
    /// reaching a target from above, it picks a new one in [0, amp]; on reaching one from below, it
    /// picks one in [-amp, 0], so it crosses zero each swing. From the initial zeros, the first
    /// call lands on 0 and picks a negative target. With amp 0 it stays at 0.
    /// </summary>
    class Jitter
    {
        float currentValue;
        float desiredValue;

        public
        void Update(float amp, float speed, float elapsed)
        {
            if (currentValue > desiredValue)
            {
                currentValue -= speed * elapsed;
                if (currentValue < desiredValue)
                {
                    currentValue = desiredValue;
                    desiredValue = UnityEngine.Random.Range(0, amp);
                }
            }
            else
            {
                currentValue += speed * elapsed;
                if (currentValue > desiredValue)
                {
                    currentValue = desiredValue;
                    desiredValue = UnityEngine.Random.Range(-amp, 0);
                }
            }
        }

        public float current { get { return currentValue; } }
    }

    /// <summary>
    /// Converts car 1's speed into a small random camera tilt and matching offset. Both stay zero
    /// below the start speed and grow toward the configured maximum as speed rises.
    /// </summary>
    class CameraShaker
    {
        public CameraShaker(SplineDrivenCameraController parent, CarDragRace car1)
        {
            _parent = parent;
            _car1 = car1;
        }

        public void Update(out Vector3 offset, out Quaternion rotation)
        {
            bool isNitro = _car1.IsTurboChargeActive;

            // With the defaults, 140 speedKMH gives an excess of 100 over the start value: factor
            // = 1 - e^-0.25 ≈ 0.22, rising to 1 - e^-0.625 ≈ 0.46 with turbo active.
            float factor = 1.0f - Mathf.Exp(-_parent._cameraShakeFactor * Mathf.Max(_car1.carX.speedKMH - _parent._cameraShakeStartSpeedMph, 0) * (isNitro ? _parent._cameraShakeBoostFactor : 1.0f));
            // Both amplitude and speed scale with the factor, so the jitter is still at low speed;
            // turbo adds 0.3 to the speed before scaling.
            _jitterHorz.Update(_parent._cameraShakeAngleHorzMax * factor, (_parent._cameraShakeAngleHorzSpeed + (isNitro ? 0.3f : 0)) * factor, Time.deltaTime);
            _jitterVert.Update(_parent._cameraShakeAngleVertMax * factor, (_parent._cameraShakeAngleVertSpeed + (isNitro ? 0.3f : 0)) * factor, Time.deltaTime);

            // The jitter angles are in degrees. Horizontal moves the camera along x, vertical
            // along z, and y gets a second-order term that is zero unless both angles are
            // non-zero.
            Vector3 o = new Vector3(_parent._cameraShakeLength * Mathf.Sin(_jitterHorz.current * Mathf.PI / 180f),
                _parent._cameraShakeLength * (1.0f - Mathf.Cos(_jitterHorz.current * Mathf.PI / 180f)) * (1.0f - Mathf.Cos(_jitterVert.current * Mathf.PI / 180f)),
                _parent._cameraShakeLength * Mathf.Sin(_jitterVert.current * Mathf.PI / 180f));

            offset = o;
            // Pitch about the right axis by the vertical angle, then roll about the forward axis
            // by the horizontal angle; AngleAxis takes degrees.
            rotation = Quaternion.AngleAxis(_jitterVert.current, Vector3.right) * Quaternion.AngleAxis(_jitterHorz.current, Vector3.forward);
        }

        private SplineDrivenCameraController _parent;
        private CarDragRace _car1;
        private Jitter _jitterHorz = new Jitter();
        private Jitter _jitterVert = new Jitter();
    }

    /// <summary>
    /// Kicks the camera sideways along local x when car 1 changes gear. An upshift gives +amplitude
    /// and a downshift -amplitude. The offset eases toward the kick, then decays back toward zero.
    /// </summary>
    class CameraGearShiftAffector
    {
        public CameraGearShiftAffector(SplineDrivenCameraController parent, CarDragRace car1)
        {
            _parent = parent;
            _car = car1.carX;
        }

        public void Start(float targetDelta)
        {
            _time = 0f;
            _targetDelta = targetDelta;
            _state = InertiaEffectState.Phase1;
        }

        public void Update(out Vector3 offset)
        {
            // Starting _prevGear at 1 means 1→2 is the first upshift that counts. Shifts into gear
            // 1 from below and shifts down into gear 0 are ignored.
            if (_prevGear < _car.gear && _car.gear > 1)
            {
                Start(_parent._cameraInertiaOnGearShiftAmp);
            }
            else if (_prevGear > _car.gear && _car.gear != 0)
            {
                Start(-_parent._cameraInertiaOnGearShiftAmp);
            }
            _prevGear = _car.gear;

            if (_state != InertiaEffectState.Wait)
            {
                _time += Time.deltaTime;
                if (_state == InertiaEffectState.Phase1)
                {
                    // Each frame closes the fraction deltaTime/Time1 of the gap: with Time1 0.05
                    // and a 60 fps frame, about a third of the remaining distance.
                    _currentDelta += Time.deltaTime * (_targetDelta - _currentDelta) / _parent._cameraInertiaOnGearShiftTime1;
                    if (_time > _parent._cameraInertiaOnGearShiftTime1)
                    {
                        _time -= _parent._cameraInertiaOnGearShiftTime1;
                        // The time left over past Time1 carries into phase 2. Phase 2 never
                        // switches to Wait; it keeps decaying the offset toward zero.
                        _state = InertiaEffectState.Phase2;
                    }
                }
                else
                {
                    _currentDelta += Time.deltaTime * (0f - _currentDelta) / _parent._cameraInertiaOnGearShiftTime2;
                }
            }
            offset = Vector3.right * _currentDelta;
        }

        private SplineDrivenCameraController _parent;
        private CarX.Car _car;
        private float _time;
        private float _targetDelta;
        private float _currentDelta;
        /// <summary>
        /// Starting in phase 2 with a zero offset keeps the output at zero until the first gear
        /// change.
        /// </summary>
        private InertiaEffectState _state = InertiaEffectState.Phase2;
        private int _prevGear = 1;
    }

    /// <summary>
    /// Live data for the close-up effect, taken from car 1 and the track.
    /// </summary>
    class RuntimeCloseUpCameraDataBridge : ICloseUpCameraDataBridge
    {
        public RuntimeCloseUpCameraDataBridge(TrackControl trackControl, SplineDrivenCameraController parent)
        {
            _parent = parent;
            _trackControl = trackControl;
            _timeStamp = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Estimated seconds to the finish: remaining distance divided by car speed, for example 50
        /// units at 25 units/s gives 2 s.
        /// </summary>
        public float timeBeforeFinish { get { return _trackControl.DistanceToFinish(_parent._car1.obstacle) / _parent._car1.carX.velocity.magnitude; } }
        public float deltaTime { get { return Time.deltaTime; } }
        /// <summary>
        /// Hands the factor to SloMoManager together with the controller.
        /// </summary>
        public float timeScale { set { SloMoManager.Set(_parent, value); } }
        public float deltaTimeReal { get { return _deltaTimeReal; } }
        public float car1_speedKMH { get { return _parent._car1.carX.speedKMH; } }
        public Vector3 car1_frontPointPosition { get { return _parent._car1.frontPoint.position; } }

        public void Update()
        {
            float timeStamp = Time.realtimeSinceStartup;
            // Measured from realtimeSinceStartup, so it ignores the time scale; capped at 0.1 s so
            // one long frame cannot jump the pause and fade timers.
            _deltaTimeReal = Mathf.Min(timeStamp - _timeStamp, 0.1f);
            _timeStamp = timeStamp;
        }

        private SplineDrivenCameraController _parent;
        private TrackControl _trackControl;
        private float _timeStamp;
        private float _deltaTimeReal;
    }

    /// <summary>
    /// Close-up state machine. The camera follows car 1's front point and creeps forward while slow
    /// motion fades in before the finish. At the finish time freezes, the screen flashes and the
    /// camera pose is frozen. Time then fades back to normal while the camera pulls back from that
    /// frozen pose.
    /// </summary>
    class CloseUpCameraEffect
    {
        public CloseUpCameraEffect(ICloseUpCameraDataBridge dataBridge, SplineDrivenCameraController parent, ScreenFlash screenFlash)
        {
            _dataBridge = dataBridge;
            _parent = parent;
            _screenFlash = screenFlash;
            // The estimate at creation is the reference for forward progress: with 4 s initially
            // and 1 s left, fT is 0.75.
            _timeBeforeFinishInitial = dataBridge.timeBeforeFinish;
        }

        public void Update()
        {
            _dataBridge.Update();

            float timeBeforeFinish = _dataBridge.timeBeforeFinish;

            Vector3 rotatedForwardAxis = _parent._closeUpCameraRotation * Vector3.forward;
            Vector3 rotatedRightAxis = _parent._closeUpCameraRotation * Vector3.right;
            Vector3 rotatedUpAxis = _parent._closeUpCameraRotation * Vector3.up;

            float fT;
            if (_state == State.TrackCarsAndMove || _state == State.SlowMotionFadeIn)
            {
                // The jitter runs on scaled time, so it slows down as slow motion deepens.
                _jitterHorz.Update(0.02f, 0.2f, _dataBridge.deltaTime);
                _jitterVert.Update(0.02f, 0.2f, _dataBridge.deltaTime);
                fT = 1.0f - Mathf.Clamp01(timeBeforeFinish / _timeBeforeFinishInitial);
            }
            else
            {
                // Exponential decay on real time: with a zoomback time of 1 and 0.02 s frames it
                // drops by 2 % per frame, and fT = 1 - decay rises from 0 toward 1.
                _cameraDempther -= _cameraDempther * _dataBridge.deltaTimeReal / _parent._closeUpCameraZoombackTime;
                fT = 1.0f - _cameraDempther;
            }

            bool first = false;
            if (_state == State.TrackCarsAndMove)
            {
                if (timeBeforeFinish < _parent._closeUpCameraSlowMotionFadeInVirtualTime)
                {
                    _state = State.SlowMotionFadeIn;
                }
            }
            else if (_state == State.SlowMotionFadeIn)
            {
                // Progress through the slow-motion window: with a 2 s window and 0.5 s left, the
                // curve is read at 0.75.
                _dataBridge.timeScale = _parent._closeUpCameraSlowMotionFadeInTimeScale.Evaluate(1f - timeBeforeFinish / _parent._closeUpCameraSlowMotionFadeInVirtualTime);
                // Timing reaches the finish, so time stops, the pause timer starts, and this frame
                // is marked so its live pose can be kept.
                if (timeBeforeFinish <= 0f)
                {
                    _dataBridge.timeScale = 0f;
                    _timer = _parent._closeUpCameraSlowMotionPauseRealTime;
                    _state = State.SlowMotionPause;
                    first = true;
                    if(_screenFlash != null)
                    {
                        _screenFlash.Play();
                    }
                }
            }
            else if (_state == State.SlowMotionPause)
            {
                _timer -= _dataBridge.deltaTimeReal;
                if (_timer < 0f)
                {
                    _state = State.SlowMotionFadeOut;
                    _timer = _parent._closeUpCameraSlowMotionFadeOutRealTime;
                }
            }
            else if (_state == State.SlowMotionFadeOut)
            {
                _timer -= _dataBridge.deltaTimeReal;
                // Fade-out progress runs from 0 to 1 as the timer counts down: with a 1 s fade and
                // 0.25 s left, the curve is read at 0.75.
                _dataBridge.timeScale = _parent._closeUpCameraSlowMotionFadeOutTimeScale.Evaluate(1f - _timer / _parent._closeUpCameraSlowMotionFadeOutRealTime);
                if (_timer < 0f)
                {
                    // After the fade-out the time scale goes back to exactly 1 and the camera
                    // stays on the pulled-back frozen pose.
                    _state = State.TrackCars;
                    _dataBridge.timeScale = 1f;
                }
            }

            if(_screenFlash != null)
            {
                // Driven with real time so the flash keeps animating while the time scale is 0.
                _screenFlash.ManualUpdate(_dataBridge.deltaTimeReal);
            }

            // On the finish frame the live pose is still computed (fT was taken before the state
            // change, so it is 1) and then stored as the frozen pose.
            if (_state == State.TrackCarsAndMove || _state == State.SlowMotionFadeIn || first)
            {
                _cameraState.position = _dataBridge.car1_frontPointPosition + _parent._closeUpCameraRelativePosition
                                        + rotatedForwardAxis * (fT * _parent._closeUpCameraDistMoveBeforeFinish)
                                        + rotatedRightAxis * _jitterHorz.current
                                        + rotatedUpAxis * _jitterVert.current;

                _cameraState.rotation = _parent._closeUpCameraRotation;
            }
            else
            {
                _cameraState = _cameraStateOnFinish;
                // After the finish the camera backs away from the frozen pose along its forward
                // axis as fT rises, undoing the earlier forward move.
                _cameraState.position -= rotatedForwardAxis * (fT * _parent._closeUpCameraDistMoveBeforeFinish);
            }

            if (first)
            {
                _cameraStateOnFinish = _cameraState;
            }
        }

        public CameraState cameraState { get { return _cameraState; } }

        private CameraState _cameraState;
        private ICloseUpCameraDataBridge _dataBridge;
        private SplineDrivenCameraController _parent;
        private Jitter _jitterHorz = new Jitter();
        private Jitter _jitterVert = new Jitter();
        private float _cameraDempther = 1f;
        private CameraState _cameraStateOnFinish;
        private float _timeBeforeFinishInitial;
        private State _state;
        private ScreenFlash _screenFlash;
        private float _timer;

        private enum State
        {
            TrackCarsAndMove,
            SlowMotionFadeIn,
            SlowMotionPause,
            SlowMotionFadeOut,
            TrackCars
        }
    }

    /// <summary>
    /// Registers for dependency lookup and disables itself until SetTrackPoints. Picks the base
    /// clip: the selector's clip in play mode if it has one, else the serialized one, else the
    /// "Base" state.
    /// </summary>
    private void Awake()
    {
        DependencyInjectionExt.RegisterDependency<SplineDrivenCameraController>(this);

        this.enabled = false;
        _inertiaOnStart = new InertiaOnStart(this);

        _camera = Camera.main;

        DragCameraAnimationSelector selector = Application.isPlaying ?  DependencyInjectionExt.ResolveType<DragCameraAnimationSelector>(this) : null;

        if (selector != null && selector.dragCameraBaseClip != null)
        {
            _basePathClip = selector.dragCameraBaseClip;
        }
      
        if (_basePathClip == null)
        {
            _basePathClip = gameObject.GetComponent<Animation>()["Base"].clip;
        }
    }


    private void OnDestroy()
    {
        DependencyInjectionExt.UnregisterDependency<SplineDrivenCameraController>(this);
    }

    /// <summary>
    /// Instantiates a preview car that is not saved with the scene and parents it to a front point
    /// marker. It is offset by the negated x and z of its front point's world position as
    /// instantiated, so that for a car at the origin without rotation its front point sits on the
    /// marker.
    /// </summary>
    private CarDragRace SpawnDebugCar(Transform frontPoint, CarDragRace prefab)
    {
        CarDragRace car = Object.Instantiate(prefab.gameObject).GetComponent<CarDragRace>();
        car.gameObject.hideFlags = HideFlags.DontSave;

        Transform t = car.transform;
        t.parent = frontPoint;
        t.localPosition = new Vector3(-car.frontPoint.position.x, 0, -car.frontPoint.position.z);
        t.localRotation = Quaternion.identity;

        return car;
    }

    /// <summary>
    /// The state position is treated as local to this object and turned into world space; the
    /// rotation is used directly as the world rotation.
    /// </summary>
    private void applyCamera(Camera camera, CameraState cameraState)
    {
        camera.transform.position = this.transform.TransformPoint(cameraState.position);
        camera.transform.rotation = cameraState.rotation;
    }

    /// <summary>
    /// Builds a camera pose from a sample. The position is the sample's camera position plus the
    /// extra offset and the optional zero point. The camera looks from the camera position toward
    /// the point of interest. The roll comes from world up, or from _forcedRight when
    /// _useForcedRight is set.
    /// </summary>
    private CameraState getCameraState(Sample sample, Quaternion additionalRotation, Vector3 addtionalOffset)
    {
        CameraState cameraState = new CameraState();
        Vector3 lookAt, up, right;
        cameraState.position = sample.cameraPosition + addtionalOffset;

        if (_zeropoint != null)
        {
            cameraState.position += _zeropoint.position;
        }

        lookAt = (sample.cameraPoi - sample.cameraPosition).normalized;
        if (_useForcedRight)
        {
            up = (Vector3.Cross(lookAt, _forcedRight)).normalized;
            right = (Vector3.Cross(up, lookAt)).normalized;
        }
        else
        {
            right = (Vector3.Cross(Vector3.up, lookAt)).normalized;
            // Without a forced right, right is built from world up and the look direction, so the
            // camera never rolls.
            up = Vector3.Cross(lookAt, right);
        }
        if (_cameraRotation)
            cameraState.rotation = Quaternion.LookRotation(lookAt, up) * _cameraRotation.transform.localRotation;
        else
            cameraState.rotation = Quaternion.LookRotation(lookAt, up);
        // Pre-multiplying applies the shake rotation on top of the look rotation, about world
        // axes.
        cameraState.rotation = additionalRotation * cameraState.rotation;
        return cameraState;
    }

    /// <summary>
    /// Left Riemann sum of 1/curve over [0, 1) in iterCount steps. For a constant curve of 0.5,
    /// each term is 2 and the result is 2.
    /// </summary>
    private float IntegrateReciprocalFunction(AnimationCurve curve, int iterCount)
    {
        float deltaT = 1f / iterCount;
        float s = 0f;
        float t = 0f;
        for (int i = 0; i < iterCount; i++)
        {
            s += 1f / curve.Evaluate(t);
            t += deltaT;
        }
        return s * deltaT;
    }

    void Update()
    {
        if (!Application.isPlaying)
        {
            // Rebuilds every preview animator when the debug mode changes or after they were lost,
            // so their clip scales and zero points come from the current clips.
            if (_debugMode != _prevDebugMode || (_carPathCameraAnimator == null) || (_carRelativePositionCameraAnimator == null))
            {
                _carPathCameraAnimator = new CarPathCameraAnimator(this, null);
                _carRelativePositionCameraAnimator = new CarRelativePositionCameraAnimator(this, null, null);
                _carNitroCameraAnimator = new CarNitroCameraAnimator(this, null);
                _carFinishCameraAnimator = new CarFinishCameraAnimator(this, null);
                _sampler = new Sampler(this, _basePathClip.name);
                _prevDebugMode = _debugMode;
            }
            // Assigning a prefab spawns one preview car on each marker. The field is then cleared,
            // so spawning happens once per assignment and replaces the earlier cars.
            if (_debugCarPrefab != null)
            {
                if (_car1 != null)
                {
                    DestroyImmediate(_car1.gameObject);
                }
                if (_car2 != null)
                {
                    DestroyImmediate(_car2.gameObject);
                }
                _car1 = SpawnDebugCar(_carFrontPointGO.transform, _debugCarPrefab);
                _car2 = SpawnDebugCar(_carFrontPointGO2.transform, _debugCarPrefab);
                _debugCarPrefab = null;
            }

            // The CloseUp debug mode adds the debugger component; leaving that mode removes it.
            if (_debugMode == DebugMode.CloseUp && GetComponent<CloseUpCameraDebugger>() == null)
            {
                this.gameObject.AddComponent<CloseUpCameraDebugger>();
            }
            else if (_debugMode != DebugMode.CloseUp && GetComponent<CloseUpCameraDebugger>() != null)
            {
                DestroyImmediate(GetComponent<CloseUpCameraDebugger>());
            }
        }

        CameraState cameraState = new CameraState();

        if (((!Application.isPlaying && _debugMode == DebugMode.CloseUp) || (Application.isPlaying && _state == State.CloseUpCamera)))
        {
            CloseUpCameraDebugger cameraDebugger = Application.isPlaying ? null : GetComponent<CloseUpCameraDebugger>();
            // While the debugger is not playing, the front points are placed at the scene's start
            // points with the configured distances. The close-up transform's pose is shown and
            // captured as the rotation and offset used at runtime.
            if (!Application.isPlaying && cameraDebugger != null && cameraDebugger.isPlaying == false && _closeUpCameraTransform != null)
            {
                GameObject startPointGO = GameObject.Find("StartPoint");
                GameObject startPointOpponentGO = GameObject.Find("StartPointOpponent");

                _carFrontPointGO.transform.position = startPointGO.transform.position + Vector3.right * _basePathDistance;
                _carFrontPointGO2.transform.position = startPointOpponentGO.transform.position + Vector3.right * (_basePathDistance - _relativePositionDistance);

                cameraState.position = _closeUpCameraTransform.position;
                cameraState.rotation = _closeUpCameraTransform.rotation;

                _closeUpCameraRotation = _closeUpCameraTransform.rotation;
                _closeUpCameraRelativePosition = _closeUpCameraTransform.position - _carFrontPointGO.transform.position;
            }
            else if (_closeUpCameraEffect != null)
            {
                _closeUpCameraEffect.Update();
                cameraState = _closeUpCameraEffect.cameraState;
            }
        }
        // Single-clip preview: starts from the markers as posed and adds the base-path sample
        // unless in BasePath mode, and the nitro sample unless in Nitro mode.
        if (!Application.isPlaying && _debugMode != DebugMode.None && _debugMode != DebugMode.CloseUp)
        {
            Sample sampleOnEntry = _sampler.sample(0f, true);
            Sample sampleInLoop = sampleOnEntry;

            if (_debugMode != DebugMode.BasePath)
                sampleInLoop += _carPathCameraAnimator.sample(_basePathDistance);
            if (_debugMode != DebugMode.Nitro)
                sampleInLoop += _carNitroCameraAnimator.sample(_nitroDistance);

            cameraState = getCameraState(sampleInLoop, Quaternion.identity, Vector3.zero);
            // Sampling moved the markers, so they are put back to their pose before the preview.
            _sampler.applySample(sampleOnEntry);

        }
        else if (Application.isPlaying)
        {
            // In play mode nothing is computed until SetTrackPoints has built the animators.
            if (_carPathCameraAnimator != null && _carRelativePositionCameraAnimator != null)
            {
                // Advanced before sampling so the finish clip uses this frame's elapsed time.
                _carFinishCameraAnimator.Update();
                // Each animator returns marker positions, and their sum layers the clips on top of
                // each other.
                Sample sample = _carPathCameraAnimator.sample()
                                    + _carRelativePositionCameraAnimator.sample()
                                    + _carNitroCameraAnimator.sample()
                                    + _carFinishCameraAnimator.sample();

                // A launch is the brake going from exactly 1 to exactly 0. The animators built
                // with cars ignore the 0 argument and return their current poses; only the finish
                // animator returns its first pose.
                if (_prevBrake == 1f && _car1.carX.brake == 0f)
                {
                    Sample s = _carPathCameraAnimator.sample(0);
                    Vector3 baseCameraPosition = s.cameraPosition
                                                + _carRelativePositionCameraAnimator.sample(0).cameraPosition
                                                + _carNitroCameraAnimator.sample(0).cameraPosition
                                                + _carFinishCameraAnimator.sample(0).cameraPosition;
                    _inertiaOnStart.Start(_car1.frontPoint, baseCameraPosition);
                }
                _prevBrake = _car1.carX.brake;

                // Nitro camera moves cannot start while the launch effect is running.
                _carNitroCameraAnimator.SetEnabled(!_inertiaOnStart.isActive());

                sample = _inertiaOnStart.Update(sample);

                Vector3 offset;
                Quaternion rotation;

                _cameraShaker.Update(out offset, out rotation);

                Vector3 gsOffset;
                _gearShiftAffector.Update(out gsOffset);
                CameraState raceCameraState = getCameraState(sample, rotation, offset + gsOffset);

                // Blends from the race camera into the close-up camera over the fade-in time.
                // After that the close-up pose is used unblended.
                if (_state == State.CloseUpCamera)
                {
                    if (_closeUpCameraTime < _closeUpCameraFadeInTime)
                    {
                        _closeUpCameraTime += Time.deltaTime;
                        float t = Mathf.Clamp01(_closeUpCameraTime / _closeUpCameraFadeInTime);
                        float adj = -1f / _closeUpCameraFadeInTime;
                        // An ease-out curve normalized to reach 1 at t = 1: with a fade-in of 0.65
                        // s and t 0.5, (1 - e^-0.769) / (1 - e^-1.538) ≈ 0.537 / 0.785 ≈ 0.68.
                        float currentCameraT = (1f - Mathf.Exp(adj * t)) / (1f - Mathf.Exp(adj));

                        cameraState.position = Vector3.Lerp(raceCameraState.position, cameraState.position, currentCameraT);
                        cameraState.rotation = Quaternion.Slerp(raceCameraState.rotation, cameraState.rotation, currentCameraT);
                    }

                }
                else if (_state == State.RaceCamera)
                {
                    cameraState = raceCameraState;
                }

            }
        }

        applyCamera(_camera, cameraState);


    }

    #region DragRaceCameraController implementation

    public override void onPlayerFinish()
    {
        // Lets the finish clip start once the car slows to the configured speed.
        _carFinishCameraAnimator.onFinish();
    }

    public override void reportFinishCamera(Vector3 center)
    {

    }

    /// <summary>
    /// Swaps the camera being driven and returns the previous one, so the caller can restore it.
    /// </summary>
    public override Camera SubstituteCamera(Camera cam)
    {
        Camera prevCamera = _camera;
        _camera = cam;
        return prevCamera;

    }

    /// <summary>
    /// Builds the play-mode animators from the cars. The current car positions become their zero
    /// points, so call this with the cars at the start. Resetting _prevBrake makes the next brake
    /// release trigger the launch effect, and enabling the component starts Update.
    /// </summary>
    public override void SetTrackPoints(CarDragRace car1, CarDragRace car2)
    {
        _prevBrake = 1.0f;
        _carPathCameraAnimator = new CarPathCameraAnimator(this, car1);
        _carRelativePositionCameraAnimator = new CarRelativePositionCameraAnimator(this, car1, car2);
        _carNitroCameraAnimator = new CarNitroCameraAnimator(this, car1);
        _carFinishCameraAnimator = new CarFinishCameraAnimator(this, car1);
        _cameraShaker = new CameraShaker(this, car1);
        _gearShiftAffector = new CameraGearShiftAffector(this, car1);

        _car1 = car1;
        this.enabled = true;
    }

    public override void ShowCrash()
    {
        // The finish clip starts at once, with no speed condition.
        _carFinishCameraAnimator.OnCrash();
    }

    /// <summary>
    /// Restarts the blend and switches to the close-up. In play mode the effect reads live data and
    /// uses the ScreenFlash component if there is one. In the editor it uses the debugger's bridge
    /// with no flash; without a debugger, the previous effect is kept.
    /// </summary>
    public override void NotifyCloseUpCameraRequested(TrackControl trackControl)
    {
        _closeUpCameraTime = 0;
        _state = State.CloseUpCamera;
        if (Application.isPlaying)
        {
            _closeUpCameraEffect = new CloseUpCameraEffect(new RuntimeCloseUpCameraDataBridge(trackControl, this), this, GetComponent<ScreenFlash>());
        }
        else
        {
            CloseUpCameraDebugger debugger = GetComponent<CloseUpCameraDebugger>();
            if (debugger != null)
            {
                _closeUpCameraEffect = new CloseUpCameraEffect(debugger.DebuggerCloseUpCameraDataBridge(), this, null);
            }
        }

    }

    #endregion

    [SerializeField]
    private Vector3 _forcedRight = Vector3.right;
    [SerializeField]
    private bool _useForcedRight = false;

    /// <summary>
    /// When assigned, its world position is added to the camera position before applyCamera
    /// transforms it.
    /// </summary>
    [SerializeField]
    private Transform _zeropoint;
}
