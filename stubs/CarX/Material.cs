// Stand-in for the CarX physics engine: road surface materials that a ray tracer reports under a wheel.
using UnityEngine;

namespace CarX
{
    public interface IMaterial
    {
        // Multiplies the tyres' grip on this surface (1 is dry asphalt).
        float friction { get; }
    }

    public class Material : MonoBehaviour, IMaterial
    {
        public SurfaceType surfaceType { get; set; }
        public float friction { get; set; } = 1f;
        public float rollFriction { get; set; }
    }
}
