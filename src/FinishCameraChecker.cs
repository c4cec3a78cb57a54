/*
 * Reports this trigger's position to the camera controller when a collider whose root object holds
 * targetCar enters it.
 */
using UnityEngine;

public class FinishCameraChecker : MonoBehaviour
{
    public CarDragRace targetCar;
    public DragRaceCameraController dragRaceCameraController;

    void OnTriggerEnter(Collider collider)
    {
        var car = collider.transform.root.GetComponent<CarDragRace>();
        if(car != null && car==targetCar)
            dragRaceCameraController.reportFinishCamera(transform.position);
    }

}
