/*
 * Grades the player's launch. During warm-up a coroutine adds up a score from the RPM shift grade
 * on every frame. At race start, a positive score or an earlier GoodLaunch or PerfectLaunch stage
 * event marks the start as good. A good start pushes launchEvt with the recorded grade. A bad
 * start pushes badLaunchEvt after timeout seconds, and it can play a slow-motion and post-process
 * effect before reloading the level. SetActive(true) has to run before OnWarmUp, because OnWarmUp
 * shows the tip that InitCtrl fetches.
 */
using System.Collections;
using UnityEngine;

using CarX;
using dependency;

public class StartCheck : CarController {
	private CarRpmInterpolator carRpm;
	private HudTip gasTip;
	public LevelData.Comics    onStartFail;

	public float               timeout = 2.0f;
	public PostProcessorParams onBadStart;
	public AnimationCurve      timeScale;
	public bool                restartOnBadLaunch;
	public float               goodZoneFactor = 0.8f;
	public float               perfZoneFactor = 1.5f;
	public float               outOfZoneFactor = -1.0f;

	public GameEvents.Event    badLaunchEvt = GameEvents.Event.Last;
	public GameEvents.Event    launchEvt = GameEvents.Event.Last;
	
	private float accum = 0;
	private bool goodStart = false;
	private bool inited = false;
	private bool warmUp = false;
	private CarRpmInterpolator.ExtGrade launchGrade;

	private void InitCtrl() {
		if (inited) {
			return;
		}

		inited = true;
		gasTip = HudTip.GetTip(HudTip.TipType.PressStartHand, 0);
		goodStart = false;
		StagesManager.SetupProcessor(LaunchProcessor, StageBase.StageEvent.GoodLaunch);
		StagesManager.SetupProcessor(LaunchProcessor, StageBase.StageEvent.PerfectLaunch);
		StagesManager.SetupProcessor(FlyOverEnd, StageBase.StageEvent.StartFlyOverEnd);
	}
	
	public override void SetActive(bool state) {
		base.SetActive(state);
		if (state) {
			InitCtrl();
		}
		// The grade is read when the controller is turned off after a warm-up, or at race start,
		// because carRpm is set only in OnWarmUp.
		if (!state && warmUp) {
			launchGrade = carRpm.GetActionGrade();
		}
		warmUp = false;
	}

	public override void OnWarmUp() {
		base.OnWarmUp();
		gasTip.Show();
		accum = 0;
		carRpm = car.rpmInterpolator;
		StartCoroutine(CheckRpm());
		warmUp = true;
	}

	public override void OnRaceStart () {
		base.OnRaceStart();
		gasTip.Hide();
		if (warmUp) {
			launchGrade = carRpm.GetActionGrade();
			warmUp = false;
		}
		carRpm = null;
		if (!goodStart) {
			// Any net positive score counts as good. For example, 1 s in the perfect zone (+1.5)
			// and 1 s outside both zones (-1.0) leaves 0.5, which passes.
			goodStart = accum > 0;
			StartCoroutine(OnRaceStartCheck());
		} else {
			GameEvents.Push(launchEvt, "LaunchResult", launchGrade.ToString());
		}
	}
	
	IEnumerator CheckRpm() {
		while (car.onStart) {
			// Every grade other than PERFECT and GOOD keeps this default, which is negative unless
			// it has been changed.
			float factor = outOfZoneFactor;

			switch (carRpm.UpdateAndGetShiftGrade()) {
			case Grade.PERFECT:
				factor = perfZoneFactor;
				break;
			case Grade.GOOD:
				factor = goodZoneFactor;
				break;
			}

			// Weighting by frame time makes the score measure time spent in each zone, so it does
			// not depend on frame rate.
			accum += factor * Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator OnRaceStartCheck() {
		yield return new WaitForSeconds(timeout);
		if (goodStart) {
			GameEvents.Push(launchEvt, "LaunchResult", launchGrade.ToString());
			yield break;
		}
		GameEvents.Push(badLaunchEvt);

		if (restartOnBadLaunch) {
			onBadStart.Activate();
			FixedCamera follower = FixedCamera.holder.Resolve("player");
			if (follower) {
				follower.enabled = false;
			}

			float timer = 0;
			float duration = timeScale.Duration();

			while (timer < duration) {
				yield return null;
				timer += Time.unscaledDeltaTime;
				SloMoManager.Set(this, timeScale.Evaluate(timer));
				// The effect factor ramps over timeout seconds of unscaled time, not over the
				// curve's length, and it is clamped to 1.
				onBadStart.SetFactor(Mathf.Clamp01(timer / timeout));
			}

			ActionButton.LoadScene(Settings.Instance.levelData.sceneName, Settings.Instance.levelData, onStartFail);
		}
	}

	private bool FlyOverEnd(CarDragRace car, StageBase.StageEvent sevent) {
		gasTip.Show();
		return false;
	}

	/// <summary>
	/// Registered for both good and perfect launch events, so either one makes OnRaceStart skip the
	/// score check.
	/// </summary>
	private bool LaunchProcessor(CarDragRace car, StageBase.StageEvent sevent) {
		goodStart = true;
		return false;
	}
}
