/*
 * Adds the race distance to a running total each time the player's car finishes a race with level
 * data present. Progress is measured against a target given in miles.
 */
using UnityEngine;

public class AchievTotalDistance : Achiev, IAchievRace {

    public float distanceMiles;

    private float needDistance {
        get{
            // Converts miles into race units, so a target of 2 miles becomes 2 × Race.Mile.
            return Race.Mile * distanceMiles;
        }
    }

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
                {
                    var race = Race.Instance;
                    SaveData( race.raceDistance );     
                }
        return false;
    }


    
    public override float Progress() {
        return (float) GetData() / needDistance;
    }
}
