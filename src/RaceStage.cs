/*
 * Runs a race stage that polls every controller for a finish on each physics step and reacts to
 * timeout, boss, bust, accident and finish events. A player accident sets playerCrashed, then half
 * a second later predicts finishes and ends the game. A player finish predicts results and may
 * push the result screen. In split screen, both players must report before either path runs, and
 * finishActions tracks this.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaceStage : StageBase
{
    protected TrackControl track;
    /// <summary>
    /// Player cars that have crashed or finished; its count holds split-screen handling back until
    /// both players are in.
    /// </summary>
    HashSet<CarDragRace> finishActions = new HashSet<CarDragRace>();
    
    public bool playerCrashed = false;

    ScreenController screenController;

	protected override void PreActivate()
	{
		base.PreActivate();
		// Without an assigned follower, the first child carrying a FollowerBase becomes the stage
		// follower; getPreviousFollower lets activate reuse the previous stage's followers if none
		// is found.
		if (FollowerAccessor == null)
		{
			foreach (Transform child in transform)
			{
				var follower = child.GetComponent<FollowerBase>();
				if (follower)
				{
                    FollowerAccessor = follower;
					break;
				}
			}
		}
		getPreviousFollower = true;
	}

    protected override void InitStage()
    {
        track = TrackControl.Instance;
        screenController = ScreenController.instance;
		
        base.InitStage();
        // Clears per-race state, so a stage that is activated again starts with no crash and no
        // finished players.
        playerCrashed = false;
        finishActions.Clear();
        foreach (var ctrl in controllers)
            ctrl.OnRaceStart();
    }

    /// <summary>
    /// Returns true for controllers not driving a race, already finished, or just detected crossing
    /// the finish. On a new detection, it marks every controller of that car finished, deactivates
    /// those not kept alive, and raises Finished through the stages manager.
    /// </summary>
    protected virtual bool IsFinished(CarController ctrl)
    {
        if (!ctrl.RaceCtrl()) return true;

        if (ctrl.IsFinished()) return true;
        bool succeeded;
        if (ctrl.CheckFinished(track, out succeeded))
        {
            controllers.ForEach(a => { if (a.SameCar(ctrl)) { a.Finished(true, 0); // wait until actual finish
                    if (!a.KeepAlive())
                        a.SetActive(false);
                } });
		    
            ctrl.Finished(true, 0); // wait until actual finish
			
            StagesManager.instance.OnEvent(StageEvent.Finished, ctrl.Car);
            return true;
        }
        return false;
    }

    protected override StageBase.UpdateStageState UpdateStage()
    {
        bool allFinished = true;
        // Uses &= instead of stopping early, so IsFinished runs for every controller on every step
        // and each finish is detected.
        for (int i = 0, e = controllers.Count; i < e; i++)
            allFinished &= IsFinished( controllers[i] );
        return allFinished ? (playerCrashed ? UpdateStageState.GameOver : UpdateStageState.NextStage) : UpdateStageState.Wait;
    }

	public override void OnEvent(StageEvent eventId, CarDragRace correspondingCar)
	{
		if (eventId == StageEvent.TimeEnded)
		{
			if (correspondingCar.isPlayerCar)
			{
				GameOver();
			}
		}
		else if(eventId == StageEvent.BossDefeated || eventId == StageEvent.BossGone || eventId == StageEvent.Busted)
		{
            controllers.ForEach(ctrl => 
            { 
                if (!ctrl.KeepAlive())
                    ctrl.Finished(true, 0);
                else
                    ctrl.RaceFinished();
            });
		}
		else if (eventId == StageEvent.CarAcciedent)
		{
            correspondingCar.crashed = true;
            controllers.ForEach(ctrl => 
            {
                if (ctrl.SameCar(correspondingCar))
                { 
                    if (!ctrl.KeepAlive())
                        ctrl.Finished(false, 0); // wait until actual finish
                    else 
                        ctrl.RaceFinished();
                } 
            });

            if(correspondingCar.isPlayerCar)
            {
                correspondingCar.ActivateRoadCollision(-1);
                finishActions.Add(correspondingCar);
                if (!Settings.SplitScreen || finishActions.Count > 1)
                    StartCoroutine(OnPlayerAcciedent());
            }
		}
		else if(eventId == StageBase.StageEvent.Finished && correspondingCar.isPlayerCar)
		{
            finishActions.Add(correspondingCar);
            if (!Settings.SplitScreen || finishActions.Count > 1)
            {
                // Results are predicted only when there is no next stage or the next is not a
                // RaceStage; the result screen also needs non-split-screen, non-ATV mode.
                if (!next || !(next is RaceStage))
                {
                    PredictFinish(false);
                    if (screenController && !Settings.SplitScreen && !Settings.isATVMode)
                        screenController.PushScreen<ResultScreen>(true, true);
                }
            }
		}
	}

    protected IEnumerator OnPlayerAcciedent()
    {
        playerCrashed = true;
        yield return new WaitForSeconds(0.5f);
        PredictFinish(true);
        GameOver();
    }

    public override void PredictFinish(bool playerCrashed)
    {
        controllers.ForEach(a => a.PredictFinish(track, playerCrashed));
    }
}
