/*
 * Shows the time-limit label instead of the race time label while a TimeLimit instance exists.
 * Start seeds prev with the opposite state, so the first Update applies the labels.
 */
using UnityEngine;
using dependency;

public class RaceTimeGroup : MonoBehaviour
{
    public GameObject raceTimeLabel;
    public GameObject raceTimeLimitLabel;


    bool prev;

    bool timeLimitIsActive { get { return TimeLimit.instance != null; } }

    void Start()
    {
        prev = !timeLimitIsActive;
        Update();
    }

    void Update()
    {
        if (timeLimitIsActive != prev)
        {
            raceTimeLabel.SetActive(!timeLimitIsActive);
            raceTimeLimitLabel.SetActive(timeLimitIsActive);

            prev = timeLimitIsActive;
        }
    }

}
