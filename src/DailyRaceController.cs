/*
 * Tracks which daily race stage is being played, through static state shared by the static profile
 * helpers and the controller instance. PrepareDaily picks and marks the stage before the race, and
 * RestoreStage unmarks it. SetActive records the win result once the race has started.
 */
using UnityEngine;
using NetworkModel;
using dependency;

public class DailyRaceController : CarController
{
    bool raceStarted;
    
    public static int stage { get; private set;}
    public static int stagesWin { get; private set;}
    
    public static void RestoreStage()
    {
        var daily = Settings.Instance.profile.ProgressEvents.DailyRace;
        if (stage < daily.Elements.Count)
        {
            daily.Elements[stage].Played = false;
        }
    }
    
    public static void PrepareDaily()
    {
        var daily = Settings.Instance.profile.ProgressEvents.DailyRace;

        stagesWin = 0;
        // Played stages before the first unplayed one are counted. For example, Played
        // true,true,false with Results true,false gives stagesWin 1 and stage 2, and stage 2 is
        // marked played. If no stage is unplayed, stage ends equal to Count.
        for (stage = 0; stage < daily.Elements.Count; stage++)
        {
            if (daily.Elements[stage].Played == false)
            {
                daily.Elements[stage].Played = true;
                break;
            }
            
            if (daily.Elements[stage].Result)
            {
                stagesWin += 1;
            }
        }
        
        Settings.Instance.SaveProfile();
    }

    private void Awake()
    {
        var daily = Settings.Instance.profile.ProgressEvents.DailyRace;
        // Equality here is the case where PrepareDaily found no unplayed stage.
        if (stage == daily.Elements.Count)
        {
            UnityEngine.Debug.LogError("No available daily races");
            ActionButton.LoadGarage();
        }
    }
    
    public override void OnRaceStart()
    {
        base.OnRaceStart();
        raceStarted = true; 
    }

    public override void SetActive(bool state)
    {
        base.SetActive(state);

        if (state && raceStarted)
        {
            var daily = Settings.Instance.profile.ProgressEvents.DailyRace;
            // The result is written for every stage except the last element.
            if (stage < daily.Elements.Count - 1)
            {
                var winCond = this.ResolveType<WinConditionalController>();

                bool winResult = winCond.CheckWinConditionals();
                
                daily.Elements[stage].Result = winResult;
            }
        }
    }
}
