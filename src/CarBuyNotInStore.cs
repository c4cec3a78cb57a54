/*
 * Lets the player buy the shown car outside the store, either as a street version for common
 * currency or as a race version for premium currency, and keeps the buy buttons in step with what
 * the player owns. Repaint sets the car id and fills the picture and prices, and it must run
 * before a button is pressed, since AddCar reads CarID. A successful purchase adds or upgrades the
 * car in Settings, repaints the buttons and raises onBuyCar. A failed spend opens the bank screen
 * with that price.
 */
using System;
using UnityEngine;

public class CarBuyNotInStore : MonoBehaviour
{
	#region Fields
	/// <summary>
	/// When true, the street and race versions are sold separately, each with its own button and
	/// owned marker. When false, both buttons hide together once the car is owned.
	/// </summary>
	[SerializeField]
	private Boolean needBuyBothCarType;
	[SerializeField]
	private ScreenController.Transition2Bank transition;
	[SerializeField]
	private CarTexture carTexture;
	[Space(10)]
	[SerializeField]
	private UILabel cashTxt;
	[SerializeField]
	private UILabel goldTxt;
	[Space(10)]
	[SerializeField]
	private UIButton cashBtn;
	[SerializeField]
	private UIButton goldBtn;
	[Space(10)]
	[SerializeField]
	private GameObject haveStreetCarGO;
	[SerializeField]
	private GameObject haveRaceCarGO;
	#endregion

	public event Action<string> onBuyCar;

	public String CarID { get; private set; }

	private Boolean HasCar
	{
		get { return Settings.Instance.HasCar (CarID); }
	}
	public Boolean HasRaceCar
	{
		// Checks HasCar first so GetMyCar is only asked about a car the profile holds.
		get { return HasCar && Settings.Instance.GetMyCar (CarID).Upgrades.RaceMod; }
	}

	private void Awake ()
	{
		cashBtn.AddOnClick (cashBtn_onclick);
		goldBtn.AddOnClick (goldBtn_onclick);
	}

	private void goldBtn_onclick ()
	{
		AddCar (true);
	}
	
	private void cashBtn_onclick ()
	{
		AddCar (false);
	}

	/// <summary>
	/// isRaceMod picks the price and the preset: false charges only priceCommon, true only
	/// pricePremium. For example, a car priced 5000 common and 20 premium costs (5000, 0) from the
	/// cash button and (0, 20) from the gold button.
	/// </summary>
	private void AddCar (Boolean isRaceMod)
	{
        InfoCarData.CarInfo car = InfoCarData.instance.CarInfoByName(CarID);
        Money price = !isRaceMod ? new Money(car.priceCommon, 0) : new Money(0, car.pricePremium);
		if (price.SpendIt (Money.SpendType.ChampionshipDayCar))
		{
			var presetId = 0;
			var visualSetting = CarVisualSettings.LoadSettingsByCarName(CarID, true);
            // Takes the first preset whose RaceOnly flag matches the bought version, and its Id is
            // stored with the car.
            presetId = visualSetting.Presets.Find(p => p.RaceOnly == isRaceMod).Id;

			// Buying the race version of an owned street car upgrades that car in place instead of
			// adding a second entry.
			if (isRaceMod && HasCar)
			{
				Settings.Instance.UpgradeCarToRace(CarID, presetId);
				// The upgrade branch saves explicitly and then repaints the buttons.
				Settings.Instance.SaveProfile();
				RepaintButtons ();
			}
			else
			{
				Settings.Instance.AddCar (CarID, presetId, UpgradeData2.UpgradeGrade.Nothing, isRaceMod);
				RepaintButtons ();
			}
			if (onBuyCar != null) onBuyCar (CarID);
		}
		else
		{
			ScreenController.instance.ShowBank (transition, price);
		}
	}

	private void ShowButtons (Boolean show)
	{
		cashBtn.gameObject.SetActive (show);
		goldBtn.gameObject.SetActive (show);
	}
	#region API
	public void Repaint (String carId)
	{
		// The texture and car info are refilled only when the id changes, while buttons and prices
		// repaint on every call. The picture always shows the race modification.
		if (CarID != carId)
		{
			CarID = carId;
            carTexture.FillAllCarInfoById(CarID, InfoCarData.CarModification.Race);
		}
		RepaintButtons();

        InfoCarData.CarInfo car = InfoCarData.instance.CarInfoByName(CarID);
        cashTxt.text = Money.ToStringCommon(car.priceCommon);
        goldTxt.text = Money.ToStringPremium(car.pricePremium);
	}

	private void RepaintButtons ()
	{
		if (needBuyBothCarType)
		{
			var hasCar = HasCar;
			var hasRaceCar = HasRaceCar;
			// Owning the car without its race mod means only the street version is owned, and this
			// drives the street-owned marker.
			var haveStreetCar = hasCar && !hasRaceCar;

			cashBtn.gameObject.SetActive (!hasCar);
			if (haveStreetCarGO != null) haveStreetCarGO.SetActive (haveStreetCar);

			goldBtn.gameObject.SetActive (!hasRaceCar);
			if (haveRaceCarGO != null) haveRaceCarGO.SetActive (HasRaceCar);
		}
		else
		{
			ShowButtons(!HasCar);
		}
	}
	#endregion
}
