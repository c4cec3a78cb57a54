/*
 * Drives the map's tournament bar, which has a championship timer and description area and a
 * pay-to-race group that can stand in for the map's race button. UpdateBar reads the current pin,
 * the ticket count and the tutorial, network, sign-in and championship status, then picks one
 * TimerState and one RaceState. Each SetState overload returns early when the state is unchanged,
 * so widgets and timers are only reconfigured on a change. mapScreen must be assigned before
 * UpdateBar or BuyRace run.
 */
using UnityEngine;

public class TournamentBar : MonoBehaviour
{
	private enum TimerState
	{
		Disabled,
		NoInternet,
		SignIn,
		ChampInProgress,
		ChampNextIn,
		WillBeAnonced,
		Last
	}

	private enum RaceState
	{
		Disabled,
		Ticket,
		Payment,
		Last
	}

	[Header("Description")]
	public UILabel descriptionLabel;

	public UILabel actionButtonLabel;

	public UIButton actionButton;

	[Header("Race")]
	public GameObject payRaceGroup;

	public UILabel racePriceLabel;

	public UIButton raceBuyButton;

	[SerializeField]
	[Header("Champ")]
	private GameObject fettyRoot;

	[SerializeField]
	private GameObject champRoot;

	[SerializeField]
	private TimerContainer timer;

	[SerializeField]
	private TimerContainer timerChampProgress;

	/// <summary>
	/// Starting at Last, which no branch ever sets, makes the first UpdateBar get past the equality
	/// checks and configure the bar.
	/// </summary>
	private TimerState timerState = TimerState.Last;

	private RaceState raceState = RaceState.Last;

	private Money racePrice;

	private bool raceButtonState;

	[Header("Messages")]
	public string noInternetConnection = "Internet connection needed to taking part in championship!";

	public string noSignInGP = "Signin to Google Play to taking part in championship!";

	public string noSignInGC = "Signin to Game Center to taking part in championship!";

	public string inProgress = "Championship ends in:";

	public string nextIn = "Championship starts in:";

	public string willBeAnonced = "Championship to be announced soon";

	public string singIn = "SignIn";

	public string rules = "Rules";

	public MapScreen mapScreen { get; set; }

	private void Awake()
	{
		UpgradeData2.CheckLoaded();
		// The price has zero soft currency and only a premium amount, read from booster data under
		// the SkipTournamentTimer entry.
		racePrice = new Money(0.0, UpgradeData2.boosterData.GetValue("SkipTournamentTimer", "PremiumPrice"));
		racePriceLabel.text = racePrice.premium.ToString();
		raceBuyButton.onClick.Add(new EventDelegate(BuyRace));
		actionButton.onClick.Add(new EventDelegate(OnAction));
	}

	public void BuyRace()
	{
		// Buying only proceeds if the map screen accepts the current week's car. A failed spend
		// opens the bank with this price instead of starting the tournament.
		if (mapScreen.CheckCurrentWeekCar())
		{
			if (racePrice.SpendIt(Money.SpendType.SkipTournamentTimer))
			{
				mapScreen.StartTournament(true);
			}
			else
			{
				ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BuyTournamentFromBar, racePrice);
			}
		}
	}

	/// <summary>
	/// All three flags default to false, so SetState(false) hides the timer, description and action
	/// button together.
	/// </summary>
	private void SetState(bool timerState = false, bool descriptionState = false, bool actionButtonState = false)
	{
		timer.gameObject.SetActive(timerState);
		descriptionLabel.gameObject.SetActive(descriptionState);
		actionButton.gameObject.SetActive(actionButtonState);
	}

	private void SetState(TimerState state)
	{
		if (state == timerState)
		{
			return;
		}
		timerState = state;
		switch (timerState)
		{
		case TimerState.Disabled:
			champRoot.SetActive(false);
			fettyRoot.SetActive(false);
			SetState(false);
			break;
		case TimerState.NoInternet:
			champRoot.SetActive(false);
			fettyRoot.SetActive(false);
			SetState(false, true);
			descriptionLabel.text = noInternetConnection;
			break;
		case TimerState.SignIn:
			champRoot.SetActive(false);
			fettyRoot.SetActive(false);
			// The sign-in action button is shown here, so OnAction's sign-in case can be reached.
			SetState(false, true, true);
			descriptionLabel.text = noSignInGP;
			actionButtonLabel.text = singIn;
			break;
		case TimerState.ChampInProgress:
			// isFettyChamp makes exactly one of the two roots visible.
			champRoot.SetActive(!Championship.isFettyChamp);
			fettyRoot.SetActive(Championship.isFettyChamp);
			SetState(true, true, true);
			descriptionLabel.text = inProgress;
			actionButtonLabel.text = rules;
			// Both timers are fed from the same source, so they count down in step.
			timer.StartTimer(EndsInTimer, true);
			timerChampProgress.StartTimer(EndsInTimer, true);
			break;
		case TimerState.ChampNextIn:
			champRoot.SetActive(!Championship.isFettyChamp);
			fettyRoot.SetActive(Championship.isFettyChamp);
			SetState(true, true, true);
			descriptionLabel.text = nextIn;
			actionButtonLabel.text = rules;
			timer.StartTimer(StartsInTimer, true);
			timerChampProgress.StartTimer(StartsInTimer, true);
			break;
		case TimerState.WillBeAnonced:
			champRoot.SetActive(true);
			fettyRoot.SetActive(false);
			// The action button stays hidden here, and OnAction has no case for this state.
			SetState(false, true);
			descriptionLabel.text = willBeAnonced;
			actionButtonLabel.text = rules;
			break;
		}
	}

	/// <summary>
	/// The returned value is true only when mainState is true and the bar is not in Payment. For
	/// example, mainState true with Payment gives false. The stored flag is applied to the race
	/// button only on the next change into Disabled or Ticket.
	/// </summary>
	public bool UpdateRaceButton(bool mainState)
	{
		raceButtonState = mainState;
		return mainState && raceState != RaceState.Payment;
	}

	private void SetState(RaceState state)
	{
		if (state == raceState)
		{
			return;
		}
		raceState = state;
		switch (raceState)
		{
		case RaceState.Disabled:
		// Both states hide the pay group and restore the race button to the last visibility given
		// to UpdateRaceButton.
		case RaceState.Ticket:
			payRaceGroup.SetActive(false);
			mapScreen.raceButton.gameObject.SetActive(raceButtonState);
			break;
		case RaceState.Payment:
			payRaceGroup.SetActive(true);
			mapScreen.raceButton.gameObject.SetActive(false);
			break;
		}
	}

	private void OnAction()
	{
		// Disabled, NoInternet and WillBeAnonced fall through with no action.
		switch (timerState)
		{
		case TimerState.SignIn:
			SocialHelper.instance.ShowSigninUI();
			break;
		case TimerState.ChampInProgress:
		case TimerState.ChampNextIn:
			ScreenController.instance.PushScreen<ChampionshipRulesScreen>(true, true);
			break;
		}
	}

	private int EndsInTimer()
	{
		// The cast drops fractional seconds, so 59.9 seconds left shows as 59.
		return (int)Championship.Instance.ChampionshipEndsInSeconds;
	}

	private int StartsInTimer()
	{
		return (int)Championship.Instance.StartsInSeconds;
	}

	private bool IsSignIn()
	{
		return SocialHelper.instance.isSignIn;
	}

	public void UpdateBar()
	{
		MapPin currentPin = mapScreen.currentPin;
		// A missing pin or a non-tournament pin turns off both the championship and the
		// pay-to-race parts.
		if (currentPin == null || currentPin.gameMode != MapPin.GameMode.Tournament)
		{
			SetState(TimerState.Disabled);
			SetState(RaceState.Disabled);
			return;
		}
		// A failed class check disables only the race part; the championship status below is still
		// evaluated.
		if (!mapScreen.carClassCheck)
		{
			SetState(RaceState.Disabled);
		}
		else
		{
			NetworkModel.UndergroundInfo undergrounds = Settings.Instance.profile.ProgressEvents.Undergrounds;
			// A ticket count of 0 or less switches to Payment, so with 0 tickets the buy group
			// replaces the race button, while 2 tickets keep it.
			SetState((undergrounds.TicketsCount <= 0) ? RaceState.Payment : RaceState.Ticket);
		}
		// The checks run in priority order: tutorial, network, sign-in, connection, then start.
		// Only the first failing check decides the state.
		if (!Championship.TutorPassed)
		{
			SetState(TimerState.Disabled);
		}
		else if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SetState(TimerState.NoInternet);
		}
		else if (!IsSignIn())
		{
			SetState(TimerState.SignIn);
		}
		else if (!Championship.Instance.Connected)
		{
			SetState(TimerState.WillBeAnonced);
		}
		else if (!Championship.Instance.Started)
		{
			SetState(TimerState.ChampNextIn);
		}
		else
		{
			SetState(TimerState.ChampInProgress);
		}
	}
}
