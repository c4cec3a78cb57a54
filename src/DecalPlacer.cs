/*
 * Lets the user move, rotate and scale the decal being edited on a car, working on a projection
 * plane picked by view index. SetCarDecalDesc hands over the decal description and view, resets
 * the edit state and input tracking, and fetches the plane from the car paint. Update then runs a
 * small state machine (Initial, then BeginPlacing, then DoPlacing). In DoPlacing it polls the
 * nested InputWrapper, which turns mouse, gamepad stick or touch input into a per-frame rotation
 * delta, scale factor and drag. Changes are written straight into the decal description and
 * flagged through needApply, which this class only ever sets to true.
 */
using UnityEngine;
using CarVisual;

public partial class DecalPlacer : MonoBehaviour {

	/// <summary>
	/// Set in Start; carTapZone reads through it, so InputWrapper's mouse path needs Start to have
	/// run first.
	/// </summary>
	private static DecalPlacer instance = null;

	// Depndencies
	private CarShower carShower;

	// Class fields
	private InputWrapper inputWrapper;
	/// <summary>
	/// The decal being edited; it is changed in place and handed back by GetCarDecalDesc.
	/// </summary>
	private CarDecalDesc currentDecalDesc;
	/// <summary>
	/// Screen rays are intersected with this plane, so a drag becomes an offset in the decal's own
	/// coordinates.
	/// </summary>
	private ProjectionPlane plane;
	public  UIWidget       tapZone;

	/// <summary>
	/// Set whenever angle, scale or position changes during DoPlacing.
	/// </summary>
	public bool needApply = false;
	/// <summary>
	/// While true, Update returns at once and the decal stays frozen.
	/// </summary>
	public bool blocked   = false;

	/// <summary>
	/// Static and read by both Update and InputWrapper on the TV build to pick which single
	/// transform the stick drives.
	/// </summary>
	public static TvOSEditState editState;

	public enum TvOSEditState {
		Move,
		Rotate,
		Scale,
		Nothing
	}

	// Logical substates
	private DecalEditState decalEditState = DecalEditState.Initial;
	/// <summary>
	/// Only DoPlacing reads input; Initial and BeginPlacing each advance one step per frame.
	/// </summary>
	private enum DecalEditState {
		Initial,
		Idle,
		BeginPlacing,
		DoPlacing,
		EndPlacing
	}

	// Final-script methods
	private void ResolveDependencies() {
		carShower = CarShower.holder.Resolve();
	}

	// Interface methods
	public static UIWidget carTapZone {
		get { return instance.tapZone; }
	}

	/// <summary>
	/// A new InputWrapper is made so finger tracking from an earlier decal does not carry over.
	/// View 0 maps to LEFT, 1 to TOP and 2 to RIGHT, and any other value keeps LEFT. carShower must
	/// already be resolved, so this has to run after Start.
	/// </summary>
	public void SetCarDecalDesc(CarDecalDesc decalDesc, int view) {
		currentDecalDesc = new CarDecalDesc();
		decalEditState   = DecalEditState.Initial;
		inputWrapper     = new InputWrapper();
		currentDecalDesc = decalDesc;

		DecalView cameraView = DecalView.LEFT;
		switch (view) {
			case 0: cameraView = DecalView.LEFT;  break;
			case 2: cameraView = DecalView.RIGHT; break;
			case 1: cameraView = DecalView.TOP;   break;
		}

		plane = carShower.carVisual.carPaint.GetProjectionPlane(cameraView);
	}

	public CarDecalDesc GetCarDecalDesc() {
		return currentDecalDesc;
	}

	// NGUI/Unity interface
	private void Start() {
		ResolveDependencies();
		instance = this;
	}

	private void OnEnable() {
	   
	}

	private void Update() {
		// Nothing happens until a decal with a decalId and a plane have been set.
		if (currentDecalDesc == null || currentDecalDesc.decalId == null || plane == null || blocked) {
			return;
		}

		switch (decalEditState) {
			case DecalEditState.Initial: {
				decalEditState = DecalEditState.BeginPlacing;
				break;
			}
			case DecalEditState.Idle: {
				break;
			}
			case DecalEditState.BeginPlacing: {
				if (currentDecalDesc != null) {
					decalEditState = DecalEditState.DoPlacing;
				}
				break;
			}
			case DecalEditState.DoPlacing: {
				if (currentDecalDesc == null || inputWrapper == null) {
					return;
				}
				inputWrapper.Update();

				// The angle wraps into [0, 360]: 350 plus 20 gives 370, then 10; 10 minus 15 gives
				// -5, then 355.
				float angle = inputWrapper.rotate;
				if (angle != 0f) {
					currentDecalDesc.angle += angle;
					while (currentDecalDesc.angle > 360f) {
						currentDecalDesc.angle -= 360f;
					}
					while (currentDecalDesc.angle < 0f) {
						currentDecalDesc.angle += 360f;
					}
					needApply = true;
				}

				// zoom is a factor on the current scale, clamped to [0.05, 5]; for example,
				// oldScale 2 and zoom 3 give 6, clamped to 5.
				float    zoom     = inputWrapper.scale;
				float    oldScale = currentDecalDesc.scale;
				const int   maxS  = 5;
				const float minS  = 0.05f;

				float newScale = Mathf.Min(zoom * oldScale, maxS);
				newScale = Mathf.Max(newScale, minS);

				// Any zoom below 0.5 leaves the scale unchanged for this frame.
				if (zoom < 0.5f) {
					newScale = oldScale;
				}

				// On TV the wrapper's scale is an additive step instead: a stick sum of 1 gives
				// 0.02, and 0.75 × 0.02 = 0.015 is added to oldScale before clamping.
				if (Settings.TvVersion && editState == TvOSEditState.Scale) {
					newScale = 0.75f * inputWrapper.scale + oldScale;

					newScale = Mathf.Min(newScale, maxS);
					newScale = Mathf.Max(newScale, minS);
				}

				if (newScale != oldScale) {
					currentDecalDesc.scale = newScale;
					needApply = true;
				}

				Vector2 posFrom, posTo;
				if (inputWrapper.Move( out posFrom, out posTo)) {
					Camera camera = Camera.main;
					// Both screen points go through camera rays onto the plane, and the
					// plane-space difference is added to x and y.
					Vector2 fromView = plane.intersectRay( camera.ScreenPointToRay( new Vector3(posFrom.x, posFrom.y, 0)));
					Vector2 toView   = plane.intersectRay( camera.ScreenPointToRay( new Vector3(posTo.x, posTo.y, 0)));
					Vector2 diff = toView - fromView;
					if (Settings.TvVersion) {
						if (editState == TvOSEditState.Move) {
							currentDecalDesc.x += diff.x;
							currentDecalDesc.y += diff.y;

							// The bounds widen with scale: 1 gives [-0.75, 1.75], and 0.05 gives
							// [-0.275, 1.275].
							float maxForThisScale = 1.25f + 0.5f * newScale;
							float minForThisScale = -0.25f - 0.5f * newScale;

							if (currentDecalDesc.x > maxForThisScale) {
								currentDecalDesc.x = maxForThisScale;
							}

							if (currentDecalDesc.y > maxForThisScale) {
								currentDecalDesc.y = maxForThisScale;
							}

							if (currentDecalDesc.x < minForThisScale) {
								currentDecalDesc.x = minForThisScale;
							}

							if (currentDecalDesc.y < minForThisScale) {
								currentDecalDesc.y = minForThisScale;
							}

							needApply = true;
						}
					} else if (UICamera.lastHit.collider == tapZone.GetComponent< Collider>()) {

						// Off TV, a drag moves the decal only if the last NGUI hit was the tap
						// zone's collider.
						currentDecalDesc.x += diff.x;
						currentDecalDesc.y += diff.y;

						float maxForThisScale = 1.25f + 0.5f * newScale;
						float minForThisScale = -0.25f - 0.5f * newScale;

						if (currentDecalDesc.x > maxForThisScale) {
							currentDecalDesc.x = maxForThisScale;
						}

						if (currentDecalDesc.y > maxForThisScale) {
							currentDecalDesc.y = maxForThisScale;
						}

						if (currentDecalDesc.x < minForThisScale) {
							currentDecalDesc.x = minForThisScale;
						}

						if (currentDecalDesc.y < minForThisScale) {
							currentDecalDesc.y = minForThisScale;
						}

						needApply = true;
					}
				}
				break;
			}
			case DecalEditState.EndPlacing: {
				decalEditState = DecalEditState.Idle;
				break;
			}
		}
	}

	// Logical classes
	private partial class InputWrapper {
		/// <summary>
		/// Per-frame outputs: _scale is a factor where 1 means no change, _rotate is a delta in
		/// degrees, and _move flags a drag.
		/// </summary>
		private float _scale;
		private float _rotate;
		private bool  _move;
		
		private Vector3 _prevPosition    = Vector3.zero;
		
		// Finger tracking for accumulation of rotate and scale
		// =======================================================================
		private Vector3 finger1_position = Vector3.zero;       
		/// <summary>
		/// An id of -1 means no finger is tracked; on the mouse path, 0 marks a held button.
		/// </summary>
		private int     finger1_id       = -1;

		private Vector3 finger2_position = Vector3.zero;
		private int     finger2_id       = -1;
		// =======================================================================

		public InputWrapper() {
			// Scale starts at 1, so a read before the first Update means no change.
			_scale = 1f;
		}

		public float scale {
			get { return _scale; }
		}
		
		public float rotate {
			get { return _rotate; }
		}

		// The drag of this update, from the previous to the current first-finger position.
		public bool Move(out Vector2 from, out Vector2 to) {
			from = _prevPosition;
			to = finger1_position;
			return _move;
		}
		
		public void Update() {
			if (Application.isEditor && !Settings.TvVersion) {
				// Mouse path: the scroll wheel rotates, with each axis unit worth 10 degrees.
				_rotate = Input.GetAxis("Mouse ScrollWheel") * 10f;
				
				float scaleA = 0;

				// A right-button drag sums x and y movement since the last frame; scale = exp(0.01
				// × sum), so 50 px gives about 1.65 and no drag gives 1.
				if (Input.GetMouseButtonDown( 1)) {
					finger2_id       = 0;
					finger2_position = Input.mousePosition;
				} else if (Input.GetMouseButtonUp(1) && finger2_id != -1) {
					finger2_id = -1;
					Vector3 mousePosition = Input.mousePosition;
					scaleA = (mousePosition.x - finger2_position.x + Input.mousePosition.y - finger2_position.y);
				} else if (Input.GetMouseButton(1) && finger2_id != -1) {
					Vector3 mousePosition = Input.mousePosition;
					scaleA = (mousePosition.x - finger2_position.x + Input.mousePosition.y - finger2_position.y);
					finger2_position = Input.mousePosition;
				}

				_scale = Mathf.Exp(scaleA * 0.01f);

				_move = false;
				// A left drag starts only when the press hit the tap zone; the release frame still
				// reports the final move.
				if (Input.GetMouseButtonDown( 0) && UICamera.lastHit.collider == DecalPlacer.carTapZone.GetComponent<Collider>()) {
					finger1_id       = 0;
					finger1_position = Input.mousePosition;
				} else if (Input.GetMouseButtonUp(0) && finger1_id != -1) {
					finger1_id        = -1;
					_prevPosition     = finger1_position;
					finger1_position  = Input.mousePosition;
					_move             = true;
				} else if (Input.GetMouseButton(0) && finger1_id != -1) {
					_prevPosition = finger1_position;
					finger1_position = Input.mousePosition;
					_move            = true;
				}
			} else if (Settings.TvVersion) {
				float stickHorizontal = Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, Joystick.JoysicId.All, Joystick.JoysticType.All);
				float stickVertical   = Joystick.GetAxis(UIAxesList.AxesName.LeftStickVertical, Joystick.JoysicId.All, Joystick.JoysticType.All);

				// TV path: Move reports a drag from the origin to twice the stick, Rotate gives
				// -1.1 times the stick sum, Scale gives an additive 0.02 times the sum, and
				// Nothing zeroes everything.
				switch (editState) {
					case TvOSEditState.Move: {
							_move = true;
							_prevPosition = Vector3.zero;
							finger1_position = new Vector3(stickHorizontal, stickVertical) * 2;
							break;
						}
					case TvOSEditState.Rotate: {
							_rotate = -1f * (stickHorizontal + stickVertical) * 1.1f;
							break;
						}
					case TvOSEditState.Scale: {
							_scale = (stickHorizontal + stickVertical) * 0.02f;
							break;
						}
					case TvOSEditState.Nothing: {
							_scale = 0;
							_prevPosition = Vector3.zero;
							finger1_position = Vector3.zero;
							_rotate = 0.0f;
							break;
						}
				}
			} else {
				// With a single finger down, the previous position is synced to the current one so
				// no stale drag is reported.
				if (finger1_id != -1 && finger2_id == -1) {
					_prevPosition = finger1_position;
				}
				
				// initial scale and rotate
				float initialScale  = 0f;
				float initialRotate = 0f;
				if (finger1_id != -1 && finger2_id != -1) {
					initialScale  = Vector3.Distance( finger1_position, finger2_position);
					initialRotate = Mathf.Atan2( finger2_position.y - finger1_position.y, finger2_position.x - finger1_position.x);
				}
				
				// update fingers info
				foreach (Touch touch in Input.touches) {
					switch (touch.phase) {
						case TouchPhase.Began: {
							// The first touch becomes finger 1 and the second becomes finger 2;
							// its baseline is taken right away, so its first frame reads scale 1
							// and rotate 0. Any further touches are ignored.
							if (finger1_id == -1) {
							   
								finger1_id = touch.fingerId;
								finger1_position = touch.position;
								_prevPosition = finger1_position;
							} else if (finger2_id == -1) {
								finger2_id       = touch.fingerId;
								finger2_position = touch.position;
								initialScale     = Vector3.Distance( finger1_position, finger2_position);
								initialRotate    = Mathf.Atan2( finger2_position.y - finger1_position.y, finger2_position.x - finger1_position.x);
							}
							break;
						}
						case TouchPhase.Ended:
						case TouchPhase.Canceled: {
							// If finger 1 lifts while finger 2 is down, finger 2 is promoted to
							// finger 1 so the drag continues without a jump.
							if (finger1_id == touch.fingerId) {
								if (finger2_id == -1) {
									finger1_id    = -1;
								} else {
									finger1_id       = finger2_id;
									finger1_position = finger2_position;
									_prevPosition    = finger1_position;
									finger2_id       = -1;
								} 
							} else if (finger2_id == touch.fingerId) {
								finger2_id    = -1;
								_prevPosition = finger1_position;
							}
							break;
						}
						case TouchPhase.Moved:
						case TouchPhase.Stationary: {
							if (finger1_id == touch.fingerId) {
								_prevPosition    = finger1_position;
								finger1_position = touch.position;
							}
							if (finger2_id == touch.fingerId) {
								finger2_position = touch.position;
							}
							break;
						}
					}
				}
				
				_move = false;
				if (finger1_id != -1 && finger2_id == -1) {
					_move = true;
				}
				if (finger1_id != -1 && finger2_id != -1) {
					// For example, a distance change from 100 to 110 gives scale 1.1, and an angle
					// change of 0.1 rad gives about 5.73 degrees.
					_scale  = Vector3.Distance( finger1_position, finger2_position) / initialScale;
					_rotate = (Mathf.Atan2( finger2_position.y - finger1_position.y, finger2_position.x - finger1_position.x) - initialRotate) * 180f / Mathf.PI;
				} else {
					_scale  = 1f;
					_rotate = 0f;
				}
			}
		}
	}
}
