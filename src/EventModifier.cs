/*
 * When the level carries a modifier whose opponents' time value is not negative, Awake copies this
 * component's event ids into the race stats, start push and shift-check controllers, skipping any
 * that are unassigned.
 */
using UnityEngine;

public class EventModifier : MonoBehaviour
{
    public RaceStatsEventController ctrl;
    
    public PushEvent startPusher;

    public EventsCheckController eventsCtrl;
    
    /// <summary>
    /// Last is also the value EventsCheckController treats as having no shift event.
    /// </summary>
    public GameEvents.Event winEvt = GameEvents.Event.Last;
    public GameEvents.Event loseEvt = GameEvents.Event.Last;
    public GameEvents.Event exitEvt = GameEvents.Event.Last;
    public GameEvents.Event startEvt = GameEvents.Event.Last;
    public GameEvents.Event gearEvt = GameEvents.Event.Last;
    public GameEvents.Event launchEvt = GameEvents.Event.Last;
    
    private void Awake()
    {

        if (Settings.Instance.levelData.modifier)
        {
            // Zero passes this test, since only values below minus Epsilon fail.
            if (Settings.Instance.levelData.modifier.OpponentsTimeModificator() > -Mathf.Epsilon)
            {
                if (ctrl)
                {
                    ctrl.winEvt = winEvt;
                    ctrl.loseEvt = loseEvt;
                    ctrl.exitEvt = exitEvt;
                }

                if (startPusher)
                {
                    startPusher.tutorEvent = startEvt;
                }

                if (eventsCtrl)
                {
                    eventsCtrl.gearEvent = gearEvt;
                    eventsCtrl.launchEvt = launchEvt;
                }
            }
        }
    }
}
