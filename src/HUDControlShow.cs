/*
 * Shows or hides one target object each frame. It stays active only when both enabled filters
 * pass: the race type must match, and the chosen control must be among the race's enabled
 * controls.
 */
using UnityEngine;

public class HUDControlShow : MonoBehaviour
{
    private Race race;

    public Transform target;
    public Race.Controls controlType;
    public bool showInSpecificRace;
    public Race.RaceType raceType;

    public bool isSpecificControl = true;

    void Start()
    {
        race = Race.Instance;
        
        Check();
    }



    void Check()
    {
        if (target != null && target.gameObject != null && race != null)
        {
            // With both filters off, the target is shown whenever target and race exist.
            bool value = true;

            if (showInSpecificRace)
            {
                value &= race.raceType == raceType;
            }

            if (isSpecificControl)
            {
                value &= race.enabledControls.Contains(controlType);
            }

            target.gameObject.SetActive(value);
        }
    }


    void Update()
    {
        Check();
    }
}
