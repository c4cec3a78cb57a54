/*
 * Drives an AI drag racer. On each fixed step it may fire nitro, shifts up once rpm reaches the
 * shift window unless the finish is near, and can optionally shift down; at the finish it
 * interpolates the exact crossing time. InitBase reads the race settings (RaceLite.OpponentsView
 * in test races, otherwise Settings.Instance.levelData) to pick the gear-switch coefficient and
 * the nitro gear. It also sets _carRpm and _carUpgradeData, which the per-step code reads.
 * CheckFinished samples progress and velocity every step, and Finished uses those samples to
 * remove the overshoot of the last step and derive finish speed and acceleration.
 */
using UnityEngine;
using System.Collections.Generic;
using CarX;
using Distance = Opponents.Distance;

public class AiDrag : CarController
{
    [SerializeField]
    private bool _nitro = true;

    /// <summary>
    /// When true, FixedUpdateImpl shifts down from any gear above first once rpm drops below
    /// _gearDownRpmFactor times the optimal rpm.
    /// </summary>
    public bool enableGearDown = false;

    /// <summary>
    /// Multiplier on the green-zone width used outside test races; InitGearSwitch copies it into
    /// _gearSwitchCoeff.
    /// </summary>
    [SerializeField]
    private float _gearCoeff = 1f;

    /// <summary>
    /// Fraction of optimal rpm that triggers a downshift, e.g. an optimal of 6000 gives a threshold
    /// of 3600.
    /// </summary>
    private float _gearDownRpmFactor = 0.6f;

    /// <summary>
    /// Lowest gear in which nitro may fire; InitNitroGear overwrites it, and zero disables nitro
    /// entirely.
    /// </summary>
    private int _nitroGear = 2;

    /// <summary>
    /// One split time per Distance.Lengths mark; a value near zero means the mark is not yet
    /// passed, which is the test CheckFinished uses before filling it.
    /// </summary>
    private float[] _raceTimes = new float[Distance.Lengths.Length];

    /// <summary>
    /// The value indexes RpmCoeff. AtStart fires nitro as soon as the gear allows; the other states
    /// wait until rpm has climbed 30, 50 or 70 percent of the way from its current value toward
    /// optimal.
    /// </summary>
    public enum SwitchState
    {
        AtStart = 0,
        After03 = 1,
        After05 = 2,
        After07 = 3
    }

    public float GearSwitchInitialCoeff
    {
        get { return _gearCoeff; }
        set { _gearCoeff = value; }
    }

    /// <summary>
    /// Read by FixedUpdateImpl: the upshift threshold is optimal minus greenZoneWidth times this
    /// value, so a larger value shifts earlier.
    /// </summary>
    private float _gearSwitchCoeff = 1;
    public float GearSwitchCoeff { 
        get { return _gearSwitchCoeff; } 
        set { _gearSwitchCoeff = value; }
    }

    public double FinishSpeed { get; private set; }

    /// <summary>
    /// Clamped by Finished to zero or above; FinishAccel2 is its own step-to-step change, clamped
    /// to zero or below.
    /// </summary>
    public double FinishAccel { get; private set; }

    public double FinishAccel2 { get; private set; }

    /// <summary>
    /// Distance to the finish, in the units DistanceToFinish returns, below which upshifts are
    /// suppressed.
    /// </summary>
    const float NearFinishDistance = 40.0f;

    [SerializeField] private AlternativeFinish _finish;
    private CarRpmInterpolator _carRpm;
    /// <summary>
    /// Last progress below 1 and first progress at or above 1; together they bracket the finish
    /// crossing for interpolation.
    /// </summary>
    private float _progressBefore;
    private float _progressAfter;
    private bool _finished;

    private float _elapsedNitro;
    private int _nitroCount;
    private CarUpgradeData _carUpgradeData;
    private float _raceTime;
    private int _distance;

    public float[] RaceTimes {get { return _raceTimes; } }

    private void InitGearSwitch()
    {
        _gearSwitchCoeff = 1;
        if (Race.IsTestRace())
        {
            _gearSwitchCoeff = RaceLite.OpponentsView.GearSwitchCoeff();
        } else
        {
            _gearSwitchCoeff = _gearCoeff;
        }
    }

    /// <summary>
    /// Packs a gear and a SwitchState into one number that InitNitroGear unpacks: tens digit is the
    /// state, units digit the gear, e.g. gear 3 with After05 gives 23.
    /// </summary>
    public static int ToExtGear(int gear, SwitchState state)
    {
        return gear + (int)state * 10;
    }

    /// <summary>
    /// rpmBound is computed once, on the first eligible nitro step; Reset clears switchInited so
    /// the next race recomputes it.
    /// </summary>
    SwitchState nitroSwitch;
    bool switchInited = false;
    float rpmBound;

    /// <summary>
    /// For non-Normal races outside test mode, the rounded track length in miles maps to index 0
    /// for a mile or more, 1 for a half mile or more, 2 for a quarter mile or more.
    /// </summary>
    private void InitNitroGear()
    {
        if (Race.IsTestRace())
        {
            _distance = RaceLite.OpponentsView.Distance;
        } else
        {
            if (Settings.Instance.levelData.raceType == LevelData.RaceType.Normal)
            {
                _distance = (int)Settings.Instance.levelData.dragDistance;
            }
            else
            {
                float miles = (Mathf.Round(track.GetRaceLength()) / Race.Mile);
                if (miles >= 1)
                {
                    _distance = 0;
                } else if (miles >= 0.5)
                {
                    _distance = 1;
                } else if (miles >= 0.25f)
                {
                    _distance = 2;
                }
            }
        }
        // Test and Normal races use the _distance index as the DragDistance; Custom races take
        // levelData.dragDistance directly.
        LevelData.DragDistance ld = Race.IsTestRace() ? (LevelData.DragDistance)_distance : Settings.Instance.levelData.raceType == LevelData.RaceType.Custom ? Settings.Instance.levelData.dragDistance : (LevelData.DragDistance)_distance;
        switch ((int)ld)
        {
                case (int)LevelData.DragDistance.mile_1_4:
                    _nitroGear = 2;
                    break;
                case (int)LevelData.DragDistance.mile_1_2:
                    _nitroGear = 3;
                    break;
                case (int)LevelData.DragDistance.mile_1:
                    _nitroGear = 5;
                    break;
                default:
                    _nitroGear = 4;
                    break;
        }
        // A positive test-race override may be an extended gear built by ToExtGear.
        if (Race.IsTestRace() && RaceLite.OpponentsView.NitroGear() > 0)
        {
            _nitroGear = RaceLite.OpponentsView.NitroGear();
        }
        // Unpacking example: 23 gives nitroSwitch After05 and _nitroGear 3; any plain gear below
        // 10 gives AtStart.
        nitroSwitch = (SwitchState)(_nitroGear / 10);
        _nitroGear %= 10;
    }

    private bool IsFinishNear()
    {
        float distanceToFinish = track.DistanceToFinish(car.obstacle);
        return distanceToFinish < NearFinishDistance;
    }

    /// <summary>
    /// Nitro needs a remaining charge, a gear at or above _nitroGear and no active nitro; delayed
    /// states additionally wait for the shift to end and for rpm to pass rpmBound.
    /// </summary>
    protected void TryUseNitro()
    {
        if (_nitroCount > 0 && _nitroGear > 0 && car.carX.gear >= _nitroGear && !car.IsNitroChargeActive)
        {
            if (nitroSwitch == SwitchState.AtStart || !car.carX.isShifting)
            {
                bool checkRpm = true;
                if (nitroSwitch != SwitchState.AtStart)
                {
                    if (!switchInited)
                    {
                        // Example: rpm 3000 at the first eligible step, optimal 6000, After05
                        // (0.5) gives rpmBound 4500, so nitro fires once rpm exceeds 4500.
                        rpmBound = Mathf.Lerp(car.carX.rpm, _carRpm.optimal, RpmCoeff[(int)nitroSwitch]);
                        switchInited = true;
                    }
                    checkRpm = rpmBound < car.carX.rpm;
                }
                if (checkRpm)
                {
                    if (--_nitroCount >= 0)
                    {
                        // Test races switch nitro on directly and time it below; other races hand
                        // the duration to ApplyNitro.
                        if (Race.IsTestRace())
                        {
                            _elapsedNitro = 0;
                            car._ApplyNitro(true);
                        } else
                        {
                            car.ApplyNitro (_carUpgradeData.nitroDuration);
                        }
                    }
                }
            }
        }
        // Counts fixed steps while test-race nitro is active and switches it off once
        // nitroDuration is reached; a zero or negative duration ends it on the first counted step.
        if (Race.IsTestRace() && car.IsNitroChargeActive)
        {
            _elapsedNitro += Time.fixedDeltaTime;
            if (_carUpgradeData.nitroDuration <= 0.0f || _elapsedNitro >= _carUpgradeData.nitroDuration)
            {
                car._ApplyNitro(false);
                _elapsedNitro = 0f;
            }
        }
    }

    public override void Init()
    {
        ResolveDependencies();
        InitBase();
        dependency.DependencyInjectionExt.RegisterDependency<AiDrag>(this, car.driverName);
    }

    public void InitBase()
    {
        _finished = false;
        InitGearSwitch();
        InitNitroGear();

        _carUpgradeData = car.GetComponent<CarUpgradeData>();

        _carRpm = car.rpmInterpolator;
        // Charges are copied on every InitBase, so each initialisation starts with the full
        // nitroCount.
        _nitroCount = _carUpgradeData.nitroCount;
        car.carX.autoClutch = true;
        // Zeroing the splits lets CheckFinished treat every mark as unpassed.
        for (int i = 0; i < Distance.Lengths.Length; i++)
        {
            _raceTimes[i] = 0f;
        }
    }

    public override void OnDisable()
    {
        // Removes the registration made under car.driverName in Init.
        Unregister();
        base.OnDisable();
    }

    public override void OnDestroy()
    {
        Unregister();

        base.OnDestroy();
    }

    public void Unregister()
    {
        // The registration key is car.driverName, so nothing is removed once car is gone.
        if (car)
        {
            dependency.DependencyInjectionExt.UnregisterDependency<AiDrag>(this, car.driverName);
        }
    }

    /// <summary>
    /// Clears the finish bracket, the engine-off log flag and the nitro rpm bound so the next race
    /// recomputes them.
    /// </summary>
    public override void Reset()
    {
        Unregister();
        _progressBefore = 0f;
        _progressAfter = 0f;
        engineIsOff = false;
        switchInited = false;
        base.Reset();
    }

    bool engineIsOff = false;
    static float[] RpmCoeff = {0f, 0.3f, 0.5f, 0.7f};
    bool forcedStarter = false;

    public override void FixedUpdateImpl()
    {
        _raceTime += Time.fixedDeltaTime;
        if (Race.IsTestRace())
        {
            // In test races the starter is held on while the engine is not running; forcedStarter
            // ensures only a starter set here is released.
            if (!car.carX.isEngineWorks) {
                forcedStarter = true;
                car.carX.starter = 1;
            } else {
                if (forcedStarter) {
                    car.carX.starter = 0;
                    forcedStarter = false;
                }
            }
        }

        // Logs the engine stopping once; Reset re-arms it.
        if (!engineIsOff && !car.carX.isEngineWorks)
        {
            engineIsOff = true;
            Debug.Log("Engine is off!");
        }
        if (_nitro)
        {
            TryUseNitro();
        }

        // Shifts only in forward gears, outside a shift, before the finish.
        if (!IsFinished() && car.carX.gear > 0 && !car.carX.isShifting)
        {
            // Example: optimal 6000, greenZoneWidth 500 and coefficient 1 give an upshift at 5500
            // rpm; coefficient 2 lowers it to 5000.
            if (car.carX.rpm >= _carRpm.optimal - _carRpm.greenZoneWidth * GearSwitchCoeff)
            {
                if (!IsFinishNear())
                {
                    car.carX.GearUp();
                }
            }
            else if (enableGearDown && car.carX.gear > 1 && car.carX.rpm < _carRpm.optimal * _gearDownRpmFactor)
            {
                car.carX.GearDown();
            }
            
        }
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        // The race clock restarts only when stats are registered.
        if (registerStats)
        {
            _raceTime = 0f;
            stats.OnReaction(car);
        }
        speedByTime.Clear();
    }

    public List<KeyValuePair<float, float>> speedByTime = new List<KeyValuePair<float, float>>();

    private void DebugStats()
    {
        // Logs one line of drivetrain state for test races or the player car.
        if (Race.IsTestRace() || car.isPlayerCar)
        {
            Debug.Log(string.Format("StatInfo: time {0} Gear {1} Rpm {2} Tc {3} Abs {4} AutoClatch {5} acc {6} tc {7} tp {8}", 
                    _raceTime, car.carX.gear, car.carX.rpm, car.carX.useTC, car.carX.useABS, car.carX.autoClutch, car.carX.accelerate, car.carX.engineTurboCharged, car.carX.engineTurboPressure));
        }
    }

    public override bool CheckFinished(TrackControl track, out bool result)
    {
        // result stays true unless the alternative finish reports otherwise.
        result = true;
        float progress = track.GetProgress(car.obstacle);
        // Split interpolation example: with Lengths[_distance] 400, progress 0.5 and previous
        // 0.49, metric is 200 and oldMetric 196; a mark at 198 gives coefficient 0.5, so its split
        // is the race clock minus half a fixed step. The loop starts at 1, so slot 0 is never
        // filled.
        if (Race.IsSimulator(RaceLite.OpponentsView) && _distance != 2)
        {   
            float metric = Distance.Lengths[_distance] * progress;
            float oldMetric = Distance.Lengths[_distance] * _progressBefore;
            for (int i = 1; i < Distance.Lengths.Length; ++i)
            {
                if (_raceTimes[i] < Mathf.Epsilon && Distance.Lengths[i] < metric)
                {
                    float approxCoefficent = (metric - Distance.Lengths[i]) / (metric - oldMetric);
                    _raceTimes[i] = _raceTime - approxCoefficent * Time.fixedDeltaTime;
                }
            }
        }
       
        // Sampling stops at progress 1, so FinishSpeed and FinishAccel keep the last pre-finish
        // step for Finished.
        if (progress < 1)
        {
            _progressBefore = progress;
            FinishAccel = (car.carX.velocity.x - FinishSpeed) / Time.fixedDeltaTime;
            FinishSpeed = car.carX.velocity.x;
        }
        else
        {
            _progressAfter = progress;
        }
        return isFinished || (_finish ? _finish.Finished(car.obstacle.TrackId(), car.obstacle.Position(), out result) : progress >= 1.0f);
    }

    public override void PredictFinish(TrackControl track, bool playerCrashed)
    {
        if (!isFinished)
        {
            float duration = 0.0f;
            bool result = true;
            // The alternative finish returns a fraction of the track, which is scaled by the track
            // length into a distance.
            if (_finish && _finish.PredictFinish(car.obstacle.TrackId(), car.obstacle.Position(), out result, out duration))
            {
                duration *= track.Track(car.obstacle.TrackId()).Length;
            }
            else
            {
                duration = track.DistanceToFinish(car.obstacle);
            }
            CarUpgradeData carUpgradeData = car.gameObject.GetComponent<CarUpgradeData>();
            // A crashed player makes this car finish at its upgrade data Time minus the race time
            // already elapsed.
            if (carUpgradeData && playerCrashed)
            {
                Finished(true, carUpgradeData.Time - stats.GetRaceTime(car));
            }
            else if (car.carX.speedMPS > 0)
            {
                // Remaining distance over current speed, e.g. 100 at 25 per second gives 4
                // seconds.
                Finished(true, duration / car.carX.speedMPS);
            }
            else
            {
                // A car with no speed cannot finish and is reported as unsuccessful.
                Finished(false, 0.0f);
            }
        }
    }

    public override void Finished(bool success = true, float deltaTime = 0.0f)
    {
        // Guards against running the finish logic twice.
        if (_finished) return;
        _finished = true;

        if (_progressAfter >= 1.0f)
        {
            // Overshoot example: before 0.98, after 1.01 gives (0.01)/(0.03) = one third, so a
            // third of the final step is removed from the time.
            float progressFraq = (_progressAfter - 1.0f) / (_progressAfter - _progressBefore);
            if (Race.IsTestRace() && RaceLite.OpponentsView.Fast)
            {
                // Fast test races replace the time entirely with the corrected race clock.
                deltaTime = _raceTime - Time.fixedDeltaTime * progressFraq;
            }
            else
            {
                deltaTime -= Time.fixedDeltaTime * progressFraq;
            }
        }
        // One more difference step from the pre-finish samples before clamping.
        double currentFinishAccel = (car.carX.velocity.x - FinishSpeed) / Time.fixedDeltaTime;
        FinishAccel2 = (currentFinishAccel - FinishAccel) / Time.fixedDeltaTime;
        FinishAccel = currentFinishAccel;
        FinishSpeed = car.carX.velocity.x;
        FinishAccel = FinishAccel < 0.0 ? 0.0 : FinishAccel;
        FinishAccel2 = FinishAccel2 > 0.0 ? 0.0 : FinishAccel2;

        // Test races keep the registration after finishing.
        if (!Race.IsTestRace())
        {
            Unregister();
        }
        base.Finished(success, deltaTime);
    }

}
