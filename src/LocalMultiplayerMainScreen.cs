/*
 * Lobby screen for local multiplayer, where the players pick a car class, a number of wins and AI
 * opponents before moving to car selection. The class filter starts on the highest class among the
 * profile's cars. Choosing a class above that shows a shop panel with that class's three cars
 * instead of the race controls. The race button stores the choices in a SplitCarsTexturesHolder
 * and pushes LocalMultiplayerSelectCarScreen, and any existing holder is destroyed whenever this
 * screen is pushed, popped or reactivated.
 */
using System.Collections.Generic;

using UnityEngine;

public class LocalMultiplayerMainScreen : IScreen
{
	[SerializeField] private SplitCars	    	splitCars;
	[SerializeField, Space (10)] private ToggleSelector winSelector;
	[SerializeField] private ToggleSelector 		opponentSelector;
	[SerializeField] private ToggleSelector			classesFilter;
	public List<ShopMenu.CarClassToggle> 			carClasses = new List<ShopMenu.CarClassToggle>();
	/// <summary>
	/// Caches the left-player list from LocalMultiplayerCarFactory per class, so a class's random
	/// paints are chosen only once while the screen lives.
	/// </summary>
	private Dictionary<InfoCarData.CarClass, List<CarList.CarData>> carDict = new Dictionary<InfoCarData.CarClass, List<CarList.CarData>>();

	[SerializeField, Space(10)] GameObject  shopGO = null;
	[SerializeField] CarListElement 		car1;
	[SerializeField] CarListElement 		car2;
	[SerializeField] CarListElement 		car3;
	List<CarListElement> _cars;
	private List<CarListElement> cars
	{
		get
		{
			if (_cars == null)
			{
				_cars = new List<CarListElement>{ car1, car2, car3 };
			}
				
			return _cars;
		}
	}
	[SerializeField, Space(10)] UIButton 		raceBtn;
	
	/// <summary>
	/// Highest class among the profile's cars, found through the enum ordering and recomputed on
	/// every read; Chapter1 when no car ranks higher.
	/// </summary>
	private InfoCarData.CarClass maxClass
	{
		get
		{
			var max = InfoCarData.CarClass.Chapter1;
			
			foreach (var item in Settings.Instance.profile.Cars)
			{
				var carClass = InfoCarData.CarClassByName(item.Model);
				
				if (carClass > max)
				{
					max = carClass;
				}
			}
			return max;
		}
	}
	
	private bool inited;
	
	void Start()
	{
		splitCars.Init(false);
		raceBtn.AddOnClick(onRaceClick);
		classesFilter.AddListener(OnFilter);
		// заполняем классы авто.
		InitClassFilter();
		
		for (int i = 0; i < cars.Count; i++)
		{
			// Copying i gives each click handler its own index instead of the shared loop
			// variable.
			var idx = i;
			cars[i].OnClickAction += () => OnCarClick(idx);
		}
		
		inited = true;
	}
	
	/// <summary>
	/// запускаем гонку, передавая выбранные данные.
	/// </summary>
	private void onRaceClick()
	{
		var carClass = carClasses.Find(a => a.toggle.value);
		// если не выбран класс, то выходим.
		if (carClass == null)
		{
			return;
		}
		// передаём выбранные данные гонке.
		var splitCarsTexturesHolder = SplitCarsTexturesHolder.GetInstance();
		splitCarsTexturesHolder.carClass = carClass.carClass;
		// Selector index 0 means one win, so a selected value of 2 stores 3.
		splitCarsTexturesHolder.wins = winSelector.selected + 1;
		splitCarsTexturesHolder.aiOpponents = opponentSelector.selected;
		splitCarsTexturesHolder.winsLeft = 0;
		splitCarsTexturesHolder.winsRight = 0;
		
		ScreenController.instance.PushScreen<LocalMultiplayerSelectCarScreen>(true, true);
	}
	
	private void OnCarClick(int index)
	{
		var car = cars[index];
		ShopMenu.CarToSelect = car.carInfo.id;
		ShopMenu.PopScreenOnBuy = true;

		ScreenController.instance.PushScreen<ShopMenu>(true, true);
	}
	
	/// <summary>
	/// Инициализирует классы в фильтре. Если классы уже инициализированы, то заново заполняет.
	/// </summary>
	private void InitClassFilter()
	{
		// заполняем текущими классами и отмечаем последним открытый класс.
		classesFilter.selected = carClasses.FindIndex(a => a.carClass == maxClass);
		OnFilter();
	}
	
	public void OnFilter()
	{
		// если есть активный класс.
		var carClass = carClasses.Find(a => a.toggle.value);
		if (carClass == null)
		{
			return;
		}
		LoadCarsByCategory(carClass.carClass);
	}
	
	// загружаем авто в соответствии с фильтром.
	private void LoadCarsByCategory(InfoCarData.CarClass carClass)
	{
		// Classes above the highest owned one show the shop and hide the race button and both
		// selectors; for other classes nothing is bound.
		bool showShop = carClass > maxClass;
		shopGO.SetActive(showShop);
		raceBtn.gameObject.SetActive(!showShop);
		opponentSelector.gameObject.SetActive(!showShop);
		winSelector.gameObject.SetActive(!showShop);
		
		if (showShop)
		{
			if (!carDict.ContainsKey(carClass))
			{
				var res = LocalMultiplayerCarFactory.GetCarsByCategory(carClass, splitCars);
				carDict.Add(carClass, res._1);
			}

			for (int i = 0; i < cars.Count; i++)
			{
				// Binding by index relies on the factory's three cars lining up with the three
				// list elements.
				cars[i].BindCar(carDict[carClass][i]);
			}
		}
	}
	
	public override void Activate()
	{
		base.Activate();
		
		// Activate before Start has run skips this step. Afterwards the filter is reapplied, so
		// maxClass and the shop panel reflect the profile's current cars.
		if (inited)
		{
			if (SplitCarsTexturesHolder.Instance)
			{
				SplitCarsTexturesHolder.Instance.Destroy();
			}
			OnFilter();
		}
	}
	
	public override void OnPush()
	{
		base.OnPush();
		if (SplitCarsTexturesHolder.Instance)
		{
			SplitCarsTexturesHolder.Instance.Destroy();
		}
	}
	
	public override void OnPop()
	{
		base.OnPop();
		if (SplitCarsTexturesHolder.Instance)
		{
			SplitCarsTexturesHolder.Instance.Destroy();
		}
	}
}
