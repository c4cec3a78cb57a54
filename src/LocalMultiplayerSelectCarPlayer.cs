/*
 * Drives one player's half of the car selection: three cars are bound to list elements, a click
 * previews that car with its paint preset, and the select and again buttons confirm or reopen the
 * choice. SetCars must run before SelectCar or selected, since both index the stored list.
 * Confirming raises OnSelectCar(true), locks the car elements and swaps to the again button.
 * Cancelling reverses this and raises OnSelectCar(false), and disabling the object clears the
 * confirmed flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class LocalMultiplayerSelectCarPlayer : MonoBehaviour
{
	public enum State
	{
		None,
		Select,
		Cancel
	}
	
	[SerializeField] private CarTexture						car;
	[SerializeField, Space (10)] private CarListElement 	opponent1;
	[SerializeField] private CarListElement 				opponent2;
	[SerializeField] private CarListElement 				opponent3;
	private List<CarListElement> _opponents;
	private List<CarListElement> opponents 
	{
		get
		{
			if (_opponents == null)
			{
				_opponents = new List<CarListElement>{ opponent1, opponent2, opponent3 };
			}
			return _opponents;
		}
	}
	[SerializeField, Space (10)] private UIButton 		selectBtn;
	[SerializeField] private UIButton 					againBtn;
	
	/// <summary>
	/// Starts at 0, so until a car is clicked, selected refers to the first car, and a first click
	/// on that car already counts as the same car.
	/// </summary>
	private int 						selectedIndex;
	private List<CarList.CarData> 		_carDataList;
	public CarList.CarData 				selected { get { return _carDataList[selectedIndex]; } }
	// состояние выбран ли игроком автомобиль.
	public bool 						isCarSelected { get; private set; }
	// возвращает название модели.
	public string 						modelName { get; set; }
	public event Action<bool> 			OnSelectCar;
	public event Action 				OnSameCarClick;
	public Texture 						MainTexture { get { return car.GetTexture(); } }
	public UIButton						currentActiveButton { get; private set; }

	void Start()
	{
		selectBtn.AddOnClick(() => onClickApply());
		againBtn.AddOnClick(() => onClickCancel());
		
		for (int i = 0; i < opponents.Count; i++)
		{
			var op = opponents[i];
			int index = i;
			op.OnClickAction += () => Opponent_OnClickAction(index);
		}
	}

	private void Opponent_OnClickAction (int index)
	{
		// The same-car event fires before SelectCar reloads the car, and only when the clicked
		// index equals the current one.
		if (selectedIndex == index && OnSameCarClick != null)
		{
			OnSameCarClick();
		}
		SelectCar(index);
	}
	
	// устанавливает автомобили для выбора, при этом выбор машины сбрасывается.
	public void SetCars(List<CarList.CarData> carDataList)
	{
		isCarSelected = false;
		
		// Exactly three cars are required to match the three fixed elements, and any other count
		// throws before anything is bound.
		if (carDataList.Count != 3)
		{
			throw new Exception("car list count != 3. count = " + carDataList.Count);
		}
		
		_carDataList = carDataList;
		
		for (int i = 0; i < opponents.Count; i++)
		{
			opponents[i].BindCar(carDataList[i]);
		}
		Repaint(State.Select);
	}

	// выбирает переданный индекс автомобиля.
	public void SelectCar(int index)
	{
		selectedIndex = index;
		var car = _carDataList[index];

		// устанавливаем модель. 
		this.car.SetCarNameByID(car.name);
		// выставляем скин.
		this.car.LoadTexture(car.name, car.presetId);
		// подгружаем название модели.
		modelName = InfoCarData.instance.CarInfoByName(car.name).fullName;
		// отмечаем выбранный тоггл.
		var toggle = opponents[index].toggle;
		if (toggle)
		{
			toggle.value = true;
		}
	}
	
	private void onClickApply()
	{
		isCarSelected = true;
		Repaint(State.Cancel);
		if (OnSelectCar != null)
		{
			OnSelectCar(isCarSelected);
		}
	}
	// выбрать заного авто.
	private void onClickCancel()
	{
		isCarSelected = false;
		Repaint(State.Select);
		if (OnSelectCar != null)
		{
			OnSelectCar(isCarSelected);
		}
	}
	
	public void HideButtons()
	{
		Repaint(State.None);
	}
	
	/// <summary>
	/// перерабатывает состояния кнопок, так же использует активность соседих кнопок.
	/// </summary>
	/// <param name="state">State.</param>
	private void Repaint(State state)
	{
		selectBtn.gameObject.SetActive(state == State.Select);
		againBtn.gameObject.SetActive(state == State.Cancel);
		
		// In State.None both buttons are hidden, but currentActiveButton still points at
		// selectBtn. The car elements accept input only in State.Select, so a player who has
		// confirmed cannot change cars until pressing again.
		currentActiveButton = (state == State.Cancel) ? againBtn : selectBtn;
		
		// переключаем состояние кнопок 
		ScreenController.ScreenInput.SetInput(opponent1.gameObject, state == State.Select);
		ScreenController.ScreenInput.SetInput(opponent2.gameObject, state == State.Select);
		ScreenController.ScreenInput.SetInput(opponent3.gameObject, state == State.Select);
	}
	
	void OnDisable ()
	{
		isCarSelected = false;
	}
}
