/*
 * Turns off a car's collision cache while the car is inside this trigger and turns it back on when
 * the car leaves. Only colliders on the "Cars" and "CarNoTrafficCollision" layers are handled.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionCacheOffTrigger : MonoBehaviour
{
	List<int> carsLayer = new List<int>();
	
	void Start()
	{
		carsLayer.Add(LayerMask.NameToLayer("Cars"));
		carsLayer.Add(LayerMask.NameToLayer("CarNoTrafficCollision"));
	}
	
	void OnTriggerEnter(Collider trigger)
	{
		if(!carsLayer.Contains(trigger.gameObject.layer))return;
		CarDragRace carCont = trigger.gameObject.GetComponent<CarDragRace>();
		carCont.CollisionCacheState = false;
	}

	void OnTriggerExit(Collider trigger)
	{
		if(!carsLayer.Contains(trigger.gameObject.layer))return;
		CarDragRace carCont = trigger.gameObject.GetComponent<CarDragRace>();
		carCont.CollisionCacheState = true;
	}
}
