/*
 * Turns serialized car descriptions into profile Car objects for local multiplayer and caches them
 * in Settings.Instance.LocalMultiplayerCars. InitCars builds the list in the same order as the
 * input array through InitializeCar, which fills each upgrade category from Upgrades. With
 * forceRatings it always rebuilds, then starts a coroutine on Settings that recomputes each car's
 * rating in turn and writes it back to the matching CarInfo.
 */
using System.Collections;
using System.Collections.Generic;

using NetworkModel;

public static class LocalMultiplayerCarSettings
{
	[System.Serializable]
	public class CategoryInfo
	{
		public UpgradeData2.UpgradeGrade	grade;
		public int							count;
	}

	[System.Serializable]
	public class UpgradeInfo
	{
		public UpgradeData2.UpgradeCategory	cat				= UpgradeData2.UpgradeCategory.Drivetrain;
		public List<CategoryInfo>			upgrades		= new List<CategoryInfo>();
	}

	[System.Serializable]
	public class CarInfo
	{
		public string							   carName;
		public float							   rating;
		public float							   ratingRuntime;
		public List<UpgradeInfo>				   categories		= new List<UpgradeInfo>();
	}

	public static void InitCars(CarInfo[] cars, LevelData[] levels, bool forceRatings = false)
	{
		// An existing list is kept unless forceRatings asks for a rebuild; only a null list is
		// built without it.
		if (Settings.Instance.LocalMultiplayerCars != null && !forceRatings)
		{
			return;
		}

		Settings.Instance.LocalMultiplayerCars = new List<Car>();

		foreach (var c in cars)
		{
			var car = InitializeCar(c);
			Settings.Instance.LocalMultiplayerCars.Add(car);
		}

		if (forceRatings)
		{
			Settings.Instance.StartCoroutine(DoCheckRatings(cars));
		}
	}

	private static List<UpgradeCard> Upgrades(CarInfo car, UpgradeData2.UpgradeCategory cat)
	{
		var info = car.categories.Find(c => c.cat == cat);
		var inventory = new List<UpgradeCard>();

		// A category absent from the car yields an empty inventory rather than null.
		if (info == null)
		{
			return inventory;
		}

		// Each grade entry expands into count identical cards: an entry with count 3 yields three
		// UpgradeCard objects of that category and grade, while a count of 0 or less adds none.
		foreach (var u in info.upgrades)
		{
			for (int i = 0; i < u.count; i++)
			{
				inventory.Add(new UpgradeCard((int)cat, (int)u.grade));
			}
		}

		return inventory;
	}

	private static Car InitializeCar(CarInfo car)
	{
		// Every car is created with the configured rating and one DragTime, and RaceMod is
		// switched on before the categories are filled.
		var profileCar = new Car(car.carName, 1, new Upgrades(), new List<DragTime>() { new DragTime() }, car.rating);
		profileCar.Upgrades.RaceMod = true;

		profileCar.Upgrades.Engine      = Upgrades(car, UpgradeData2.UpgradeCategory.Engine);
		profileCar.Upgrades.Induction   = Upgrades(car, UpgradeData2.UpgradeCategory.Induction);
		profileCar.Upgrades.Drivetrain  = Upgrades(car, UpgradeData2.UpgradeCategory.Drivetrain);
		profileCar.Upgrades.Intake      = Upgrades(car, UpgradeData2.UpgradeCategory.Intake);
		profileCar.Upgrades.Tires       = Upgrades(car, UpgradeData2.UpgradeCategory.Tires);
		profileCar.Upgrades.Weight      = Upgrades(car, UpgradeData2.UpgradeCategory.Weight);
		profileCar.Upgrades.Nitro       = Upgrades(car, UpgradeData2.UpgradeCategory.Nitro);

		return profileCar;
	}

	private static IEnumerator DoCheckRatings(CarInfo[] cars)
	{
		var set = Settings.Instance;

		for (var i = 0; i < set.LocalMultiplayerCars.Count; i++)
		{
			var car = set.LocalMultiplayerCars[i];
			// Waiting on each nested coroutine rates the cars one after another, and index i pairs
			// each list entry with its CarInfo because InitCars added them in array order.
			yield return set.StartCoroutine(set.UpdateRatingRoutine(car, Settings.TimeType.Basic, -1, true, 0.02f));
			cars[i].ratingRuntime = (float)car.Rating;
		}
	}
}
