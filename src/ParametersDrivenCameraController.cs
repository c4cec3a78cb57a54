/*
 * Places a camera behind one car, shifted sideways toward a second car, and later switches it to a
 * fixed finish viewpoint. SetTrackPoints must run first: it enables the component, caches both
 * cars' front points and sets the starting placement. Each Race frame then computes the desired
 * placement and passes it through a start-inertia blend. After that it adds a gear-shift vertical
 * nudge, a nitro look-point shift and zoom, and speed-driven shake. Effects are triggered on edges
 * found by comparing the car's brake, gear and nitro flag with the previous frame's values.
 */
using System;
using UnityEngine;


public partial class ParametersDrivenCameraController : DragRaceCameraController
{
	/// <summary>
	/// Object that is moved each frame; SubstituteCamera can swap it for another camera's object.
	/// </summary>
	public GameObject _camera;

	[SerializeField]
	float z = -5.0f;
	[SerializeField]
	float y = 5.0f;

	[SerializeField]
	float deltaXRightMax = 5.0f;
	[SerializeField]
	float deltaXRightFactor = 1.0f;
	[SerializeField]
	float deltaZRightMax;
	[SerializeField]
	float deltaYRightMax;
	[SerializeField]
	float deltaXRightPoiMax;
	
	[SerializeField]
	float deltaXLeftMax = 5.0f;
	[SerializeField]
	float deltaXLeftFactor = 1.0f;
	[SerializeField]
	float deltaYLeftMax;
	[SerializeField]
	float deltaXLeftPoiMax;

	[SerializeField]
	float _cameraShakeFactor = 0.0025f;
	[SerializeField]
	float _cameraShakeBoostFactor = 1.7f;
	[SerializeField]
	float _cameraShakeAngleHorzMax = 0.3f;
	[SerializeField]
	float _cameraShakeAngleHorzSpeed = 7.0f;
	[SerializeField]
	float _cameraShakeAngleVertMax = 0.6f;
	[SerializeField]
	float _cameraShakeAngleVertSpeed = 7.0f;
	[SerializeField]
	float _cameraShakeLength = 0.3f;
	
	[SerializeField]
	float _cameraInertiaOnStartTime1 = 0.1f;
	[SerializeField]
	float _cameraInertiaOnStartWaitDist = 3.0f;
	[SerializeField]
	float _cameraInertiaOnStartWaitPow = 2.0f;
	[SerializeField]
	float _cameraInertiaOnStartWaitFactor = 0.5f;
	
	[SerializeField]
	float _cameraInertiaOnGearShiftTime1 = 0.1f;
	[SerializeField]
	float _cameraInertiaOnGearShiftTime2 = 0.1f;
	[SerializeField]
	float _cameraInertiaOnGearShiftAmp = 0.01f;
	
	[SerializeField]
	float _cameraInertiaOnNitroMaxPoiOffset = 1.0f;
	[SerializeField]
	float _cameraInertiaOnNitroMiddlePoiOffset = 0.5f;
	[SerializeField]
	float _cameraInertiaOnNitroTime1 = 0.2f;
	[SerializeField]
	float _cameraInertiaOnNitroTime2 = 3.8f;
	[SerializeField]
	float _cameraInertiaOnNitroTime3 = 1.0f;
	[SerializeField]
	float _cameraInertiaOnNitroZoomMax = 1.2f;
	[SerializeField]
	float _cameraInertiaOnNitroZoomMiddle = 1.0f;
	[SerializeField]
	float _cameraInertiaOnNitroZoomTime1 = 0.3f;
	[SerializeField]
	float _cameraInertiaOnNitroZoomTime2 = 3.7f;
	[SerializeField]
	float _cameraInertiaOnNitroZoomTime3 = 1.0f;
	
	[SerializeField]
	float _cameraOnFinishY = 2.1f;
	[SerializeField]
	float _cameraOnFinishZ = -5.5f;
	[SerializeField]
	float _cameraOnFinishMaxAngle = 30.0f;
	
	/// <summary>
	/// Two separate nitro effects are started and stopped together, but one shifts the look point
	/// and the other zooms along the view direction, each with its own timings.
	/// </summary>
	InertiaOnStart _inertiaOnStart = new InertiaOnStart();
	GearShiftInertia _gearShiftInertia = new GearShiftInertia();
	NitroInertia _nitroInertiaPoi = new NitroInertia();
	NitroInertia _nitroInertiaZoom = new NitroInertia();

	State _state;
	Vector3 _desiredCameraPosition = Vector3.zero;
	Vector3 _cameraPosition = Vector3.zero;
	Quaternion _cameraRotation = Quaternion.identity;
	float _cameraShakeAngleHorz, _cameraShakeAngleHorzDesired;
	float _cameraShakeAngleVert, _cameraShakeAngleVertDesired;
	/// <summary>
	/// Starts at 1 so that a car whose brake is already 0 on the first Race frame still triggers
	/// the start inertia.
	/// </summary>
	float _prevBrake = 1.0f;
	int _prevGear = 1;
	bool _prevNitroActive = false;
	Vector3 _finishCameraPosition = Vector3.zero;
	
	Transform _nearPoint, _farPoint;
	CarDragRace _car1;

	
	void Awake()
	{
		// Stays off until SetTrackPoints receives both cars, so Update never runs before the
		// points and car are set.
		enabled = false;
	}

	void Start()
	{
	}

	/// <summary>
	/// Moves the angle toward its target at factor*angleSpeed degrees per second. On reaching the
	/// target, it picks a new random target on the other side of zero, scaled by factor, so the
	/// angle swings back and forth. For example, factor 0.5 and angleMax 0.6 give targets within
	/// [0, 0.3] or [-0.3, 0]. A factor of 0 freezes the angle.
	/// </summary>
	static void ProcessShakeAngleAnimation( float factor, float angleSpeed, float angleMax, ref float shakeAngle, ref float shakeAngleDesired )
	{
		if( shakeAngle > shakeAngleDesired ) {
			shakeAngle -= factor * angleSpeed * Time.deltaTime;
			if( shakeAngle < shakeAngleDesired ) {
				shakeAngle = shakeAngleDesired;
				shakeAngleDesired = UnityEngine.Random.Range( 0, angleMax * factor );
			}
		} else {
			shakeAngle += factor * angleSpeed * Time.deltaTime;
			if( shakeAngle > shakeAngleDesired ) {
				shakeAngle = shakeAngleDesired;
				shakeAngleDesired = UnityEngine.Random.Range( -angleMax * factor, 0 );
			}
		}
	}

	/// <summary>
	/// Looks from the camera at the near point, moved by poiDeltaX along world X.
	/// </summary>
	Quaternion computeCameraRotation( Vector3 cameraPosition, float poiDeltaX )
	{
		return Quaternion.LookRotation( _nearPoint.position + Vector3.right * poiDeltaX - cameraPosition );
	}

	/// <summary>
	/// Returns the Camera component of the object used until now, so the caller can restore it.
	/// </summary>
	public override Camera SubstituteCamera( Camera cam )
	{
		Camera prev = _camera.GetComponent<UnityEngine.Camera>();
		_camera = cam.gameObject;
		return prev;
	}

	void Update()
	{
		if( _state == State.Race ) {
			float poiDeltaX = 0;
			// The nitro look-point offset passed here is the value left by the previous frame's
			// _nitroInertiaPoi.Update, which runs further down.
			float cameraDeltaX = computeCameraPositionPoiDeltaX( ref _desiredCameraPosition, ref poiDeltaX, _nitroInertiaPoi.offset );

			// The start effect fires only when the brake goes from exactly 1 to exactly 0 between
			// two frames.
			if( _prevBrake == 1.0f && _car1.carX.brake == 0.0f ) {
				_inertiaOnStart.Start( _nearPoint );
			}
			_prevBrake = _car1.carX.brake;
			// While waiting, this simply copies the desired position into _cameraPosition; during
			// its phases it holds or blends the position instead.
			_inertiaOnStart.Update( _nearPoint.position, ref poiDeltaX, ref _cameraPosition,
				_desiredCameraPosition,
				_cameraInertiaOnStartTime1,
				_cameraInertiaOnStartWaitDist,
				_cameraInertiaOnStartWaitPow,
				_cameraInertiaOnStartWaitFactor );
		
			// The base rotation is set before the gear, nitro and shake effects, which are added
			// to the transform afterwards.
			_cameraRotation = computeCameraRotation( _cameraPosition, poiDeltaX );
			
			// An upshift nudges the camera by +amp and a downshift by -amp.
			if( _prevGear < _car1.carX.gear ) {
				_gearShiftInertia.Start( _cameraInertiaOnGearShiftAmp );
			} else if( _prevGear > _car1.carX.gear ) {
				_gearShiftInertia.Start( -_cameraInertiaOnGearShiftAmp );
			}
			_prevGear = _car1.carX.gear;
		
			if( !_prevNitroActive && _car1.IsNitroChargeActive ) {
				_nitroInertiaPoi.Start();
				_nitroInertiaZoom.Start();
			} else if( _prevNitroActive && !_car1.IsNitroChargeActive ) {
				_nitroInertiaPoi.Stop();
				_nitroInertiaZoom.Stop();
			}
			_prevNitroActive = _car1.IsNitroChargeActive;

			// When the camera is shifted left, the nitro look-point offsets shrink by 30% of that
			// shift. For example, cameraDeltaX -2 gives -0.6, so a max of 1.0 becomes 0.4.
			float nitroPoiOffsetCorr = 0;
			if( cameraDeltaX < 0 ) {
				nitroPoiOffsetCorr = cameraDeltaX * 0.3f;
			}
			_nitroInertiaPoi.Update(
				_cameraInertiaOnNitroTime1,
				_cameraInertiaOnNitroTime2,
				_cameraInertiaOnNitroTime3,
				_cameraInertiaOnNitroMiddlePoiOffset + nitroPoiOffsetCorr,
				_cameraInertiaOnNitroMaxPoiOffset + nitroPoiOffsetCorr );

			// When the camera is shifted left, the zoom grows by half that shift. For example,
			// cameraDeltaX -2 raises a zoom max of 1.2 to 2.2.
			float nitroZoomOffsetCorr = 0;
			if( cameraDeltaX < 0 ) {
				nitroZoomOffsetCorr = -cameraDeltaX * 0.5f;
			}
			_nitroInertiaZoom.Update(
				_cameraInertiaOnNitroZoomTime1,
				_cameraInertiaOnNitroZoomTime2,
				_cameraInertiaOnNitroZoomTime3,
				_cameraInertiaOnNitroZoomMiddle + nitroZoomOffsetCorr,
				_cameraInertiaOnNitroZoomMax + nitroZoomOffsetCorr );

			float deltaY = _gearShiftInertia.GetDelta(
				_cameraInertiaOnGearShiftTime1,
				_cameraInertiaOnGearShiftTime2 );

			// update
			_camera.transform.position = _cameraPosition;
			_camera.transform.rotation = _cameraRotation;
			
			// Shake strength rises from 0 at standstill toward 1. At 100 km/h with factor 0.0025
			// it is 1 - e^-0.25 ≈ 0.22; with nitro's boost of 1.7 it is ≈ 0.35.
			float shakeNorm = 1.0f - Mathf.Exp( -_cameraShakeFactor * _car1.carX.speedKMH * ( _car1.IsNitroChargeActive ? _cameraShakeBoostFactor : 1 ) );
			
			ProcessShakeAngleAnimation( shakeNorm, _cameraShakeAngleHorzSpeed + ( _car1.IsNitroChargeActive ? 0.3f : 0.0f ), _cameraShakeAngleHorzMax,
				ref _cameraShakeAngleHorz, ref _cameraShakeAngleHorzDesired );

			ProcessShakeAngleAnimation( shakeNorm, _cameraShakeAngleVertSpeed + ( _car1.IsNitroChargeActive ? 0.3f : 0.0f ), _cameraShakeAngleVertMax,
				ref _cameraShakeAngleVert, ref _cameraShakeAngleVertDesired );
			
			// The horizontal shake angle moves the camera along X and the vertical angle along Z,
			// both on an arm of _cameraShakeLength. Y gets the gear-shift delta plus a small cross
			// term.
			Vector3 deltaCameraPosition = new Vector3(
				_cameraShakeLength * Mathf.Sin( _cameraShakeAngleHorz * Mathf.PI / 180 ),
				deltaY + _cameraShakeLength * ( 1 - Mathf.Cos( _cameraShakeAngleHorz * Mathf.PI / 180 ) ) * ( 1 - Mathf.Cos( _cameraShakeAngleVert * Mathf.PI / 180 ) ),
				_cameraShakeLength * Mathf.Sin( _cameraShakeAngleVert * Mathf.PI / 180 ) );

			_camera.transform.position += deltaCameraPosition;
			
			_camera.transform.Rotate( _camera.transform.forward, _cameraShakeAngleHorz );
			_camera.transform.Rotate( _camera.transform.right, _cameraShakeAngleVert );
			
			// The zoom is applied after the shake rotation, so it moves along the shaken forward
			// direction.
			_camera.transform.position += _camera.transform.forward * _nitroInertiaZoom.offset;
		
		} else if( _state == State.Finish ) {
			_camera.transform.position = _finishCameraPosition;
			
			Quaternion rot = Quaternion.LookRotation( _nearPoint.position - _finishCameraPosition );
			
			// Maps the yaw to (-180, 180] so that its sign tells which side the car is on.
			float yAngle = rot.eulerAngles.y;
			if( yAngle > 180 ) {
				yAngle -= 360;
			}
			// Soft-caps the yaw: it approaches ±max along an exponential curve. With max 30, a yaw
			// of 30 becomes ≈ 19 and a yaw of 90 becomes ≈ 28.5.
			float angleSlope = 1.0f / _cameraOnFinishMaxAngle;
			if( yAngle < 0 ) {
				yAngle = -_cameraOnFinishMaxAngle * ( 1 - Mathf.Exp( angleSlope * yAngle ) );
			} else {
				yAngle = _cameraOnFinishMaxAngle * ( 1 - Mathf.Exp( -angleSlope * yAngle ) );
			}
			
			// Pitch comes from a vector that drops the camera's full height over the depth gap to
			// the near point and ignores X.
			Quaternion rotZ = Quaternion.LookRotation( new Vector3( 0, -_finishCameraPosition.y, _nearPoint.position.z - _finishCameraPosition.z ) );

			rot.eulerAngles = new Vector3( rotZ.eulerAngles.x, yAngle, rotZ.eulerAngles.z );
			_camera.transform.rotation = rot;
		
		}
	}

	/// <summary>
	/// Reports about finish camera request.
	/// </summary>
	/// <param name="center">Center.</param>
	public override void reportFinishCamera( Vector3 center )
	{
		// Reads _nearPoint, so SetTrackPoints must have been called before this.
		_state = State.Finish;

		_finishCameraPosition = new Vector3( center.x, _cameraOnFinishY, _nearPoint.position.z + _cameraOnFinishZ );
	}

	public override void SetTrackPoints( CarDragRace car1, CarDragRace car2 )
	{
		enabled = car1 != null && car2 != null;

		_nearPoint = car1 == null ? null : car1.frontPoint;
		_farPoint = car2 == null ? null : car2.frontPoint;
		_car1 = car1;
		
		float poiDeltaX = 0;
		// Seeds _cameraPosition directly, with no nitro offset, so the first frame starts from the
		// computed placement.
		computeCameraPositionPoiDeltaX( ref _cameraPosition, ref poiDeltaX, 0 );
		_cameraRotation = computeCameraRotation( _cameraPosition, poiDeltaX );
		
		_state = State.Race;
	}

	enum State
	{
		Race,
		Finish
	}

	enum InertiaEffectState
	{
		Wait,
		Phase1,
		Phase2,
		Phase3
	}

	/// <summary>
	/// Phase1 keeps the camera where it was while the look point is pulled back toward the car's
	/// starting X. Once the car has moved more than dist along +X, Phase2 blends the camera to the
	/// desired position over T1 and fades the pull to zero, and then the effect goes back to Wait.
	/// </summary>
	class InertiaOnStart
	{
		float _time;
		InertiaEffectState _state;
		Vector3 _baseCameraPosition;
		float _basePoiDeltaX;
		Transform _nearPoint;
		float _nearPointX;

		public InertiaOnStart()
		{
		}

		public void Start( Transform nearPoint )
		{
			_time = 0;
			_state = InertiaEffectState.Phase1;
			_nearPoint = nearPoint;
			_nearPointX = _nearPoint.position.x;
		}
		
		public void Update( Vector3 nearPointPosition, ref float poiDeltaX, ref Vector3 cameraPosition, Vector3 desiredCameraPosition, float T1, float dist, float pow, float factor )
		{
			if( _state == InertiaEffectState.Wait ) {
				cameraPosition = desiredCameraPosition;

			} else {
				_time += Time.deltaTime;

				if( _state == InertiaEffectState.Phase1 ) {
					float delta = _nearPointX - _nearPoint.position.x;
					if( delta > 0 ) {
						delta = 0;
					}
					// The pull eases off as the car moves away. With dist 3, pow 2 and factor 0.5,
					// a move of 1.5 gives -1.5*(1-0.5*0.25) = -1.3125.
					float poiOffsetPhase1Factor = delta * ( 1 - factor * Mathf.Pow( -delta / dist, pow ) );
					poiDeltaX += poiOffsetPhase1Factor;
					if( delta < -dist ) {
						_state = InertiaEffectState.Phase2;
						_baseCameraPosition = cameraPosition;
						_basePoiDeltaX = poiOffsetPhase1Factor;
						_time = 0;
					}

				} else {
					// Clamping the time to T1 makes t end at exactly 1, so the camera lands on the
					// desired position.
					if( _time > T1 ) {
						_time = T1;
						_state = InertiaEffectState.Wait;
					}
					float t = Mathf.SmoothStep( 0, 1, _time / T1 );
					cameraPosition = _baseCameraPosition + t * ( desiredCameraPosition - _baseCameraPosition );

					float poiPhase1Offset = _basePoiDeltaX * ( 1 - t );
					poiDeltaX += poiPhase1Offset;
				}
			}
		}
	}

	/// <summary>
	/// Phase1 approaches the target delta over time T1, then Phase2 decays it toward 0 over time
	/// T2. The initial Phase2 with a delta of 0 returns 0.
	/// </summary>
	class GearShiftInertia
	{
		float _time = 0;
		float _targetDelta = 0;
		float _currentDelta = 0;
		InertiaEffectState _state = InertiaEffectState.Phase2;	// wait == no effect

		public GearShiftInertia()
		{
		}

		public void Start( float targetDelta )
		{
			_time = 0;
			_targetDelta = targetDelta;
			_state = InertiaEffectState.Phase1;
		}
		
		public float GetDelta( float T1, float T2 )
		{
			if( _state != InertiaEffectState.Wait ) {
				_time += Time.deltaTime;
				if( _state == InertiaEffectState.Phase1 ) {
					// Each frame moves a dt/T1 share of the remaining gap; for example, dt 0.02
					// and T1 0.1 move it 20%.
					_currentDelta += Time.deltaTime * ( _targetDelta - _currentDelta ) / T1;
					if( _time > T1 ) {
						// Leftover time carries into Phase2.
						_time -= T1;
						_state = InertiaEffectState.Phase2;
					}
				} else {
					_currentDelta += Time.deltaTime * ( 0.0f - _currentDelta ) / T2;
				}
			}
			return _currentDelta;
		}
	}

	/// <summary>
	/// Phase1 approaches offsetMax over T1, Phase2 settles toward offsetMiddle while nitro stays
	/// on, and Stop switches to Wait, which decays the offset to 0 over T3. The default state is
	/// Wait, so the offset stays 0 until Start.
	/// </summary>
	class NitroInertia
	{
		float _time = 0;
		InertiaEffectState _state;
		float _offset;
		
		public NitroInertia()
		{
		}

		public float offset { get { return _offset; } }

		public void Start()
		{
			_time = 0;
			_state = InertiaEffectState.Phase1;
			_offset = 0;
		}
		
		public void Stop()
		{
			_state = InertiaEffectState.Wait;
		}

		public void Update( float T1, float T2, float T3, float offsetMiddle, float offsetMax )
		{
			if( _state == InertiaEffectState.Phase1 ) {
				_time += Time.deltaTime;
				_offset += Time.deltaTime * ( offsetMax - _offset ) / T1;
				if( _time > T1 ) {
					_time -= T1;
					_state = InertiaEffectState.Phase2;
				}

			} else if( _state == InertiaEffectState.Phase2 ) {
				_offset += Time.deltaTime * ( offsetMiddle - _offset ) / T2;

			} else if( _state == InertiaEffectState.Wait ) {
				_offset += Time.deltaTime * ( 0.0f - _offset ) / T3;
			}
		}
	}

	/// <summary>
	/// Camera place behind the near car, shifted toward the side the far car is on: the shift grows
	/// with the cars' sideways gap by the side's factor up to its maximum, and the height, depth and
	/// point-of-interest shifts grow with it in step. poiOffset is added to the point-of-interest
	/// shift. Returns the sideways shift, negative to the left.
	/// </summary>
	float computeCameraPositionPoiDeltaX( ref Vector3 cameraPosition, ref float poiDeltaX, float poiOffset )
	{
		// A positive gap means the far car is at a larger X; without a far car the gap is 0 and no
		// shift applies.
		float gap = _farPoint != null ? _farPoint.position.x - _nearPoint.position.x : 0;
		float deltaX = 0, deltaY = 0, deltaZ = 0;
		poiDeltaX = 0;
		// The max > 0 guards keep the k divisions finite. For example, gap 3, factor 1 and max 5
		// give deltaX 3 and k 0.6. The left side has no depth shift.
		if( gap > 0 && deltaXRightMax > 0 ) {
			deltaX = Mathf.Min( gap * deltaXRightFactor, deltaXRightMax );
			float k = deltaX / deltaXRightMax;
			deltaY = deltaYRightMax * k;
			deltaZ = deltaZRightMax * k;
			poiDeltaX = deltaXRightPoiMax * k;
		} else if( gap < 0 && deltaXLeftMax > 0 ) {
			deltaX = -Mathf.Min( -gap * deltaXLeftFactor, deltaXLeftMax );
			float k = -deltaX / deltaXLeftMax;
			deltaY = deltaYLeftMax * k;
			poiDeltaX = -deltaXLeftPoiMax * k;
		}
		poiDeltaX += poiOffset;
		cameraPosition = _nearPoint.position + new Vector3( deltaX, y + deltaY, z + deltaZ );
		return deltaX;
	}
}
