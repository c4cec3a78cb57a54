/*
 * Turns on the garage's free camera view while this screen is enabled and off again when it is
 * disabled, if a GarageInitializer exists.
 */
using UnityEngine;

public class CarViewMenu : IScreen
{
    void OnEnable()
    {
        if (GarageInitializer.Instance)
        {
            GarageInitializer.Instance.freeView = true;
        }
    }

    void OnDisable()
    {
        if (GarageInitializer.Instance)
        {
            GarageInitializer.Instance.freeView = false;
        }
    }
}
