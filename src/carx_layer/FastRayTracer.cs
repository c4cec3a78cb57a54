/*
 * Intersects the wheel segment from p1 to p2 with a flat horizontal plane at zeroLevel. A hit
 * always carries an upward normal and no material.
 */
using CarX;
using UnityEngine;

namespace carx_layer
{
	class FastRayTracer : CarX.IRayTracer
	{
		RayTraceInfo _rti;
		float zeroLevel;

		public FastRayTracer(float zeroLevel)
		{
			this.zeroLevel = zeroLevel;
			_rti.material = null;
			_rti.normal = Vector3.up; 
			_rti.target = Vector3.zero;
		}

		#region IRayTracer implementation

		bool IRayTracer.RayTrace(Vector3_d p1, Vector3_d p2, Vector3 wheelPosition, 
			float wheelRadius, CarX.WheelIndex idx, out RayTraceInfo rti)
		{
			rti = _rti;
			float heightDif = (float)(p1.y-p2.y);
			// A segment that is almost horizontal never crosses the plane, and rejecting it also
			// avoids dividing by zero.
			if(Mathf.Abs(heightDif) < Mathf.Epsilon)return false;

			// Fraction along the segment where it reaches the plane. For example, with p1.y = 1,
			// p2.y = -1 and zeroLevel 0, the ratio is 0.5, so the target is the midpoint. A ratio
			// outside 0 to 1 means the plane is not between the endpoints.
			float ratio = (float)((p1.y - zeroLevel) / heightDif);
			if(ratio < 0f || ratio > 1.0f)return false;

			float ratio1 = 1.0f - ratio;
			rti.target.x = (float)(ratio1 * p1.x + ratio * p2.x);
			rti.target.y = (float)(ratio1 * p1.y + ratio * p2.y);
			rti.target.z = (float)(ratio1 * p1.z + ratio * p2.z);

			return true;
		}

		#endregion
	}
}
