using System;
using System.Collections.Generic;
using System.Globalization;
using CarX;
using UnityEngine;

/// <summary>
/// Upgrade parts: categories and grades of the cards, the slots a car holds them in, their prices
/// and workshop figures, and how they change the CarX description. The figures come from the
/// tables under Resources/UpgradeData2.
/// </summary>
public static class UpgradeData2
{
	public enum UpgradeCategory
	{
		Engine,
		Induction,
		Drivetrain,
		Intake,
		Tires,
		Weight,
		Nitro,
		Max,
		Tuning = Nitro,
		Total = Max,
		MaxCategory = Max
	}

	/// <summary>
	/// Card grades from the weakest; Silver is the premium card. None is "no grade at all", below
	/// Nothing, the empty slot.
	/// </summary>
	public enum UpgradeGrade
	{
		None = -1,
		Nothing = 0,
		Common,
		Uncommon,
		Street,
		Race,
		Pro,
		Silver,
		Max,
		Count = Max
	}

	/// <summary>
	/// A row and column table of numbers read from a comma separated text: the first line names the
	/// columns, each other line starts with its row name.
	/// </summary>
	public class Table<T>
	{
		private readonly List<string> _columns = new List<string>();
		private readonly Dictionary<string, T[]> _rows = new Dictionary<string, T[]>();

		public Table(string text)
		{
			string[] lines = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			string[] header = lines[0].Split(',');
			for (int i = 1; i < header.Length; i++)
				_columns.Add(header[i].Trim());
			for (int l = 1; l < lines.Length; l++)
			{
				string[] cells = lines[l].Split(',');
				T[] values = new T[_columns.Count];
				for (int i = 0; i < values.Length && i + 1 < cells.Length; i++)
					values[i] = (T)Convert.ChangeType(cells[i + 1].Trim(), typeof(T), CultureInfo.InvariantCulture);
				_rows[cells[0].Trim()] = values;
			}
		}

		public T GetValue(string row, string column)
		{
			int index = _columns.IndexOf(column);
			if (index < 0 || !_rows.ContainsKey(row))
				throw new KeyNotFoundException(string.Format("No value {0}/{1}", row, column));
			return _rows[row][index];
		}

		public bool HasColumn(string column)
		{
			return _columns.Contains(column);
		}
	}

	/// <summary>
	/// The parts a car holds: maxRaceUpgrades slots a category, the last one only usable on a race
	/// car, each an UpgradeCard with grade Nothing when empty; plus the turbo and nitro systems.
	/// Serialized as a flat grade array, kept in step by OnBeforeSerialize / OnAfterDeserialize.
	/// </summary>
	[Serializable]
	public class UpgradeList
	{
		public const int maxRaceUpgrades = 6;

		public bool raceMod;
		public bool turboCharged;
		public bool nitroSystem;

		[SerializeField]
		private int[] _grades = new int[(int)UpgradeCategory.Max * maxRaceUpgrades];

		[NonSerialized]
		private List<NetworkModel.UpgradeCard>[] _values;

		private UpgradeList()
		{
			OnAfterDeserialize();
		}

		public UpgradeList(bool raceMod) : this()
		{
			this.raceMod = raceMod;
		}

		public UpgradeList(NetworkModel.Upgrades upgrades) : this()
		{
			Update(upgrades);
		}

		public int maxUpgradeCount
		{
			get { return raceMod ? maxRaceUpgrades : maxRaceUpgrades - 1; }
		}

		/// <summary>
		/// The live slot list of a category: changes to it change this list.
		/// </summary>
		public List<NetworkModel.UpgradeCard> values(UpgradeCategory category)
		{
			return _values[(int)category];
		}

		/// <summary>
		/// Takes the saved cards in slot order; slots the save lacks are left empty.
		/// </summary>
		public void Update(NetworkModel.Upgrades upgrades)
		{
			raceMod = upgrades.RaceMod;
			turboCharged = upgrades.TurboCharged;
			nitroSystem = upgrades.NitroSystem;
			for (UpgradeCategory category = UpgradeCategory.Engine; category < UpgradeCategory.Max; category++)
			{
				List<NetworkModel.UpgradeCard> saved = CardsOf(upgrades, category);
				for (int i = 0; i < maxRaceUpgrades; i++)
					SetUpgrade(category, saved != null && i < saved.Count ? (UpgradeGrade)saved[i].Grade : UpgradeGrade.Nothing, i);
			}
		}

		public NetworkModel.Upgrades ToNetworkModel()
		{
			NetworkModel.Upgrades result = new NetworkModel.Upgrades(Copy(UpgradeCategory.Engine), Copy(UpgradeCategory.Induction),
				Copy(UpgradeCategory.Drivetrain), Copy(UpgradeCategory.Intake), Copy(UpgradeCategory.Tires), Copy(UpgradeCategory.Weight),
				Copy(UpgradeCategory.Nitro));
			result.RaceMod = raceMod;
			result.TurboCharged = turboCharged;
			result.NitroSystem = nitroSystem;
			return result;
		}

		public void SetUpgrade(UpgradeCategory category, UpgradeGrade grade, int slot)
		{
			_values[(int)category][slot] = new NetworkModel.UpgradeCard((int)category, (int)grade);
		}

		/// <summary>
		/// Every slot at one grade, in new lists: a list handed out before keeps its cards.
		/// </summary>
		public void Fill(UpgradeGrade grade)
		{
			for (UpgradeCategory category = UpgradeCategory.Engine; category < UpgradeCategory.Max; category++)
			{
				_values[(int)category] = new List<NetworkModel.UpgradeCard>(_values[(int)category]);
				for (int i = 0; i < maxRaceUpgrades; i++)
					SetUpgrade(category, grade, i);
			}
		}

		public int Count(UpgradeCategory category, UpgradeGrade grade)
		{
			return values(category).FindAll(card => card.Grade == (int)grade).Count;
		}

		public int CountNot(UpgradeCategory category, UpgradeGrade grade)
		{
			return maxRaceUpgrades - Count(category, grade);
		}

		/// <summary>
		/// A new list of the same kind of car with every usable slot at Pro and both systems fitted.
		/// </summary>
		public UpgradeList MaxUpgrades()
		{
			UpgradeList result = new UpgradeList(raceMod);
			result.turboCharged = true;
			result.nitroSystem = true;
			for (UpgradeCategory category = UpgradeCategory.Engine; category < UpgradeCategory.Max; category++)
				for (int i = 0; i < maxUpgradeCount; i++)
					result.SetUpgrade(category, UpgradeGrade.Pro, i);
			return result;
		}

		public void OnBeforeSerialize()
		{
			for (int c = 0; c < _values.Length; c++)
				for (int i = 0; i < maxRaceUpgrades; i++)
					_grades[c * maxRaceUpgrades + i] = _values[c][i].Grade;
		}

		public void OnAfterDeserialize()
		{
			if (_grades == null || _grades.Length != (int)UpgradeCategory.Max * maxRaceUpgrades)
				_grades = new int[(int)UpgradeCategory.Max * maxRaceUpgrades];
			_values = new List<NetworkModel.UpgradeCard>[(int)UpgradeCategory.Max];
			for (int c = 0; c < _values.Length; c++)
			{
				_values[c] = new List<NetworkModel.UpgradeCard>();
				for (int i = 0; i < maxRaceUpgrades; i++)
					_values[c].Add(new NetworkModel.UpgradeCard(c, _grades[c * maxRaceUpgrades + i]));
			}
		}

		private List<NetworkModel.UpgradeCard> Copy(UpgradeCategory category)
		{
			return values(category).ConvertAll(card => new NetworkModel.UpgradeCard(card.Category, card.Grade));
		}

		private static List<NetworkModel.UpgradeCard> CardsOf(NetworkModel.Upgrades upgrades, UpgradeCategory category)
		{
			switch (category)
			{
				case UpgradeCategory.Engine: return upgrades.Engine;
				case UpgradeCategory.Induction: return upgrades.Induction;
				case UpgradeCategory.Drivetrain: return upgrades.Drivetrain;
				case UpgradeCategory.Intake: return upgrades.Intake;
				case UpgradeCategory.Tires: return upgrades.Tires;
				case UpgradeCategory.Weight: return upgrades.Weight;
				default: return upgrades.Nitro;
			}
		}
	}

	/// <summary>
	/// A car description with its upgrades applied, the stock one it came from, and the nitro:
	/// the torque curve used while it burns, how long a charge lasts and how many charges there are.
	/// </summary>
	public class Result
	{
		public CarDesc carDescr;
		public CarDesc stockCarDescr;
		public CarDesc.TorqueCurveSample[] nitroTorque;
		public float nitroDuration;
		public int nitroCount;
	}

	public static Table<float> boosterData { get; private set; }
	public static Table<int> rewardsData { get; private set; }
	public static Table<int> onlineLadder { get; private set; }
	private static Table<float> grades;
	private static Table<float> categories;
	private static Table<float> classes;

	public static bool dataIsLoaded
	{
		get { return boosterData != null; }
	}

	public static void ReloadTables()
	{
		grades = LoadTable<float>("Grades");
		categories = LoadTable<float>("Categories");
		classes = LoadTable<float>("Classes");
		rewardsData = LoadTable<int>("Rewards");
		onlineLadder = LoadTable<int>("OnlineLadder");
		boosterData = LoadTable<float>("Boosters");
	}

	public static void CheckLoaded()
	{
		if (!dataIsLoaded)
			ReloadTables();
	}

	private static Table<T> LoadTable<T>(string name)
	{
		TextAsset asset = Resources.Load<TextAsset>("UpgradeData2/" + name);
		return new Table<T>(asset.text);
	}

	private static float ClassValue(InfoCarData.CarClass carClass, string column)
	{
		CheckLoaded();
		string row = carClass.ToString();
		return classes.GetValue(classes.HasColumn(column) && IsChapter(carClass) ? row : InfoCarData.CarClass.Chapter1.ToString(), column);
	}

	private static bool IsChapter(InfoCarData.CarClass carClass)
	{
		return carClass >= InfoCarData.CarClass.Chapter1 && carClass <= InfoCarData.CarClass.Chapter6;
	}

	public static bool IsPremiumGrade(UpgradeGrade grade)
	{
		return grade == UpgradeGrade.Silver;
	}

	/// <summary>
	/// Whether the workshop can raise a card of this grade to the next one: Common up to Race.
	/// </summary>
	public static bool isUpgradable(UpgradeGrade grade)
	{
		return grade >= UpgradeGrade.Common && grade < UpgradeGrade.Pro;
	}

	public static UpgradeCategory RandomUpgradeCategory()
	{
		return (UpgradeCategory)UnityEngine.Random.Range((int)UpgradeCategory.Engine, (int)UpgradeCategory.Max);
	}

	/// <summary>
	/// Seconds the workshop takes to raise a card of this grade for a car of this class.
	/// </summary>
	public static long GetTimeForUpgrade(InfoCarData.CarClass carClass, UpgradeGrade grade)
	{
		CheckLoaded();
		return (long)(grades.GetValue(grade.ToString(), "Time") * ClassValue(carClass, "TimeFactor"));
	}

	/// <summary>
	/// Points a card of this grade needs from the cards spent on it to go up a grade.
	/// </summary>
	public static int NeedForUpgradeValue(UpgradeGrade grade)
	{
		CheckLoaded();
		return (int)grades.GetValue(grade.ToString(), "Need");
	}

	/// <summary>
	/// Points a card of this grade gives when spent on raising another.
	/// </summary>
	public static int AddForUsingUpgradeValue(UpgradeGrade grade)
	{
		CheckLoaded();
		return (int)grades.GetValue(grade.ToString(), "Add");
	}

	/// <summary>
	/// The install price of one part on the car: the grade's price scaled by the car's class, and
	/// by the race factor on a race car. withSystem adds the category's system when the owned car
	/// lacks it.
	/// </summary>
	public static Money GetPartPrice(UpgradeCategory category, UpgradeGrade grade, string carName, bool raceMod, bool withSystem = true)
	{
		CheckLoaded();
		InfoCarData.CarClass carClass = InfoCarData.CarClassByName(carName);
		float factor = ClassValue(carClass, "PriceFactor") * (raceMod ? ClassValue(carClass, "RaceFactor") : 1f);
		Money price = new Money(Mathf.Round(grades.GetValue(grade.ToString(), "Price") * factor), grades.GetValue(grade.ToString(), "PremiumPrice"));
		if (withSystem && NeedsSystem(category, carName))
			price += GetSystemPrice(category, carName, raceMod);
		return price;
	}

	private static bool NeedsSystem(UpgradeCategory category, string carName)
	{
		NetworkModel.Car car = Settings.Instance.GetMyCar(carName);
		if (car == null)
			return false;
		return (category == UpgradeCategory.Induction && !car.Upgrades.TurboCharged) || (category == UpgradeCategory.Nitro && !car.Upgrades.NitroSystem);
	}

	/// <summary>
	/// Price of the turbo (Induction) or nitro (Nitro) system; other categories have none.
	/// </summary>
	public static Money GetSystemPrice(UpgradeCategory category, string carName, bool raceMod)
	{
		CheckLoaded();
		InfoCarData.CarClass carClass = InfoCarData.CarClassByName(carName);
		float factor = ClassValue(carClass, "PriceFactor") * (raceMod ? ClassValue(carClass, "RaceFactor") : 1f);
		return new Money(Mathf.Round(categories.GetValue(category.ToString(), "SystemPrice") * factor), categories.GetValue(category.ToString(), "SystemPremiumPrice"));
	}

	/// <summary>
	/// What fitting the whole list costs: every part in it and the systems it has.
	/// </summary>
	public static Money GetPartsInstallPriceFull(UpgradeList list, string carName, bool raceMod)
	{
		Money price = new Money();
		for (UpgradeCategory category = UpgradeCategory.Engine; category < UpgradeCategory.Max; category++)
			foreach (NetworkModel.UpgradeCard card in list.values(category))
				if (card.Grade != (int)UpgradeGrade.Nothing)
					price += GetPartPrice(category, (UpgradeGrade)card.Grade, carName, raceMod, false);
		if (list.turboCharged)
			price += GetSystemPrice(UpgradeCategory.Induction, carName, raceMod);
		if (list.nitroSystem)
			price += GetSystemPrice(UpgradeCategory.Nitro, carName, raceMod);
		return price;
	}

	/// <summary>
	/// The best grade of card the player holds for the current car's class in this category that
	/// beats the weakest part fitted there; Nothing when there is none.
	/// </summary>
	public static UpgradeGrade GetAvailableUpgrade(UpgradeCategory category)
	{
		NetworkModel.Car car = Settings.Instance.currentCar;
		UpgradeList fitted = new UpgradeList(car.Upgrades);
		int worst = int.MaxValue;
		for (int i = 0; i < fitted.maxUpgradeCount; i++)
			worst = Mathf.Min(worst, fitted.values(category)[i].Grade);

		UpgradeGrade best = UpgradeGrade.Nothing;
		var freeCards = Settings.Instance.GetFreeUpgradeCardsByClass(InfoCarData.CarClassByName(car.Model).ToString())[category];
		for (UpgradeGrade grade = UpgradeGrade.Uncommon; grade < UpgradeGrade.Max; grade++)
			if (freeCards[grade] > 0 && (int)grade > worst)
				best = grade;
		foreach (var premium in Settings.Instance.premiumCards[category])
			if (premium.Value > 0 && (int)premium.Key > worst && premium.Key > best)
				best = premium.Key;
		return best;
	}

	/// <summary>
	/// The best of GetAvailableUpgrade over all categories; None when no category has one.
	/// </summary>
	public static UpgradeGrade GetMaxAvailableUpgrade()
	{
		UpgradeGrade best = UpgradeGrade.None;
		for (UpgradeCategory category = UpgradeCategory.Engine; category < UpgradeCategory.Max; category++)
		{
			UpgradeGrade grade = GetAvailableUpgrade(category);
			if (grade != UpgradeGrade.Nothing && grade > best)
				best = grade;
		}
		return best;
	}

	/// <summary>
	/// The grip shown to the player: the mean of the two axles' friction multipliers.
	/// </summary>
	public static float GripGUI(CarDesc descr)
	{
		return (descr.frontTyre.frictionMultiplier + descr.rearTyre.frictionMultiplier) * 0.5f;
	}

	/// <summary>
	/// Friction added by warm tyres: the car class's warm-up grip times the tyre warmth term,
	/// times scale.
	/// </summary>
	public static float GetAdditionGripByWheelTerm(string carName, float wheelTerm, float scale)
	{
		return ClassValue(InfoCarData.CarClassByName(carName), "WarmUpGrip") * wheelTerm * scale;
	}

	public static Result ApplyUpgrades(Car carX, UpgradeList upgrades, Opponents.Quota quota)
	{
		CarDesc desc;
		carX.GetCarDesc(out desc);
		return ApplyUpgrades(desc, upgrades, quota);
	}

	public static Result ApplyUpgrades(CarDesc stock, string carName, UpgradeList upgrades)
	{
		return ApplyUpgrades(stock, upgrades, null);
	}

	/// <summary>
	/// Each category's gain is the sum of its fitted parts' grade effects times the category's
	/// effect; an opponent's quota instead gives that share of a full Pro fit. Engine and Intake
	/// raise torque, Induction the turbo's boost (with the turbo system), Drivetrain shortens the
	/// gear change, Tires raise friction, Weight lowers the mass, and Nitro raises the nitro curve
	/// (with the nitro system).
	/// </summary>
	private static Result ApplyUpgrades(CarDesc stock, UpgradeList upgrades, Opponents.Quota quota)
	{
		CheckLoaded();
		if (upgrades == null)
			upgrades = new UpgradeList(false);
		Result result = new Result();
		result.stockCarDescr = new CarDesc();
		result.stockCarDescr.CopyFrom(stock);
		CarDesc desc = new CarDesc();
		desc.CopyFrom(stock);
		result.carDescr = desc;

		bool turbo = upgrades.turboCharged || (quota != null && quota.forcedTurbo);
		bool nitro = upgrades.nitroSystem || (quota != null && quota.forcedNitro);

		ScaleTorque(desc.engine, 1f + Gain(upgrades, quota, UpgradeCategory.Engine) + Gain(upgrades, quota, UpgradeCategory.Intake));
		if (turbo)
		{
			desc.engine.turboCharged = true;
			desc.engine.turboPressure += categories.GetValue("Induction", "SystemEffect") + Gain(upgrades, quota, UpgradeCategory.Induction);
		}
		desc.gearBox.gearShiftingDelay *= Mathf.Max(0.1f, 1f - Gain(upgrades, quota, UpgradeCategory.Drivetrain));
		float grip = 1f + Gain(upgrades, quota, UpgradeCategory.Tires);
		desc.frontTyre.frictionMultiplier *= grip;
		desc.rearTyre.frictionMultiplier *= grip;
		desc.weight.mass *= Mathf.Max(0.5f, 1f - Gain(upgrades, quota, UpgradeCategory.Weight));

		float nitroFactor = nitro ? 1f + categories.GetValue("Nitro", "SystemEffect") + Gain(upgrades, quota, UpgradeCategory.Nitro) : 1f;
		if (desc.engine.torqueCurveSamples != null)
			result.nitroTorque = Array.ConvertAll(desc.engine.torqueCurveSamples, s => new CarDesc.TorqueCurveSample { rpm = s.rpm, torque = s.torque * nitroFactor });
		result.nitroDuration = nitro ? categories.GetValue("Nitro", "Duration") : 0f;
		result.nitroCount = nitro ? (int)categories.GetValue("Nitro", "Count") : 0;
		return result;
	}

	private static float Gain(UpgradeList upgrades, Opponents.Quota quota, UpgradeCategory category)
	{
		float perPart = categories.GetValue(category.ToString(), "Effect");
		if (quota != null)
			return quota.overallValue * upgrades.maxUpgradeCount * grades.GetValue(UpgradeGrade.Pro.ToString(), "Effect") * perPart;
		float sum = 0f;
		List<NetworkModel.UpgradeCard> slots = upgrades.values(category);
		for (int i = 0; i < upgrades.maxUpgradeCount; i++)
			if (slots[i].Grade > (int)UpgradeGrade.Nothing)
				sum += grades.GetValue(((UpgradeGrade)slots[i].Grade).ToString(), "Effect");
		return sum * perPart;
	}

	private static void ScaleTorque(CarDesc.Engine engine, float factor)
	{
		engine.maxTorque *= factor;
		if (engine.torqueCurveSamples != null)
			foreach (CarDesc.TorqueCurveSample sample in engine.torqueCurveSamples)
				sample.torque *= factor;
	}
}
