// Stand-in for the CarX physics engine: the car description, the figures the stand-in model drives with.
using System;

namespace CarX
{
    [Serializable]
    public class CarDesc
    {
        [Serializable]
        public class TorqueCurveSample
        {
            public float rpm;
            public float torque;

            internal TorqueCurveSample Copy()
            {
                return (TorqueCurveSample)MemberwiseClone();
            }
        }

        [Serializable]
        public class Engine
        {
            public float idleRPM = 900f;
            public float revLimiter = 7000f;
            public float maxTorque = 400f;
            public float maxTorqueRPM = 4500f;
            // Torque (N·m) against rpm, in rising rpm order; none means a shape built from maxTorque.
            public TorqueCurveSample[] torqueCurveSamples;
            public bool turboCharged;
            // Boost in bar at full load; torque grows by this fraction.
            public float turboPressure;

            internal Engine Copy()
            {
                return (Engine)MemberwiseClone();
            }
        }

        [Serializable]
        public class GearBox
        {
            // Forward gears only: gears[0] is first gear.
            public float[] gears = { 3.3f, 2.1f, 1.5f, 1.15f, 0.93f, 0.78f };
            public float finalDrive = 3.6f;
            // Seconds the drive is cut while a gear change is made.
            public float gearShiftingDelay = 0.25f;

            internal GearBox Copy()
            {
                return (GearBox)MemberwiseClone();
            }
        }

        [Serializable]
        public class Weight
        {
            public float mass = 1400f;
            public float frontPercent = 52f;
            public float rightPercent = 50f;
            public float upPercent = 30f;

            internal Weight Copy()
            {
                return (Weight)MemberwiseClone();
            }
        }

        [Serializable]
        public class Tyre
        {
            public float radius = 0.33f;
            // Millimetres.
            public float width = 245f;
            public float frictionMultiplier = 1f;

            internal Tyre Copy()
            {
                return (Tyre)MemberwiseClone();
            }
        }

        [Serializable]
        public class Aero
        {
            // Newtons at 100 km/h, growing with the square of the speed.
            public float frontDownforce;
            public float rearDownforce;

            internal Aero Copy()
            {
                return (Aero)MemberwiseClone();
            }
        }

        public Engine engine = new Engine();
        public GearBox gearBox = new GearBox();
        public Weight weight = new Weight();
        public Tyre frontTyre = new Tyre();
        public Tyre rearTyre = new Tyre();
        public Aero aero = new Aero();

        // A deep copy: later changes to either description do not reach the other.
        public void CopyFrom(CarDesc other)
        {
            engine = other.engine.Copy();
            if (engine.torqueCurveSamples != null)
                engine.torqueCurveSamples = Array.ConvertAll(engine.torqueCurveSamples, s => s?.Copy());
            gearBox = other.gearBox.Copy();
            if (gearBox.gears != null)
                gearBox.gears = (float[])gearBox.gears.Clone();
            weight = other.weight.Copy();
            frontTyre = other.frontTyre.Copy();
            rearTyre = other.rearTyre.Copy();
            aero = other.aero.Copy();
        }

        internal CarDesc Clone()
        {
            var copy = new CarDesc();
            copy.CopyFrom(this);
            return copy;
        }
    }
}
