/*
 * Keeps a car near a set speed and applies a timed script of lane changes. Actions are sorted so
 * the earliest is last in the list and popped from the end as the race timer passes each one. A
 * lane change may also start a gap, a period of braking at a fixed value with no throttle, in
 * place of the speed control. Route changes are checked every step against the car's position
 * since the previous step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SpeedAligner : GearSwitch
{ 
	float prevPos = -1;
	public List<Action> actions;

	public float desiredSpeed;
	public float speed;

	List<Action> sorted;
	float timer = 0;
	float gapTime;
	float gapValue;

	public List<RouteChange> rearranges;
	List<RouteChange> active_rearranges;

	// 1mile == 1600m;
	// 1kmh == 0.27(7)m/s
	// 1mph == 0.44704m/s
	static float mphToMetersPerSecond = 0.44704f;

	public override void OnRaceStart ()
	{
		base.OnRaceStart ();

		car.rigidbody.velocity = car.transform.forward * speed * mphToMetersPerSecond;

		car.carX.gear = 4;
		car.desiredSpeed = desiredSpeed;
		sorted = new List<Action>(actions);
		// Sorts by descending time so the earliest action is at the end. Differences under 0.1 s
		// truncate to 0 and count as equal; for example, times 1.0 and 1.05 give (int)0.5 = 0.
		sorted.Sort( (a, b) => {return (int)((b.time - a.time) * 10);} );

		prevPos = car.obstacle.Position();

		active_rearranges = new List<RouteChange>(rearranges);
	}

	void FixedUpdate()
	{
		timer += Time.fixedDeltaTime;
		if(sorted.Count > 0 && sorted[sorted.Count - 1].time < timer)
		{
			Action a = sorted[sorted.Count - 1];
			gapTime = a.gapTime; gapValue = a.gapValue;
			// Anything other than MoveLeft moves right. The first available neighbour is taken;
			// with none, the action is still consumed.
			TrackControl.Arrangement arrangement = (a.action != ActionType.MoveLeft) ? TrackControl.Arrangement.Right : TrackControl.Arrangement.Left;
			List<TrackControl.NeigbourTrack> neighbours = track.AvailableTracks(car.desiredTrack.trackId, car, arrangement, 1f, 0.5f, 1f);
			if(neighbours.Count > 0) 
			{
				car.SetTrackId(neighbours[0].trackId);
				prevPos = PerformRearrange(neighbours[0].trackId, track);
			}
			sorted.RemoveAt(sorted.Count - 1);
		}

		
		if(gapTime > Mathf.Epsilon) 
		{
			// Inside FixedUpdate, Time.deltaTime equals the fixed step.
			gapTime -= Time.deltaTime;
			if(gapTime <= Mathf.Epsilon) gapValue = 0;
			car.carX.brake = gapValue;
			car.carX.accelerate = 0.0f;
		}
		else
		{
			SetSpeed(car, desiredSpeed);
		}

		
		CheckRearrange(ref active_rearranges, ref prevPos, car.obstacle.Position(), track);
	}

	public enum ActionType { MoveLeft = 0, MoveRight = 1};
	[Serializable] public class Action
	{
		public float time;
		public ActionType action;
		public float gapValue;
		public float gapTime;
	}

	public static void SetSpeed(CarDragRace car, float desiredSpeed)
	{
		// Throttle only, never brake: half of the mph shortfall, capped at 1. For example, desired
		// 60 and speed 59 give 0.5, and any speed at or above desired gives 0.
		car.carX.accelerate = Mathf.Clamp((desiredSpeed - car.carX.speedMPH) / 2, 0, 1);
	}

	public static void SetSpeed(CarDragRace car, float currentSpeed, float desiredSpeed)
	{
		car.carX.accelerate = Mathf.Clamp((desiredSpeed - currentSpeed) / 2, 0, 1);
	}

	public override void PredictFinish(TrackControl track, bool playerCrashed)
	{
		if(!isFinished)
		{
			// The predicted finish time is the remaining distance divided by the current speed; a
			// stopped car cannot finish and is reported as unsuccessful.
			if (car.carX.speedMPS > 0)
				Finished(true, track.DistanceToFinish(car.obstacle) / car.carX.speedMPS);
			else
				Finished(false, 0);
		}
	}
}
