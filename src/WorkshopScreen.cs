/*
 * Runs a workshop upgrade screen as a state machine. Handlers and the enable coroutine set
 * currentState, and the next Update does that state's one-time UI setup and moves to a follow-up
 * state. Cards stacked in workShopSlots fill a progress slider. When it is full, the up button
 * spends the cards, stores a WorkshopInfo with DoneTime on the profile and starts the
 * WorkshopProgress timer. While the timer runs, Tick refreshes the countdown, fill and gold skip
 * price each frame. The complete button grants the next-grade card and clears the saved job, whose
 * presence decides on enable whether to resume the timer or show empty slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class WorkshopScreen : IScreen
{
	public enum State
	{
		Idle = 0,
		UpdateSlider = 1,
		EmptySlots = 2,
		NotEmptySlots = 3,
		Up = 4,
		SetTimer = 5,
		Tick = 6,
		CompleteTimer = 7,
	}

	/// <summary>
	/// Seconds of remaining time bought per gold unit; see GetGoldForBoostUpgrade.
	/// </summary>
	public const int GOLD_TIME = 300;

	public const int GOLD = 1;

	[SerializeField]
	private ToggleSelector filterCarClass;

	[SerializeField]
	public WorkShopPartSelector partSelector;

	[SerializeField]
	public WorkShopSlots workShopSlots;

	[SerializeField]
	[Header("Label")]
	private UILabel upLabel;

	[SerializeField]
	private UILabel donateLabel;

	[SerializeField]
	private UILabel timeGoldLabel;

	[SerializeField]
	private UILabel timerTxtLabel;

	[Header("Sprite")]
	[SerializeField]
	private UISprite progressSprite;

	[SerializeField]
	private UISprite barAddSprite;

	[SerializeField]
	private UISprite fxCounterSprite;

	[SerializeField]
	[Header("Slider")]
	private UISlider progressSlider;

	[SerializeField]
	[Header("Button")]
	public UIButton menuUpButton;

	[SerializeField]
	public UIButton timeGoldButton;

	[SerializeField]
	public UIButton completeBtn;

	[SerializeField]
	private GameObject internetNeeded;

	[Header("Toggle")]
	public List<ShopMenu.CarClassToggle> carClasses = new List<ShopMenu.CarClassToggle>();

	private State _currentState;

	private TimerEventsContainer.TimerAction _timerAction;

	/// <summary>
	/// Gold cost to finish the timer now; SetTick refreshes it and sets it to zero on completion.
	/// </summary>
	private ObscuredInt _currentPrice;

	/// <summary>
	/// True when the info desk back button is disabled for joystick; Update then treats
	/// JoystickButton1 as a screen reset.
	/// </summary>
	private bool _enableBackButton;

	public InfoCarData.CarClass carClassCurrent
	{
		get
		{
			return InfoCarData.CurrentCarClass();
		}
	}

	public bool existSave
	{
		get
		{
			return workShop != null;
		}
	}

	public NetworkModel.WorkshopInfo workShop
	{
		get
		{
			return Settings.Instance.profile.ProgressEvents.Workshop;
		}
		set
		{
			Settings.Instance.profile.ProgressEvents.Workshop = value;
		}
	}

	public State currentState
	{
		get
		{
			return _currentState;
		}
		// Every assignment raises onStateChanged, including the short-lived states Update passes
		// through.
		private set
		{
			_currentState = value;
			if (this.onStateChanged != null)
			{
				this.onStateChanged(_currentState);
			}
		}
	}

	private CarInfoDesk carInfoDesk
	{
		get
		{
			return CarInfoDesk.Instance;
		}
	}

	public event Action<State> onStateChanged;

	public event Action OnCompleteClick;

	private void Awake()
	{
		// Any change to the card stack re-runs ChangeState so the UI follows the card count.
		workShopSlots.onUpgradeListChanged += ChangeState;
		workShopSlots.carClass = InfoCarData.CurrentCarClass();
		menuUpButton.AddOnClick(new EventDelegate(onUpBtnClick));
		timeGoldButton.AddOnClick(new EventDelegate(onTimerGoldBtnClick));
		completeBtn.AddOnClick(new EventDelegate(onCompleteBtnClick));
		progressSprite.fillAmount = 0f;
		progressSlider.value = 0f;
		_timerAction = TimerEventsContainer.Get(TimerEvents.WorkshopProgress);
	}

	private void Start()
	{
		// The first Update computes the slider from whatever cards are present.
		currentState = State.UpdateSlider;
		using (List<ShopMenu.CarClassToggle>.Enumerator enumerator = carClasses.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ShopMenu.CarClassToggle carClass = enumerator.Current;
				// carClass is declared inside the loop, so each handler keeps its own toggle.
				carClass.toggle.onChange.Add(new EventDelegate(delegate
				{
					onToggleChange(carClass);
				}));
			}
		}
	}

	public Money GetCurrentCost()
	{
		return new Money(0.0, (int)_currentPrice);
	}

	private void onCompleteBtnClick()
	{
		InfoCarData.CarClass carClass = (InfoCarData.CarClass)workShop.CarClass;
		UpgradeData2.UpgradeCategory upgradeCategory = (UpgradeData2.UpgradeCategory)workShop.UpgradingElement.Category;
		// The reward is one grade above the element being upgraded, e.g. grade 2 yields a grade 3
		// card.
		UpgradeData2.UpgradeGrade upgradeGrade = (UpgradeData2.UpgradeGrade)(workShop.UpgradingElement.Grade + 1);
		Settings.Instance.AddUpgradeCard(carClass, upgradeCategory, upgradeGrade);
		// Clearing the job before saving removes it from the profile; the OnDisable/OnEnable pair
		// resets the slots and restarts WaitForFrame, which then sees no save.
		workShop = null;
		Settings.Instance.SaveProfile();
		OnDisable();
		OnEnable();
		partSelector.Repaint();
		EventsServer.onUpgradePartImproved(carClass, upgradeCategory, upgradeGrade);
		if (this.OnCompleteClick != null)
		{
			this.OnCompleteClick();
		}
	}

	private void onToggleChange(ShopMenu.CarClassToggle carClassToggle)
	{
		// onChange also fires when a toggle turns off; only the newly selected class is handled.
		if (carClassToggle.toggle.value)
		{
			workShopSlots.carClass = carClassToggle.carClass;
			// While a job is saved, switching class leaves the timer UI alone.
			if (!existSave)
			{
				OnDisable();
				workShopSlots.Repaint();
				currentState = State.EmptySlots;
			}
			partSelector.Repaint();
			partSelector.ResetSelector();
		}
	}

	private void onTimerGoldBtnClick()
	{
		Money currentCost = GetCurrentCost();
		// If the gold cannot be spent the bank opens with this cost; otherwise the timer restarts
		// with zero duration.
		if (!currentCost.SpendIt(Money.SpendType.WorkShop))
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.WorkshopTimerGold, currentCost);
		}
		else
		{
			InitWorkShopTimer(0L);
		}
	}

	private void onUpBtnClick()
	{
		// Every card in the stack is spent, the bottom base card included.
		using (Stack<NetworkModel.UpgradeCard>.Enumerator enumerator = workShopSlots.stackCards.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				NetworkModel.UpgradeCard current = enumerator.Current;
				Settings.Instance.SpendUpgradeCard(workShopSlots.carClass, (UpgradeData2.UpgradeCategory)current.Category, (UpgradeData2.UpgradeGrade)current.Grade);
			}
		}
		workShop = new NetworkModel.WorkshopInfo();
		workShop.UpgradingElement = workShopSlots.workShopElement.UpgradingElement;
		workShop.CarClass = (int)workShopSlots.carClass;
		long timeForUpgrade = UpgradeData2.GetTimeForUpgrade(workShopSlots.carClass, (UpgradeData2.UpgradeGrade)workShop.UpgradingElement.Grade);
		InitWorkShopTimer(timeForUpgrade);
	}

	private void InitWorkShopTimer(long duration)
	{
		// DoneTime is an absolute time, global time plus duration, stored with the saved profile.
		workShop.DoneTime = Notifications.GetGlobalTime() + duration;
		_timerAction.Start(duration);
		Settings.Instance.SaveProfile();
		currentState = State.SetTimer;
	}

	private void ChangeState()
	{
		if (workShopSlots.stackCards.Count == 0)
		{
			currentState = State.EmptySlots;
		}
		else
		{
			currentState = State.NotEmptySlots;
		}
	}

	private void UpdateSlider()
	{
		if (workShopSlots.stackCards.Count == 0)
		{
			progressSlider.value = 0f;
			fxCounterSprite.gameObject.SetActive(false);
			return;
		}
		// The bottom card is the base and the others feed it: with 3 cards the top two add their
		// values and the third supplies the needed value; the counter effect shows only when at
		// least one feed card exists.
		int cardsBeforeBase = workShopSlots.stackCards.Count - 1;
		int needUpgradeValue = 0;
		int addedValue = 0;
		fxCounterSprite.gameObject.SetActive(cardsBeforeBase > 0);
		using (Stack<NetworkModel.UpgradeCard>.Enumerator enumerator = workShopSlots.stackCards.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				NetworkModel.UpgradeCard current = enumerator.Current;
				// Stack enumeration runs from top to bottom, so the last card reached is the
				// bottom one; cardsBeforeBase counts down to zero on it.
				if (cardsBeforeBase-- == 0)
				{
					needUpgradeValue = UpgradeData2.NeedForUpgradeValue((UpgradeData2.UpgradeGrade)current.Grade);
				}
				else
				{
					addedValue += UpgradeData2.AddForUsingUpgradeValue((UpgradeData2.UpgradeGrade)current.Grade);
				}
			}
		}
		// Guards the division below; the slider keeps its old value.
		if (needUpgradeValue == 0)
		{
			Debug.LogError("needUpgradeValue is 0!");
			return;
		}
		// E.g. added 30 of 40 needed gives 0.75; 50 of 40 clamps to 1.
		progressSlider.value = Mathf.Clamp01((float)addedValue / (float)needUpgradeValue);
		if (progressSlider.value == 1f)
		{
			// Calling Update here applies SetUp in the same frame instead of waiting one.
			currentState = State.Up;
			Update();
		}
	}

	private void Update()
	{
		switch (currentState)
		{
		case State.UpdateSlider:
			UpdateSlider();
			currentState = State.Idle;
			break;
		case State.EmptySlots:
			SetEmptySlots();
			currentState = State.UpdateSlider;
			break;
		case State.NotEmptySlots:
			SetNotEmptySlots();
			currentState = State.UpdateSlider;
			break;
		case State.Up:
			SetUp();
			currentState = State.Idle;
			break;
		case State.SetTimer:
			SetTimer();
			currentState = State.Tick;
			break;
		case State.Tick:
			// Tick repeats every frame while a job is saved and stops to Idle once it is gone.
			if (existSave)
			{
				SetTick();
			}
			else
			{
				currentState = State.Idle;
			}
			break;
		case State.CompleteTimer:
			SetCompleteTimer();
			currentState = State.Idle;
			break;
		}
		// Resets the screen from the joystick only while the desk back button is disabled.
		if (Joystick.GetKeyUp(KeyCode.JoystickButton1) && _enableBackButton)
		{
			OnDisable();
			OnEnable();
			partSelector.Repaint();
		}
	}

	private void SetCompleteTimer()
	{
		upLabel.gameObject.SetActive(false);
		donateLabel.gameObject.SetActive(false);
		menuUpButton.gameObject.SetActive(false);
		timeGoldButton.gameObject.SetActive(false);
		progressSprite.gameObject.SetActive(true);
		completeBtn.gameObject.SetActive(true);
		barAddSprite.gameObject.SetActive(false);
		progressSlider.gameObject.SetActive(false);
		workShopSlots.ShowMiddleSlot(false);
		if ((bool)internetNeeded)
		{
			internetNeeded.SetActive(false);
		}
		partSelector.Enable = false;
		EnableTopInfoDeskBackButtonForJoystick(true);
	}

	private void SetTick()
	{
		if (_timerAction != null)
		{
			if (_timerAction.completed)
			{
				timerTxtLabel.text = "00:00:00";
				progressSprite.fillAmount = 1f;
				// Next frame swaps to the complete button.
				currentState = State.CompleteTimer;
				_currentPrice = 0;
			}
			else
			{
				float secondsLeft = _timerAction.value;
				if (_timerAction.value <= 0f)
				{
					// With no local time left and not yet completed, the online value is shown,
					// the timer is asked to Check, and the internet notice appears.
					secondsLeft = _timerAction.onlineValue;
					_timerAction.Check();
					if ((bool)internetNeeded)
					{
						internetNeeded.SetActive(true);
					}
				}
				else
				{
					_timerAction.PreemptiveCheck();
					if ((bool)internetNeeded)
					{
						internetNeeded.SetActive(false);
					}
				}
				TimeSpan timeSpan = TimeSpan.FromSeconds(secondsLeft);
				// Only the hour part of the TimeSpan is shown, so 90061 seconds displays 01:01:01.
				timerTxtLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
				long timeForUpgrade = UpgradeData2.GetTimeForUpgrade((InfoCarData.CarClass)workShop.CarClass, (UpgradeData2.UpgradeGrade)workShop.UpgradingElement.Grade);
				// Fill is the elapsed fraction: 900 seconds left of 3600 gives 0.75.
				progressSprite.fillAmount = 1f - (float)(timeSpan.TotalSeconds / (double)timeForUpgrade);
				_currentPrice = GetGoldForBoostUpgrade(timeSpan.TotalSeconds);
				timeGoldLabel.text = _currentPrice.ToString();
			}
		}
		EnableTopInfoDeskBackButtonForJoystick(true);
	}

	private void SetTimer()
	{
		upLabel.gameObject.SetActive(false);
		donateLabel.gameObject.SetActive(false);
		menuUpButton.gameObject.SetActive(false);
		timeGoldButton.gameObject.SetActive(true);
		progressSprite.gameObject.SetActive(true);
		completeBtn.gameObject.SetActive(false);
		barAddSprite.gameObject.SetActive(false);
		progressSlider.gameObject.SetActive(false);
		workShopSlots.ShowMiddleSlot(false);
		if ((bool)workShopSlots)
		{
			workShopSlots.fixedForTimer = true;
			workShopSlots.Repaint();
		}
		partSelector.Enable = false;
		// Car class filtering is blocked while a timer runs.
		ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, false);
		if ((bool)internetNeeded)
		{
			internetNeeded.SetActive(true);
		}
		EnableTopInfoDeskBackButtonForJoystick(true);
	}

	private void SetUp()
	{
		upLabel.gameObject.SetActive(false);
		donateLabel.gameObject.SetActive(false);
		menuUpButton.gameObject.SetActive(true);
		timeGoldButton.gameObject.SetActive(false);
		progressSprite.gameObject.SetActive(false);
		completeBtn.gameObject.SetActive(false);
		barAddSprite.gameObject.SetActive(true);
		progressSlider.gameObject.SetActive(true);
		fxCounterSprite.gameObject.SetActive(false);
		partSelector.Enable = false;
		ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, false);
		workShopSlots.ShowMiddleSlot(true);
		EnableTopInfoDeskBackButtonForJoystick(false);
	}

	private void SetNotEmptySlots()
	{
		upLabel.gameObject.SetActive(false);
		donateLabel.gameObject.SetActive(true);
		menuUpButton.gameObject.SetActive(false);
		timeGoldButton.gameObject.SetActive(false);
		progressSprite.gameObject.SetActive(false);
		completeBtn.gameObject.SetActive(false);
		barAddSprite.gameObject.SetActive(false);
		progressSlider.gameObject.SetActive(true);
		partSelector.Enable = true;
		ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, true);
		workShopSlots.ShowMiddleSlot(true);
		EnableTopInfoDeskBackButtonForJoystick(false);
	}

	private void SetEmptySlots()
	{
		upLabel.gameObject.SetActive(true);
		donateLabel.gameObject.SetActive(false);
		menuUpButton.gameObject.SetActive(false);
		timeGoldButton.gameObject.SetActive(false);
		progressSprite.gameObject.SetActive(false);
		completeBtn.gameObject.SetActive(false);
		barAddSprite.gameObject.SetActive(false);
		progressSlider.gameObject.SetActive(true);
		partSelector.Enable = true;
		ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, true);
		workShopSlots.ShowMiddleSlot(true);
		workShopSlots.fixedForTimer = false;
		workShopSlots.Repaint();
		EnableTopInfoDeskBackButtonForJoystick(true);
	}

	private void OnDestroy()
	{
		if ((bool)workShopSlots)
		{
			workShopSlots.onUpgradeListChanged -= ChangeState;
		}
		if ((bool)menuUpButton)
		{
			menuUpButton.RemoveOnClick(new EventDelegate(onUpBtnClick));
		}
	}

	private void OnEnable()
	{
		// Stops an earlier WaitForFrame so repeated enables pick a state only once.
		StopAllCoroutines();
		StartCoroutine(WaitForFrame());
	}

	private void EnableTopInfoDeskBackButtonForJoystick(bool state)
	{
		if (InputWrapper.isJoystickConnected && (bool)carInfoDesk)
		{
			ScreenInputSupport.SetInput(carInfoDesk.backButton, state);
			// The flag is the inverse of the desk button state, so Update's back handling runs
			// only when the desk button is off.
			_enableBackButton = !state;
		}
	}

	private IEnumerator WaitForFrame()
	{
		yield return null;
		InfoCarData.CarClass carClassForCurrentChapter = carClassCurrent;
		if (existSave)
		{
			// Coming from UpgradeScreen, the saved job's class is shown instead of the current
			// one.
			if (ScreenController.instance.previous is UpgradeScreen)
			{
				carClassForCurrentChapter = (InfoCarData.CarClass)workShop.CarClass;
			}
			SetCurrentCategory(carClassForCurrentChapter);
			workShopSlots.workShopElement = workShop;
			if (_timerAction == null)
			{
				_timerAction = TimerEventsContainer.Get(TimerEvents.WorkshopProgress);
			}
			currentState = State.SetTimer;
			yield break;
		}
		// Without a save, coming from UpgradeScreen takes the class from the career chapter.
		if (ScreenController.instance.previous is UpgradeScreen)
		{
			carClassForCurrentChapter = (InfoCarData.CarClass)(Career.currentChapter + 10);
		}
		SetCurrentCategory(carClassForCurrentChapter);
		currentState = State.EmptySlots;
	}

	private void SetCurrentCategory(InfoCarData.CarClass carClass)
	{
		// If no toggle matches, the slots still receive the class.
		ShopMenu.CarClassToggle carClassToggle = carClasses.Find((ShopMenu.CarClassToggle a) => a.carClass == carClass);
		if (carClassToggle != null)
		{
			carClassToggle.toggle.value = true;
		}
		workShopSlots.carClass = carClass;
	}

	public static int GetGoldForBoostUpgrade(double seconds)
	{
		// Whole 300-second blocks of remaining time, at least one: 1000 seconds gives 3 gold, 120
		// seconds gives 1.
		int num = (int)seconds / GOLD_TIME;
		if (num < 1)
		{
			num = 1;
		}
		return num * GOLD;
	}

	/// <summary>
	/// Also called directly by handlers as a reset; it zeroes the slider, clears the slots and
	/// re-enables the selector and filter input.
	/// </summary>
	private void OnDisable()
	{
		if ((bool)progressSlider)
		{
			progressSlider.value = 0f;
		}
		if ((bool)workShopSlots)
		{
			workShopSlots.ResetSlots();
		}
		if ((bool)partSelector)
		{
			partSelector.Enable = true;
		}
		if ((bool)filterCarClass)
		{
			ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, true);
		}
	}

	private void OnValidate()
	{
		// Editor check that each serialized reference is assigned.
		partSelector.MustBeNotNull(string.Empty);
		workShopSlots.MustBeNotNull(string.Empty);
		upLabel.MustBeNotNull(string.Empty);
		donateLabel.MustBeNotNull(string.Empty);
		progressSlider.MustBeNotNull(string.Empty);
		menuUpButton.MustBeNotNull(string.Empty);
		timeGoldButton.MustBeNotNull(string.Empty);
		timerTxtLabel.MustBeNotNull(string.Empty);
		progressSprite.MustBeNotNull(string.Empty);
		timeGoldLabel.MustBeNotNull(string.Empty);
		completeBtn.MustBeNotNull(string.Empty);
		barAddSprite.MustBeNotNull(string.Empty);
		fxCounterSprite.MustBeNotNull(string.Empty);
	}
}
