/*
 * Watches the sibling CarDragRace's carX.isEngineWorks flag. It logs the first value at Start and
 * writes an error-level log each time the value changes.
 */
using UnityEngine;

public class EngineWorks : MonoBehaviour
{
    CarDragRace car;
    bool state;

    void Start()
    {
        car = gameObject.GetComponent<CarDragRace>();
        if(car)
        {
            state = car.carX.isEngineWorks;
            Debug.Log("Initial state = " + state.ToString());
        }
    }


    void Update()
    {
        if (state != car.carX.isEngineWorks)
        {
            state = car.carX.isEngineWorks;
            Debug.LogError("State changed state = " + state.ToString());
        }
    }
}
