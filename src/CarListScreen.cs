/*
 * Lets the player pick the current car from the cars in the profile and keeps the garage car
 * preview in step. Activate rebuilds the list from Settings.Instance.profile.Cars. Unless the
 * player is returning from the shop, it waits two frames, then selects the car chosen by
 * GetCarName and refreshes the preview. A click is applied at once on non-TV builds using the
 * controller scheme. Otherwise it goes through a half-second debounced coroutine that also raises
 * OnCarChanged. Applying a car writes it to the profile, then refreshes the preview on TV builds
 * or pops this screen elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CarListScreen : IScreen
{
    /// <summary>
    /// Class to preselect on the next activation, where Last and D both mean the profile's current
    /// car. OnPop resets it to Last, so a request applies to one visit only.
    /// </summary>
    public static InfoCarData.CarClass selectClassOnStart = InfoCarData.CarClass.Last;
    public CarList carList;

    CarShower carShower;
    public List<AudioClip> backToGarageSounds = new List<AudioClip>();
    /// <summary>
    /// Counter that WaitAndSelect uses so only the newest pending selection takes effect.
    /// </summary>
    int workerId = 0;

	
	event Action<CarList.CarData> carChanged;
	public event Action<CarList.CarData> OnCarChanged
	{
		add
		{
			carChanged += value;
		}
		remove
		{
			carChanged -= value;
		}
	}
	// Use this for initialization
	void Awake () 
	{
        carList.onClick += carList_onClick;
		if (Settings.TvVersion)
		{
			carList.selectedCarDelegates.Add(new EventDelegate(onSelectCar));
		}
	}

	void onSelectCar()
	{
		carList_onClick();
	}

	void carList_onClick()
	{
		if (Settings.TvVersion)
		{
			StartCoroutine(WaitAndSelect());
		}
		else
		{
			if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
			{
				OnCarChanged_impl();
			}
			else
			{
				StartCoroutine(WaitAndSelect());
			}
		}

	}

	IEnumerator WaitAndSelect()
	{
		// Each call bumps workerId, so an older coroutine sees a mismatch after its wait and does
		// nothing. For example, with clicks at 0.0 s and 0.3 s only the second applies, at 0.8 s.
		int currentId = ++workerId;
		yield return new WaitForSeconds(0.5f);

		if (currentId == workerId)
		{
			OnCarChanged_impl();
			if (carChanged != null)
			{
				carChanged(carList.currentCar);
			}
		}
	}

	public override void Activate()
	{
		base.Activate();
		List<CarList.CarData> allCars = new List<CarList.CarData>();
		
		foreach(var car in Settings.Instance.profile.Cars)
		{
			allCars.Add(new CarList.CarData(car.Model, car.PaintId));
		}

		carList.cars = allCars;
        // clickedOnShop is consumed here: when it is set, the current selection is kept, and the
        // flag is then cleared for the next activation.
        if (!carList.clickedOnShop)
        {
            StartCoroutine(WaitAndInitCar());
        }
        carList.clickedOnShop = false;
    }

    //wait a couple of frames so that pausing right after activation does not break the init
    IEnumerator WaitAndInitCar()
    {
        yield return null;
        yield return null;
        UICenterOnChild.immediate = true;
        carList.SelectCar(GetCarName());
        UpdateCarShower();
        yield return null;
        UICenterOnChild.immediate = false;
    }

    string GetCarName()
    {
        string result = string.Empty;

        // If no owned car has the requested class, result stays empty and that is what SelectCar
        // receives.
        if (selectClassOnStart == InfoCarData.CarClass.Last || selectClassOnStart == InfoCarData.CarClass.D)
        {
            result = Settings.Instance.profile.CurrentCar;
        }
        else
        {
            foreach (var car in Settings.Instance.profile.Cars)
            {
                if (InfoCarData.CarClassByName(car.Model) == selectClassOnStart)
                {
                    result = car.Model;
                    break;
                }
            }
        }
        return result;
    }

    public override void OnPop()
    {
        base.OnPop();
        selectClassOnStart = InfoCarData.CarClass.Last;
    }

    void OnCarChanged_impl()
    {
        if (carList.currentCar != null)
        {
			Settings.Instance.profile.CurrentCar = carList.currentCar.name;
			if (Settings.TvVersion)
			{
				UpdateCarShower();
			}
			else
			{
				ScreenController.instance.PopScreen(1);
			}
        }
    }

    void UpdateCarShower()
    {
        if (carShower == null)
        {
            carShower = CarShower.holder.Resolve();
        }

        var currentCar = carList.currentCar;

        if (carShower != null && currentCar != null)
        {
            var paintId = currentCar.presetId;
            carShower.SetCarName(currentCar.name, paintId);
            Settings.Instance.profile.CurrentCar = carList.currentCar.name;
        }
    }
}
