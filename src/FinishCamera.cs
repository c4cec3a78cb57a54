/*
 * Aims a finish camera at one car, or at two in split screen, after the car enters an activation
 * collider. Start records the camera's pose, the rotation toward a reference point and the angle
 * between them, then disables the camera and hooks the cars' trigger events. Activation pushes the
 * camera onto CamerasStack and hands that car's main camera to Update, which turns its yaw toward
 * the car until the sway exceeds rotationLimit.
 */
using System;
using UnityEngine;

public class FinishCamera : MonoBehaviour
{
	public string carName = "player";
	public Collider activationVolume;
	public Camera controlled;
	public float rotationLimit;
	public Transform referencePoint;
	public CachedSpline referenceTrack;
	public bool followFromStart;
	public bool switchBack = true;

	internal Vector3 initialPosition;
	internal Quaternion initialRotation;
	internal Vector3 initialEuler;
	internal TrackControl tracks;

	internal Quaternion centralRotation;
	internal float initialAngle;

	private enum LookState {
		Oncoming,
		Follow,
		Disabled
	};
	/// <summary>
	/// Per-car state; cam stays null until the car first triggers activation, and OnDeactivate uses
	/// that to decide which stack entries to pop.
	/// </summary>
	private class Context {
		internal CarDragRace car;
		internal Camera	cam;
		internal LookState lookState = LookState.Disabled;
	};
	private Context[] contexts;
	private bool splitScheme;

	void Start()
	{
		if (Settings.SplitScreen)
		{
			contexts = new Context[] 
			{
				new Context{ car = CarDragRace.holder.Resolve(Race.SplitPlayerNames[0]) },
				new Context{ car = CarDragRace.holder.Resolve(Race.SplitPlayerNames[1]) }
			};
			splitScheme = true;
		} else {
			contexts = new Context[] {
				new Context { car = CarDragRace.holder.Resolve(carName) }
			};
		}

		if (!activationVolume)
		{
			activationVolume = GetComponent<Collider>();
		}

		if (controlled == null)
		{
			controlled = gameObject.GetComponent<Camera>();
		}

		if (controlled == null)
		{
			Debug.Log("No camera in FinishCamera behaviour");
			return;
		}

		tracks = TrackControl.Instance;

		Vector3 referencePos;
		if (referencePoint)
		{
			referencePos = referencePoint.transform.position; 
		} else {
			// Without a reference point, the camera looks at the point TrackControl returns on the
			// track found for the camera's own position.
			var currTrack = tracks.GetTrack(controlled.transform.position, -1, true);
			Vector3 _;
			tracks.GetPointOnTrack(currTrack._2, currTrack._1, out referencePos, out _);
		}

		initialRotation = controlled.transform.rotation;
		initialPosition = controlled.transform.position;

		centralRotation = Rotation(referencePos, controlled);
		initialEuler = initialRotation.eulerAngles;
		// How far the resting camera is turned away from the reference view; Update uses it as the
		// threshold for leaving Oncoming.
		initialAngle = Quaternion.Angle(initialRotation, centralRotation);

		if (controlled)
		{
			// disable cameras
			controlled.enabled = false;
			var listener = controlled.GetComponent<AudioListener>();
			if (listener)
			{
				listener.enabled = false;
			}
		}
		

		// Each car gets its own handler, so OnTrigger knows which context to update.
		TriggerExt.SetupTriggerReaction(contexts[0].car, OnTrigger0, null);
		if (contexts.Length > 1)
		{
			TriggerExt.SetupTriggerReaction(contexts[1].car, OnTrigger1, null);
		}
	}


	void OnTrigger0(Collider trigger)
	{
		OnTrigger(trigger, 0);
	}

	void OnTrigger1(Collider trigger)
	{
		OnTrigger(trigger, 1);
	}

	void OnTrigger(Collider trigger, int carId)
	{
		var context = contexts[carId];

		// Ignores other colliders and repeat hits while this car's view is already active.
		if((context.lookState != LookState.Disabled) || (trigger != activationVolume))
		{
			return;
		}

		Action callback = OnDeactivate;
		CamerasStack.Push(controlled, carId, null, callback, true);

		context.cam = Race.Instance.MainCameras[context.car.playerCarId];

		// @NOTE: for appropriate following cams in 'Start After Finish' races
		if (referenceTrack)
		{
			Vector3 pointOnCurrentTrack;
			var currentTrackState = tracks.GetTrackWithPos(context.car.transform.position, out pointOnCurrentTrack, -1, true);
			
			// If the car is on a track other than referenceTrack, the camera is shifted by the gap
			// between the car's point on its current track and its projection onto referenceTrack.
			if(tracks.Track(currentTrackState._1) != referenceTrack)
			{
				var projectedOnReferenceTrack = SplineExt.GetPointOnSpline(referenceTrack, context.car.transform.position, null);
				context.cam.transform.position += pointOnCurrentTrack - projectedOnReferenceTrack;
			}
		}

		context.lookState = (followFromStart) ? LookState.Follow : LookState.Oncoming;
	}

	void OnDeactivate()
	{
		for(var carId = 0; carId < contexts.Length; ++carId)
		{
			var context = contexts[carId];
			if(context.cam)
			{
				CamerasStack.Pop(controlled, carId);
			}
			contexts[carId].lookState = LookState.Disabled;
		}
	}

	Quaternion Rotation(Vector3 to, Camera cam)
	{
		return Quaternion.LookRotation(to - cam.transform.position, Vector3.up);
	}

	void Update()
	{
		for(var i = 0; i < contexts.Length; ++i)
		{
			var context = contexts[i];
			if(context.lookState == LookState.Disabled)
			{
				continue;
			}

			var currentRotation = Rotation(context.car.transform.position, context.cam);

			if(context.lookState == LookState.Oncoming)
			{
				// wait until the car reaches the central view
				var angle = Quaternion.Angle(currentRotation, centralRotation);
				// Example: with initialAngle 20°, a car seen 35° off the central view stays
				// Oncoming; at 18° it switches to Follow in the same frame.
				if(angle <= initialAngle)
				{
					context.lookState = LookState.Follow;
				} else {
					continue;
				}
			}

			// follow car
			var swayAngle = Quaternion.Angle(initialRotation, currentRotation);
			// Past rotationLimit the view stops following; the stack pop happens only with
			// switchBack set and outside split screen.
			if(swayAngle > rotationLimit)
			{
				context.lookState = LookState.Disabled;
				if(switchBack)
				{
					if (!splitScheme)
					{
						CamerasStack.Pop(controlled, 0);
					}
				}
			} else {
				// Only yaw follows the car; pitch and roll keep their initial values.
				var angles = initialEuler;
				angles.y = currentRotation.eulerAngles.y;
				context.cam.transform.rotation = Quaternion.Euler(angles);
			}
		}// for contexts
	}
}
