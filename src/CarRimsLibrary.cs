using System;
using UnityEngine;

/// <summary>
/// The custom rims on sale: each rim's id, price, kind and icon, read from Resources/CarRimsLibrary;
/// Load gives a rim's geometry from Resources/Rims.
/// </summary>
public class CarRimsLibrary : ScriptableObject
{
	[Serializable]
	public class CarRimItem
	{
		public string rimId;
		public int priceCommon;
		public int pricePremium;
		public bool isBBS;
		public bool isExclusive;
		public bool isSelectable;

		[NonSerialized]
		private Texture _icon;

		public Money price
		{
			get { return new Money(priceCommon, pricePremium); }
		}

		public Texture icon
		{
			get
			{
				if (_icon == null)
				{
					_icon = ResourcesLoader.Load<Texture>("Rims/Icons/" + rimId);
				}
				return _icon;
			}
		}
	}

	private static CarRimsLibrary _instance;

	public CarRimItem[] rims = new CarRimItem[0];

	public static CarRimsLibrary instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Resources.Load<CarRimsLibrary>("CarRimsLibrary");
			}
			return _instance;
		}
	}

	/// <summary>
	/// The rim's geometry, the race version for a physics car; null when there is none.
	/// </summary>
	public CarRimsData Load(string rimId, bool isRace)
	{
		CarRimsAsset asset = ResourcesLoader.Load<CarRimsAsset>((isRace ? "Rims/Race/" : "Rims/Garage/") + rimId);
		return asset != null ? asset.rimsData : null;
	}
}
