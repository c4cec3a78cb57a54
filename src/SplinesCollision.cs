/*
 * Supplies road collision from physics colliders: on Awake, when enabled with at least one layer
 * listed, the component registers a PhysicsCollision as the IRoadCollision dependency under an
 * empty key. PhysicsCollision answers height and ray queries, first against the last collider hit,
 * then against its layer mask.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplinesCollision : MonoBehaviour
{
    public class PhysicsCollision : IRoadCollision
    {
        int layer = 0;

        bool fixedLevel;
        float zeroLevel;
        Collider cached;
        float possibleWheelsDeformationFront;
        float possibleWheelsDeformationRear;

        bool collisionCacheState = true;

        public PhysicsCollision(List<int> layers, bool fixedLevel, float zeroLevel, float possibleWheelsDeformationFront, float possibleWheelsDeformationRear)
        {
            this.fixedLevel = fixedLevel;
            this.zeroLevel = zeroLevel;

            layer = 0;

			this.possibleWheelsDeformationFront = possibleWheelsDeformationFront;
			this.possibleWheelsDeformationRear = possibleWheelsDeformationRear;

            // Builds the layer mask, e.g. {9, 10} gives 1<<9 | 1<<10 = 1536; i & 31 keeps each
            // shift within 0..31.
            foreach (int i in layers)
                layer |= 1 << (i & 31);
        }

        PhysicsCollision(int layer, bool fixedLevel, float zeroLevel, float possibleWheelsDeformationFront, float possibleWheelsDeformationRear)
        {
            this.fixedLevel = fixedLevel;
            this.zeroLevel = zeroLevel;
            this.layer = layer;
			this.possibleWheelsDeformationFront = possibleWheelsDeformationFront;
			this.possibleWheelsDeformationRear = possibleWheelsDeformationRear;
        }

        /// <summary>
        /// Copies configuration but not the collider cache, so each user starts with an empty cache
        /// and caching on.
        /// </summary>
        public IRoadCollision Instance() { return new PhysicsCollision(layer, fixedLevel, zeroLevel, possibleWheelsDeformationFront, possibleWheelsDeformationRear); }

        public float GetHeight(Vector3 positionm, out Vector3 normal, float offset)
        {
            RaycastHit hit;
            // Casts straight down from position raised by offset for up to 100 units, cached
            // collider first; a miss clears the cache and falls back to the layer mask. Unlike
            // Raycast, this ignores collisionCacheState.
            if (cached && cached.Raycast(new Ray(positionm + Vector3.up * offset, -Vector3.up), out hit, 100f))
            {
                cached = hit.collider;
                normal = hit.normal;
                return hit.point.y;
            }

            cached = null;
            if (Physics.Raycast(positionm + Vector3.up * offset, -Vector3.up, out hit, 100f, layer))
            {
                cached = hit.collider;
                normal = hit.normal;
                return hit.point.y;
            }

            // Nothing hit: height 0 with an upward normal.
            normal = Vector3.up;
            return 0f;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            if( collisionCacheState && cached != null && cached.Raycast( ray, out hitInfo, distance ) )
                return true;

            cached = null;
            if( Physics.Raycast( ray, out hitInfo, distance, layer ) )
            {
                cached = hitInfo.collider;
                return true;
            }
            return false;
        }

        public bool FixedHeight(out float zeroLevel)
        {
            zeroLevel = this.zeroLevel;
            return fixedLevel;
        }

        public float PossibleWheelDeformation(CarX.WheelIndex wheel)
        {
            // Wheel indices up to and including FR get the front value, all later ones the rear.
            return wheel <= CarX.WheelIndex.FR ? possibleWheelsDeformationFront : possibleWheelsDeformationRear;
        }

        /// <summary>
        /// false makes Raycast skip the cached collider and always query the layer mask.
        /// </summary>
        public void SetCollisionCacheState(bool state)
        {
            collisionCacheState = state;
        }
    }

    public bool fixedLevel = false;
    public float zeroLevel = 0f;
    public List<int> realCollisionLayers = new List<int> {9, 10};
    [Range(0f, 1f)]
    public float possibleWheelDeformationFront = 0.9f;
    [Range(0f, 1f)]
    public float possibleWheelDeformationRear = 0.9f;

    void Awake()
    {
        if (enabled == true && realCollisionLayers.Count > 0)
        {
            IRoadCollision customCollision = new PhysicsCollision(realCollisionLayers, fixedLevel, zeroLevel, possibleWheelDeformationFront, possibleWheelDeformationRear);
            dependency.DependencyInjectionExt.RegisterDependency(customCollision, string.Empty);
        }
    }
}
