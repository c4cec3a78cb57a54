/*
 * At start, applies the inspector-set settings to the named drag-race car and refreshes its shift
 * zones.
 */
using UnityEngine;
using CarX;

public class CarDescContainer : MonoBehaviour {
	public string carName;
	public CarDesc carSettings = new CarDesc();
	
	void Start () {
		CarDragRace car =  CarDragRace.holder.Resolve(carName);
		car.carX.SetCarDesc( carSettings, true );
		car.rpmInterpolator.UpdateShiftZones();
	}
}
