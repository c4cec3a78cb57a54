/*
 * When a collider carrying a CarDragRace enters this trigger, three lists of objects are switched
 * in order: turned on, turned off, then turned off and on again. With onlyPlayerCar set, cars not
 * flagged as the player's are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarVolumeTrigger : MonoBehaviour
{
    public bool onlyPlayerCar = true;
    public List<GameObject> needActivate = new List<GameObject>();
    public List<GameObject> needDeactivate = new List<GameObject>();
    public List<GameObject> needReset = new List<GameObject>();

    void OnTriggerEnter(Collider trigger)
    {
        CarDragRace carDragRace = trigger.GetComponent<CarDragRace>();
        if (!carDragRace)
            return;

        if (onlyPlayerCar && !carDragRace.isPlayerCar)
            return;
                
        foreach (GameObject go in needActivate)
        {
            go.SetActive(true);
        }

        foreach (GameObject go in needDeactivate)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in needReset)
        {
            // Switching off and then on makes Unity run the object's OnDisable and OnEnable
            // handlers, which acts as a restart.
            go.SetActive(false);
            go.SetActive(true);
        }
    }
}
