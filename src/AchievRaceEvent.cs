/*
 * Counts how many times the configured stage event fires for the player's car during a race, and
 * reports that count over the target. The handler is registered only between race start and race
 * destroy.
 */
using UnityEngine;

public class AchievRaceEvent : Achiev, IAchievRace {

    public  StageBase.StageEvent    raceEvent;
    public  int                     count;
    
    
    public void OnRaceStart () {
        StagesManager.SetupProcessor(OnEvent, raceEvent );	
    }

    public void OnRaceDestroy () {
        StagesManager.RemoveProcessor(OnEvent, raceEvent );    
    }           
    
    public bool OnEvent(CarDragRace car, StageBase.StageEvent evnt)
    {
        if (car.isPlayerCar && Race.IsRace())
        {
            SaveData(1);
        }
        return false;
    }


    public override float Progress() {
         return (float)GetData() / count;
    }
}
