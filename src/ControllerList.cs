/*
 * Holds a car's controllers without duplicates; GetController returns the first one of type T, or
 * null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControllerList : MonoBehaviour
{
    public List<CarController> controllers = new List<CarController>();

    public T GetController<T>() where T : class
    {
        // as T yields null for entries that don't match, so Find picks the first one that does.
        return controllers.Find(a => null != (a as T)) as T;
    }

    public void Add(CarController ctrl)
    {
        if (!controllers.Contains(ctrl))
        {
            controllers.Add(ctrl);
        }
    }

    public void Remove(CarController ctrl)
    {
        if (controllers.Contains(ctrl))
        {
            controllers.Remove(ctrl);
        }
    }
}
