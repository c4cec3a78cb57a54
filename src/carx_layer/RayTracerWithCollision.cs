/*
 * Casts down against a road collision from 1 unit above p1, up to 5 units, and reports the hit
 * point and normal. It also lowers the owner's minHeight to the smallest tyre clearance seen. Disc
 * radii for each wheel, computed once in the constructor, keep the target at least that radius
 * below the wheel centre.
 */
using CarX;
using UnityEngine;

namespace carx_layer
{
	class RayTracerWithCollision : CarX.IRayTracer
	{
		RayTraceInfo _rti;
		IRoadCollision collision;
		CarDragRace owner;
		float[] diskRadius;

		public RayTracerWithCollision(IRoadCollision collision, CarDragRace owner)
		{
			this.collision = collision;
			this.owner = owner;
			_rti.material = null;
			_rti.normal = Vector3.up; 
			_rti.target = Vector3.zero;

			diskRadius = new float[4];
			// Indices 0 to 3 are cast to WheelIndex, one radius per wheel.
			for(int i = 0; i <= 3; ++i)
			{
				diskRadius[i] = GetSafeRadius((CarX.WheelIndex)i);
			}
		}

		static Ray _ray = new Ray(Vector3.zero, -Vector3.up);
		bool IRayTracer.RayTrace(Vector3_d p1d, Vector3_d p2d, Vector3 wheelPosition, 
			float wheelRadius, CarX.WheelIndex idx, out RayTraceInfo rti)
		{
			rti = _rti;
			
			_ray.origin = new Vector3((float)p1d.x, (float)p1d.y + 1f, (float)p1d.z);
			RaycastHit hit; 
			if(collision.Raycast(_ray, out hit, 5f))
			{
				Vector3 targetPoint = hit.point;
				float wheelHeight = wheelPosition.y - targetPoint.y;
				float wheelHeight1 = wheelHeight - wheelRadius;
				// minHeight only decreases here, tracking the lowest clearance below the tyre.
				if(owner.minHeight > wheelHeight1)
				{
					owner.minHeight = wheelHeight1;
				}

				float rad = diskRadius[(int)idx];
				// If the surface is closer to the wheel centre than the disc radius, the target is
				// lowered to exactly that radius below the centre.
				if(wheelHeight < rad)
				{
					targetPoint.y = wheelPosition.y - rad;
				}

				rti.target = targetPoint;
				rti.normal = hit.normal;
				// A hit counts only when p2 lies below the surface point.
				return p2d.y < hit.point.y;
			}

			return false;
		}

		float GetSafeRadius(CarX.WheelIndex idx)
		{
			float newRad = idx == CarX.WheelIndex.FrontLeft || idx == CarX.WheelIndex.FrontRight? 
				owner.carX.frontTyreDiscDiam : owner.carX.rearTyreDiscDiam;
			// Converts a disc diameter in inches to a radius in metres. For example, 16 becomes 16
			// × 2.54 / 200 = 0.2032.
			newRad = newRad*2.54f/200f;
			float oldRad = owner.carX.GetWheel(idx).radius;
			float def = collision.PossibleWheelDeformation(idx);
			// With no deformation (def = 0) the result is the wheel's own radius. With def = 1 it
			// is the disc radius.
			return Mathf.Lerp(newRad, oldRad, 1f - def);
		}

	}
}
