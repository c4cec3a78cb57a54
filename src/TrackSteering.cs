/*
 * Keeps a car on its assigned track spline. Each physics step it updates the car's position along
 * the spline and handles lane changes. It then does one of two things: steer the wheels toward a
 * look-ahead point, or turn the rigidbody directly and remove sideways speed once the car strays
 * beyond distanceThreshold. It also acts as the car's IObstacle, reporting position, velocity and
 * size divided by the track length. A static collider map links each car to its controller, so a
 * hit from opponents or traffic can force a spell of plain wheel steering, as can a failed drift
 * QTE. An accident is raised when the car faces against the track or stays nearly still for too
 * long.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using dependency;
using CarX;

public class TrackSteering : CarController, IObstacle {
	public float               amplificationDuration = 1.0f;
	public AnimationCurve      poiOffset;
	public AnimationCurve      poiOffsetForced;
	public AnimationCurve      additionalSteeringSpeed; 
	public float               steeringCoeff = 0.5f;
	public float               energyTransformation = 1.0f;
	public float               distanceThreshold = 0.2f;
	public float               angularAcceleration = 100.0f;
	public float               thresholdAng = 2.0f;
	public float               thresholdSpeedComptensation = 10.0f;
	public float               realSteeringBound = 25.0f;
	public float               failedDriftDuration = 2.0f;

	public bool                checkDirection = true;

	private AcceleratedRotation        rotation;

	[Serializable]
	public class OutOfControl {
		public float timeMin          = 0;
		public float timeMax          = 2;
		public float speedMin         = 1;
		public float speedMax         = 15;
		public float minRandomRange   = 0.2f;
	}

	public OutOfControl outOfControl = new OutOfControl();

	public CachedSpline.SplinePosition positionOnTrack;
	private Vector3                   desiredPosition;
	private Vector3                   trackPosition;
	private Vector3                   trackTangent;
	private float                     desiredOffset;

	private float carIsNotMovingAccidentTime = 0.0f;

	/// <summary>
	/// Last track id seen. When it changes, a new amplification window starts.
	/// </summary>
	private int prevTrack = -1;
	private float amplification = 0.0f;
	private float amplificationTime = 0.0f;
	private float rearrangeTime = 0.0f;
	private float rearrangeDelta = 0.0f;
	private float driftRotationFactor = 3;
	private float driftEnergyFactor = -1.5f;
	private float driftRetreatFadeFactor;
	private float steerSpeedFactor = 50;

	public AnimationCurve retreatRemoval;

	public float carIsNotMovingSpeedThreshold = 0.75f;
	public float carIsNotMovingTimeThreshold = 3.0f;	// sec

	private bool _easyMode = false;
	/// <summary>
	/// Changing the mode centres the wheels, so a steer value set under one mode does not carry
	/// into the other. Easy mode also zeroes the look-ahead offset and forces real steering.
	/// </summary>
	public bool easyMode {
		get {
			return _easyMode;
		}
		set {
			if (value != _easyMode) {
				car.carX.SetSteer(0, false);
			}
			_easyMode = value;
		}
	}

	public bool  realSteering = false;
	private float forcedRealSteerTimer = 0;

	/// <summary>
	/// Only R2WD cars switch gearbox. Entering drift mode selects MANUAL, and leaving it restores
	/// the type captured in SetActive.
	/// </summary>
	public void SetDriftMode(bool mode) {
		if (gearType == GearType.R2WD) {
			car.carX.gearType = mode ? GearType.MANUAL : gearType;
		}
		driftMode = mode;
	}

	public override void Init() {
		rotation = new AcceleratedRotation(angularAcceleration, thresholdSpeedComptensation, thresholdAng);
		prevTrack = car.desiredTrack.trackId;

		CarDesc cdsc;
		car.carX.GetCarDesc(out cdsc);
		QteCallbacks qte = gameObject.GetComponent<QteCallbacks>();
		if (qte != null) {
			qte.onStart  = (QteAction act) => { 
				SetDriftMode(true);
			};
			qte.onFinish = OnFinishDrift;
		}
	}

	/// <summary>
	/// Shared by all instances. SetActive adds entries, OnDisable removes them, and OnRaceEnd
	/// clears the whole map.
	/// </summary>
	private static Dictionary<Collider, TrackSteering> collider2steering = new Dictionary<Collider, TrackSteering>();
	public static void OnRaceEnd() {
		collider2steering.Clear();
	}

	public static void OnCarCollision(Collision collision, Collider other, bool isOpponent, bool isTraffic) {
		if (!isOpponent && !isTraffic) {
			return;
		}

		TrackSteering ts = null;
		// Only hits involving an opponent or traffic get this far. The controller that receives
		// the forced steering is the one registered for collision.collider.
		if (!collider2steering.TryGetValue(collision.collider, out ts)) {
			return;
		}

		float speed = Mathf.Abs(Vector3.Dot(collision.relativeVelocity, ts.car.transform.right));
		OutOfControl ctrl = ts.outOfControl;
		// t is not clamped here, but Mathf.Lerp clamps it. With the defaults, a speed of 8 gives t
		// = 0.5 and 1 s, which is then scaled by a random 0.2 to 1. Speeds at or below 1 give 0 s,
		// and speeds at or above 15 give 2 s.
		float t = ((speed - ctrl.speedMin) / (ctrl.speedMax - ctrl.speedMin));
		float steerTime = UnityEngine.Random.Range(ctrl.minRandomRange, 1) * Mathf.Lerp(ctrl.timeMin, ctrl.timeMax, t);
		Debug.Log("Collision param" + t);
			
		// Taking the maximum keeps a weaker hit from shortening a longer timer that is already
		// running.
		ts.forcedRealSteerTimer = Mathf.Max(ts.forcedRealSteerTimer, steerTime);
	}

	void OnFinishDrift(QteAction act, bool res, float progress) {
		SetDriftMode(false);
		if (!res) {
			// The penalty shrinks with drift progress. Failing at progress 0.75 with the default 2
			// s forces 0.5 s of real steering.
			forcedRealSteerTimer = failedDriftDuration * (1.0f - progress);
		}
	}

	public float ForcedRealSteerTimer {
		get {
			return forcedRealSteerTimer;
		}
		set {
			forcedRealSteerTimer = value;
		}
	}

	public override void SetActive(bool state) {
		base.SetActive(state);

		// Does nothing without a track. It registers the collider for collision lookup, captures
		// the gear type that drift mode later restores, and seeds positionOnTrack with a fresh
		// spline lookup.
		if (state && track) {
			if (car) {
				gearType = car.carX.gearType;
				Collider collider = car.GetComponent<Collider>();
				if (collider != null) {
					collider2steering[collider] = this;
				}
			}
			// A sign factor that Velocity, VelocityAt and Acceleration apply.
			asObstacleDirection = track.DirectionMultiplyer(TrackDirection.FORWARD);

			float dummy = 0;
			positionOnTrack = track
				.Track(car.desiredTrack.trackId)
				.GetPositionOnSpline(car.frontPoint.position, out dummy, out trackPosition, out trackTangent, new CachedSpline.SplinePosition());

			car.obstacle = this;
		}
	}

	public override void OnDisable() {
		base.OnDisable();
		if (car) {
			Collider collider = car.GetComponent<Collider>();
			if (collider != null) {
				collider2steering.Remove(collider);
			}
		}
	}

	protected virtual void UpdateRearrange() {
		float deltaTime = Time.deltaTime;

		if (car.desiredTrack.trackId == -1) {
			prevTrack = car.obstacle.TrackId();
			car.SetTrackId(prevTrack);
		}

		// A lane change starts an amplification window of amplificationDuration seconds, using the
		// strength given by the new desired track.
		if (prevTrack != car.desiredTrack.trackId) {
			amplification = car.desiredTrack.amplificaion;
			amplificationTime = amplificationDuration;
			prevTrack = car.desiredTrack.trackId;
		}

		if (amplificationTime > Mathf.Epsilon) {
			amplificationTime -= deltaTime;
		} else {
			amplification = 0;
		}

		if (rearrangeTime > Mathf.Epsilon) {
			rearrangeTime -= deltaTime;
		} else {
			rearrangeDelta = 0;
		}

		// Look-ahead distance is chosen by speed in km/h. It is blended toward the forced curve by
		// amplification, where 0 gives the normal curve and 1 gives the forced curve.
		float offset = Mathf.Lerp(poiOffset.Evaluate(car.carX.speedKMH), poiOffsetForced.Evaluate(car.carX.speedKMH), amplification);

		if (easyMode) {
			offset = 0;
		}

		// The distance is divided by track length and signed by track direction, because it is
		// added to globalPosition. For example, a 10-unit look-ahead on a 1000-unit track adds
		// 0.01.
		desiredOffset = track.DirectionMultiplyer(TrackDirection.FORWARD)
			* offset / track.Track(car.desiredTrack.trackId).Length;

		float dummy = 0;
		positionOnTrack = track.GetTrackInfo(car.frontPoint.position, car.desiredTrack.trackId, out dummy, out trackPosition, out trackTangent, positionOnTrack);
		car.desiredTrack.OnUpdate(track, positionOnTrack, car.frontPoint.position, dummy);

		float currentLateralOffset = 0;
		// A result of -1 keeps the current track. Any other id moves the car there after a fresh
		// lookup on that track.
		int newTrackId = track.CheckForRearrange(car.desiredTrack.trackId, positionOnTrack.globalPosition, positionOnTrack.globalPosition + desiredOffset, out currentLateralOffset);
		if (newTrackId != -1) {
			positionOnTrack = track.GetTrackInfo(car.frontPoint.position, newTrackId, out dummy, out trackPosition, out trackTangent);
			car.SetTrackId(newTrackId, positionOnTrack, dummy);
		}

		CheckCarDirection();
	}

	/// <summary>
	/// carIsNotMovingAccidentTime holds a deadline, and 0 means no timer is running. Staying below
	/// the speed threshold for carIsNotMovingTimeThreshold seconds (3 s by default) raises an
	/// accident and finishes the car as failed. Any faster frame clears the timer.
	/// </summary>
	protected virtual void CheckCarSpeed() {
		if (isFinished || car.onStart) {
			return;
		}

		if (car.rigidbody.velocity.magnitude < carIsNotMovingSpeedThreshold) {
			if (carIsNotMovingAccidentTime == 0) {
				carIsNotMovingAccidentTime = Time.time + carIsNotMovingTimeThreshold;
			}

			if (Time.time >= carIsNotMovingAccidentTime) {
				StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
				Finished(false);
			}
		} else {
			carIsNotMovingAccidentTime = 0;
		}
	}

	protected virtual void CheckCarDirection() {
		if (!checkDirection) {
			return;
		}
		Vector3 dir = car.transform.forward;
		// A dot product below 0 means the car faces more than 90° away from the tangent. Drift
		// mode tolerates up to about 134°, which is a dot of -0.7.
		float threshold = driftMode ? -0.7f : 0;

		if (!isFinished && Vector3.Dot(dir, trackTangent) < threshold) {
			// Saved only so OnDrawGizmos can show where the car was and where it should have been.
			errorData = new ErrorData { carPosition = car.frontPoint.position, carDirection = dir, desiredPosition = trackPosition, desiredDirection = trackTangent };
			StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
			Finished(false);
		}
	}

	class ErrorData {
		public Vector3 carPosition;
		public Vector3 carDirection;
		public Vector3 desiredPosition;
		public Vector3 desiredDirection;
	}

	public bool checkSpeed;
	public bool driftMode;
	public CarX.GearType gearType;

	private float asObstacleDirection = 0.0f;

	public override void FixedUpdateImpl() {
		UpdateRearrange();
		if (checkSpeed) {
			CheckCarSpeed();
		}

		float dt           = Time.fixedDeltaTime;

		Vector3 forward    = car.transform.forward;
		// The target point is the current spline position plus the look-ahead offset and
		// rearrangeDelta.
		desiredPosition    = track.Track(car.desiredTrack.trackId)
			.GetPositionOnSpline(positionOnTrack.globalPosition + desiredOffset + rearrangeDelta);

		Vector3 deltaPos   = desiredPosition - car.frontPoint.position;

		float signedError  = -deltaPos.PseudoScalarXZNorm(forward);

		// Real wheel steering is used when requested, in easy mode, after a crash, or while the
		// forced timer runs. It is also used at rigidbody speeds below realSteeringBound outside
		// drift mode. Once the timer expires it is held at 0.
		forcedRealSteerTimer -= dt;

		bool realSteer = realSteering || easyMode || car.crashed;
		if(forcedRealSteerTimer > Mathf.Epsilon) {
			realSteer = true;
		} else {
			forcedRealSteerTimer = 0;
		}

		realSteer |= (car.rigidbody.velocity.magnitude < realSteeringBound && !driftMode);

		if (!realSteer) {
			Vector3 tmpForwardRot = forward;
			Vector3 tmpDeltaPosRot = deltaPos;
			tmpForwardRot.y = tmpDeltaPosRot.y = 0;
			// Skips cars pitched more than about 72° (flattened forward shorter than 0.3), where
			// there is no usable heading.
			if(tmpForwardRot.magnitude > 0.3f) {
				Vector3 deltaNormalizedRot = tmpDeltaPosRot.normalized;

				float rotDelta = 0;
				bool absOnly = false;
				// When a turn is returned, yaw angular velocity is zeroed so the direct rotation
				// below replaces the body's own yaw spin.
				if (rotation.RotationSpeed(tmpForwardRot.normalized, deltaNormalizedRot, dt, out rotDelta, out absOnly, true)) {
					Vector3 angularVelocity = car.rigidbody.angularVelocity;
					angularVelocity.y = 0;
					car.rigidbody.angularVelocity = angularVelocity;

					float wheelSteer = 0;
					// In drift mode the wheels aim at the spline point without look-ahead, and the
					// rotation step is tripled. Otherwise the wheel target is 0.
					if (driftMode) {
						rotDelta *= driftRotationFactor;

						Vector3 tmp1 = track
							.Track(car.desiredTrack.trackId)
							.GetPositionOnSpline(positionOnTrack.globalPosition + rearrangeDelta);
						Vector3 tmpDeltaPos1 = tmp1 - car.frontPoint.position;
						
						wheelSteer = tmpDeltaPos1.PseudoScalarXZNorm(forward);
					} else {
						wheelSteer = 0;
					}

					float steer = car.carX.GetSteer();
					// Eases the steer toward the target by deltaTime × 50 of the gap. With a 0.02
					// s step that covers the whole gap in one step.
					car.carX.SetSteer(steer + Time.deltaTime * steerSpeedFactor * (wheelSteer - steer), false);

					// When absOnly is set, rotDelta is an angle applied directly, and only when
					// positive. Otherwise it is a rate multiplied by dt.
					if(absOnly) {
						if(rotDelta > Mathf.Epsilon) {
							car.rigidbody.rotation = Quaternion.AngleAxis(rotDelta, Vector3.up) * car.rigidbody.rotation;
						}
					} else {
						car.rigidbody.rotation = Quaternion.AngleAxis(rotDelta * dt, Vector3.up) * car.rigidbody.rotation;
					}
				}
			}
		} else {
			// Plain steering is proportional to the signed lateral error toward the look-ahead
			// point.
			car.carX.SetSteer(signedError * steeringCoeff, false);
		}

		if (!realSteer) {
			Vector3 cross = Vector3.Cross(Vector3.up, trackTangent);
			// Signed sideways distance of the front point from the spline, measured along up ×
			// tangent.
			float scalarError = Vector3.Dot(car.frontPoint.position - trackPosition, cross);
			if (Mathf.Abs(scalarError) > distanceThreshold) {
				Vector3 speed = car.rigidbody.velocity;
				float sgnError = (scalarError > 0 ? 1 : -1);
				// Sideways speed measured away from the spline, so it is positive while the car
				// moves further out.
				float lateralSpeedRet = Vector3.Dot(speed, cross) * sgnError; // -1 direction

				// Removes retreatRemoval plus a term that grows with distance during the
				// amplification window. amplificationTime / amplificationDuration falls from 1
				// toward 0 after a lane change.
				float lateralSpeedInterpolate = lateralSpeedRet - (retreatRemoval.Evaluate(lateralSpeedRet) + additionalSteeringSpeed.Evaluate(amplificationTime / amplificationDuration) * Mathf.Abs(scalarError)) * dt;
				// If the reduction would reverse the sideways motion, it stops at zero instead.
				if (lateralSpeedRet * lateralSpeedInterpolate < 0) {
					lateralSpeedInterpolate = 0;
				}

				float energyTransformationLocal = energyTransformation;

				if (driftMode) {
					lateralSpeedInterpolate       *= driftRetreatFadeFactor;
					energyTransformationLocal *= driftEnergyFactor;
				}

				// The removed sideways speed is taken off along cross and added along the tangent,
				// scaled by energyTransformation. For example, 2 removed with factor 1 adds 2
				// along the track. In drift mode the energy factor is multiplied by -1.5, which
				// turns that gain into a loss.
				Vector3 correctionRet          = (lateralSpeedRet - lateralSpeedInterpolate) * sgnError * cross;
				Vector3 correctionEnergy = (lateralSpeedRet - lateralSpeedInterpolate) * energyTransformationLocal * trackTangent;

				car.rigidbody.velocity         = speed - correctionRet + correctionEnergy;
			}
		}
	}

	private ErrorData errorData;

	void OnDrawGizmos() {
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere(desiredPosition, 1);

		if (errorData != null) {
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(errorData.desiredPosition, 1);

			Gizmos.color = Color.blue;
			Gizmos.DrawLine(errorData.desiredPosition, errorData.desiredPosition + errorData.desiredDirection);

			Gizmos.color = Color.red;
			Gizmos.DrawSphere(errorData.carPosition, 1);

			Gizmos.color = Color.white;
			Gizmos.DrawLine(errorData.carPosition, errorData.carPosition + errorData.carDirection);
		}
	}

	public float Position() {
		// Returns 0 before any spline position exists.
		return positionOnTrack == null ? 0 : positionOnTrack.globalPosition;
	}

	/// <summary>
	/// Normalized velocity
	/// </summary>
	/// <returns>The velocity.</returns>
	public float Velocity() {
		// Speed in track lengths per second, signed by direction. For example, 50 on a 1000-unit
		// spline gives 0.05.
		return car.rigidbody.velocity.magnitude / track.Track(car.desiredTrack.trackId).Length * asObstacleDirection;
	}

	public float VelocityAt(CachedSpline spline) {
		return car.rigidbody.velocity.magnitude / spline.Length * asObstacleDirection;
	}

	public int TrackId() {
		return car.desiredTrack.trackId;
	}

	public void SignalOncoming() {}

	/// <summary>
	/// Normalized acceleration
	/// </summary>
	/// <returns>The acceleration.</returns>
	public float Acceleration() {
		return car.carX.longAccel / track.Track(car.desiredTrack.trackId).Length *  asObstacleDirection;
	}

	public float Size() {
		// A fixed 5-unit car length, expressed as a fraction of the track length.
		return 5.0f / track.Track(car.desiredTrack.trackId).Length;
	}

	public bool  asCarObstacle;
	public float customSeverity;
	public float Severity() {
		// A positive customSeverity wins. Otherwise the player car reports 0.6 and other cars 0.8.
		return customSeverity > 0 ? customSeverity : (car.isPlayerCar ? 0.6f : 0.8f);
	}

	public Vector3 Position3D() {
		return car.frontPoint.position;
	}

	public void ResetTrackPosition() {
		positionOnTrack = car.desiredTrack.primary.position;
	}

	public bool IsConcurrent(IObstacle obstacle) {
		// Any obstacle other than this one counts as concurrent.
		return this != obstacle;
	}

	public GameObject Owner() {
		return car.gameObject;
	}
}
