using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

using CarX;

/// <summary>
/// Runs the launch of a drag race. During warm-up it takes the player's and the opponent's driving
/// controllers and some race controls out of the race stage, carries warm-up controllers into it,
/// and starts the start lights. The LAUNCH button then decides the outcome: pressed before
/// OnRaceStart it runs a false-start sequence, pressed after it releases the car, restores what was
/// paused and stores the reaction time. The opponent starts after a random delay plus a penalty
/// taken from the stored reaction history.
/// </summary>
public class LaunchController : CarController {
	#region private variables
	private Race race;
	private Svetofor svetofor;
	private bool isSvetofor3d;
	private bool launchEnabled;
	private StageBase raceStage;
	private float oppDelayTime;
	private CarDragRace opponent;
	private Countdown countdown;
	private float opponentsReactionThreshold = 1f;
	private float timeOffset = 0.1f;
	/// <summary>
	/// Controls taken out of the race stage during launch. toRestore records only those actually
	/// present, so only those are given back.
	/// </summary>
	private Race.Controls[] pauseControls = new Race.Controls[] {
		Race.Controls.GEAR, Race.Controls.STEER, Race.Controls.NITRO, Race.Controls.BRAKE
	};
	/// <summary>
	/// default(Race.Controls) is added to the race stage while launching and is recorded in
	/// toRemove only if it was absent.
	/// </summary>
	private Race.Controls[] prolongControls = new Race.Controls[] { default(Race.Controls) };
	private Type[] pauseTypes = new Type[] {
		typeof(CarInputController), typeof(JumpBalancer)
	};
	private Type[] prolongTypes = new Type[] {
		typeof(WarmUp)
	};
	private List<Race.Controls> toRestore = new List<Race.Controls>();
	private List<Race.Controls> toRemove = new List<Race.Controls>();
	private List<CarController> toProlong = new List<CarController>();
	private List<CarController> toPause = new List<CarController>();

	private class OpponentStartDelay {
		public List<CarController> toProlong = new List<CarController>();
		public List<CarController> toPause = new List<CarController>();

		public static Type[] pauseTypes = new Type[] {
			typeof(AiDrag)
		};
		public static Type[] prolongTypes = new Type[] {
			typeof(AiWarmUp)
		};
	}
	/// <summary>
	/// Keeps the opponent's paused AI controllers and its prolonged warm-up controllers apart from
	/// the player's.
	/// </summary>
	private OpponentStartDelay opponentDelay = new OpponentStartDelay();
	private bool firstInit = true;
	#endregion

	#region public variables
	/// <summary>
	/// Up to 12 reaction times are kept, each clamped to at most 0.5. A reaction of 0.1 costs the
	/// player no penalty.
	/// </summary>
	public static int ReactionsHistorySize = 12;
	public static float WorstReaction = 0.5f;
	public static float ExpectedReaction = 0.1f;

	public bool badStart { get; private set; }
	#endregion

	#region private methods
	/// <summary>
	/// For each type, moves the first matching controller out of the holder's list into toPause; a
	/// type with no match is skipped.
	/// </summary>
	static void PauseControls(IControllersHolder holder, List<CarController> toPause, Type [] pauseTypes) {
		foreach( var pt in pauseTypes ) {
			var t = pt;
			var ctrl = holder.Controllers().Find(ctr => t.IsInstanceOfType(ctr));
			if (ctrl) {
				toPause.Add(ctrl);
				holder.Controllers().Remove(ctrl);
			}
		}
	}

	/// <summary>
	/// Adds the car's controller of each type to the race stage so it keeps running after the
	/// countdown, and records it so it can be taken out again.
	/// </summary>
	static void ProlongControls(StageBase raceStage, CarDragRace car, List<CarController> toProlong, Type [] prolongTypes) {
		foreach( var pr in prolongTypes ) {
			var ctrl = car.GetController(pr);
			if(ctrl) {
				toProlong.Add(ctrl);
				raceStage.controllers.Add(ctrl);
			}
		}
	}

	static List<double> Reactions {
		get { return Settings.Instance.profile.ProgressEvents.LaunchPlayerReactions; }
	}
	#endregion

	public override void OnWarmUp() {
		launchEnabled = false;
		badStart = false;

		// The penalty is the player's average past reaction beyond ExpectedReaction, capped at
		// WorstReaction. An average of 0.25 gives 0.15, an average of 0.9 gives 0.5, and an empty
		// history gives 0.
		var reactions = Reactions;
		float averageReaction = 0f;
		for (int i = 0; i < reactions.Count; i++) {
			averageReaction += (float)reactions[i];
		}
		if (reactions.Count > 0) {
			averageReaction /= reactions.Count;
		}
		float reactionPenalty = Mathf.Clamp(averageReaction - ExpectedReaction, 0f, WorstReaction);

		LevelData.StartDelay startDelay = Settings.Instance.levelData.opponentsStartDelay;
		if (Tournament.current) {
			float tutorOffset = 0f;
			if (Race.Instance.TutorUndergroundLaunch) {
				tutorOffset = Tournament.current.tournamentData.timeOffsetOnLaunchTutor;
			}
			// In a tournament the delay is drawn between the opponent's min and max reaction, plus
			// an offset in the launch tutorial; otherwise it is drawn from the level's range.
			oppDelayTime = tutorOffset + UnityEngine.Random.Range((float)Tournament.current.opponentData.MinReaction, (float)Tournament.current.opponentData.MaxReaction);
		} else {
			oppDelayTime = UnityEngine.Random.Range(startDelay.from, startDelay.to);
		}
		oppDelayTime += reactionPenalty;
		opponentsReactionThreshold = startDelay.reactionThreshold;

		var allStages = StagesManager.CurrentStages();
 
		countdown = allStages.Find(a => a is Countdown) as Countdown;

		// The lights start timeOffset below the countdown value, for example 2.9 when the
		// countdown starts from 3.
		svetofor.StartCounting(countdown.counerInitialValue - timeOffset);

		countdown.showNumbers = false;
		raceStage = countdown.next;

		PauseControls(raceStage, toPause, pauseTypes);
		ProlongControls(raceStage, car, toProlong, prolongTypes);

		opponent = CarDragRace.holder.Resolve("opponent1");
		// Opponent AI is held back only when the drawn delay is positive; otherwise it starts with
		// the race.
		if (oppDelayTime > Mathf.Epsilon) {
			foreach (var g in raceStage.generators) {
				PauseControls(g, opponentDelay.toPause, OpponentStartDelay.pauseTypes);
			}

			if (opponent) {
				ProlongControls(raceStage, opponent, opponentDelay.toProlong, OpponentStartDelay.prolongTypes);
			}
		}

		var controls = countdown.next.controls;
		foreach (var ctrl in pauseControls) {
			if (controls.Contains(ctrl)) {
				toRestore.Add(ctrl);
				controls.Remove(ctrl);
			}
		}

		foreach (var ctrl in prolongControls) {
			if (!controls.Contains(ctrl)) {
				toRemove.Add(ctrl);
				controls.Add(ctrl);
			}
		}	
	}

	public override void OnRaceStart() {
		// From here on a LAUNCH press counts as a good start. Stage stats start once here when any
		// paused controller has registerStats set.
		launchEnabled = true;

		foreach (var raceCtrl in toPause) {
			if (raceCtrl.registerStats) {
				stats.OnStageStart(car);
				break;
			}
		}

		if (oppDelayTime > Mathf.Epsilon && opponent) {
			// The delay coroutine runs on the opponent object, so Unity ties it to that object's
			// lifetime.
			opponent.StartCoroutine(StartOpp(oppDelayTime));
		}
	}

	public override void SetActive(bool state) {
		if (state) {
			// Svetofor is resolved only once. Lights tagged "3d" are preferred; the plain lights
			// are used only without them and also need the SVETOFOR control on the stages.
			if (firstInit) {
				base.SetActive(state);
				race = Race.Instance;
				dependency.DependencyInjectionExt.ResolveObject<Svetofor>(this, out svetofor, "3d", true);
				isSvetofor3d = svetofor != null;
				if (!isSvetofor3d) {
					dependency.DependencyInjectionExt.ResolveObject<Svetofor>(this, out svetofor, String.Empty, false);
				}
				firstInit = false;
			}
			SetupControlsToStages(true, false, Race.Controls.LAUNCH);
			if (!isSvetofor3d) {
				SetupControlsToStages(true, false, Race.Controls.SVETOFOR);
			}
			proxy.Add(EventIds.LAUNCH, OnLaunch);
		} else {
			// Deactivation also removes both controls from the running race's enabled set, not
			// only from the stages.
			SetupControlsToStages(false, true, Race.Controls.LAUNCH, Race.Controls.SVETOFOR);
			proxy.Remove(EventIds.LAUNCH, OnLaunch);
		}
	}

	/// <summary>
	/// Adds or removes each given control on every current stage's EnabledControls component. With
	/// forceCurrent, the race's live enabled set is changed as well.
	/// </summary>
	void SetupControlsToStages(bool setIt, bool forceCurrent, params Race.Controls [] controls) {
		foreach (var stage in StagesManager.CurrentStages()) {
			var enCtrl = stage.GetComponent<EnabledControls>();
			foreach (var ctrl in controls) {
				if (setIt) {
					enCtrl.Add(ctrl);
				} else {
					enCtrl.Remove(ctrl);
				}
			}
		}
		if (forceCurrent) {
			var enCtrl = race.enabledControls;
			foreach (var ctrl in controls) {
				if (setIt) {
					enCtrl.Add(ctrl);
				} else {
					enCtrl.Remove(ctrl);
				}
			}
		}
	}

	void OnLaunch(EventIds id, bool isDown, float pressure) { //on FIRE event
		// Only a press, not a release, while the car is still on the start line counts.
		// launchEnabled stays false from warm-up until OnRaceStart.
		if (id == EventIds.LAUNCH && isDown && car.onStart) {
			if (launchEnabled) {
				GoodStart();
			} else {
				BadStart();
			}
		}
	}

	void BadStart() {
		//fake start happened
		badStart = true;
		svetofor.RedLight();
		// Without 3D lights, the next stage after the race also shows the flat start lights.
		if (raceStage.next != null && !isSvetofor3d) {
			raceStage.next.controls.Add(Race.Controls.SVETOFOR);
		}
		SetupControlsToStages(false, true, Race.Controls.LAUNCH);
		stats.OnStageComplete(car, false, 0f);
		car.StartCoroutine(BadStartProcessing());
		opponent.StartCoroutine(BadStartProcessingByOpponent());
	}

	IEnumerator BadStartProcessingByOpponent () {
		
		// If more countdown remains than the opponent's reaction threshold, the opponent just
		// stops after that threshold. Otherwise it waits out the countdown and drives off briefly.
		// With a counter of 3 and a threshold of 1 it stops after 1 s; with a counter of 0.6 it
		// goes after 0.6 s.
		if (countdown.Counter > opponentsReactionThreshold) {
			yield return new WaitForSeconds(opponentsReactionThreshold);
			opponent.GetController<AiWarmUp>().SetActive(false);
			opponent.carX.accelerate = default(float);
			stats.OnStageComplete(opponent, true, 0f);
			yield break;
		}
		yield return new WaitForSeconds(countdown.Counter);
		stats.OnStageComplete(opponent, true, 0f);

		// for AI work
		var fake = opponent.GetComponent<FakeCarPhysic>();
		if (fake) {
			fake.enabled = false;
			fake.mainWheelLeft.frictionMultiplier = 1.0f;
			fake.mainWheelRight.frictionMultiplier = 1.0f;
		}

		opponent.GetController<AiWarmUp>().SetActive(false);
		opponent.onStart = false;
		opponent.carX.accelerate = 1f;
		opponent.carX.gear = 1;
		opponent.carX.brake = 0.0f;
		opponent.carX.handbrake = 0.0f;
		// The opponent drives in first gear for 1.1 s, then handbrake and brake stop it.
		yield return new WaitForSeconds(1.1f);
		opponent.carX.accelerate = 0.0f;
		opponent.carX.gear = 0;
		opponent.carX.handbrake = 1.0f;
		opponent.carX.brake = 1.0f;
	}

	IEnumerator BadStartProcessing() {
		// The player's car is pushed forward in first gear for 1.5 s and then braked. After 2 s
		// more the controller deactivates and the false start ends the attempt.
		SetupControlsToStages(false, true, default(Race.Controls));
		stats.GetCarStats(car).falseStart = true;
		car.isFalseStart = true;
		car.GetController<WarmUp>().SetActive(false);
		car.onStart = false;
		car.carX.accelerate = 1f;
		car.carX.gear = 1;
		car.carX.handbrake = 0f;
		car.carX.brake = 0.0f;
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForSeconds(1f);
		car.carX.accelerate = 0.0f;
		car.carX.gear = 0;
		car.carX.handbrake = 1.0f;
		car.carX.brake = 1.0f;
		yield return new WaitForSeconds(2f);
		SetActive(false);
		// In a tournament the false start is counted and its screen is shown; otherwise the first
		// current stage ends the game.
		if (Tournament.current) {
			Tournament.current.falseStartCount += 1;
			ScreenController.instance.PushScreen<FalseStartScreen>(true, true);
		} else {
			StagesManager.CurrentStages()[0].GameOver();
		}
	}

	void GoodStart() {
		car.onStart = false;
		car.carX.accelerate = 1f;
		car.carX.gear = 1;
		car.carX.brake = 0.0f;
		// Deactivating removes LAUNCH from the stages and the running race, so further presses are
		// ignored.
		SetActive(false);
		// Undoes OnWarmUp: prolonged warm-up controllers leave the race stage, paused driving
		// controllers return, and the race controls are put back as they were.
		foreach( var ctrl in toProlong ) {
			car.DelController(ctrl, raceStage);
		}
		foreach (var ctrl in toPause) {
			car.AddController(ctrl, raceStage);
		}

		foreach( var ctrl in toRestore ) {
			race.enabledControls.Add(ctrl);
		}

		foreach (var ctrl in toRemove) {
			race.enabledControls.Remove(ctrl);
		}
		
		car.DelController(this, raceStage);
		SetupControlsToStages(true, true, Race.Controls.GEAR);
		SetupControlsToStages(true, true, Race.Controls.NITRO);

		RaceStats.CarStats playerStats = stats.GetCarStats("player");
		// The reaction is clamped to 0..WorstReaction and appended. Once the history exceeds
		// ReactionsHistorySize the oldest entry is dropped, so the 13th entry removes the first.
		float reaction = Mathf.Clamp(playerStats.reactionTime, 0f, WorstReaction);
		var reactions = Reactions;
		reactions.Add(reaction);
		if (reactions.Count > ReactionsHistorySize) {
			reactions.RemoveAt(0);
		}
	}

	IEnumerator StartOpp(float delayTime) {
		// The opponent's stage stats start at once, before the delay, when a paused AI controller
		// registers stats.
		foreach (var raceCtrl in opponentDelay.toPause) {
			if (raceCtrl.registerStats) {
				stats.OnStageStart(opponent);
				break;
			}
		}

		yield return new WaitForSeconds(delayTime);

		foreach (var ctrl in opponentDelay.toProlong) {
			opponent.DelController(ctrl, raceStage);
		}
		foreach (var ctrl in opponentDelay.toPause) {
			// A copy of each paused controller is made with the opponent's driver name set, and
			// the copy is the one added back.
			CarController controllerCopy = Instantiate(ctrl.gameObject).GetComponent<CarController>();
			controllerCopy.carName = opponent.driverName;
			
			opponent.AddController(controllerCopy, raceStage);
		}
	}

	/// <summary>
	/// Builds an inactive launch controller for "player" that leaves CarX setup alone on warm-up,
	/// race start and finish. It is registered on the given stage and, if there is one, on the
	/// next.
	/// </summary>
	public static LaunchController SetupLaunchController(StageBase stage) {
		var go = new GameObject();
		var ctrl = go.AddComponent<LaunchController>();
		ctrl.raceCtrl = true;
		ctrl.carXonFinish.setupCarX = ctrl.carXonWarmUp.setupCarX	= ctrl.carXonRaceStart.setupCarX = false;
		ctrl.carName = "player";
		ctrl.gameObject.SetActive(false);
		stage.controllers.Add(ctrl);
		if (stage.next) {
			stage.next.controllers.Add(ctrl);
		}
		return ctrl;
	}

}
