// Stand-in for the CarX physics engine: the ray tracer interface the game implements to find the road under each wheel.
using UnityEngine;

namespace CarX
{
    public struct Vector3_d
    {
        public double x;
        public double y;
        public double z;

        public Vector3_d(Vector3 v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }
    }

    // What a trace found: the contact point, the road normal there and the road material (may be null).
    public struct RayTraceInfo
    {
        public Vector3 target;
        public Vector3 normal;
        public IMaterial material;
    }

    public interface IRayTracer
    {
        // Traces the segment p1 (top of the wheel's travel) to p2 (bottom); true when it meets the road.
        bool RayTrace(Vector3_d p1, Vector3_d p2, Vector3 wheelPosition, float wheelRadius, WheelIndex idx, out RayTraceInfo rti);
    }
}
