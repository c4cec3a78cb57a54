/*
 * Reacts when a collider carrying a CarDragRace enters this trigger and, based on state, performs
 * one effect on the car, the cameras, the race controls or scene objects. When enabledOnTrack is
 * set, only cars whose desired track matches it react. Many effects are one-shot: DoAction sets
 * actionProcessed once the car passes the player/opponent filter, and later entries are then
 * ignored. A QteCallbacks component on the same object can replay an entry after its action
 * succeeds. QTE actions can be chained through nextActions, with a private callback object
 * advancing the chain. In MovingPlatform with InProgrammedJump, ApplyAcceleration drives the car
 * along a cubic Bezier through t0..t3 frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TriggerInfo : MonoBehaviour {
	public CachedSpline enabledOnTrack;
	public State state = State.Controls;

	public enum State {
		Controls,
		Action,
		DriftEnable,
		MovingPlatform,
		CameraSwitch,
		CarConstraint,
		ObjectActivate,
		EnableStrictCollision,
		ProgrammedJump,
		Rearrange,
		CarControllersActivate,
		CameraAnim,
		DisableCar,
		SoundAction,
		ActionCallback,
	}

	public enum ApplyType {
		ToOpponents,
		ToPlayer,
		ToAll,
	}
	public ApplyType applyToPlayer = ApplyType.ToPlayer;

	/// <summary>
	/// True only while the trigger is in Action state and its one-shot action has not yet run.
	/// </summary>
	public bool Action { get { return state == State.Action && !actionProcessed; } }
	public enum SoundAction {
		GearState,
	}

	[HideInInspector]
	public List<Race.Controls> toOn = new List<Race.Controls>();
	[HideInInspector]
	public List<Race.Controls> toOff = new List<Race.Controls>();
	[HideInInspector]
	public QteAction actionInfo = new QteAction();
	[HideInInspector]
	public bool nextAction;
	[HideInInspector]
	public List<NextQte> nextActions = new List<NextQte>();
	[HideInInspector]
	public bool on = false;
	[HideInInspector]
	public FollowerBase newFollower;
	[HideInInspector]
    public bool switchOnlySettingsSet;
	[HideInInspector]
    public int followerCustomSettings;
	[HideInInspector]
	public List<RigidbodyConstraints> constraints;
	[HideInInspector]
	public MovingPlatformInfo movingInfo = new MovingPlatformInfo();
	[HideInInspector]
	public List<Component> objectsOn = new List<Component>();
	[HideInInspector]
	public List<Component> objectsOff = new List<Component>();
	[HideInInspector]
	public List<CarController> controllersOn = new List<CarController>();
	[HideInInspector]
	public List<CarController> controllersOff = new List<CarController>();
	[HideInInspector]
	public Transform toActivate;
	[HideInInspector]
	public float rollbackTimeout;
	[HideInInspector]
	public Transform t0, t1, t2, t3;
	[HideInInspector]
	public bool alignJumpWay;
	[HideInInspector]
	public AnimationCurve timeScale;
	[HideInInspector]
	public CachedSpline rearrangeTo;
	[HideInInspector]
	public StageBase stageOwner;
	[HideInInspector]
	public CamAnim camAnim;
	[HideInInspector]
	public SoundAction soundAction;
    [HideInInspector]
    public CallbackAction actionCallabck;
	[HideInInspector]
    public string actionName;

	/// <summary>
	/// Chain state for the QTE sequence started by ActivateAction; a single instance means one
	/// chain per trigger at a time.
	/// </summary>
	private NextActInfo nextActInfo;

	/// <summary>
	/// -1 means no track filter; Start fills it only when enabledOnTrack is assigned.
	/// </summary>
	private int enabledOnTrackId = -1;

	public enum SpeedUpdate 
	{
		None,
		Additive,
		Exact,
		InProgrammedJump,
	}

	[Serializable]
	public class MovingPlatformInfo {
		public bool getFromParent = false;
		public Vector3 manualSpeed;
		public SpeedUpdate updateSpeed = SpeedUpdate.None;
		public float updateCoeff = 0.1f;
		public bool immediately = true;
	}

	[Serializable]
	public class NextQte {
		public bool nextQte;
		public QteAction actionInfo = new QteAction();
	}

	[Serializable]
	public class CamAnim {
		public AnimationCurve height;
		public AnimationCurve distance;
		public AnimationCurve angle;
		public bool persistent;
	}

	private void Start() {
		actionProcessed = false;
		if (this.enabledOnTrack) {
			var trackControl = TrackControl.Instance;
			this.enabledOnTrackId = trackControl.FindTrack(this.enabledOnTrack);
		}
		var cb = gameObject.GetComponent<QteCallbacks>();
		if (cb) {
			// Replaces any existing onFinish handler, so a successful external QTE replays this
			// trigger with the action's actor as the entering collider.
			cb.onFinish = this.OnExternalAcivate;
		}
	}

	private void OnExternalAcivate(QteAction from, bool result, float progress) {
		if (result) {
			StartCoroutine(RunExternal(from));
		}
	}

	private IEnumerator RunExternal(QteAction from) {
		// Waits one frame so the trigger logic runs outside the QTE finish callback.
		yield return null;
		OnTriggerEnter(from.Actor);
	}

	private bool Applicable(CarDragRace car) {
		// Example: ToPlayer with the player car gives true == true, so it applies. ToOpponents
		// with the player car gives true == false, so it does not. ToAll applies to every car.
		return car.isPlayerCar == (this.applyToPlayer == ApplyType.ToPlayer) || this.applyToPlayer == ApplyType.ToAll;
	}

	/// <summary>
	/// Callers pass actionProcessed as processed, so an already-processed trigger returns false.
	/// CameraSwitch passes nothing, so it fires on every applicable entry even though
	/// actionProcessed is still set.
	/// </summary>
	private bool DoAction(CarDragRace car, bool processed = false) {
		if (!processed)	{
			if (this.Applicable(car)) {
				actionProcessed = true;
				return true;
			}
		}
		return false;
	}

    internal bool actionProcessed = false;

	private void OnTriggerEnter(Collider trigger) {
		var cdr = trigger.gameObject.GetComponent<CarDragRace>();
		// Non-car colliders and cars bound to a different track than enabledOnTrackId are ignored.
		if (cdr == null ||
			(this.enabledOnTrackId != -1 && cdr.desiredTrack.trackId != this.enabledOnTrackId)) {
			return;
		}
		switch (this.state) {
		// Not one-shot: each applicable car entering sets its drift mode from on.
		case State.DriftEnable:
			if (this.Applicable(cdr))
			{
				var ssc = cdr.GetController<TrackSteering>();
				if (ssc) {
					ssc.SetDriftMode(this.on);
				}
			}
			break;
		case State.MovingPlatform:
            // Ignores applyToPlayer, so the first car of any kind consumes this one-shot. With on
            // false, the trigger waits until a car arrives with active moving ground.
            if (!actionProcessed)
            {
                if (this.on)
                {
                    this.actionProcessed = true;
                    var mg = cdr.movingGround;
                    mg.Activate(this.movingInfo.getFromParent, this.movingInfo.manualSpeed, this.transform);
                    if (this.movingInfo.updateSpeed != SpeedUpdate.None)
                    {
                        // Example: desired (10,0,0) with updateCoeff 0.1 gives (1,0,0), added to
                        // the current velocity when Additive or set outright when Exact.
                        var v = mg.desired * this.movingInfo.updateCoeff;
                        StartCoroutine(this.ApplyAcceleration(cdr, v, movingInfo.immediately, this.movingInfo.updateSpeed == SpeedUpdate.Additive,
                                                              this.movingInfo.updateSpeed == SpeedUpdate.InProgrammedJump));
                    }
                }
                else
                {
                    if (cdr.movingGround.isActive)
                    {
                        this.actionProcessed = true;
                        if (this.movingInfo.updateSpeed != SpeedUpdate.None)
                        {
                            // The velocity is taken from the ground's desired speed before
                            // Deactivate runs below, and the coroutine starts before deactivation.
                            var v = cdr.movingGround.desired * this.movingInfo.updateCoeff;
                            StartCoroutine(this.ApplyAcceleration(cdr, v, movingInfo.immediately, this.movingInfo.updateSpeed == SpeedUpdate.Additive,
                                                                  this.movingInfo.updateSpeed == SpeedUpdate.InProgrammedJump));
                        }
                        var mg = cdr.movingGround;
                        mg.Deactivate();
                    }
                }
            }
			break;
		case State.CameraSwitch:
			if (this.DoAction(cdr))	{
                // Settings-only mode touches only followers that are FixedCamera instances and
                // leaves the follower itself in place.
                if (this.switchOnlySettingsSet)
                {
                    foreach (var st in StagesManager.CurrentStages())
                    {
                        var follower = st.StageFollower(cdr);
                        if (follower != null)
                        {
                            var fixedcam = (follower as FixedCamera);
                            if (fixedcam != null)
                            {
                                if (on)
                                {
                                    fixedcam.ActivateSettings(this.followerCustomSettings);
                                }
                                else
                                {
                                    fixedcam.DeactivateSettings();
                                }
                            }
                        }
                    }
                }
                else
                {
					foreach (StageBase stage in StagesManager.CurrentStages())
					{
						stage.SwitchFollower(cdr, this.newFollower, this.on);
					}
                }
			}
			break;
		case State.CarConstraint:
			// Not one-shot and ignores applyToPlayer. The listed flags are ORed, e.g.
			// FreezePositionX (2) | FreezeRotationZ (64) gives 66. Turning off clears every
			// constraint.
			if (this.on) {
				var c = 0;
				foreach (var constraint in this.constraints) {
					c |= (int)constraint;
					// A car in forced rearrange has its Z rotation zeroed before that rotation is
					// frozen.
					if (constraint == RigidbodyConstraints.FreezeRotationZ && cdr.forcedRearrange) {
						cdr.rearrange.ZRotation(0f);
					}
				}
				cdr.rigidbody.constraints = (RigidbodyConstraints)c;
			} else {
				cdr.rigidbody.constraints = (RigidbodyConstraints)0;
			}
			break;
		case State.ObjectActivate:
			// The inner if/else is the body of this unbraced if. A timeout near zero makes the
			// change permanent; otherwise it is reverted after rollbackTimeout, and toActivate is
			// not touched on that path.
			if (this.DoAction(cdr, this.actionProcessed))
			if (rollbackTimeout < Mathf.Epsilon) {
				DoActivateAction(objectsOn, objectsOff, toActivate);
			} else {
				StartCoroutine(RollbackActivationAfter(rollbackTimeout));
			}
			break;
		case State.EnableStrictCollision:
		{
			// Applies on every entry by any car, setting crash-on-any-collision from on.
			var col = cdr.GetComponent<CollisionAvoid>();
			if (col) {
				col.crashOnAnyCollision = on;
			}
			break;
		}
		case State.Action:
			if (this.DoAction(cdr, this.actionProcessed)) {
				// Index 0 means that when nextAction is set, the first follow-up comes from
				// nextActions[0].
				ActivateAction(trigger, cdr.GetController<QteManager>(), this.actionInfo, this.nextAction, 0);
			}
			break;
		case State.Controls:
			if (this.DoAction(cdr, this.actionProcessed)) {
				var r = Race.Instance;
				r.ControlsActivate(toOn, true);
				r.ControlsActivate(toOff, false);
			}
			break;
		case State.Rearrange:
		{
			// A negative result leaves the car's track unchanged.
			var t = TrackControl.Instance.FindTrack(this.rearrangeTo);
			if (t >= 0) {
				cdr.SetTrackId(t);
			}
			break;
		}
		case State.CarControllersActivate:
			if (this.DoAction(cdr, this.actionProcessed)) {
				this.actionProcessed = true;
				foreach (var c in this.controllersOn) {
					cdr.AddController(c, this.stageOwner);
				}
				foreach (var c in this.controllersOff) {
					cdr.DelController(c, this.stageOwner);
				}
			}
			break;
		case State.CameraAnim:
			if (this.DoAction(cdr, this.actionProcessed)) {
				this.actionProcessed = true;
				// Always animates the camera registered as "player", whichever applicable car
				// entered.
				var cam = FixedCamera.holder.Resolve("player");
				if (cam) {
					// A curve whose Duration() is not above epsilon leaves that camera value
					// alone.
					if (this.camAnim.distance.Duration() > Mathf.Epsilon) {
						cam.SetDO(new FixedCamera.AnimValue(this.camAnim.distance, this.camAnim.persistent));
					}
					if (this.camAnim.height.Duration() > Mathf.Epsilon) {
						cam.SetHO(new FixedCamera.AnimValue(this.camAnim.height, this.camAnim.persistent));
					}
					if (this.camAnim.angle.Duration() > Mathf.Epsilon) {
						cam.SetAO(new FixedCamera.AnimValue(this.camAnim.angle, this.camAnim.persistent));
					}
				}
			}
			break;
		case State.DisableCar:
			// No filter: any car, player included, is deactivated on entry.
			cdr.gameObject.SetActive(false);
			break;
		case State.SoundAction:
			ProcessSoundAction(cdr);
			break;
		case State.ActionCallback:
			if (this.DoAction(cdr, this.actionProcessed) && this.actionCallabck) {
				this.actionCallabck.Run(this.actionName);
			}
			break;
		}
	}

	private void ProcessSoundAction(CarDragRace car) {
		// GearState is the only handled case; it sets the global gear sound flag from on.
		var action = this.soundAction;
		switch (action) {
		case SoundAction.GearState: {
			var sh = SoundsSettingsHolder.Instance;
			sh.gearSound = on;
			break;
		}
		}
	}

	/// <summary>
	/// Objects in objectsOff are deactivated before objectsOn are activated, so a component listed
	/// in both ends up active. Null entries are logged and skipped without stopping the loop.
	/// </summary>
	private void DoActivateAction(List<Component> objectsOn, List<Component> objectsOff, Component toActivate = null) {
		if (toActivate != null) {
			toActivate.gameObject.SetActive(on);
		}
		foreach(var o in objectsOff) {
			if (o) {
				o.gameObject.SetActive(false);
			} else {
				Debug.LogError("Unable deactivate null from TriggerInfo: " + name);
			}
		}
		foreach(var o in objectsOn) {
			if (o) {
				o.gameObject.SetActive(true);
			} else {
				Debug.LogError("Unable activate null from TriggerInfo: " + name);
			}
		}
	}

	/// <summary>
	/// Without a QteManager on the car, nothing happens. For a chained action, the action's own
	/// callback is saved in nextActInfo and replaced by a shared callback object. That object is
	/// created once and reused, and it reports results only at the end of the event.
	/// </summary>
	private void ActivateAction(Collider trigger, QteManager qtes, QteAction curr, bool hasNext, int nextIdx) {
		if (!qtes) {
			return;
		}
		if (hasNext) {
			if (nextActInfo.thisCallbacks == null) {
				nextActInfo.thisCallbacks = new GameObject("_Callbacks").AddComponent<QteCallbacks>();
				nextActInfo.thisCallbacks.onFinish = this.OnActionFinish;
				nextActInfo.thisCallbacks.onStart = this.OnActionStart;
				nextActInfo.thisCallbacks.resultAtEventEnd = true;
			}
			nextActInfo.actionCallbacks = curr.callback;
			curr.callback = nextActInfo.thisCallbacks;
			nextActInfo.nextIdx = nextIdx;
			nextActInfo.prevAction = curr;
			nextActInfo.qtes = qtes;
		}
		qtes.Activate(curr, trigger);
	}

	private void OnActionStart(QteAction act) {
		// Forwards the start notification to the callback the action originally had.
		if (nextActInfo.actionCallbacks) {
			nextActInfo.actionCallbacks.OnStart(act);
		}
	}

	private void OnActionFinish(QteAction act, bool result, float progress) {
		if (nextActInfo.actionCallbacks) {
			// Forwards the finish to the original callback, then schedules the next chain step.
			nextActInfo.actionCallbacks.OnFinish(act, result ? QteAction.State.Success : QteAction.State.Fail, progress);
		}
		StartCoroutine(RunNextAction(result, progress));
	}

	/// <summary>
	/// A frame later, success activates nextActions[nextIdx], passing its nextQte as hasNext and
	/// nextIdx + 1. Example: nextActions[0] has nextQte true, so its success starts nextActions[1].
	/// On failure, the next action's callback gets Fail with progress 0, and the chain stops.
	/// </summary>
	private IEnumerator RunNextAction(bool result, float progress) {
		yield return null;
		if (result) {
			ActivateAction(nextActInfo.prevAction.Actor, nextActInfo.qtes, nextActions[nextActInfo.nextIdx].actionInfo, nextActions[nextActInfo.nextIdx].nextQte, nextActInfo.nextIdx + 1);
		} else {
			var cb = nextActions[nextActInfo.nextIdx].actionInfo.callback;
			if (cb) {
				cb.OnFinish(nextActions[nextActInfo.nextIdx].actionInfo, QteAction.State.Fail, 0f);
			}
		}
	}

	private struct NextActInfo {
		public int nextIdx;
		public QteManager qtes;
		public QteAction prevAction;
		public QteCallbacks thisCallbacks;
		public QteCallbacks actionCallbacks;
	}

	/// <summary>
	/// Each rollback increments this counter, so a rollback superseded by a newer one skips its
	/// revert. Example: a run at 0s with 5s timeout gets id 1 and a rerun at 3s gets id 2; at 5s id
	/// 1 no longer matches, and the revert happens at 8s.
	/// </summary>
	private int rollback_id;

	private IEnumerator RollbackActivationAfter(float timeout) {
		var curr_rollback_id = ++this.rollback_id;
		DoActivateAction(objectsOn, objectsOff);
		yield return new WaitForSeconds(timeout);
		if (curr_rollback_id == this.rollback_id) {
			// Swapping the lists undoes the earlier activation.
			DoActivateAction(objectsOff, objectsOn);
		}
	}

	public IEnumerator ApplyAcceleration(CarDragRace car, Vector3 velocity, bool immediately, bool additive, bool withProgrammedJump) {
		// The target velocity starts from the current velocity when additive, otherwise from zero.
		var desiredV = (additive ? car.rigidbody.velocity : Vector3.zero) + velocity;
		if (withProgrammedJump) {
			var balancer = car.GetController<JumpBalancer>();
			if (balancer) {
				balancer.enabled = false;
			}
			var br = new BezierRearrange(this.t0.position, this.t3.position, this.t1.position, this.t2.position);
			var startMag = car.rigidbody.velocity.magnitude;
			var endMag = desiredV.magnitude;
			// Travel time is the curve length over the average of start and end speeds; e.g.
			// length 30 with speeds 10 and 20 gives 30*2/30 = 2 seconds.
			var duration = br.Length * 2f / (startMag + endMag);
			var time = 0f;
			var prev = car.transform.rotation;
			var jumpWay = !alignJumpWay ? null : TrackControl.Instance.Track(car.desiredTrack.trackId);
			// Physics is put to sleep while position and rotation are driven directly each frame.
			car.rigidbody.Sleep();
			while (time < duration)	{
				time += Time.deltaTime;
				float t = time / duration;
				var timeSc = timeScale.Evaluate(t);
				// A non-positive time-scale sample falls back to normal speed.
				SloMoManager.Set(this, timeSc > 0f ? timeSc : 1f);
				Vector3 pos;
				Vector3 tan;
				PositionTangent(out pos, out tan, t, this.t0.position, this.t1.position, this.t2.position, this.t3.position);
				var stan = tan.normalized;
				if (jumpWay) {
					float dist;
					Vector3 spos;
					// With alignJumpWay, the point is snapped horizontally to the track spline and
					// kept at least 0.1 above it, and the spline's tangent replaces the curve's.
					jumpWay.GetPositionOnSpline(pos, out dist, out spos, out stan, null);
					pos.x = spos.x;
					pos.z = spos.z;
					pos.y = Mathf.Max(pos.y, spos.y + 0.1f);
					tan = stan;
				}
				var desired = Quaternion.LookRotation(tan);
				prev = desired;
				car.transform.position = pos;
				car.transform.rotation = prev;
				// Speed blends linearly from the entry speed to the target speed along the
				// normalized parameter.
				car.rigidbody.velocity = stan * Mathf.Lerp(startMag, endMag, t);
				yield return null;
			}
			car.rigidbody.WakeUp();
			SloMoManager.Reset(this);
			// The exit velocity keeps only the target's magnitude and points along the car's final
			// facing.
			car.rigidbody.velocity = car.transform.forward * endMag;
			if (balancer) {
				balancer.enabled = true;
			}
		} else {
			// Unless immediately is set, the velocity is applied only after the car leaves its
			// jump.
			while (!immediately && car.InJump) {
				yield return new WaitForFixedUpdate(); // avoid unexpected velocity application while taking off
			}
			car.rigidbody.velocity = desiredV;
		}
	}

	/// <summary>
	/// Cubic Bezier in Bernstein form, with its derivative as the tangent. At t = 0 this gives pos
	/// p0 and tan 3(p1 - p0); at t = 1 it gives pos p3 and tan 3(p3 - p2).
	/// </summary>
	public void PositionTangent(out Vector3 pos, out Vector3 tan, float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
		var u = 1f - t;
		pos = u*u*u*p0 + 3*t*u*u*p1 + 3*t*t*u*p2 + t*t*t*p3;
		tan = -3*u*u*p0 + 3*(u*u-2*t*u)*p1 + 3*(2*t*u-t*t)*p2 + 3*t*t*p3;
	}

	void OnDrawGizmos() {
		// The curve is drawn only for programmed-jump platforms with all four control points
		// assigned.
		if (this.state == State.MovingPlatform && this.movingInfo.updateSpeed == SpeedUpdate.InProgrammedJump && this.t0 != null && this.t1 != null && this.t2 != null && this.t3 != null) {
			var b = new BezierRearrange(this.t0.position, this.t3.position, this.t1.position, this.t2.position);
			b.DrawSplineGizmos(10);
		}
	}

}
