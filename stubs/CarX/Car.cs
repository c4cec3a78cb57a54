// Stand-in for the CarX physics engine: the car, a plain engine, gearbox and speed model stepped by the Simulator.
using System;
using UnityEngine;

namespace CarX
{
    public class Car : MonoBehaviour
    {
        // The road under a moving object (a truck bed, a ferry) that carries the car along.
        public class MovingPlatformContainer
        {
            Transform platform;

            public bool isActive { get; private set; }
            // The platform's velocity.
            public Vector3 desired { get; private set; }

            // getFromParent: the platform is the parent of where, and its velocity is read from it; else manualSpeed.
            public void Activate(bool getFromParent, Vector3 manualSpeed, Transform where)
            {
                isActive = true;
                platform = getFromParent && where ? where.parent : null;
                desired = platform ? VelocityOf(platform) : manualSpeed;
            }

            public void Deactivate()
            {
                isActive = false;
                platform = null;
                desired = Vector3.zero;
            }

            internal void Update()
            {
                if (platform)
                    desired = VelocityOf(platform);
            }

            // The first Vector3 named velocity that a component of the platform has (a Rigidbody's, or the game's own).
            static Vector3 VelocityOf(Transform t)
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    Type type = c.GetType();
                    var p = type.GetProperty("velocity");
                    if (p != null && p.PropertyType == typeof(Vector3))
                        return (Vector3)p.GetValue(c);
                    var f = type.GetField("velocity");
                    if (f != null && f.FieldType == typeof(Vector3))
                        return (Vector3)f.GetValue(c);
                }
                return Vector3.zero;
            }
        }

        const float G = 9.81f;
        const float RadSToRpm = 60f / (2f * Mathf.PI);
        const float TyreGrip = 1.1f;
        // Share of the grip a spinning tyre still gives.
        const float SpinGrip = 0.8f;
        const float BrakeDecel = 1f;
        const float HandbrakeDecel = 0.5f;
        // Air drag (N per (m/s)^2) and rolling resistance (fraction of the weight).
        const float DragCoef = 0.4f;
        const float RollCoef = 0.015f;
        // Seconds the engine takes to settle: revving free, and with the clutch slipping down to the wheels.
        const float FreeRevTime = 0.25f;
        const float ClutchSlipTime = 0.8f;
        // And how slowly it revs up on spinning tyres, which still load it.
        const float SpinRevTime = 1.5f;
        const float MaxSteerAngle = 30f;
        // Degrees a second the travel turns toward the car's heading: gripping, and sliding in drift mode.
        const float GripTurnRate = 120f;
        const float DriftTurnRate = 25f;
        const float SteerSpeed = 3f;
        // Metres a wheel's trace reaches above its centre and below its tyre.
        const float Travel = 0.3f;
        // Wheel spots (x right, z forward, metres from the car's origin on the ground) when no WheelAccessor shows them.
        static readonly Vector3[] DefaultWheelSpots =
        {
            new Vector3(-0.8f, 0f, 1.3f), new Vector3(0.8f, 0f, 1.3f), new Vector3(-0.8f, 0f, -1.3f), new Vector3(0.8f, 0f, -1.3f)
        };

        [SerializeField]
        CarDesc carDesc = new CarDesc();

        Wheel[] wheels;
        WheelAccessor[] accessors;
        IRayTracer rayTracer;
        Rigidbody body;
        Vector3 ownVelocity;
        float forwardSpeed;
        float shiftTimer;
        float steer;
        float steerTarget;
        bool steerSmooth;
        float boost;
        // The driven tyres spun in the last step.
        bool spinning;
        // The wheels were traced since the last move.
        bool traced;

        // Driver inputs, 0..1. clutch is the pedal: 1 is pressed (disengaged).
        public float accelerate { get; set; }
        public float brake { get; set; }
        public float handbrake { get; set; }
        public float clutch { get; set; }
        public float starter { get; set; }
        // The car works the clutch itself and the pedal is ignored.
        public bool autoClutch { get; set; } = true;
        // Traction control: the drive never exceeds the tyres' grip, so the wheels do not spin.
        public bool useTC { get; set; }
        // Kept for the callers; the plain model does not use it.
        public bool useABS { get; set; }
        // The travel follows the heading more slowly, so a car turned for a drift keeps sliding along its path.
        public bool driftMode { get; set; }
        public float brakeFrontBalance { get; set; } = 50f;
        public bool positionIntegration { get; set; }
        // A car that is not active is left out of the simulation.
        public bool activeX { get; set; } = true;
        public GearType gearType { get; set; } = GearType.Rear;
        public GearShiftType gearShifting { get; set; } = GearShiftType.Manual;

        // 0 is neutral, 1..numGears the forward gears. Setting it changes gear at once, without an event.
        public int gear { get; set; } = 1;
        public float rpm { get; set; }
        public bool isEngineWorks { get; private set; } = true;
        public bool isShifting => shiftTimer > 0f;
        public float longAccel { get; private set; }
        public MovingPlatformContainer movingPlatform { get; private set; } = new MovingPlatformContainer();

        // Raised by GearUp (+1) and GearDown (-1) before the gear changes.
        public event Action<int> onGearChange;

        internal CarDesc desc => carDesc;
        public int numGears => carDesc.gearBox.gears.Length;
        public float engineIdleRPM => carDesc.engine.idleRPM;
        public float engineRevLimiter => carDesc.engine.revLimiter;
        public bool engineTurboCharged => carDesc.engine.turboCharged;
        public float engineTurboPressure => carDesc.engine.turboCharged ? carDesc.engine.turboPressure * boost : 0f;
        public float gearShiftingDelay => carDesc.gearBox.gearShiftingDelay;

        // The body's velocity: the Rigidbody's when there is one, so what the game sets there is what the car drives on.
        public Vector3 velocity => body ? body.velocity : ownVelocity;
        public float speedMPS => velocity.magnitude;
        public float speedKMH => speedMPS * 3.6f;
        public float speedMPH => speedMPS * 2.23694f;

        void Awake()
        {
            // A copied component must not share the original's wheels, platform or listeners.
            wheels = null;
            accessors = null;
            rayTracer = null;
            onGearChange = null;
            movingPlatform = new MovingPlatformContainer();
            carDesc = carDesc == null ? new CarDesc() : carDesc.Clone();
            body = GetComponent<Rigidbody>();
            rpm = engineIdleRPM;
            ApplyCarDesc();
        }

        void OnEnable()
        {
            Simulator.instance.Add(this);
        }

        void OnDisable()
        {
            Simulator.instance.Remove(this);
        }

        void OnDestroy()
        {
            Simulator.instance.Remove(this);
        }

        Wheel[] Wheels
        {
            get
            {
                if (wheels == null)
                {
                    wheels = new Wheel[4];
                    for (int i = 0; i < 4; i++)
                        wheels[i] = new Wheel(this, (WheelIndex)i);
                }
                return wheels;
            }
        }

        public IWheel GetWheel(WheelIndex index)
        {
            return Wheels[(int)index];
        }

        // How many wheels the ray tracer found on the road in the last step (all four without a tracer).
        public int WheelsOnRoad()
        {
            int n = 0;
            foreach (Wheel w in Wheels)
                if (w.contact)
                    n++;
            return n;
        }

        public void SetRayTracer(IRayTracer tracer)
        {
            rayTracer = tracer;
        }

        // smooth: turn toward the value at the steering speed; else at once. -1 is full left, 1 full right.
        public void SetSteer(float value, bool smooth = true)
        {
            steerTarget = Mathf.Clamp(value, -1f, 1f);
            steerSmooth = smooth;
            if (!smooth)
                steer = steerTarget;
        }

        public float GetSteer()
        {
            return steer;
        }

        public void GearUp()
        {
            if (gear < numGears)
                Shift(+1);
        }

        public void GearDown()
        {
            if (gear > 0)
                Shift(-1);
        }

        void Shift(int change)
        {
            onGearChange?.Invoke(change);
            gear += change;
            shiftTimer = gearShiftingDelay;
        }

        public void ShutdownEngine()
        {
            isEngineWorks = false;
        }

        // A copy: changing it does nothing until it is given back with SetCarDesc.
        public void GetCarDesc(out CarDesc result)
        {
            result = carDesc.Clone();
        }

        // The car's own description: changes count at once (ApplyCarDesc passes the mass on).
        public CarDesc GetCarDescRef()
        {
            return carDesc;
        }

        public void SetCarDesc(CarDesc value, bool apply = true)
        {
            carDesc = value.Clone();
            if (apply)
                ApplyCarDesc();
        }

        // Passes the description's mass to the Rigidbody and keeps the rpm within the engine's range.
        public void ApplyCarDesc()
        {
            if (body)
                body.mass = carDesc.weight.mass;
            if (isEngineWorks)
                rpm = Mathf.Clamp(rpm, engineIdleRPM, engineRevLimiter);
        }

        // The model reads the torque curve where it is used, so there is nothing left to build.
        public void SetEngineTorqueCurveFinalize()
        {
        }

        // Full-load figures at an rpm: torque (N·m, with the turbo's boost), power (hp) and the curve's own torque.
        public void GetDynoGraphAtRPM(float atRpm, out float torque, out float powerHP, out float rawTorque)
        {
            rawTorque = CurveTorque(atRpm);
            torque = rawTorque * FullBoost();
            powerHP = torque * atRpm / RadSToRpm / 745.7f;
        }

        // For the turbo's sound: rpm share of the limiter, boost built up, and the boost let off after lifting.
        public void GetEngineTurboParams(out float rpmRatio, out float boostRatio, out float blowOffRatio)
        {
            rpmRatio = Mathf.Clamp01(rpm / engineRevLimiter);
            boostRatio = engineTurboCharged ? boost : 0f;
            float wanted = Mathf.Clamp01(accelerate) * rpmRatio;
            blowOffRatio = engineTurboCharged ? Mathf.Max(0f, boost - wanted) : 0f;
        }

        float FullBoost()
        {
            return carDesc.engine.turboCharged ? 1f + carDesc.engine.turboPressure : 1f;
        }

        // The torque curve at an rpm, straight lines between samples; without samples a shape around maxTorque.
        float CurveTorque(float atRpm)
        {
            CarDesc.Engine e = carDesc.engine;
            CarDesc.TorqueCurveSample[] s = e.torqueCurveSamples;
            if (s == null || s.Length == 0)
            {
                if (atRpm < e.maxTorqueRPM)
                    return e.maxTorque * Mathf.Lerp(0.5f, 1f, (atRpm - e.idleRPM) / Mathf.Max(1f, e.maxTorqueRPM - e.idleRPM));
                return e.maxTorque * Mathf.Lerp(1f, 0.75f, (atRpm - e.maxTorqueRPM) / Mathf.Max(1f, e.revLimiter - e.maxTorqueRPM));
            }
            if (atRpm <= s[0].rpm)
                return s[0].torque;
            for (int i = 1; i < s.Length; i++)
                if (atRpm <= s[i].rpm)
                    return Mathf.Lerp(s[i - 1].torque, s[i].torque, (atRpm - s[i - 1].rpm) / Mathf.Max(1f, s[i].rpm - s[i - 1].rpm));
            return s[s.Length - 1].torque;
        }

        float GearRatio()
        {
            float[] gears = carDesc.gearBox.gears;
            if (gear <= 0 || gears.Length == 0)
                return 0f;
            return gears[Mathf.Min(gear, gears.Length) - 1] * carDesc.gearBox.finalDrive;
        }

        bool Driven(Wheel w)
        {
            if (gearType == GearType.Rear)
                return !w.front;
            if (gearType == GearType.Front)
                return w.front;
            return true;
        }

        Vector3 WheelCentre(Wheel w)
        {
            if (accessors == null)
                accessors = GetComponentsInChildren<WheelAccessor>(true);
            foreach (WheelAccessor a in accessors)
                if (a && a.index == w.index)
                    return a.transform.position;
            return transform.TransformPoint(DefaultWheelSpots[(int)w.index] + Vector3.up * w.radius);
        }

        internal void TraceWheels()
        {
            Vector3 up = transform.up;
            traced = true;
            foreach (Wheel w in Wheels)
            {
                w.centre = WheelCentre(w);
                if (rayTracer == null)
                {
                    w.contact = true;
                    w.hit = new RayTraceInfo { target = w.centre - up * w.radius, normal = up };
                    continue;
                }
                var top = new Vector3_d(w.centre + up * Travel);
                var bottom = new Vector3_d(w.centre - up * (w.radius + Travel));
                w.contact = rayTracer.RayTrace(top, bottom, w.centre, w.radius, w.index, out w.hit);
            }
        }

        internal void ReadInputs(float dt)
        {
            if (starter > 0f && !isEngineWorks)
            {
                isEngineWorks = true;
                rpm = engineIdleRPM;
            }
            if (steerSmooth)
                steer = Toward(steer, steerTarget, SteerSpeed * dt);
            if (shiftTimer > 0f)
                shiftTimer -= dt;
            if (gearShifting == GearShiftType.Automatic && isEngineWorks && !isShifting && gear > 0)
            {
                if (gear < numGears && rpm >= 0.95f * engineRevLimiter)
                    GearUp();
                else if (gear > 1 && rpm < 0.45f * engineRevLimiter)
                    GearDown();
            }
        }

        // One step of the engine and the speed along the car's travel (negative when it rolls backward).
        internal void Step(float dt)
        {
            if (dt <= 0f)
                return;
            CarDesc.Engine e = carDesc.engine;
            float mass = Mathf.Max(1f, carDesc.weight.mass);
            float v = velocity.magnitude * Mathf.Sign(Vector3.Dot(velocity, transform.forward));
            float ratio = GearRatio();
            float radius = DriveRadius();
            float wheelRpm = Mathf.Abs(v) / radius * RadSToRpm * ratio;
            float engagement = isEngineWorks && ratio > 0f && !isShifting ? (autoClutch ? 1f : 1f - Mathf.Clamp01(clutch)) : 0f;
            bool engaged = engagement > 0.5f;
            float throttle = isEngineWorks ? Mathf.Clamp01(accelerate) : 0f;

            // Engine speed: during a shift it falls to the new gear's rpm by the shift's end; with the clutch out or the
            // tyres spinning it revs toward the throttle's rpm; else it is tied to the wheels, the clutch slipping down to them.
            float freeRpm = e.idleRPM + throttle * (e.revLimiter * 1.05f - e.idleRPM);
            if (!isEngineWorks)
                rpm = Toward(rpm, 0f, 3000f * dt);
            else
            {
                if (isShifting && ratio > 0f)
                    rpm = Mathf.Lerp(rpm, Mathf.Max(wheelRpm, e.idleRPM), dt / Mathf.Max(dt, shiftTimer));
                else if (!engaged)
                    rpm = Mathf.Lerp(rpm, freeRpm, dt / FreeRevTime);
                else if (spinning)
                    rpm = Mathf.Lerp(rpm, freeRpm, dt / SpinRevTime);
                else if (wheelRpm >= rpm)
                    rpm = wheelRpm;
                else
                    rpm = Mathf.Lerp(rpm, wheelRpm, dt / ClutchSlipTime);
                rpm = Mathf.Clamp(rpm, e.idleRPM, e.revLimiter);
            }
            bool limiter = rpm >= e.revLimiter - 1f;
            boost = Mathf.Lerp(boost, e.turboCharged ? throttle * rpm / e.revLimiter : 0f, dt / 0.5f);

            // Drive force at the tyres, capped by their grip on the road.
            float torque = engaged && !limiter ? CurveTorque(rpm) * FullBoost() * throttle * engagement : 0f;
            float drive = torque * ratio / radius;
            float grip = Grip(v);
            spinning = drive > grip && !useTC;
            if (drive > grip)
                drive = useTC ? grip : grip * SpinGrip;

            // Brakes, air and rolling resistance slow the car down to a stop but never push it back.
            float resist = (Mathf.Clamp01(brake) * BrakeDecel + Mathf.Clamp01(handbrake) * HandbrakeDecel) * mass * G
                + DragCoef * v * v + (Mathf.Abs(v) > 0.01f ? RollCoef * mass * G : 0f);
            float newV = Toward(v + drive / mass * dt, 0f, resist / mass * dt);
            longAccel = (newV - v) / dt;
            forwardSpeed = newV;

            float engineW = ratio > 0f ? rpm / RadSToRpm / ratio : 0f;
            foreach (Wheel w in Wheels)
            {
                float? spin = null;
                if (Driven(w) && spinning)
                    spin = Mathf.Max(newV / w.radius, engineW);
                else if (!w.front && handbrake > 0.5f)
                    spin = 0f;
                w.Spin(newV, spin, dt);
            }
        }

        float DriveRadius()
        {
            if (gearType == GearType.Rear)
                return carDesc.rearTyre.radius;
            if (gearType == GearType.Front)
                return carDesc.frontTyre.radius;
            return (carDesc.frontTyre.radius + carDesc.rearTyre.radius) * 0.5f;
        }

        // Newtons the driven tyres can push with: their share of the weight (plus downforce) times tyre, wheel and road grip.
        float Grip(float v)
        {
            float front = Mathf.Clamp01(carDesc.weight.frontPercent / 100f);
            float share = gearType == GearType.Rear ? 1f - front : gearType == GearType.Front ? front : 1f;
            float speedShare = v / 27.78f;
            float load = carDesc.weight.mass * G + (carDesc.aero.frontDownforce + carDesc.aero.rearDownforce) * speedShare * speedShare;
            float factor = 0f;
            int n = 0;
            foreach (Wheel w in Wheels)
                if (Driven(w))
                {
                    CarDesc.Tyre tyre = w.front ? carDesc.frontTyre : carDesc.rearTyre;
                    float road = w.contact && w.hit.material != null ? w.hit.material.friction : 1f;
                    factor += tyre.frictionMultiplier * w.frictionMultiplier * road;
                    n++;
                }
            return TyreGrip * load * share * factor / Mathf.Max(1, n);
        }

        // Turns the car by its steering, moves it by its speed (and its platform's), and keeps it on the road the wheels found.
        // The travel turns toward the heading at a limited rate: a plain lateral slip, no tyre model.
        internal void Move(float dt)
        {
            Transform t = transform;
            float wheelBase = !traced ? 2.6f : Mathf.Max(0.5f, Vector3.Distance(
                (Wheels[0].centre + Wheels[1].centre) * 0.5f, (Wheels[2].centre + Wheels[3].centre) * 0.5f));
            if (Mathf.Abs(steer) > 0.001f && Mathf.Abs(forwardSpeed) > 0.01f)
            {
                float yawRate = forwardSpeed * Mathf.Tan(steer * MaxSteerAngle * Mathf.Deg2Rad) / wheelBase;
                // The tyres' grip limits how fast the car can turn at speed (lateral acceleration v * yaw rate).
                float maxYaw = TyreGrip * G / Mathf.Abs(forwardSpeed);
                yawRate = Mathf.Clamp(yawRate, -maxYaw, maxYaw);
                t.rotation = Quaternion.AngleAxis(yawRate * dt * Mathf.Rad2Deg, t.up) * t.rotation;
            }

            Vector3 newVelocity = t.forward * forwardSpeed;
            Vector3 travel = velocity;
            float slip = Vector3.Angle(travel, newVelocity);
            Vector3 axis = Vector3.Cross(travel, newVelocity);
            if (slip > 0.01f && axis.sqrMagnitude > 1e-8f)
            {
                float turn = Mathf.Min(slip, (driftMode ? DriftTurnRate : GripTurnRate) * dt);
                newVelocity = Quaternion.AngleAxis(turn, axis) * travel.normalized * Mathf.Abs(forwardSpeed);
            }
            movingPlatform.Update();
            Vector3 carried = movingPlatform.isActive ? movingPlatform.desired : Vector3.zero;
            if (!body || !body.isKinematic)
            {
                Vector3 position = t.position + (newVelocity + carried) * dt;
                float lift = 0f;
                int touching = 0;
                foreach (Wheel w in Wheels)
                    if (w.contact)
                    {
                        lift += w.hit.target.y + w.radius - w.centre.y;
                        touching++;
                    }
                if (traced && touching > 0)
                    position.y += lift / touching;
                t.position = position;
            }
            if (body)
                body.velocity = newVelocity;
            else
                ownVelocity = newVelocity;
            traced = false;
        }

        static float Toward(float value, float target, float maxDelta)
        {
            if (Mathf.Abs(target - value) <= maxDelta)
                return target;
            return value + Mathf.Sign(target - value) * maxDelta;
        }
    }
}

public class CARXCar : CarX.Car
{
    // Rim diameters in inches.
    public float frontTyreDiscDiam = 17f;
    public float rearTyreDiscDiam = 17f;
}
