/*
 * Drives the top info bar shared across screens: the current car's rating and class, the gas
 * count, the fame level with an animated slider, the double drop timer, championship status, and
 * which back, bank and options buttons show. Update polls Settings, Fame, gas and championship
 * state every frame, and it runs UpdateInfo only when the current car object changes.
 * UpdateBackBtnGroup recomputes button visibility from the screen stack. It runs on enable, on
 * each car change, when bankButtonEnable is set, through the onScreenStackChanged delegate added
 * in Start and removed in OnDestroy, and on the frame after forceUpdateButtons is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CarInfoDesk : MonoBehaviour
{

	#region constants
	private static CarInfoDesk _instance = null;

	#endregion

	#region GUI fields
	[Header("Raiting")] public UILabel raitingLabel;
	public UILabel raitingLabelEnd;
	public UIWidget ratingUpdateAnim;
	public UILabel fullName;
	public UIButton backButton;
	public UILabel backTxt;
	public UILabel backToGarageTxt;
	public UIButton optionsButton;
	[SerializeField]
	public UIButton bankButton;
	[SerializeField]
	public UIButton bankCommonButton;

	[Header("Gas")]
	[SerializeField]
	private UILabel gasCountTxt;
	[SerializeField]
	private UIButton gasButton;

	[Header("Fame")]
	public UILabel fameLabel;
	public UISlider fameSlider;

	/// <summary>
	/// Pairs a logo object with the car classes it stands for. UpdateInfo shows the logo only when
	/// the current car's class is in its list.
	/// </summary>
	[System.Serializable]
	public class CarClassLogo
	{
		public GameObject carClassLogo;
		public List<InfoCarData.CarClass> classes = new List<InfoCarData.CarClass>();
	}

	[Header("Double")]
	public GameObject doubleDropGroup;
	public UILabel doubleDropTimer_min;
	public UILabel doubleDropTimer_hour;

	private TimerEventsContainer.TimerAction ddrop;

	[Header("Cloud")]
	public GameObject hideOnCloudOperations;
	public GameObject showOnCloudOperations;
	private bool cloudState;

	[Header("Championship")]
	[SerializeField]
	private GameObject champRoot;
	[SerializeField]
	private UILabel notRatedTxt;
	[SerializeField]
	private UIButton champBtnRules;

	[SerializeField]
	private UILabel champVPTxt;
	[SerializeField]
	private ChampionshipPlaceIcon placeIcons;
	#endregion


	public List<CarClassLogo> classes = new List<CarClassLogo>();

	/// <summary>
	/// Kept as one EventDelegate object so that Start adds, and OnDestroy removes, the same
	/// instance from onScreenStackChanged.
	/// </summary>
	private EventDelegate dlgt;

	#region API

	[Header("Buttons")]
	public Boolean backButtonEnable = true;
	private Boolean _bankButtonEnable = true;
	/// <summary>
	/// Screen names compared with currentScreen, where a match hides the back button.
	/// screensWithoutBank works the same way for both bank buttons.
	/// </summary>
	[SerializeField]
	private List<String> screensWithoutBackButton = new List<String>();
	[SerializeField]
	private List<String> screensWithoutBank = new List<String>();

	public Boolean bankButtonEnable {
		get { return this._bankButtonEnable; }
		set { 
			this._bankButtonEnable = value;
			UpdateBackBtnGroup(); 
		}
	}

	private NetworkModel.Car carModel = null;

	/// <summary>
	/// Static so that the fame level and progress saved in OnDisable outlive this object and seed
	/// the label and slider in OnEnable.
	/// </summary>
	private static int lastFameLevel = 0;
	private static float lastFameValue = 0f;
	/// <summary>
	/// Set from outside to request one UpdateBackBtnGroup on the next Update, which then clears the
	/// flag.
	/// </summary>
	public static bool forceUpdateButtons = false;

	/// <summary>
	/// Starting at -1 makes the first SetRatingText and SetFameLevelText calls always write their
	/// labels; later calls write only changed values.
	/// </summary>
	private int _cachedRatingValueFirst = -1, _cachedRatingValueSecond = -1, _cachedFameLevel = -1;
	private Boolean showDoubleDrop = false;
	private Boolean ratingUpdating;

	public static CarInfoDesk Instance {
		get { return _instance; }
	}

	private ScreenController screenController
	{ get { return ScreenController.instance; } }

	/// <summary>
	/// True only while an underground or result screen is in the stack, it is a championship day
	/// and a tournament is current.
	/// </summary>
	private Boolean showChampionshipBar { get { var isChamp = screenController.ScreenInStack<UndergroundScreen>() || screenController.ScreenInStack<ResultScreen>();
		return isChamp && Championship.IsChampionshipDay() && Tournament.current != null; } }

	private void Awake ()
	{
		dlgt = new EventDelegate (UpdateBackBtnGroup);
		ddrop = TimerEventsContainer.Get (TimerEvents.DoubleDrop);
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			Debug.LogError ("Multiply instance of TopInfoDesk!", this);
		}
	}

	private void Start()
	{
		if(screenController != null)
		{
			screenController.onScreenStackChanged.Add (dlgt);
		}
	}

	private void OnDestroy ()
	{
		ddrop = TimerEventsContainer.Get (TimerEvents.DoubleDrop);
		if (_instance == null)
		{
			_instance = this;
		}

		if(screenController != null)
		{
			screenController.onScreenStackChanged.Remove (dlgt);
		}
	}

	/// <summary>
	/// Takes seconds, drops the leftover seconds, and splits the whole minutes into hours and a
	/// zero-padded minute value. For example, 3725 seconds gives 62 minutes, shown as hours 1 and
	/// minutes 02.
	/// </summary>
	private void SetEstimatedStr (UILabel hoursT, UILabel minsT, Int32 time)
	{
		time /= 60;
		var minutes = time % 60;
		var hours = time / 60;
		hoursT.text = hours.ToString ();
		minsT.text = minutes >= 10 ? minutes.ToString () : "0" + minutes.ToString ();
	}

	private void OnEnable ()
	{
        fameLabel.text = lastFameLevel.ToString();
		fameSlider.value = lastFameValue;

		// Runs one Update at once so the labels are current on the first shown frame.
		Update();
		UpdateBackBtnGroup ();
	}

	private void OnDisable()
	{
		if (!Settings.Exiting)
		{
			lastFameLevel = Fame.instance ? Fame.instance.level : 0;
			lastFameValue = Fame.instance ? Fame.instance.GetFameProgress() : 0;
		}
	}

	private void SetRatingText (int first, int second)
	{
		if (_cachedRatingValueFirst != first)
		{
			raitingLabel.text = first.ToString ();
			_cachedRatingValueFirst = first;
		}
		if (_cachedRatingValueSecond != second)
		{
			raitingLabelEnd.text = second.ToString ();
			_cachedRatingValueSecond = second;
		}
	}

	private void SetFameLevelText (int fameLevel)
	{
		if (_cachedFameLevel != fameLevel)
		{
			fameLabel.text = fameLevel.ToString ();
			_cachedFameLevel = fameLevel;
		}
	}

	private void Update()
	{
		if (forceUpdateButtons)
		{
			UpdateBackBtnGroup();
			forceUpdateButtons = false;
		}

		if (carModel != Settings.Instance.currentCar)
		{
			carModel = Settings.Instance.currentCar;
			UpdateInfo ();
		}

		if (carModel != null && raitingLabel != null)
		{
			// The rating is shown as its whole part and its first decimal digit, so 7.46 gives 7
			// and 4.
			int wholePart = Mathf.FloorToInt ((float)carModel.Rating);
            int tenthsDigit = Mathf.FloorToInt(((float)carModel.Rating - wholePart)*10);

			SetRatingText (wholePart, tenthsDigit);
		}

		//gas handling
		GasData gasData = InfoCarData.instance.gasData;

		int gasValue = gasData.GetAmountInt();

		gasCountTxt.text = String.Format ("{0}/{1}", gasValue, gasData.maxGasAmount);

		int curFameLevel = Fame.instance ? Fame.instance.level : 0;

		// On a level-up the slider first runs up to a bound. When it reaches 1 (or is at 0), the
		// shown level jumps to the live level and the slider restarts at 0, so the gain plays as
		// one fill before the label changes.
		if (curFameLevel > lastFameLevel) {
			if (fameSlider.value >= 1f || fameSlider.value <= 0f) {
				lastFameLevel = curFameLevel;
				fameSlider.value = 0;
			} else {
				fameSlider.value += Mathf.Sign (curFameLevel - lastFameLevel) * Time.deltaTime;
			}
		} else {

			float fameValue = Fame.instance ? Fame.instance.GetFameProgress() : 0;

			// With no level-up, the slider eases toward the real progress, closing a deltaTime
			// share of the gap each frame.
			fameSlider.value += (fameValue - fameSlider.value) * Time.deltaTime;
		}
		
		// The label shows lastFameLevel rather than the live level, so it lags until the fill
		// ends.
		SetFameLevelText (lastFameLevel);

		if (doubleDropGroup)
		{
			// The timer shows only when UpdateBackBtnGroup set showDoubleDrop and time remains.
			var seconds = (int) ddrop.value;
			if (showDoubleDrop && seconds > 0)
			{
				SetEstimatedStr (doubleDropTimer_hour, doubleDropTimer_min, seconds);
				doubleDropGroup.SetActive (true);
			}
			else
			{
				doubleDropGroup.SetActive (false);
			}
		}
		
		// Swaps the rating label for the updating animation only when the IsRatingUpdating flag
		// changes.
		if (Settings.Instance && Settings.Instance.IsRatingUpdating != ratingUpdating)
		{
			ratingUpdating = Settings.Instance.IsRatingUpdating;
			raitingLabel.gameObject.SetActive(!ratingUpdating);
			ratingUpdateAnim.gameObject.SetActive(ratingUpdating);
		}

		var newCloudState = false;
		if (newCloudState != cloudState)
		{
			cloudState = newCloudState;
			hideOnCloudOperations.SetActive (!newCloudState);
			showOnCloudOperations.SetActive (newCloudState);
		}

		if (champRoot)
		{
			champRoot.SetActive (showChampionshipBar);
			fameSlider.gameObject.SetActive (!showChampionshipBar);
			champBtnRules.isEnabled = !screenController.ScreenInStack<ChampionshipRulesScreen>();

			var status = Championship.Instance.Status;
			// With no status or a zero score, the not rated label shows. Any score above zero
			// shows the score text and the place icons instead.
			var playerPlace = status == null ? 0 : status.Score;
			champVPTxt.gameObject.SetActive(playerPlace > 0);
			placeIcons.gameObject.SetActive (playerPlace > 0);
			notRatedTxt.gameObject.SetActive (playerPlace==0);
			champVPTxt.text = playerPlace.ToString ();
			placeIcons.ShowChampionshipCurrentPlace ();
		}
	}



	private void UpdateInfo ()
	{
		if (InfoCarData.instance == null) return;
		var car = InfoCarData.instance.CarInfoByName (carModel.Model);
		if (fullName != null) fullName.text = car.fullName;

		foreach (var item in classes)
		{
			item.carClassLogo.SetActive (item.classes.Contains (car.carClass));
		}

		UpdateBackBtnGroup ();
	}

	public void UpdateBackBtnGroup ()
	{
		var currentScreen = screenController.currentScreen;

		var isInsideGarage = screenController.IsTop<GarageMenu> ();
		var isMapScreenTop = screenController.IsTop<MapScreen> ();
		var isResultScreen = screenController.IsTop<ResultScreen> ();

		// Counts as inside the underground when the map screen is active and neither the bank nor
		// the gas popup is on top; the back label then reads back to garage.
		var isInsideUnderground = screenController.ScreenIsActive<MapScreen> () && !screenController.IsTop<BankScreen> () && !screenController.IsTop<GasPopup>();
		// Double drop shows when either the garage or the map screen is on top.
		showDoubleDrop = isInsideGarage ? true : isMapScreenTop;

		var backButtonState = backButtonEnable;
		foreach (var sleepBtnState in screensWithoutBackButton)
		{
			// Each listed name that equals the current screen turns the back button off, and the
			// result screen always turns it off.
			backButtonState &= currentScreen != sleepBtnState;
		}
		backButtonState &= !isResultScreen;

		backButton.gameObject.SetActive (backButtonState);
		backButton.isEnabled = backButtonState;

		backTxt.gameObject.SetActive (!isInsideUnderground);
		backToGarageTxt.gameObject.SetActive (isInsideUnderground);

		var bankScrState = bankButtonEnable;
		foreach (var sleepBankState in screensWithoutBank)
		{
			bankScrState &= currentScreen != sleepBankState;
		}

		ScreenInputSupport.SetInput (bankButton, bankScrState);
		ScreenInputSupport.SetInput (bankCommonButton, bankScrState);

		//options btn
		var optionsScr = screenController.GetScreen<OptionsScreen>(false);
		var isAlreadyOptions = optionsScr && screenController.IsTop<OptionsScreen> ();

		// Options shows only on the result screen or in the garage, when options is not already on
		// top, the bank is enabled and the back button is hidden.
		var optionsBtnState = !isAlreadyOptions && (isResultScreen || isInsideGarage) && bankButtonEnable && !backButtonState;

		optionsButton.gameObject.SetActive (optionsBtnState);
	}

	public void EnableGasButton (bool state)
	{
		gasButton.isEnabled = state;
	}

	#endregion
}
