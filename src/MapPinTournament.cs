/*
 * Tournament pin that tracks entry tickets, a refill clock and championship visuals. The clock
 * lives in static fields filled once by SetupTimer, so estimatedTime keeps counting across pins
 * and scenes. Ticket count and counter start are stored in the profile's Undergrounds data. Awake
 * sets up the clock for the first pin and only refills for later ones. Update flips between Full
 * and Used, starting the countdown below three tickets, and the timer's completion refills and
 * repaints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapPinTournament : MapPin
{
    [Serializable]
    public class Ticket
    {
        public UIWidget on;
        public UIWidget off;

        internal GameObject offFx;
    }

    enum TicketsState
    {
        Used,
        Full,
        Last
    }

    static bool timeInited = false;
    static float setupTime;
    static float restoreDuration;
    static float referenceGlobalTime;
    /// <summary>
    /// Starts at Last, a state Update never sets, so the first Update always applies a state;
    /// Timer_OnComplete sets Last to force the next Update to reapply.
    /// </summary>
    TicketsState ticketsState = TicketsState.Last;

    [SerializeField]
    private TimerContainer timer;

    [SerializeField]
    [Header("Tickets")]
    private GameObject ticketsGroup;
    [SerializeField]
    private List<Ticket> tickets;

    [SerializeField]
    [Header("Fetty Championship")]
    private GameObject fettyChampRoot;
    [SerializeField]
    private GameObject fettyChampRootSpec;
    [SerializeField]
    private GameObject undergroundRoot;
    [SerializeField]
    private List<GameObject> champDayList;


    private TournamentData _tournamentData;

    public DateTime timestamp;

    /// <summary>
    /// Положительное число означает, что таймер проинициализирован. Статический таймер преаглически работает на всей сцене карьреы без наличия пина турнира,
    /// но при этом таймер отсчитывает время вне зависимости залочен туриник или нет, нельзя обновлять его через обновление пина.
    /// </summary>
    public static float estimatedTime
    {
        get
        {
            // Subtracts unscaled seconds since setup from secondsLeft. With duration 3600, a
            // global time of 1000 at setup and the counter started at 400, secondsLeft is 3000,
            // and 100 seconds later this gives 2900.
            return secondsLeft - (Time.unscaledTime - setupTime);
        }
    }

    public static float secondsLeft
    {
        get
        {
            // Uses the global time captured at setup, so this value changes only when
            // TicketCounterStarted or the duration changes.
            return restoreDuration - (referenceGlobalTime - Settings.Instance.profile.ProgressEvents.Undergrounds.TicketCounterStarted);
        }
    }

    public override bool isAvailable
    {
        get
        {
            return (Championship.TutorPassed || levels.chapter == 2) && base.isAvailable;
        }
    }
    public override bool isLocked
    {
        get
        {
            // Locked only when no tickets are left and the refill is still pending.
            return (Settings.Instance.profile.ProgressEvents.Undergrounds.TicketsCount <= 0 && estimatedTime > 0);
        }
    }

    public TournamentData GetTournamentData()
    {
        // Returns the first tournament in the sequence not yet passed, meaning no stats or fewer
        // wins than winsToPass. If every one is passed it returns the last; with no sequence it
        // uses the TournamentData on the levels object.
        TournamentSequence seq = levels.GetComponent<TournamentSequence>();
        if (seq && seq.sequence.Count > 0)
        {
            var stats = Settings.Instance.profile.Tournaments;
            foreach (var tourData in seq.sequence)
            {
                if (!stats.ContainsKey(tourData.name) || stats[tourData.name].Wins < tourData.winsToPass)
                {
                    return tourData;
                }
            }
            return MicroLinq.Last(seq.sequence);
        }
        return levels.GetComponent<TournamentData>();
    }

    /// <summary>
    /// used to init delegate
    /// </summary>
    static event Action OnSkipTicket;

    public static void RefillTickets()
    {
        float time = UpgradeData2.boosterData.GetValue("SkipTournamentTimer", "Duration");

        NetworkModel.UndergroundInfo data = Settings.Instance.profile.ProgressEvents.Undergrounds;
        // Each pass adds a ticket and moves the counter start forward by one duration, which
        // raises estimatedTime by that much. At -4000 with a duration of 3600, two passes give
        // -400 and then 3200, adding two tickets.
        while (estimatedTime < 0)
        {
            data.TicketsCount++;
            //data.TicketCounterStarted is int
            data.TicketCounterStarted += (int)time;
        }

        // Caps tickets at three and restarts the counter from the current global time.
        if (data.TicketsCount >= 3)
        {
            data.TicketsCount = 3;
            data.TicketCounterStarted = Notifications.GetGlobalTime();
        }

    }

    public static void SetupTimer()
    {
        if (UpgradeData2.boosterData == null)
        {
            // Loads the tables on demand so the duration can be read.
            UpgradeData2.ReloadTables();
        }
        timeInited = true;
        NetworkModel.UndergroundInfo data = Settings.Instance.profile.ProgressEvents.Undergrounds;
        restoreDuration = UpgradeData2.boosterData.GetValue("SkipTournamentTimer", "Duration");
        referenceGlobalTime = Notifications.GetGlobalTime();
        setupTime = Time.unscaledTime;
        // With three or more tickets the count is clamped and the counter restarted; otherwise
        // missed refills are granted.
        if (data.TicketsCount > 2)
        {
            data.TicketsCount = 3;
            data.TicketCounterStarted = Notifications.GetGlobalTime();
        }
        else
        {
            RefillTickets();
        }
    }

    public TournamentData tournamentData
    {
        get
        {
            // Fetched lazily and cached; OnEnable replaces the cache so a newly passed tournament
            // is picked up.
            if (_tournamentData == null)
            {
                _tournamentData = GetTournamentData();
            }
            return _tournamentData;
        }
        private set
        {
            _tournamentData = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i < tickets.Count; i++)
        {
            // The first child of each off widget is taken as its effect, or null when there is
            // none.
            Transform child = tickets[i].off.transform.childCount > 0 ? tickets[i].off.transform.GetChild(0) : null;
            tickets[i].offFx = child != null ? child.gameObject : null;
        }

        if (!timeInited)
        {
            SetupTimer();
        }
        else
        {
            RefillTickets();
        }
        // Subscribed in Awake and never removed, so it stays for the pin's lifetime.
        timer.OnComplete += Timer_OnComplete;
        onChampStatusUpdate();
    }

    private void onChampStatusUpdate()
    {
        // The standard root shows on championship days unless the Fetty championship runs, the
        // special root shows only during it, and the underground root shows whenever it is not
        // running.
        fettyChampRoot.SetActive(Championship.IsChampionshipDay() && !Championship.isFettyChamp);
        fettyChampRootSpec.SetActive(Championship.isFettyChamp);
        undergroundRoot.SetActive(!Championship.isFettyChamp);
    }

    private void Timer_OnComplete()
    {
        Repaint();
        RefillTickets();
        SetState(TicketsState.Last);
    }

    protected override void OnEnable()
    {
        // Refreshed before base.OnEnable so the repaint reads the current tournament.
        tournamentData = GetTournamentData();
        base.OnEnable();
        Repaint();
        // OnSkipTicket is static, so every enabled tournament pin subscribes; OnDisable removes
        // the handler.
        OnSkipTicket += Repaint;

        if (Championship.Instance)
        {
            Championship.Instance.onStatusUpdate += onChampStatusUpdate;
        }
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        OnSkipTicket -= Repaint;

        if (Championship.Instance)
        {
            Championship.Instance.onStatusUpdate -= onChampStatusUpdate;
        }
    }

    void Repaint()
    {
        NetworkModel.UndergroundInfo info = Settings.Instance.profile.ProgressEvents.Undergrounds;
        for (int i = 0; i < tickets.Count; i++)
        {
            // With one ticket and three slots, slot 0 shows on and slots 1 and 2 show off; only
            // slot 1, the next to refill, shows its effect.
            bool isActive = i < info.TicketsCount;
            tickets[i].on.gameObject.SetActive(isActive);
            tickets[i].off.gameObject.SetActive(!isActive);

            if (!isActive && tickets[i].offFx)
            {
                tickets[i].offFx.SetActive(i == info.TicketsCount);
            }
        }
        onChampStatusUpdate();
    }

    int EstimatedSecs()
    {
        return (int)estimatedTime;
    }

    void SetState(TicketsState state)
    {
        // The early return keeps the timer from restarting every frame.
        if (ticketsState == state)
        {
            return;
        }
        ticketsState = state;
        bool isUsed = ticketsState == TicketsState.Used;
        timer.gameObject.SetActive(isUsed);
        if (isUsed)
        {
            // The timer gets a delegate that truncates estimatedTime to whole seconds.
            timer.StartTimer(EstimatedSecs, true);
        }
        Repaint();
    }

    void Update()
    {
        SetState(Settings.Instance.profile.ProgressEvents.Undergrounds.TicketsCount < 3 ? TicketsState.Used : TicketsState.Full);

        if (Championship.IsChampionshipDay() && !Championship.isFettyChamp)
        {
            for (int i = 0; i < champDayList.Count; i++)
            {
                // Only the entry whose index equals the championship day is shown.
                champDayList[i].SetActive(i == Championship.Instance.Status.Day);
            }
        }
    }

}
