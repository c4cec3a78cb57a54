/*
 * Shapes a drag car's launch and the moments after it on each physics step. While car.onStart
 * holds, UpdateOnStart applies the brake, shifts weight with throttle and cuts drive-wheel grip
 * and clutch above warmBound. When warm-up applies, it also raises wheelTerm while the drive
 * wheels smoke. On the first later step, RacePreparation restores the description saved by
 * StartPreparation with extra tyre grip from wheelTerm, and after a bad shift grade it arms a
 * random sideways skid that UpdateOnRace applies as impulses. With IsTestRace set, the launch
 * phase does nothing and the race phase only restores the description and toggles forced traction
 * control.
 */
using System;
using System.Linq;
using UnityEngine;
using CarX;

public class FakeCarPhysic : PhysicsHandler
{
    private Race race;
    private CarDragRace car; 
    private CarRpmInterpolator rpmInter;

    //weight
    public AnimationCurve weightFrontPercentOnStart = new AnimationCurve();
    public AnimationCurve weightRightPercentOnStart = new AnimationCurve();
    //skid
    public AnimationCurve skidAfterMaxAccelStart = new AnimationCurve();
    /// <summary>
    /// Bounds of the random scale applied to the skid impulse, drawn once when the skid is armed.
    /// </summary>
    public float skidKoefMin = 0.8f;
    public float skidKoefMax = 1.2f;
    private bool _prepared;
    private float skidTime;
    private float skidElapsed;
    private float skidKoef;
    private float skidDirection;
    //another
    private float overRevFrictionMultiplier = 0.1f;
    private bool _isOpponent;
    private bool _isTest;

    //wheelTerm
    CarX.IWheel wheelFrontLeft;
    CarX.IWheel wheelFrontRigth;
    CarX.IWheel wheelRearLeft;
    CarX.IWheel wheelRearRigth;
    public AnimationCurve wheelTermSpeedByTime = new AnimationCurve();
    public AnimationCurve frictionByWheelTerm = new AnimationCurve();
    private float wheelTermElapsed;

    //TC test race
    public bool forceEnableTC;
    private bool processWheelsWarmUp;
    private float warmBound;

    SavedCarData savedCarData = new SavedCarData();

    /// <summary>
    /// Largest drive-wheel |w - w0| allowed before forceEnableTC switches traction control on; with
    /// the default 4, a difference of 5 turns it on and 3 turns it off.
    /// </summary>
    public float tcToleranceLevel = 4.0f;
    
    void ResolveDependencies()
    {
        this.race = Race.Instance;
    }

    /// <summary>
    /// False until RacePreparation sets skidTime, since both times start at 0, and false again once
    /// skidElapsed reaches skidTime.
    /// </summary>
    public bool inSkid
    {
        get {
            return skidElapsed < skidTime;
        }
    }
    public bool IsTestRace
    {
        get { return _isTest; }
        set { _isTest = value;} 
    }
    public bool ForceTC { get; set; }

    /// <summary>
    /// Setting true also sets wheelTerm to 1; if set before Start, StartPreparation turns warm-up
    /// off, so grip is then looked up from fullTerm.
    /// </summary>
    public bool IsOpponent
    {
        get { return _isOpponent; }
        set 
        { 
            _isOpponent = value;
            if (_isOpponent)
            {
                this.wheelTerm = 1.0f;
            }
        }
    }
    private bool isRWD
    {
        get
        {
            return this.car.carX.gearType == CarX.GearType.RWD;
        }
    }

    /// <summary>
    /// The driven wheels: the rear pair for RWD and the front pair for any other gear type.
    /// </summary>
    public CarX.IWheel mainWheelLeft
    {
        get { return isRWD ? wheelRearLeft : wheelFrontLeft; }
    }
    public CarX.IWheel mainWheelRight
    {
        get { return isRWD ? wheelRearRigth : wheelFrontRigth; }
    }
    public float wheelTerm
    {
        get;
        protected set;
    }
    public bool wheelTermEnabled
    {
        get;
        protected set;
    }
    public float fullTerm
    {
        get;
        set;
    }

    public override void Awake()
    {
        base.Awake();
        this.fullTerm = 1.0f;
    }

    /// <summary>
    /// Car and wheels are fetched before StartPreparation takes its snapshot, and warmBound needs
    /// rpmInter; for example, optimal 6000, green zone 500 and rev limiter 7000 give max(6500,
    /// 5600) = 6500.
    /// </summary>
    public override void Start()
    {
        base.Start();
        ResolveDependencies();
        this.wheelTermEnabled = race != null && (race.raceType == Race.RaceType.Drag || Settings.Instance.levelData.forceWarmUpWheels);

        this.car = GetComponent<CarDragRace>();
        this.rpmInter = this.car.rpmInterpolator;
        this.wheelFrontLeft = this.car.carX.GetWheel(CarX.WheelIndex.FL);
        this.wheelFrontRigth = this.car.carX.GetWheel(CarX.WheelIndex.FR);
        this.wheelRearLeft = this.car.carX.GetWheel(CarX.WheelIndex.RL);
        this.wheelRearRigth = this.car.carX.GetWheel(CarX.WheelIndex.RR);

        this.StartPreparation();

        this.warmBound = Mathf.Max(this.rpmInter.optimal + this.rpmInter.greenZoneWidth, this.car.carX.engineRevLimiter * 0.8f);
    }
    private void StartPreparation()
    {
        if (Race.IsTestRace())
        {
            this.car.carX.useTC = RaceLite.OpponentsView.UseTC();
        }
        else if (!car.isPlayerCar || ForceTC)
        {
            this.car.carX.useTC = true;
        }
        // Snapshot taken before any launch edits, so RacePreparation can undo them; in test races
        // warm-up is off and the rest is skipped.
        this.savedCarData.save(this.car);

        if (IsTestRace)
        {
            processWheelsWarmUp = false;
            return;
        }

        this.wheelTermElapsed = 0.0f;
        if (this.car.carX.gearType == CarX.GearType.NONE)
        {
            this.car.carX.gearType = CarX.GearType.RWD;
        }
        // All brake balance goes to the front for RWD and none for other gear types.
        this.car.carX.brakeFrontBalance = this.isRWD ? 100.0f : 0.0f;
        //hack! for setup path in island only (3 creek)
        this.processWheelsWarmUp = !IsOpponent && (Settings.Instance.levelData.raceType == LevelData.RaceType.DRAG || Settings.Instance.levelData.forceWarmUpWheels);
    }
    private void UpdateOnStart()
    {
        if (IsTestRace)
        {
            return;
        }
        // Weight offsets are added to the saved values, not the current ones, so they never
        // accumulate; for example, a saved front 52 and a curve value of -4 at full throttle give
        // 48.
        this.car.carX.GetCarDescRef().weight.frontPercent = this.savedCarData.descr.weight.frontPercent + this.weightFrontPercentOnStart.Evaluate(this.car.carX.accelerate);
        this.car.carX.GetCarDescRef().weight.rightPercent = this.savedCarData.descr.weight.rightPercent + this.weightRightPercentOnStart.Evaluate(this.car.carX.accelerate);
        this.car.carX.ApplyCarDesc();

        bool overRev = this.car.carX.rpm >= this.warmBound;
        this.mainWheelLeft.frictionMultiplier = !overRev ? 1.0f : this.overRevFrictionMultiplier;
        this.mainWheelRight.frictionMultiplier = !overRev ? 1.0f : this.overRevFrictionMultiplier;
        this.car.carX.brake = 1.0f;
        this.car.carX.useABS = false;
        this.car.carX.useTC = false;
        this.car.carX.clutch = !overRev ? 1.0f : 0.0f;

        // wheelTermElapsed counts continuous smoke time and resets when both wheels stop smoking,
        // while wheelTerm keeps what it gained; a curve value of 0.5 and a 0.02 s step add 0.01
        // per step, clamped to 1.
        if (this.processWheelsWarmUp)
        {
            var inSmoke = this.mainWheelLeft.GetSmoke() || this.mainWheelRight.GetSmoke();
            if (inSmoke)
            {
                this.wheelTermElapsed += Time.fixedDeltaTime;
            }
            else
            {
                this.wheelTermElapsed = 0.0f;
            }
            this.wheelTerm = Mathf.Clamp01(this.wheelTerm + (inSmoke ? this.wheelTermSpeedByTime.Evaluate(this.wheelTermElapsed) * Time.fixedDeltaTime : 0.0f));
        }
    }
    private void RacePreparation()
    {
        // Set first so this runs once; the grip bonus is added to the snapshot itself, so a second
        // run would add it twice.
        this._prepared = true;
        // Without warm-up the grip comes from fullTerm, which Awake sets to 1.
        var frictionOnWheelTerm = this.frictionByWheelTerm.Evaluate(!this.processWheelsWarmUp ? this.fullTerm : this.wheelTerm);
        savedCarData.descr.frontTyre.frictionMultiplier += UpgradeData2.GetAdditionGripByWheelTerm(this.car.name, frictionOnWheelTerm, 1.0f);
        savedCarData.descr.rearTyre.frictionMultiplier += UpgradeData2.GetAdditionGripByWheelTerm(this.car.name, frictionOnWheelTerm, 1.0f);
        this.savedCarData.restore(this.car);

        if (IsTestRace)
        {
            return;
        }

        this.car.carX.brake = 0.0f;
        this.car.carX.clutch = 0.0f;
        if (!this.IsOpponent)
        {
            // skidTime is the time of the last key of the skid curve, or 0 when the curve has no
            // keys, which leaves inSkid false; the direction is -1 or 1 with equal odds.
            var withError = this.car.rpmInterpolator.UpdateAndGetShiftGrade() == Grade.BAD;
            if (withError)
            {
                var maxNeutralSkid = 0.0f;
                if (this.skidAfterMaxAccelStart.keys.Length > 0)
                {
                    maxNeutralSkid = this.skidAfterMaxAccelStart.keys[this.skidAfterMaxAccelStart.keys.Length - 1].time;
                }
                this.skidTime = maxNeutralSkid;
                this.skidDirection = UnityEngine.Random.value > 0.5f ? -1.0f : 1.0f;
                this.skidKoef = UnityEngine.Random.Range(this.skidKoefMin, this.skidKoefMax);
            }
        }
    }
    private void UpdateOnRace()
    {
        if (IsTestRace)
        {
            if (this.forceEnableTC)
            {
                IWheel wheelR = this.mainWheelRight;
                IWheel wheelL = this.mainWheelLeft;
                var speedDelta = Mathf.Max(Mathf.Abs(wheelR.w - wheelR.w0), Mathf.Abs(wheelL.w - wheelL.w0));
                this.car.carX.useTC = speedDelta > this.tcToleranceLevel;
            }
            return;
        }

        if (this.inSkid)
        {
            // Each step pushes along the car's right axis with an impulse scaled by the curve at
            // skidElapsed, applied one unit behind the car's position so it also turns the car.
            var directionMultplier = this.skidDirection * this.skidKoef * this.skidAfterMaxAccelStart.Evaluate(this.skidElapsed);
            var force = this.car.transform.right * directionMultplier;
            Vector3 forcePoint = this.car.transform.position - this.car.transform.forward * 1.0f;
            this.car.rigidbody.AddForceAtPosition(force, forcePoint, ForceMode.Impulse);
            this.skidElapsed += Time.fixedDeltaTime;
        }
        // Easy steering is on only during the skid and is turned off when it ends.
        var trackController = this.car.GetController<TrackSteering>();
        if (trackController)
        {
            trackController.easyMode = this.inSkid;
        }
        if (this.forceEnableTC)
        {
            IWheel wheelR = this.mainWheelRight;
            IWheel wheelL = this.mainWheelLeft;
            var speedDelta = Mathf.Max(Mathf.Abs(wheelR.w - wheelR.w0), Mathf.Abs(wheelL.w - wheelL.w0));
            this.car.carX.useTC = speedDelta > this.tcToleranceLevel;
        }
    }

    /// <summary>
    /// Does nothing until Start has found the car; the launch phase lasts while car.onStart holds,
    /// and preparation runs on the first step after it.
    /// </summary>
    public override void FixedUpdateImpl()
    {
        if (!this.car)
        {
            return;
        }
        if (this.car.onStart)
        {
            this.UpdateOnStart();
        }
        else
        {
            if (!this._prepared)
            {
                this.RacePreparation();
            }
            this.UpdateOnRace();
        }
    }
    //help class for save, restore car state
    class SavedCarData
    {
        public CarDesc descr;
        public GearType gear;
        
        /// <summary>
        /// Copies the current description and gear type; restore writes both back and applies the
        /// description.
        /// </summary>
        public void save(CarDragRace car)
        {
            this.descr = new CarDesc();
            car.carX.GetCarDesc(out this.descr);
            this.gear = car.carX.gearType;
        }
        
        public void restore(CarDragRace car)
        {
            car.carX.SetCarDesc(this.descr, true);
            car.carX.ApplyCarDesc();
            car.carX.gearType = this.gear;
        }
    }
}
