/*
 * Counts a timer down each physics step and moves to the next stage at zero, unless a launch
 * controller reports a bad start. Traffic starts either when the countdown begins or when it ends,
 * chosen by trafficOnStartCountdown.
 */
using UnityEngine;

public class Countdown : StageBase
{
    public float counterOffset = 0.2f;
    public int counerInitialValue;
    private float counter;
    public float Counter
    {
        get { return counter; }
    }
    public bool showNumbers = true;

    LaunchController launchCtrl;

    public bool trafficOnStartCountdown = false;

    protected override void InitStage()
    {
        if (!Race.IsTestRace() && Settings.Instance.levelData != null && Settings.Instance.levelData.startType == LevelData.StartType.Launch)
        {
            launchCtrl = LaunchController.SetupLaunchController(this);
        }

        base.InitStage();

        // With counerInitialValue 3 and counterOffset 0.2, the counter starts at 2.8, so the stage
        // advances about 2.8 seconds later.
        counter = counerInitialValue - counterOffset;

        foreach (var ctrl in controllers)
        {
            ctrl.OnWarmUp();
        }
        if (trafficOnStartCountdown)
            TrafficGenerator.StartMain();
    }

    protected override StageBase.UpdateStageState UpdateStage()
    {
        counter -= Time.deltaTime;
        if (counter <= 0)
        {
            // While badStart is set, the stage keeps returning Wait on each step after the counter
            // passes zero.
            if(launchCtrl == null || !launchCtrl.badStart)
            {
                if (!trafficOnStartCountdown)
                    TrafficGenerator.StartMain();
                return UpdateStageState.NextStage;
            }
        }
        return UpdateStageState.Wait;
    }
}
