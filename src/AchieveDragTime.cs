/*
 * Tracks the player's best drag time for one configured distance. When a drag race at that
 * distance finishes, the player's race time is folded into the stored half-mile or quarter-mile
 * best, and progress is the target time over that best.
 */
using UnityEngine;

public class AchieveDragTime : Achiev, IAchievRace {

    public LevelData.DragDistance distance;

    public float time;

    public void OnRaceStart() {
        StagesManager.SetupProcessor(OnFinish, StageBase.StageEvent.Finished); 
    }

    public void OnRaceDestroy() {
        StagesManager.RemoveProcessor(OnFinish, StageBase.StageEvent.Finished);    
    }

    public bool OnFinish(CarDragRace car, StageBase.StageEvent evnt)
    {
        if (Race.IsRace())
            if (car.isPlayerCar)
                if (Settings.Instance.levelData != null)
                    if (Settings.Instance.levelData.raceType == LevelData.RaceType.DRAG)
                        if (Settings.Instance.levelData.dragDistance == distance)
                        {
                            var achievementData = Settings.Instance.profile.CareerData.AchievementData;

                            var raceStats = RaceStats.Instance;
                            // Stats are looked up by the finishing car, which the checks above
                            // limit to the player's car.
                            var carStats = raceStats.GetCarStats(car);

                            // Only the half-mile and quarter-mile distances have a stored best, so
                            // a finish at any other matching distance records nothing.
                            if (distance == LevelData.DragDistance.mile_1_2)
                            {
                                achievementData.BestDrag1_2 = Mathf.Min(carStats.raceTime, (float)achievementData.BestDrag1_2);
                            }
                            else if (distance == LevelData.DragDistance.mile_1_4)
                            {
                                achievementData.BestDrag1_4 = Mathf.Min(carStats.raceTime, (float)achievementData.BestDrag1_4);
                            }
                        }
        return false;        
    }


    public override float Progress() {
        var achievementData = Settings.Instance.profile.CareerData.AchievementData;

        // A stored best of zero counts as complete. Otherwise a 12 s target against a 15 s best
        // gives 0.8, reaching 1 once the best matches the target.
        if (distance == LevelData.DragDistance.mile_1_2) {

            if ( achievementData.BestDrag1_2 == 0)
                return 1f;
            else
                return time / (float)achievementData.BestDrag1_2;  
        }  else if (distance == LevelData.DragDistance.mile_1_4 ) {
            
            if (achievementData.BestDrag1_4 == 0)
                return 1f;
            else
                return time / (float)achievementData.BestDrag1_4; 
        }


        // Any distance other than the two tracked ones reports no progress.
        return 0f;
    }
}
