// Stand-in for the CarX physics engine: one wheel of a car, with the spin, slip and contact the model gives it.
using UnityEngine;

namespace CarX
{
    public interface IWheel
    {
        // Metres.
        float radius { get; }
        float width { get; }
        // Angular velocity in rad/s, and w0 the one of a freely rolling wheel at the car's speed.
        float w { get; }
        float w0 { get; }
        // Radians turned so far, wrapping every ten turns.
        float rollAngle { get; }
        float frictionMultiplier { get; set; }
        bool GetSmoke();
        float GetSkidVolume();
    }

    class Wheel : IWheel
    {
        // Slip speed (m/s) between tyre and road above which a wheel smokes.
        const float SmokeSlip = 2f;
        const float RollWrap = 2f * Mathf.PI * 10f;

        readonly Car car;
        internal readonly WheelIndex index;
        internal bool contact = true;
        internal RayTraceInfo hit;
        internal Vector3 centre;
        // Tyre speed minus road speed, m/s.
        internal float slip;

        internal Wheel(Car car, WheelIndex index)
        {
            this.car = car;
            this.index = index;
        }

        internal bool front => index <= WheelIndex.FrontRight;
        CarDesc.Tyre tyre => front ? car.desc.frontTyre : car.desc.rearTyre;

        public float radius => tyre.radius;
        public float width => tyre.width / 1000f;
        public float w { get; private set; }
        public float w0 { get; private set; }
        public float rollAngle { get; private set; }
        public float frictionMultiplier { get; set; } = 1f;

        public bool GetSmoke()
        {
            return contact && Mathf.Abs(slip) > SmokeSlip;
        }

        public float GetSkidVolume()
        {
            return contact ? Mathf.Clamp01((Mathf.Abs(slip) - 1f) / 9f) : 0f;
        }

        // Sets the spin for the car speed v; spinW is the spin forced by the engine or a locked brake, or null to roll freely.
        internal void Spin(float v, float? spinW, float dt)
        {
            w0 = v / radius;
            w = spinW ?? w0;
            slip = (w - w0) * radius;
            float angle = (rollAngle + w * dt) % RollWrap;
            rollAngle = angle < 0f ? angle + RollWrap : angle;
        }
    }
}
