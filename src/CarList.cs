using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list of cars, one CarListElement each, centred on the current car. Clicking an
/// element makes its car current and raises onClick; the car centred after a scroll becomes
/// current and runs selectedCarDelegates.
/// </summary>
public class CarList : MonoBehaviour
{
	/// <summary>
	/// A car in a list: its model, the index of the preset it is shown with, the preset chosen for
	/// its race version, and, for the fixed cars of local multiplayer, their upgrades and rating.
	/// </summary>
	public class CarData
	{
		public string name;
		public int presetIdx;
		public int racePresetId;
		public float forcedRating;
		public List<LocalMultiplayerCarSettings.UpgradeInfo> categories = new List<LocalMultiplayerCarSettings.UpgradeInfo>();

		public CarData(string name)
		{
			this.name = name;
		}

		public CarData(string name, int presetId) : this(name)
		{
			this.presetId = presetId;
		}

		public CarData(LocalMultiplayerCarSettings.CarInfo car) : this(car.carName)
		{
			categories = car.categories;
			forcedRating = car.ratingRuntime;
		}

		public CarData(CarData src) : this(src.name)
		{
			presetIdx = src.presetIdx;
			racePresetId = src.racePresetId;
			forcedRating = src.forcedRating;
			categories = src.categories;
		}

		public InfoCarData.CarInfo info
		{
			get { return InfoCarData.instance.CarInfoByName(name); }
		}

		public CarVisualSettings paintData
		{
			get { return CarVisualSettings.LoadSettingsByCarName(name); }
		}

		/// <summary>
		/// The id of the preset at presetIdx; setting an id the car lacks selects its first preset.
		/// </summary>
		public int presetId
		{
			get { return paintData.Presets[presetIdx].Id; }
			set { presetIdx = Mathf.Max(0, paintData.Presets.FindIndex(p => p.Id == value)); }
		}
	}

	/// <summary>
	/// Two entries are the same car when they name the same model.
	/// </summary>
	public class CarDataComparer : IEqualityComparer<CarData>
	{
		public bool Equals(CarData a, CarData b)
		{
			return a.name == b.name;
		}

		public int GetHashCode(CarData car)
		{
			return car.name.GetHashCode();
		}
	}

	public CarListElement elementPrefab;
	public UIGrid grid;
	public UICenterOnChild centerOnChild;

	public event Action onClick;
	[NonSerialized]
	public List<EventDelegate> selectedCarDelegates = new List<EventDelegate>();
	/// <summary>
	/// Set when the list was left for the shop, so coming back keeps its place.
	/// </summary>
	[NonSerialized]
	public bool clickedOnShop;

	private List<CarData> _cars = new List<CarData>();
	private readonly List<CarListElement> _elements = new List<CarListElement>();
	private int _current = -1;

	private void Awake()
	{
		if (centerOnChild != null)
		{
			centerOnChild.onFinished += OnCentered;
		}
	}

	/// <summary>
	/// Setting the cars rebuilds the elements; the current car stays current when it is still in
	/// the list, else the first car is.
	/// </summary>
	public List<CarData> cars
	{
		get { return _cars; }
		set
		{
			string currentName = currentCar != null ? currentCar.name : null;
			_cars = value;
			foreach (CarListElement element in _elements)
			{
				Destroy(element.gameObject);
			}
			_elements.Clear();
			for (int i = 0; i < _cars.Count && elementPrefab != null; i++)
			{
				CarListElement element = ((GameObject)Instantiate(elementPrefab.gameObject, grid.transform)).GetComponent<CarListElement>();
				int index = i;
				element.BindCar(_cars[i]);
				element.OnClickAction += () => OnElementClick(index);
				_elements.Add(element);
			}
			if (grid != null)
			{
				grid.Reposition();
			}
			int found = _cars.FindIndex(c => c.name == currentName);
			Select(found >= 0 ? found : (_cars.Count > 0 ? 0 : -1));
		}
	}

	public CarData currentCar
	{
		get { return _current >= 0 && _current < _cars.Count ? _cars[_current] : null; }
	}

	public void SelectCar(string name)
	{
		int index = _cars.FindIndex(c => c.name == name);
		if (index >= 0)
		{
			Select(index);
		}
	}

	/// <summary>
	/// Shows the current car with the preset at this index.
	/// </summary>
	public void SetPaintIdx(int idx)
	{
		if (currentCar == null)
		{
			return;
		}
		currentCar.presetIdx = idx;
		if (_current < _elements.Count)
		{
			_elements[_current].BindCar(currentCar);
		}
	}

	private void Select(int index)
	{
		_current = index;
		if (index >= 0 && index < _elements.Count && centerOnChild != null)
		{
			centerOnChild.CenterOn(_elements[index].transform);
		}
		EventDelegate.Execute(selectedCarDelegates);
	}

	private void OnElementClick(int index)
	{
		Select(index);
		if (onClick != null)
		{
			onClick();
		}
	}

	private void OnCentered()
	{
		int index = _elements.FindIndex(e => e.gameObject == centerOnChild.centeredObject);
		if (index >= 0 && index != _current)
		{
			Select(index);
		}
	}
}
