/*
 * Counts flawless tournaments. When the player's car finishes a tournament race, one is added only
 * if the win conditions pass, every round has been played and the tournament profile shows no
 * defeats.
 */
using UnityEngine;
using dependency;

public class AchievUndergroundWin : Achiev, IAchievRace {
    public int winRaceCount;
    
    public void OnRaceStart() {
        StagesManager.SetupProcessor(OnFinish, StageBase.StageEvent.Finished);        
    }

    public void OnRaceDestroy() {
        StagesManager.RemoveProcessor(OnFinish, StageBase.StageEvent.Finished ); 
    }
            

    public bool OnFinish(CarDragRace car, StageBase.StageEvent sevent) {
        
        if ( car.isPlayerCar && Race.IsRace() && Tournament.current != null ) {
            var winController = DependencyInjectionExt.ResolveType<WinConditionalController>(this, string.Empty, false);
            bool winResult = winController.CheckWinConditionals();

            // This is true only when the played-round count reaches the round count, so a win
            // before that point adds nothing.
            bool allRounds = Tournament.current.RoundPlayed() == Tournament.current.RoundCount;
            bool noDefeats = (Tournament.current.Profile.DefeatsNum == 0);
            
            if (winResult && allRounds && noDefeats)  
                SaveData(1.0);
        }
        return false;
    }
    
    public override float Progress() {
        return (float)GetData() / winRaceCount ;
    }
}
