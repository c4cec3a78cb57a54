/*
 * Fills a car card with its thumbnail, name, class and rating, each looked up from InfoCarData by
 * car id. The name, class and rating steps are skipped when their widget is unassigned.
 * FillAllCarInfoById runs all four steps for one modification, and the race flag chooses both the
 * preset picture and whether the race or default stock rating is shown.
 */
using System;
using UnityEngine;

public class CarTexture : MonoBehaviour
{
	[SerializeField]
	private UITexture carTexture;
	[SerializeField]
	private UILabel carNameTxt;
	[SerializeField]
	private UILabel carTypeTxt;
    [SerializeField]
    private CarClassLabel carClass;
    [SerializeField]
    private CarRaitingLabel carRating;

    public void FillAllCarInfoById(String carID, InfoCarData.CarModification mod)
    {
        LoadTexture(carID, mod);
        SetCarNameByID(carID);
        SetCarClass(carID);
        SetCarRating(carID, mod == InfoCarData.CarModification.Race);
    }

    public void SetCarNameByID(String carID)
    {
        if (carNameTxt)
        {
            var car = InfoCarData.instance.CarInfoByName(carID);
            SetCarName(car.fullName);
        }
    }

    public void SetCarName(String carName)
    {
        if (carNameTxt)
        {
            carNameTxt.text = carName;
        }
    }

    public void SetCarClass(String carId)
    {
        if (carClass)
        {
            carClass.carClass = InfoCarData.CarClassByName(carId);
        }
    }

    public void SetCarRating(string carName, Boolean race)
    {
        if(carRating)
        {
            var inf = InfoCarData.instance.CarInfoByName(carName);
            carRating.rating = race ? inf.raceRaiting.stockRaiting : inf.defaultRaiting.stockRaiting;
        }
    }

	/// <summary>
	/// Resolves the modification to the first preset whose RaceOnly flag matches, then loads by
	/// that preset's id. A missing preset is logged and no texture is set.
	/// </summary>
	public void LoadTexture (string carID, InfoCarData.CarModification modification)
	{

		var visualSettings = CarVisualSettings.LoadSettingsByCarName(carID, true);
		if (visualSettings != null)
		{
            CarVisualPreset preset = visualSettings.Presets.Find(p => p.RaceOnly == (modification == InfoCarData.CarModification.Race));
            if(preset != null)
                LoadTexture(carID, preset.Id);
            else
                Debug.LogError(carID + " Preset is null! ");
		}       
	}

	/// <summary>
	/// The thumbnail arrives through a callback, so the texture may change after this method
	/// returns.
	/// </summary>
	public void LoadTexture (string carID, int presetID)
	{
		InfoCarData.instance.carThumbnails.GetThumbnailForCar (carID, presetID, (res) => {
			SetTexture (res);
		});
	}

	public void SetCarType (string type)
	{
		if (carTypeTxt)
		{
			carTypeTxt.text = type;
		}
	}

	public void SetTexture (Texture texture)
	{
		carTexture.mainTexture = texture;
	}

	public Texture GetTexture ()
	{
		return carTexture.mainTexture;
	}
}
