/*
 * Loads the police cars named in carsToLoad in a sleeping state and hands them out in turn. Awake
 * registers this object as a dependency so others can resolve it. Start loads an extra instance of
 * the first name as the bust officer. It then loads every listed car, names it officer_ plus its
 * index, and registers it with the car holder.
 */
using UnityEngine;
using System.Collections.Generic;
using dependency;

public class PreloaderPoliceCars : MonoBehaviour
{
    public List<string> carsToLoad;
    private List<CarDragRace> _cars = new List<CarDragRace>();
    CarDragRace _bust_officier;
    int firstFree;
 
    public List<CarDragRace> cars
    {
        get
        {
            return _cars;
        }
    }
    
    public CarDragRace bust_officier
    {
        get
        {
            return _bust_officier;
        }
    }
    /// <summary>
    /// Hands out cars round-robin: with three cars, calls return indices 0, 1, 2, then 0 again.
    /// </summary>
    public CarDragRace GetUnused()
    {
        if (firstFree >= _cars.Count) firstFree = 0;
        return _cars[firstFree++];
    }

	void Awake ()
	{
	    this.RegisterDependency<PreloaderPoliceCars>();
	}

    void OnDestroy()
    {
        this.UnregisterDependency<PreloaderPoliceCars>();
    }

    void DisableUseless(CarDragRace car)
    {
        var fake = car.GetComponent<FakeCarPhysic>();
        if (fake) fake.enabled = false;
    }

	void Start ()
	{
        if (carsToLoad.Count > 0)
            _bust_officier = Race.LoadCar(carsToLoad[0], true);
        if (_bust_officier)
        {
            _bust_officier.SleepCar(true);
            _bust_officier.driverName = "bust_officier";
            DisableUseless(_bust_officier);
        }

	    var index = 0;
	    foreach (var name in carsToLoad)
	    {
            var car = Race.LoadCar(name, true);
            if (!car)
                continue;
            DisableUseless(car);
            car.SleepCar(true);
	        // index counts only cars that loaded, so the names stay consecutive.
	        car.driverName = "officer_" + index;
	        ++index;
            CarDragRace.holder.Register(car, car.driverName);
	        _cars.Add(car);
	    }
    }
}
