/*
 * A trigger volume that caps the speed of each car inside it. On entry it creates one SpeedLimiter
 * per car, keyed by instance id so several colliders of one car add only one. On exit it removes
 * and destroys that limiter and sets the car to full throttle with no brake.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(Collider))]
public class SpeedControlVolume : MonoBehaviour
{
	public float maxSpeedKmh = 150;
	/// <summary>
	/// For example, 150 km/h gives 93.15 mph.
	/// </summary>
	public float maxSpeedMph { get { return maxSpeedKmh * 0.621F; }}

	public bool forceBrake = false;

	Dictionary<int, SpeedLimiter> controllers = new Dictionary<int, SpeedLimiter>();

	void OnTriggerEnter(Collider obj)
	{
		var car = obj.GetComponent<CarDragRace>();
		if(car)
		{
			int id = car.GetInstanceID();
			if(!controllers.ContainsKey(id))
			{
				var c = new GameObject(name + "_" + car.name).AddComponent<SpeedLimiter>();
				c.transform.parent = transform;
				c.carName = car.driverName;
				c.raceCtrl = false;
				c.SetActive(false);
				c.fixedSpeedMPH = maxSpeedMph;
				c.forcedBrake = forceBrake;
				// With forceBrake, brakes follow a linear 0→0, 1→1 curve.
				if(forceBrake) c.brakes = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
				controllers.Add(id, c);
				car.AddController(c);
			}
		}
	}

	void OnTriggerExit(Collider obj)
	{
		var car = obj.GetComponent<CarDragRace>();
		if(car)
		{
			int id = car.GetInstanceID();
			if(controllers.ContainsKey(id))
			{
				car.Remove(controllers[id]);
				Destroy(controllers[id].gameObject);
				controllers.Remove(id);

				car.carX.brake = 0;
				car.carX.accelerate = 1;
			}
		}
	}


	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "speed_limit");
	}
}
