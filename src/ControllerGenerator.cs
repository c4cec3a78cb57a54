/*
 * Clones each prefab controller in toGenerate for every car resolved from names, marking the
 * clones as generated and naming them after the driver. The list-returning Generate builds a fresh
 * list, the ref overload appends, and GenerateFor skips a missing car.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControllerGenerator : MonoBehaviour, IControllersHolder
{
    public List<CarController> toGenerate;
    public List<string> names;
    
    public List<CarController> Generate(Transform parent)
    {
        var receiver = new List<CarController>();
        Generate(ref receiver, parent);
        return receiver;
    }

    public void GenerateFor(CarDragRace car, ref List<CarController> receiver, Transform parent)
    {
        if (!car) return;
        // Для каждого зарегистрированного производим инстанцирование
        foreach (var cc in toGenerate)
        {
            // Instantiates the whole prefab object and takes its first CarController; the parent
            // is set only when one is given.
            var i = GameObject.Instantiate(cc.gameObject).GetComponent<CarController>();
            i.carName = car.driverName;
            i.IsGenerated = true;
            receiver.Add(i);
            if (parent)
                i.transform.parent = parent;
        }
    }

    public void Generate(ref List<CarController> receiver, Transform parent)
    {
        foreach (var name in names)
        {
            var car = CarDragRace.holder.Resolve(name);
            GenerateFor(car, ref receiver, parent);
        }
    }

    public List<CarController> Controllers()
    {
        return toGenerate;
    }
}
