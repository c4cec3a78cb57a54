/*
 * Drives the tournament screen: the opponent list, round progress, reward previews, prize
 * collection and a championship status panel. On enable, if every round is won it goes straight to
 * the win popup. Otherwise it prepares the next round and checks for a loss; on a loss it disables
 * components over two frames and then shows the lose popup. Repaint rebuilds everything from
 * Tournament.current and waits on the tournament's onOpponentsRedy event while opponents load.
 * Leaving goes through onPop, a one-shot action that OnPop runs and then resets, so prize delivery
 * or data clearing happens the next time OnPop is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static BoosterData;

public class UndergroundScreen : IScreen
{
    public UndergroundOpponentList  opponentList;
    public GameObject               opponentListLoading;
    public UILabel                  loadingLabel;
    [Space(10)]
    public UIButton                 getButton;
    public UIButton                 raceButton;
    public UIButton                 boosterButton;
    public UIButton                 backButton;
    public UIButton                 afterLoseButton;
    [Space(10)]
    public UILabel      stageLabel;
    public string       stageLabelFormat;

    [Serializable]
    public class BoosterIcon
    {
        public BoosterData.Type type;
        public UISprite         icon;
    }
    public List<BoosterIcon>    boosters = new List<BoosterIcon>();
    [Serializable]
    public class RewardIcon
    {
        public UILabel      moneyLabel;
        public Animator     animator;
    }
    public List<RewardIcon> rewardsIcons = new List<RewardIcon>();
    [Serializable]
    public class RewardBox
    {
        public Animator prizeLabelState;
        public UILabel  prizeMoneyLabel1;
        public UILabel  prizeMoneyLabel2;
        public UILabel  prizePartsLabel;

        /// <summary>
        /// Money is doubled while double drop is on. The "#,#" format prints nothing for zero and
        /// prints 1500 as "1,500". A parts count of 1 shows no label, while 3 shows "x3".
        /// </summary>
        public void Set(int money, int parts)
        {
			if(Settings.Instance.IsDoubleDrop())
				money *= 2;
			
            prizeLabelState.SetBool("money", money > 0);
            prizeLabelState.SetBool("parts", parts > 0);
            prizeMoneyLabel1.text = string.Format("{0:#,#}", money);
            prizeMoneyLabel2.text = string.Format("{0:#,#}", money);
            prizePartsLabel.text  = parts > 1 ? string.Format("x{0}", parts) : string.Empty;
        }
    }
    [Space(10)]
    public RewardBox    bank;
    public RewardBox    nextReward;

    // helpers
    public Tournament	tournament			{ get { return Tournament.current; } }
    public CarInfoDesk	carInfoDesk			{ get { return CarInfoDesk.Instance; } }

    // Championship 
    [Header("Championship Shared")]

    [SerializeField] GameObject champDaysRoot;
    [SerializeField] GameObject rulesBtn;
    [SerializeField] TimerContainer champRemainTimer;
    [SerializeField] TimerContainer champNextTimer;
    [Space(10)]
    [SerializeField] Color enableRewardVPColor = Color.white;
    [SerializeField] Color disableRewardVPColor = Color.gray;

    private Championship championship { get { return Championship.Instance; } }
    bool isSubscribedToChampionship = false;

	EventDelegate           onExitDelegate;
	EventDelegate           onGetDelegate;
    private EventDelegate   onExitAfterLoose;

    // Fetty
    [Header("Championship Fetty")]
    [SerializeField] ChampionshipToggleController champToggleController;
    [SerializeField] GameObject FettyChampRoot;
    [SerializeField] TimerContainer fettyChampRemainTimer;

    void Awake()
    {
		onGetDelegate  = new EventDelegate(GetPrize);
        getButton.onClick.Add(onGetDelegate);

        raceButton.onClick.Add(new EventDelegate(StartRace));
        onExitDelegate  = new EventDelegate(OnExit);
        onExitAfterLoose = new EventDelegate(OnLoseTournamentAfterAnim);
        opponentList.AddListener(OnOpponentChanged);

		// The back button's own actions are cached once here, with a matching array for their
		// enabled states, so Activate can switch them off and OnLoseFocus can restore them.
		backActions = carInfoDesk.backButton.GetComponents<ActionButton>();
        backStates = new bool[backActions.Length];
    }

	DelayedEnable state = new DelayedEnable();
	void Start()
	{
		state.ProcessStart(OnEnable);
	}

	void OnDisable()
	{
		if(championship && isSubscribedToChampionship)
		{
            isSubscribedToChampionship = false;
            championship.onStatusUpdate -= RepaintChampionship;
		}
	}

	void OnEnable()
	{
		// The flag stops the status handler from being added twice; OnDisable removes the handler
		// and clears the flag.
		if (championship && !isSubscribedToChampionship)
		{
            isSubscribedToChampionship = true;
            championship.onStatusUpdate += RepaintChampionship;

            // only update status
            championship.Connect(false);
		}

		// Start hands OnEnable to the DelayedEnable helper. Everything past the championship step
		// runs only when ProcessEnable returns true.
		if (!state.ProcessEnable()) return;

		if (tournament == null) return;

		lose = false;
		// With every round won, the screen only repaints and shows the win popup, and the prize
		// flow is queued to run from OnPop.
		if (tournament.RoundWon() == tournament.RoundCount)
		{
			onPop = GetPrizeOnPop;
			Repaint();
			ScreenController.instance.PushPopup("Underground_win_Popup");
		}
		else
		{
			tournament.StartStatSaver();

			if (tournament.VersusMode && tournament.RoundPlayed() == tournament.RoundWon())
			{
				tournament.RestoreVersus();
			}

            if (afterLoseButton)
            {
                afterLoseButton.AddOnClick(onExitAfterLoose);
            }

			int idx = tournament.RoundPlayed() + 1;
			// More rounds played than won means the last race was lost.
			if (tournament.RoundPlayed() > tournament.RoundWon())
			{
			    lose = true;
			}

			Repaint();

		    if (idx != 0 && gameObject.activeInHierarchy)
		    {
				StartCoroutine(OnActionAnim(idx));
		    }

			// If no opponent is selected, or the selected one was already raced, the first
			// opponent whose round is not yet played is picked instead. If none is left, the
			// selection stays as it was.
			if (tournament.opponentSelected < 0 ||
			    Tournament.GetRoundState(tournament.opponentSelected) != Tournament.RoundState.NotPlayedYet)
			{
			    for (int i = 0; i < Tournament.current.Profile.Opponents.Count; i++)
			    {
			        if (Tournament.GetRoundState(i) == Tournament.RoundState.NotPlayedYet)
			        {
			            Tournament.current.opponentSelected = i;
			            break;
			        }
			    }
			}
		}
	}

    /// <summary>
    /// On a loss, components are disabled twice across two frames and both rollback handles are
    /// kept. After a further frame, OnLoseTournament rolls both back and the lose popup is pushed.
    /// Without a loss, only the one-frame wait runs.
    /// </summary>
    private IEnumerator OnActionAnim(int idx)
    {
        ComponentsDisabler disabler = lose ? GetComponent<ComponentsDisabler>() : null;
        if (disabler)
        {
			rollBack1 = disabler.DisableAll(0, false, true);
        }

        yield return null;

        if (disabler)
        {
			rollBack2 = disabler.DisableAll(0, false, true);
        }

        if (lose)
        {
            yield return null;
            OnLoseTournament();
            ScreenController.instance.PushPopup("LoseTournamentPopup");
        }
    }

    /// <summary>
    /// Runs once opponents finish loading. It passes each opponent car's rating from fakeInfo to
    /// the list, swaps the loading placeholder for the list, stops LoadingAnim and unsubscribes
    /// itself. fakeInfo needs at least as many entries as opponentCars.
    /// </summary>
    void OnOpponentsRedy()
    {
        var fakeRanks = new List<float>();
        for (int i = 0; i < tournament.opponentCars.Count; i++)
        {
            fakeRanks.Add(tournament.fakeInfo[i].rating);
        }
        opponentList.gameObject.SetActive(true);
        opponentListLoading.SetActive(false);
        loadingAnim = false;
        opponentList.UpdateRating(fakeRanks);
        tournament.onOpponentsRedy -= OnOpponentsRedy;
        Repaint();
    }

    /// <summary>
    /// Moves one gap through six dots every 0.3 seconds (". ....", then ".. ...", wrapping back to
    /// the start) until OnOpponentsRedy clears loadingAnim.
    /// </summary>
    IEnumerator LoadingAnim()
    {
        loadingAnim = true;
        {
            if (!loadingLabel) yield break;

            char[] text = {'.', '.', '.', '.', '.', '.'};
            int pos = 0;
            while (loadingAnim)
            {
                int nextPos = (pos + 1) % text.Length;
                text[nextPos] = ' ';
                text[pos] = '.';
                pos = nextPos;
                loadingLabel.text = new string(text);
                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    public void RepaintBoosters()
    {
        foreach (BoosterIcon b in boosters)
        {
            if (tournament == null || tournament.boosters == null)
            {
                b.icon.gameObject.SetActive(false);
                continue;
            }
            b.icon.gameObject.SetActive(tournament.boosters.Contains(b.type));
        }
    }

    public void Repaint()
	{
        if (tournament == null) return;

        opponentList.Setup(tournament.Profile.Opponents);

        // While opponents are still loading, the list is hidden behind the placeholder, and
        // OnOpponentsRedy repaints once they are ready.
        if (!tournament.opponentsRedy)
        {
            opponentList.gameObject.SetActive(false);
            opponentListLoading.SetActive(true);
            tournament.onOpponentsRedy += OnOpponentsRedy;
            StartCoroutine(LoadingAnim());
        }
        else
        {
            opponentList.gameObject.SetActive(true);
            opponentListLoading.SetActive(false);
        }

        // Keeps the current pick while that opponent is undefeated. Otherwise it selects the first
        // undefeated opponent, or -1 when none is left, which locks the race and booster buttons
        // below.
        if (tournament.opponentData != null && !tournament.opponentData.Defeated)
        {
            opponentList.Select(tournament.opponentSelected);
        }
        else
        {
            opponentList.Select(tournament.Profile.Opponents.FindIndex(a => !a.Defeated));
        }

        if (stageLabel)
        {
            int stageNum = tournament.RoundWon();
            // The shown stage is clamped to 1..RoundCount, so after winning all 5 rounds it reads
            // 5 of 5 rather than 6.
            stageLabel.text = string.Format(LocaleContainer.Process(stageLabelFormat), Mathf.Clamp(stageNum + 1, 1, tournament.RoundCount), tournament.RoundCount);
        }


        RepaintBoosters();

        int round = tournament.RoundWon();
        var currentRoundProfile = tournament.roundRewards;
        // Icons for won rounds are hidden, the current round's icon is on and later ones are off.
        // With 2 rounds won, icons 0 and 1 hide, icon 2 is on and icons from 3 onward are off.
        // Money labels show from the current round on, and icons beyond the round reward list get
        // an empty label.
        for (int i = 0; i < rewardsIcons.Count; i++)
        {
            var icon = rewardsIcons[i];
            var reward = i < currentRoundProfile.Count ? Reward.GetSumReward(currentRoundProfile[i].rewards) : null;
            if (null != icon.moneyLabel)
            {
                icon.moneyLabel.text = reward == null ? string.Empty : string.Format("{0:#,#}", reward.money);
                icon.moneyLabel.gameObject.SetActive(i >= round);
            }
            icon.animator.SetBool("toggleOn",   i == round);
            icon.animator.SetBool("hide",       i < round);
            icon.animator.SetBool("toggleOff",  i > round);
        }

        // The rewards for argument -1 are the ones GetPrize hands out and OnExit checks; their
        // totals fill the bank box, and those for argument 0 fill the next reward box.
        var rew1 = tournament.GetResultRewards(-1);
        int money1 = 0, parts1 = 0;
        foreach (var reward in rew1)
        {
            money1 += (int)reward.money;
            parts1 += reward.prizeCardCount;
        }
        bank.Set(money1, parts1);
        // on lose we hide it all
        bank.prizeLabelState.SetBool("Show", !lose);
        bank.prizeLabelState.SetBool("Hide", lose);

        var rew2 = tournament.GetResultRewards(0);
        int money2 = 0, parts2 = 0;
        foreach (var reward in rew2)
        {
            money2 += (int)reward.money;
            parts2 += reward.prizeCardCount;
        }
        nextReward.Set(money2, parts2);
        // on lose we hide it all
        nextReward.prizeLabelState.SetBool("Show", !lose);
        nextReward.prizeLabelState.SetBool("Hide", lose);


        int rp = tournament.RoundPlayed();
        int rw = tournament.RoundWon();
        

        // Taking the prize is locked when the bank is empty. Racing is locked when no opponent is
        // selected or every round has been played.
        getButton.GetComponent<AnimatorState>().locked = rew1.Count == 0;
        raceButton.GetComponent<AnimatorState>().locked = opponentList.selected < 0 || tournament.RoundPlayed() == tournament.RoundCount;
        boosterButton.GetComponent<AnimatorState>().locked = opponentList.selected < 0;

        RepaintChampionship();
    }

    void RepaintChampionship()
    {
        // There are three states. Connected with the tutorial done on a championship day shows the
        // day toggles and remaining-time timer, with the fetty variant using its own root.
        // Connected outside a championship day shows only the countdown to the next one. Otherwise
        // everything is hidden.
        if (championship.Connected && Championship.TutorPassed)
        {
            if (Championship.IsChampionshipDay())
            {
                if (Championship.DayForCarClass != InfoCarData.CarClass.Last)
                {
                    champToggleController.Show(championship.Status.Day, Championship.DayForCarClass);
                }

                champRemainTimer.gameObject.SetActive(!Championship.isFettyChamp);
                champRemainTimer.StartTimer(() => (int)Championship.Instance.ChampionshipEndsInSeconds);
                fettyChampRemainTimer.StartTimer(() => (int)Championship.Instance.ChampionshipEndsInSeconds);

                champNextTimer.gameObject.SetActive(false);
                champDaysRoot.SetActive(!Championship.isFettyChamp);
                FettyChampRoot.SetActive(Championship.isFettyChamp);
                rulesBtn.SetActive(!Championship.isFettyChamp);
            }
            else
            {
                champToggleController.HideAll();

                champRemainTimer.gameObject.SetActive(false);

                champNextTimer.gameObject.SetActive(true);
                champNextTimer.StartTimer(() => (int)Championship.Instance.StartsInSeconds);

                champDaysRoot.SetActive(false);
                FettyChampRoot.SetActive(false);
                rulesBtn.SetActive(false);
            }
        }
        else
        {
            rulesBtn.SetActive(false);
            champDaysRoot.SetActive(false);
            FettyChampRoot.SetActive(false);
            champRemainTimer.gameObject.SetActive(false);
            champNextTimer.gameObject.SetActive(false);
        }
    }

    bool    lose = false;
    private bool loadingAnim;

    /// <summary>
    /// A one-shot action that OnPop runs and then resets to a no-op. GetPrize, the win path in
    /// OnEnable and OnExit set it.
    /// </summary>
    private System.Action onPop = () => { };

    /// <summary>
    /// Ignored after a loss. With all rounds played, the screen itself is popped; otherwise the
    /// exit confirmation popup is shown. Either way, the prize flow is queued for OnPop.
    /// </summary>
    void GetPrize()
    {
        if (lose) return;
        
        onPop = GetPrizeOnPop;
        if (tournament.RoundPlayed() == tournament.RoundCount)
        {
            ScreenController.instance.PopScreen();
        }
        else
        {
            ScreenController.instance.PushPopup("Underground_exit_Popup");
        }
    }

    /// <summary>
    /// Reads the wins and result rewards into the prize screen before the tournament data is
    /// cleared, then pushes the prize screen. The number of random card rewards matches the prize
    /// screen's box count.
    /// </summary>
    void GetPrizeOnPop()
    {
        int stage = tournament.RoundWon() ;

        // Game Event
        GameEvents.Push(GameEvents.Event.TakeRewardUnderground, new string[] {"Chapter", Career.currentChapter.ToString(), "RaceNumbe" , stage.ToString()});
        
        var prizeScreen = ScreenController.instance.GetScreen<UndergroundPrizeScreen>(true);
        var rewards = tournament.tournamentData.GetRandomCardRewards(prizeScreen.boxesCount);

        prizeScreen.SetupRewards(rewards, resultRewards: tournament.GetResultRewards(-1), wins: stage);

        Tournament.ClearTournamentData();
        ScreenController.instance.PushScreen(prizeScreen.name);
    }

    void StartRace()
    {
		// Races are not started while ratings are updating.
		if(!Settings.Instance.IsRatingUpdating)
			Tournament.current.NextRound();
    }

    void OnExit()
    {
		if(Settings.Instance.IsRatingUpdating)
			return;
		
        // With the booster screen on top, back only closes it.
        if (ScreenController.instance.currentScreen == "underground_booster")
        {
            ScreenController.instance.PopScreen();
            return;
        }

        if (lose) return;

        // With nothing to collect, leaving asks for confirmation and then only clears the
        // tournament data; otherwise it goes through GetPrize.
        if (tournament.GetResultRewards(-1).Count == 0)
        {
            onPop = Tournament.ClearTournamentData;
            ScreenController.instance.PushPopup("Underground_exit_Popup");
        }
        else
        {
            GetPrize();
        }
    }

    /// <summary>
    /// Rollback handles from ComponentsDisabler.DisableAll; -1 means nothing is pending.
    /// </summary>
    private int rollBack1 = -1;
    private int rollBack2 = -1;

    void OnLoseTournament()
    {
        // Clears the tournament, undoes both component disables from OnActionAnim and resets the
        // static underground access flag.
        Tournament.ClearTournamentData();

        var dis = GetComponent<ComponentsDisabler>();
        if (dis)
        {
            dis.Rollback(rollBack1);
            dis.Rollback(rollBack2);
            rollBack1 = rollBack2 = -1;
        }

        _isShowedUndergroundAccess = false;
    }

    void OnLoseTournamentAfterAnim()
    {
        ScreenController.instance.PopScreen();
        OnLoseTournament();
    }

    void OnOpponentChanged()
    {
        if (tournament)
        {
            tournament.opponentSelected = opponentList.selected;
        }
    }


    /// <summary>
    /// Runs the queued action once and replaces it with a no-op, so a later pop does nothing.
    /// </summary>
    public override void OnPop()
    {
        onPop();
        onPop = () => { };
    }

    public override void Activate()
    {
		base.Activate();

        // Each back action's enabled state is saved before the action is disabled, so OnLoseFocus
        // can restore exactly that state; this screen's exit handler takes their place.
        for (var i = backActions.Length - 1; i >= 0; --i)
        {
            backStates[i] = backActions[i].enabled;
			backActions[i].enabled = false;
        }
		
        carInfoDesk.backButton.AddOnClick(onExitDelegate);
		
		RepaintBoosters();
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        for (var i = backActions.Length - 1; i >= 0; --i)
        {
            backActions[i].enabled = backStates[i];
        }
        carInfoDesk.backButton.RemoveOnClick(onExitDelegate);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        if (opponentList == null)
			return;
        opponentList.OnManualDisable();
    }

    ActionButton[]  backActions;
    bool[]          backStates;


    public static bool _isShowedUndergroundAccess = false;
}
