/*
 * Starts a wheel's particle set on each wheel transform through a new FxContainer, and returns the
 * containers so the caller can stop them later.
 */
using UnityEngine;
using System.Collections.Generic;

public class WheelsFx : MonoBehaviour
{
	
	public FxSet fL;
	public FxSet fR;
	public FxSet rL;
	public FxSet rR;
	
	public List<FxContainer> Activate(CarDragRace car)
	{
		var result = new List<FxContainer>();
		Activate(result, car.wheelFL, fL);
		Activate(result, car.wheelFR, fR);
		Activate(result, car.wheelRL, rL);
		Activate(result, car.wheelRR, rR);
		return result;
	}
	
	public List<FxContainer> ActivateFront(CarDragRace car)
	{
		var result = new List<FxContainer>();
		Activate(result, car.wheelFL, fL);
		Activate(result, car.wheelFR, fR);
		return result;
	}
	
	public List<FxContainer> ActivateRear(CarDragRace car)
	{
		var result = new List<FxContainer>();
		Activate(result, car.wheelRL, rL);
		Activate(result, car.wheelRR, rR);
		return result;
	}
	
	private void Activate(List<FxContainer> containers, Transform node, FxSet fx)
	{
		// A wheel with no set assigned is skipped, so the list can hold fewer containers than
		// wheels.
		if(!fx) return;

		var fxContainer = new FxContainer(node);
		fxContainer.Start(fx);
		containers.Add(fxContainer);
	}
}
