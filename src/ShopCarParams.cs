using UnityEngine;

/// <summary>
/// A car's figures on one side of the shop: the stock rating of its street version, or of its race
/// version when race is set, and its class.
/// </summary>
public class ShopCarParams : MonoBehaviour
{
	public bool race;
	public CarRaitingLabel rating;
	public CarClassLabel carClass;

	public void SetCar(string carName)
	{
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(carName);
		rating.rating = race ? info.raceRaiting.stockRaiting : info.defaultRaiting.stockRaiting;
		carClass.carClass = info.carClass;
	}
}
