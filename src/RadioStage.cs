/*
 * On an accident event, marks the player and the reporting car as crashed, fails every controller
 * not kept alive, sends race-finished to the rest, and starts OnPlayerAcciedent.
 */
using UnityEngine;

public class RadioStage : RaceStage
{
    public override void OnEvent(StageBase.StageEvent eventId, CarDragRace correspondingCar)
    {
        base.OnEvent(eventId, correspondingCar);
        if (eventId == StageBase.StageEvent.CarAcciedent)
        {
            var player = CarDragRace.holder.Resolve("player");
            player.crashed = true;
            correspondingCar.crashed = true;
            foreach (var e in controllers)
                if (!e.KeepAlive())
                    e.Finished(false);
                else e.RaceFinished();

            StartCoroutine(OnPlayerAcciedent());
        }
    }
}
