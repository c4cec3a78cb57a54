using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cars the game knows: each car's static data (name, class, prices, how it is unlocked,
/// ratings), and the gas, thumbnails and driver names that sit beside it. The car table is read
/// from Resources/InfoCarData when none is set on the component.
/// </summary>
public class InfoCarData : MonoBehaviour
{
	/// <summary>
	/// Chapter classes run from 11; CLASS_E to CLASS_U bound them for loops. All is "any class",
	/// Last is "no class".
	/// </summary>
	public enum CarClass
	{
		All = 0,
		D = 1,
		Chapter1 = 11,
		CLASS_E = Chapter1,
		Chapter2,
		Chapter3,
		Chapter4,
		Chapter5,
		Chapter6,
		CLASS_U,
		Last
	}

	public enum CarModification
	{
		Street,
		Race
	}

	/// <summary>
	/// How a car comes to the player: bought, unlocked by blueprint parts, or only won in multiplayer.
	/// </summary>
	public enum UnlockFlag
	{
		CommonUnlock,
		UsingBlueprints,
		InMultiplayerOnly
	}

	[Serializable]
	public class Raiting
	{
		public float stockRaiting;
		public float maxRaiting;
	}

	[Serializable]
	public class CarInfo
	{
		public string id;
		public string fullName;
		public string title;
		public CarClass carClass = CarClass.Chapter1;
		public CarModification carMod;
		public UnlockFlag unlockFlag;
		public double priceCommon;
		public double _pricePremiumInternal;
		public int blueprintCount;
		public Raiting defaultRaiting = new Raiting();
		public Raiting raceRaiting = new Raiting();

		public double pricePremium
		{
			get { return _pricePremiumInternal; }
		}
	}

	/// <summary>
	/// The shape of the car table in Resources/InfoCarData.
	/// </summary>
	[Serializable]
	private class CarTable
	{
		public List<CarInfo> carInfo = new List<CarInfo>();
	}

	private static readonly Dictionary<CarClass, string> classNames = new Dictionary<CarClass, string>
	{
		{ CarClass.Chapter1, "C" },
		{ CarClass.Chapter2, "B" },
		{ CarClass.Chapter3, "A" },
		{ CarClass.Chapter4, "M" },
		{ CarClass.Chapter5, "S" },
		{ CarClass.Chapter6, "E" },
	};

	public static InfoCarData instance;

	public List<CarInfo> carInfo = new List<CarInfo>();
	public GasData gasData;
	public CarThumbnails carThumbnails;
	public DriverNames driverNames;

	public Dictionary<string, CarInfo> carInfoDict { get; private set; }

	private void Awake()
	{
		instance = this;
		if (carInfo.Count == 0)
		{
			carInfo = JsonUtility.FromJson<CarTable>(Resources.Load<TextAsset>("InfoCarData").text).carInfo;
		}
		if (gasData == null)
		{
			gasData = GetComponent<GasData>();
		}
		if (carThumbnails == null)
		{
			carThumbnails = GetComponent<CarThumbnails>();
		}
		if (driverNames == null)
		{
			driverNames = GetComponent<DriverNames>();
		}
		RebuildCache();
	}

	public void RebuildCache()
	{
		carInfoDict = new Dictionary<string, CarInfo>();
		foreach (CarInfo info in carInfo)
		{
			carInfoDict[info.id] = info;
		}
	}

	/// <summary>
	/// Null for a car the table does not hold.
	/// </summary>
	public CarInfo CarInfoByName(string name)
	{
		CarInfo info;
		return name != null && carInfoDict.TryGetValue(name, out info) ? info : null;
	}

	/// <summary>
	/// Last for a car the table does not hold.
	/// </summary>
	public static CarClass CarClassByName(string name)
	{
		CarInfo info = instance.CarInfoByName(name);
		return info != null ? info.carClass : CarClass.Last;
	}

	public static CarClass CurrentCarClass()
	{
		return CarClassByName(Settings.Instance.profile.CurrentCar);
	}

	/// <summary>
	/// The class letter shown on cards and labels, e.g. "C" for Chapter1; other classes by name.
	/// </summary>
	public static string CarClassToClassName(CarClass carClass)
	{
		string name;
		return classNames.TryGetValue(carClass, out name) ? name : carClass.ToString();
	}

	/// <summary>
	/// A car the player cannot buy now: one only won in multiplayer, one whose blueprints have not
	/// unlocked it yet, or one the table does not hold.
	/// </summary>
	public static bool IsLocked(string carId)
	{
		CarInfo info = instance.CarInfoByName(carId);
		return info == null || info.unlockFlag == UnlockFlag.InMultiplayerOnly ||
			(info.unlockFlag == UnlockFlag.UsingBlueprints && CarBlueprints.IsGotchaOnlyCarLocked(carId));
	}

	/// <summary>
	/// Puts the thumbnail of the car's first street preset into the texture once it is ready.
	/// </summary>
	public static void LoadCarTextureAsync(string carId, UITexture texture)
	{
		CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName(carId, true);
		CarVisualPreset preset = settings != null ? settings.Presets.Find(p => !p.RaceOnly) : null;
		if (preset == null)
		{
			Debug.LogError("No street preset for " + carId);
			return;
		}
		instance.carThumbnails.GetThumbnailForCar(carId, preset.Id, tex => texture.mainTexture = tex);
	}
}
