/*
 * Counts race wins. When the player's car finishes a race, the win-condition controller is
 * resolved through dependency injection, and a passing check adds one to the counter. Progress is
 * wins over winRaceCount.
 */
using UnityEngine;
using dependency;

public class AchievWinRace : Achiev, IAchievRace {
    public int  winRaceCount;
    
    public void OnRaceStart() {
        StagesManager.SetupProcessor(OnFinish, StageBase.StageEvent.Finished);        
    }

    public void OnRaceDestroy() {
        StagesManager.RemoveProcessor(OnFinish, StageBase.StageEvent.Finished );
    }
    
    public bool OnFinish(CarDragRace car, StageBase.StageEvent sevent) {
        
        if ( car.isPlayerCar )
            if ( Race.IsRace() ) {
            var winController = DependencyInjectionExt.ResolveType<WinConditionalController>(this, string.Empty, false);
            if(winController.CheckWinConditionals()) SaveData(1d);
        }
        return false;
    }   


    
    public override float Progress() {
        return (float)GetData() / winRaceCount ;
    }

}
