/*
 * Tracks the player's best launch reaction time. When a Launch-start race ends, it keeps the
 * smaller of the player's reaction time and the stored best, and progress is the target time
 * divided by that best.
 */
using UnityEngine;

public class AchievReaction : Achiev, IAchievRace {

	public float time;


    public void OnRaceStart () {
        StagesManager.SetupProcessor(RaceOver, StageBase.StageEvent.RaceOver );	
    }
    
    public void OnRaceDestroy () {
        StagesManager.RemoveProcessor(RaceOver,  StageBase.StageEvent.RaceOver);    
    }           


    public bool RaceOver(CarDragRace car, StageBase.StageEvent evnt)
    {
        var temporaryData = Settings.Instance.levelData;

        if (Race.IsRace() && temporaryData != null && temporaryData.startType == LevelData.StartType.Launch)
        {
            var achievementData = Settings.Instance.profile.CareerData.AchievementData;

            var raceStats = RaceStats.Instance;
            var playerCar = raceStats.GetCarStats("player");

            achievementData.BestReactionTime = Mathf.Min( playerCar.reactionTime , (float)achievementData.BestReactionTime );
        }
        return false;
    }



    public override float Progress() {

        var achievementData = Settings.Instance.profile.CareerData.AchievementData;
        // A stored best of zero counts as complete. Otherwise a target of 0.4 against a best of
        // 0.5 gives 0.8, and a faster best raises the value.
        if (achievementData.BestReactionTime == 0)
            return 1f;
        else 
            return time / (float)achievementData.BestReactionTime;
    }
}
