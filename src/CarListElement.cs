using System;
using UnityEngine;

/// <summary>
/// One car in a car list: its thumbnail, name, class and rating, and a toggle marking it chosen.
/// A click raises OnClickAction.
/// </summary>
public class CarListElement : MonoBehaviour
{
	public UIToggle toggle;
	public CarTexture carTexture;

	public event Action OnClickAction;

	public InfoCarData.CarInfo carInfo { get; private set; }

	private void Awake()
	{
		UIEventListener.Get(gameObject).onClick += go =>
		{
			if (OnClickAction != null)
			{
				OnClickAction();
			}
		};
	}

	public void BindCar(CarList.CarData car)
	{
		carInfo = car.info;
		if (carTexture != null)
		{
			carTexture.SetCarNameByID(car.name);
			carTexture.SetCarClass(car.name);
			carTexture.LoadTexture(car.name, car.presetId);
		}
	}
}
