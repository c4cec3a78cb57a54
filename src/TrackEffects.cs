/*
 * Registers itself as the TrackEffects dependency under an empty key while alive, and maps track
 * surfaces and contact speeds to particle sets.
 */
using UnityEngine;
using dependency;
using System.Collections.Generic;

public class TrackEffects : MonoBehaviour
{
	[System.Serializable]
	public class SurfaceEffect
	{
		public TrackControl.TrackSurface surface;
		public FxSet particles;
		public SurfaceEffect() {}
	}
	
	[System.Serializable]
	public class CollisionEffect
	{
		public FxSet particles;
		public float contactVelocity;
		public CollisionEffect() {}
	}
	
	public List<SurfaceEffect> effects = new List<SurfaceEffect>();
	public List<CollisionEffect> collisionEffects = new List<CollisionEffect>();

	void Awake()
	{
		this.RegisterDependency<TrackEffects>(string.Empty);
	}

	void OnDestroy()
	{
		this.UnregisterDependency<TrackEffects>(string.Empty);
	}
	
	public SurfaceEffect Get(TrackControl.TrackSurface surface)
	{
		foreach(var e in effects)
		{
			// The first entry for the surface wins; null is returned if there is none.
			if(e.surface == surface) return e;
		}
		return null;
	}

	public CollisionEffect Get(CarDragRace car, float contactVelocity)
	{
		// Picks the entry nearest contactVelocity: with entries at 2 and 10 and a velocity of 5,
		// the deltas are 3 and 5, so 2 is chosen. Ties keep the earlier entry, and an empty list
		// gives null.
		float minDelta = float.MaxValue;
		CollisionEffect result = null;
		foreach(var e in collisionEffects)
		{
			var delta = System.Math.Abs(contactVelocity - e.contactVelocity);
			if(delta < minDelta)
			{
				result = e;
				minDelta = delta;
			}
		}
		
		return result;
	}
}
