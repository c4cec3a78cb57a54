/*
 * Runs the tutorial race for the player car. Once loading ends, it gathers HUD tips, the RPM
 * interpolator, a rear wheel and the opponent. Each frame during the race it then decides which
 * hints to show. The gear and nitro controls are enabled only as their hints appear. The first
 * lane changes and gear shifts push numbered tutorial events. While a hint is up, a time-scale
 * curve feeds SloMoManager and an optional post-process runs. The opponent is kept at or below
 * maxAiGear.
 */
using System.Collections.Generic;
using UnityEngine;

using CarX;
using dependency;

public class TutorialController : CarController {
	private Race race;
	private State state;
	private HUDControlsShow hudControls;

	public int maxGearHint = 3;
	public int nitroGear = 2;
	public int maxAiGear = 3;
	public float nitroTimeout = 1.0f;
	public float nitroRearrangeTimeout = 1.0f;
	public float gearTimeout = 2.0f;
	public AnimationCurve hintTimeScale;
	public float greenZoneTipTimeout = 3;
	
	[SerializeField] PostProcessorParams pparams;

	private enum State {
		Welcome,
		CountDown,
		Race
	}

	private bool nitroUsed;

	private HudTip gasTip;
	private HudTip gearTip;
	private HudTip nitroTip;
	private HudTip leftTip;
	private HudTip rightTip;
	private HudTip greenZoneTip;
	private HudTip overRevTip;
	private CarRpmInterpolator carRpm;

	private int lastDesiredTrack = 0;
	private int lastGear = 0;
	private float gearSwitchedElapsed = 0;
	private float rearrangeElapsed = 0;
	private float greenZoneTipElapsed = 0;
	private float timeScaleElapsed = 0;

	CarDragRace opponent;
	CarX.IWheel wheel;

	private bool started = false;

	/// <summary>
	/// If a load is in progress, setup waits until it finishes. Update does nothing until StartImpl
	/// sets started.
	/// </summary>
	void Start () {		
		if (LoadingScreen.loadingInProgress) {
			LoadingScreen.onLoadFinish += StartImpl;
		} else {
			StartImpl();
		}
	}

	private void StartImpl() {
		race = Race.Instance;
		opponent = CarDragRace.holder.Resolve("opponent1");
		dependency.DependencyInjectionExt.ResolveObject(this, out hudControls);
		ActionButton pauseBtn;
		dependency.DependencyInjectionExt.ResolveObject(this, out pauseBtn, "pauseBtn");
		if (pauseBtn) {
			pauseBtn.gameObject.SetActive(false);
		}

		gasTip        = HudTip.GetTip(HudTip.TipType.PressStartHand, car.playerCarId);
		gearTip       = HudTip.GetTip(HudTip.TipType.PressGearHand, car.playerCarId);
		nitroTip      = HudTip.GetTip(HudTip.TipType.NitroHand, car.playerCarId);
		leftTip       = HudTip.GetTip(HudTip.TipType.GoLeft, car.playerCarId);
		rightTip      = HudTip.GetTip(HudTip.TipType.GoRight, car.playerCarId);
		greenZoneTip  = HudTip.GetTip(HudTip.TipType.GreenZone, car.playerCarId);
		overRevTip    = HudTip.GetTip(HudTip.TipType.OverRev, car.playerCarId);
		carRpm        = car.rpmInterpolator;
		// PARKER gearboxes use wheel R1 and all others use R2. The wheel is compared with road
		// speed when deciding whether the gear hint is ready.
		wheel         = car.carX.gearType == GearType.PARKER 
			? car.carX.GetWheel(CarX.WheelIndex.R1) 
			: car.carX.GetWheel(CarX.WheelIndex.R2);

		PlayerAdviserHud adviser = null;

		dependency.DependencyInjectionExt.ResolveObject(this, out adviser, car.playerCarId.ToString());
		if (adviser) {
			adviser.enabled = false;
		}

		if (hudControls) {
			hudControls.isTutorial = true;
		}

		StagesManager.SetupProcessor(FlyOverEnd, StageBase.StageEvent.StartFlyOverEnd);

		started = true;
	}

	private bool FlyOverEnd(CarDragRace car, StageBase.StageEvent sevent) {
		gasTip.Show();
		return false;
	}

	public override void OnRaceStart() {
		state = State.Race;
		gasTip.Hide();
	}

	public override void OnWarmUp() {
		if (!gasTip.isVisible) {
			gasTip.Show();
		}
		state = State.CountDown;
	}

	/// <summary>
	/// Ties the gear tip to the GEAR control: showing the tip adds the control and hiding it
	/// removes the control. Does nothing if visibility already matches.
	/// </summary>
	private void SetGearState(bool state) {
		if (state == gearTip.isVisible) {
			return;
		}
		gearTip.isVisible = state;
		
		if (state) {
			race.enabledControls.Add(Race.Controls.GEAR);
		} else {
			race.enabledControls.Remove(Race.Controls.GEAR);
		}
	}

	private bool rpmRedy = false;

	private int gearsShift = 0;
	private int rearranges = 0;
	private bool lastNeedNitro = false;

	private void Update() {
		if (!started) {
			return;
		}

		bool needHints = false;
		switch (state) {
		case State.Welcome:
			break;
		case State.CountDown:
			break;
		case State.Race:
			greenZoneTip.isVisible = false;
			overRevTip.isVisible = false;

			// In gears up to 4, the hint becomes ready once RPM is in the green zone or above its
			// lower edge, and at least gearTimeout seconds have passed since the last shift.
			if (!rpmRedy && car.carX.gear <= 4) {
				rpmRedy = (carRpm.ShiftGrade == Grade.GOOD || carRpm.rpm > (carRpm.optimal - carRpm.greenZoneWidth)) && gearSwitchedElapsed > gearTimeout;
				if (rpmRedy) {
					float r = wheel.w * wheel.radius;
					float v = car.carX.speedMPS;
					// Also requires speedMPS / (wheel.w × radius) to be at least 0.8. For example,
					// 16 / 20 = 0.8 passes, while any lower ratio cancels readiness for this
					// frame.
					if (v / r < 0.8f) {
						rpmRedy = false;
					} else {
						SetGearState(rpmRedy);
					}
				}
			}

			// Latches, so once nitro has been used its tip never returns.
			nitroUsed = nitroUsed || car.IsNitroChargeActive;
			// && binds tighter than ||, so the timers only matter in nitroGear itself. Higher
			// gears always want nitro.
			bool needNitro = car.carX.gear > nitroGear || (car.carX.gear == nitroGear) && (gearSwitchedElapsed >= nitroTimeout && rearrangeElapsed >= nitroRearrangeTimeout);
			nitroTip.isVisible = !nitroUsed && needNitro;

			if (car.desiredTrack.trackId != lastDesiredTrack) {
				// Only the first two lane changes push events, starting at TutorialRace3Change1. A
				// previous id of -1 is skipped.
				if (lastDesiredTrack >= 0 && rearranges < 2) {
					GameEvents.Push((GameEvents.Event)((int)GameEvents.Event.TutorialRace3Change1 + rearranges));
					rearranges++;
				}

				leftTip.isVisible = false;
				rightTip.isVisible = false;
			}
			break;
		}

		lastDesiredTrack = car.desiredTrack.trackId;

		if (lastGear != car.carX.gear) {
			// Up to four shifts from a gear above 0 push events starting at TutorialRace2Block1.
			// Every gear change restarts the shift timer and hides the gear hint.
			if (gearsShift < 4 && lastGear > 0) {
				GameEvents.Push((GameEvents.Event)((int)GameEvents.Event.TutorialRace2Block1 + gearsShift));
				++gearsShift;
			}

			lastGear = car.carX.gear;
			gearSwitchedElapsed = 0;
			rpmRedy = false;
			SetGearState(rpmRedy);
		}

		// rearrangeElapsed counts time since the player last shared the opponent's lane.
		if (car.desiredTrack.trackId == opponent.desiredTrack.trackId) {
			rearrangeElapsed = 0;
		}

		rearrangeElapsed += Time.deltaTime;
		gearSwitchedElapsed += Time.deltaTime;

		bool needHintsLeft = leftTip.isVisible;
		bool needHintsRight = rightTip.isVisible;
		bool needHintsGear = gearTip.isVisible && !car.carX.isShifting;
		bool needHintsNitro = nitroTip.isVisible;

		bool needGreenTip = greenZoneTip.isVisible && greenZoneTipElapsed < greenZoneTipTimeout;

		// Fires once, on the frame the nitro hint goes from shown to hidden.
		if (!needHintsNitro && lastNeedNitro) {
			GameEvents.Push(GameEvents.Event.TutorialRace1Nitro);
		}

		lastNeedNitro = needHintsNitro;

		if (needHintsNitro && !race.enabledControls.Contains(Race.Controls.NITRO)) {
			race.enabledControls.Add(Race.Controls.NITRO);
		}

		needHints = needHintsGear || needHintsNitro || needHintsLeft || needHintsRight;

		if (needHints) {
			bool showPP = pparams != null;

			if (needHintsGear) {
				float minOpt = carRpm.optimal - carRpm.greenZoneWidth;

				// For the gear hint, the curve time follows RPM rather than the clock. It is 0 at
				// the green zone's lower edge and reaches the full duration halfway into the zone.
				// For example, a width of 1000 and an RPM 400 above the edge gives 0.8 of the
				// duration.
				timeScaleElapsed = Mathf.Clamp01(2 * (carRpm.rpm - minOpt)/ carRpm.greenZoneWidth) * hintTimeScale.Duration();
				showPP &= carRpm.rpm > minOpt;
			} else {
				timeScaleElapsed += Time.unscaledDeltaTime;
			}

			if (showPP) {
				if (!pparams.IsPlaying) {
					pparams.Activate(true, 0f, true, 1);
				}
				// The post-process factor is twice the fraction of the curve elapsed, so it passes
				// 1 halfway through.
				pparams.SetFactor(timeScaleElapsed / hintTimeScale.Duration() * 2);
			} else {
				if (pparams && pparams.IsPlaying) {
					pparams.PopParams(PostProcessor.instance);
				}
			}
		} else {
			if (!needGreenTip) {
				if (timeScaleElapsed > 0) {
					timeScaleElapsed = 0;
					if (pparams && pparams.IsPlaying) {
						pparams.PopParams(PostProcessor.instance);
					}
				}
			}
		}

		// Tiny curve values are snapped to an exact 0.
		float timeScale = hintTimeScale.Evaluate(timeScaleElapsed);
		if (timeScale < 0.001) {
			timeScale = 0;
		}

		SloMoManager.Set(this, timeScale);

		// Shifts the opponent down one gear per frame while it is above maxAiGear.
		if (opponent.carX.gear > maxAiGear) {
			opponent.carX.GearDown();
		}
	}

	public override void OnDestroy() {
		base.OnDestroy();
		// Removes the load callback and releases this controller's time-scale request.
		LoadingScreen.onLoadFinish -= StartImpl;
		SloMoManager.Reset(this);
	}
}
