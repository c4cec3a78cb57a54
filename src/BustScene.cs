using UnityEngine;

public class BustScene: FinalScene
{
    public override void OnRaceStart ()
    {
        base.OnRaceStart ();
        StagesManager.SetupProcessor(Busted, StageBase.StageEvent.Busted);
    }

    protected bool Busted(CarDragRace a, StageBase.StageEvent sevent)
    {
    	// Runs only while no ending has run yet, and only if the named officer car is found.
    	if(activated != StageBase.StageEvent.None) return false;

    	boss = CarDragRace.holder.Resolve("bust_officier"); 

    	if(boss)
    	{
	    	DoDefeat(boss, car);
	    	activated = sevent;
	    	return true;
    	}

    	return false;
    }


}
