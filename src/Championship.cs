/*
 * Keeps the client's view of a timed online championship. A lazily created singleton that persists
 * across scenes polls a Thrift service for status, mirrors the server's countdowns in local
 * timers, and reports race wins and booster purchases for the current day. Each network call runs
 * on a worker thread while a coroutine yields every frame until that thread ends, then handles the
 * result on the main thread. Status replies flow through OnStatusUpdate into the Status setter,
 * which rebuilds the rank table, restarts the three timers and may start a ticket fetch. Update
 * drives reconnects from the shared timeout countdown, and a race or booster report needs
 * SetupRace to have built a request first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.common;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using NetworkModel;
using com.selsario.services;

public class Championship : MonoBehaviour
{
    /// <summary>
    /// Timer events fetched in Awake and re-initialized on every Status assignment; they stay null
    /// on a duplicate instance that bailed out of Awake.
    /// </summary>
    private TimerEventsContainer.TimerAction nextChampionship;
    private TimerEventsContainer.TimerAction championshipMedian;

    public string productionAddr;

    /// <summary>
    /// test server, for internal use
    /// </summary>
	public string testAddr = "http://test.championship.example/championship";

    /// <summary>
    /// Countdown in seconds shared by Update's reconnect logic: it drops each frame by unscaled
    /// time and is reset to 60 or 600 after each poll, or to 600 when a status without a running
    /// championship arrives.
    /// </summary>
    public float timeout;

    public static int DayDurartion = 86400;

    /// <summary>
    /// One shared one-second wait object that coroutines can yield without allocating a new one
    /// each time.
    /// </summary>
    public static WaitForSeconds WAIT_FOR_SECOND = new WaitForSeconds(1f);

    private static Championship _instance = null;
    /// <summary>
    /// Set once the live instance is destroyed; from then on Instance returns null instead of
    /// creating a new object.
    /// </summary>
    private static bool _exit = false;

    public event Action onStatusUpdate;

    public event Action<ChampionshipRaceResponse> onRaceUpdate;

    public static Championship Instance
    {
        get
        {
            // AddComponent runs Awake, which already stores the new component in _instance before
            // this assignment.
            if (!_exit && _instance == null)
            {
                _instance = new GameObject("Championship").AddComponent<Championship>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the current instance or null and never creates one, so it can be read during
    /// teardown.
    /// </summary>
    public static Championship NonsafeInstance
    {
        get
        {
            return _instance;
        }
    }

    public static ChampionshipResultInfo ChampionshipResult
    {
        get
        {
            return Settings.Instance.profile.ProgressEvents.ChampResult;
        }
    }

    /// <summary>
    /// True when there is no last result, or when the stored result's championship id matches the
    /// last result's id byte for byte.
    /// </summary>
    public static bool IsCollectedPrize
    {
        get
        {
            if (Instance.LastResult == null) // Get the prise already
            {
                return true;
            }
            else
            {
                return ByteArrayCompare(ChampionshipResult.ChampID, Instance.LastResult.Id);
            }
        }
    }

    public static bool TutorPassed
    {
        get { return Settings.Instance.profile.ProgressEvents.UndergroundTutorPassed || CheatMenu.unlockAll; }
        // The setter stores true whatever value is assigned; it is only called with true.
        private set { Settings.Instance.profile.ProgressEvents.UndergroundTutorPassed = true; }
    }

    public static bool IsChampionshipDay()
    {
        return Instance.Started && TutorPassed;
    }

    /// <summary>
    /// TutorPassed is also checked here, through DayForCarClass, which yields Last on any
    /// non-championship day.
    /// </summary>
    public static bool IsChampionshipDayForCar(InfoCarData.CarClass carClass)
    {
        return Instance.Started && Championship.DayForCarClass == carClass;
    }

    public static FettyChampSetting fettyChampSettings { get; private set; }
    public static bool isFettyChamp { get { return fettyChampSettings != null; } }
    public static List<string> tickets { get; private set; }
    public static int ticketsCount { get { return tickets != null ? tickets.Count : 0; } }
    public static string fettyChampResultExtra { get; private set; }

    /// <summary>
    /// Last is the no-class value outside a championship day; otherwise the class comes from the
    /// entry of Days indexed by Status.Day.
    /// </summary>
    public static InfoCarData.CarClass DayForCarClass
    {
        get
        {
            if (!Championship.IsChampionshipDay())
            {
                return InfoCarData.CarClass.Last;
            }
            else
            {
                ChampionshipStatus status = Instance.Status;
                return Championship.GetCarClass(status.Days[status.Day].BonusCarClass);
            }
        }
    }

    /// <summary>
    /// Scans the current day's bonus list back to front with an exact, case-sensitive match; false
    /// whenever no championship is running.
    /// </summary>
    public static bool IsBonusCarToday(string carName)
    {
        if (!Instance.Started)
        {
            return false;
        }
        ChampionshipStatus status = Instance.Status;
        for (int i = status.Days[status.Day].BonusCars.Count; i > 0; i--)
        {
            if (status.Days[status.Day].BonusCars[i - 1] == carName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shifts the protocol value by ten: protocol 1 becomes class 11, protocol 2 becomes 12.
    /// </summary>
    public static InfoCarData.CarClass GetCarClass(com.cyrevex.dragracing.protocol.common.CarClass proto)
    {
        return (InfoCarData.CarClass)((int)proto - 1 + 11);
    }

    /// <summary>
    /// Equal only when lengths match and every byte matches; two empty arrays compare equal.
    /// </summary>
    public static bool ByteArrayCompare(byte[] a1, byte[] a2)
    {
        if (a1.Length != a2.Length)
        {
            return false;
        }
        for (int i = 0; i < a1.Length; i++)
        {
            if (a1[i] != a2[i])
            {
                return false;
            }
        }
        return true;
    }

    public string ServerAddr
    {
        get
        {
            return productionAddr;
        }
    }

    public bool Connecting { get; private set; }

    /// <summary>
    /// Only means a status reply is held; that status may describe no running championship.
    /// </summary>
    public bool Connected
    {
        get
        {
            return _status != null;
        }
    }

    /// <summary>
    /// Running means the status carries a championship id and its end countdown is still positive.
    /// </summary>
    public bool Started
    {
        get
        {
            return _status != null && _status.__isset.id && champTimer.SecondsLeft() > 0;
        }
    }

    public bool RaceResultInProgress
    {
        get { return raceRequestInProgress; }
    }

    public float ChampionshipEndsInSeconds
    {
        get { return champTimer.SecondsLeft(); }
    }

    public float DayEndsInSeconds
    {
        get { return dayTimer.SecondsLeft(); }
    }
    public float StartsInSeconds
    {
        get { return nextChampTimer.SecondsLeft(); }
    }

    public int currentRankInPercent
    {
        get { return ranks.currentRankInPercents; }
    }

    public int ParticipantsUpperBound(int group)
    {
        return ranks.UpperBound(group);
    }

    public int currentPrizeIndex
    {
        get { return ranks.currentGroupIndex; }
    }

    public ChampionshipInfo Info { get; private set; }

    /// <summary>
    /// Index 0 yields an empty string. Otherwise the next group sits at curIndex - 1, and format
    /// receives the places left to reach it as {0} and that group's RankInPercent as {1}.
    /// </summary>
    public static string GetTillNextPlaceTxt(string format)
    {
        var curIndex = Instance.currentPrizeIndex;
        if (curIndex == 0)
        {
            return string.Empty;
        }
        var nextPlaceRankPercent = Instance.Status.Prizes[curIndex - 1].RankInPercent;
        return string.Format(format, Instance.ranks.placesTillNext, nextPlaceRankPercent);
    }

    /// <summary>
    /// Needs a positive participant count and a rank no greater than it: rank 7 of 10 is rated,
    /// while rank 11 of 10, or any rank with 0 participants, is not.
    /// </summary>
    public bool isRated
    {
        get
        {
            if (!Connected) return false;
            return _status.Rank <= _status.Participants && _status.Participants > 0;
        }
    }

    /// <summary>
    /// Callback for the rank table, returning the RankInPercent of the given prize group.
    /// </summary>
    private int PrizaGroupSize(int group)
    {
        return _status.Prizes[group].RankInPercent;
    }

    public ChampionshipStatus Status
    {
        get
        {
            return _status;
        }
        private set
        {
            _status = value;
            if (_status != null && _status.__isset.prizes)
            {
                // When the server did not set a rank, the player is counted at the last place, the
                // participant count.
                ranks.UpdateTable(_status.Prizes.Count, PrizaGroupSize, _status.__isset.rank ? _status.Rank : _status.Participants, _status.Participants);
            }
            if (_status != null)
            {
                dayTimer.Init(_status.DayEndsInSeconds);
                champTimer.Init(_status.ChampionshipEndsInSeconds);
                nextChampTimer.Init(_status.StartsInSeconds);
                if (!Started)
                {
                    // With no running championship, the next Update poll is pushed ten minutes
                    // out.
                    timeout = 600;
                }
                if (!String.IsNullOrEmpty(_status.Extra))
                {
                    // Extra holds JSON settings. A parse failure is logged and leaves the previous
                    // settings in place, while a successful parse starts a ticket fetch.
                    try
                    {
                        fettyChampSettings = JsonUtility.FromJson<FettyChampSetting>(_status.Extra);
                        StartCoroutine(TicketRequest());
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Championship " + e.Message);
                    }
                }
            }
            else
            {
                // A cleared status sets all three countdowns to zero.
                dayTimer.Init(0);
                champTimer.Init(0);
                nextChampTimer.Init(0);
            }
            // Re-initialized on every assignment, including null.
            if (nextChampionship != null)
            {
                nextChampionship.Init();
            }
            if (championshipMedian != null)
            {
                championshipMedian.Init();
            }
        }
    }

    /// <summary>
    /// Patches the held status from local data without a server call; Prizes must be set because
    /// its count is read directly.
    /// </summary>
    public void UpdateCurrentStatus(int rank, int scores, int participants)
    {
        if (_status == null) return;
        _status.Rank = rank;
        _status.Score = scores;
        _status.Participants = participants;
        ranks.UpdateTable(_status.Prizes.Count, PrizaGroupSize, _status.__isset.rank ? _status.Rank : _status.Participants, _status.Participants);
    }

    public ChampionshipRaceResponse RaceResponse
    {
        get
        {
            return raceResponse;
        }
    }

    public ChampionshipResult LastResult
    {
        get
        {
            return lastResult;
        }
    }

    private void Awake()
    {
        // A second component disables itself and leaves the first one as the singleton.
        if (_instance)
        {
            enabled = false;
            return;
        }
        Connecting = false;
        // Survives scene loads, so the timers and status persist.
        DontDestroyOnLoad(gameObject);
        _instance = this;
        nextChampionship = TimerEventsContainer.Get(TimerEvents.NextChampionship);
        championshipMedian = TimerEventsContainer.Get(TimerEvents.ChampionshipMedian);
    }

    private void Start()
    {
        // True only while this first Connect call runs; Update skips its polling while the flag is
        // set.
        initialTimeout = true;
        Connect(false);
        initialTimeout = false;
    }

    private void OnDestroy()
    {
        // Only the registered instance marks exit, so a disabled duplicate being destroyed does
        // not block Instance.
        if (_instance == this)
        {
            _exit = true;
            _instance = null;
        }
    }

    /// <summary>
    /// Nothing is polled while a connection is in progress. Without a status it retries every 60
    /// seconds. With a running championship whose day countdown has expired, it reconnects when
    /// timeout lapses and drops the status if the day runs more than 5 seconds over before that.
    /// With a status that lacks an id, it polls every 600 seconds.
    /// </summary>
    private void Update()
    {
        timeout -= Time.unscaledDeltaTime;
        if (Connecting || initialTimeout)
        {
            return;
        }
        if (_status == null)
        {
            if (timeout < 0)
            {
                Connect(false, false);
                timeout = 60;
            }
        }
        else if (_status.__isset.id)
        {
            float timeLeft = dayTimer.SecondsLeft();
            if (timeLeft < 0)
            {
                if (timeout < 0)
                {
                    Connect(false, false);
                    timeout = 60;
                }
                else
                {
                    if (dayTimer.SecondsLeft() < -5f)
                    {
                        // Dropping the status moves later frames into the no-status branch, which
                        // reconnects once timeout lapses.
                        Status = null;
                    }
                }
            }
        }
        else
        {
            if (timeout < 0)
            {
                Connect(false, false);
                timeout = 600;
            }
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // On resume the timers re-derive the time left from the UnbiasedTime clock, so the time
        // spent paused is counted.
        if (!pause)
        {
            dayTimer.Refresh();
            champTimer.Refresh();
            nextChampTimer.Refresh();
        }
    }

    /// <summary>
    /// Marks the tutorial passed once, then requests a fresh status without clearing the current
    /// one.
    /// </summary>
    public void SetTututorState()
    {
        if (!TutorPassed)
        {
            TutorPassed = true;
            Connect(false, false);
        }
    }

    /// <summary>
    /// Without network, or without sign-in when force is false, it returns at once and clears the
    /// held state only if clear is true. With force, sign-in is started before the connect
    /// coroutine runs.
    /// </summary>
    public void Connect(bool force, bool clear = true)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (clear)
            {
                DoClear();
            }
            return;
        }
        if (!SocialHelper.instance.isSignIn)
        {
            if (!force)
            {
                if (clear)
                {
                    DoClear();
                }
                return;
            }
            SocialHelper.instance.AssociateWithGameNetwork();
        }
        Connecting = true;
        StartCoroutine(ConnectToChampionat(clear));
    }

    /// <summary>
    /// Does nothing until SetupRace has built a request; the reply arrives later through
    /// onRaceUpdate.
    /// </summary>
    public void OnRaceWin()
    {
        if (raceRequest == null || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        StartCoroutine(RaceRequest());
    }
    /// <summary>
    /// Returns whether the bonus request was started; that request reuses the race request's ids.
    /// </summary>
    public bool OnBoosterBuy()
    {
        if (raceRequest == null || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        StartCoroutine(BoosterRequest());
        return true;
    }

    private IEnumerator ConnectToChampionat(bool doClear)
    {
        bool waitSignIn = false;
        if (!SocialHelper.instance.isSignIn)
        {
            SocialHelper.instance.AssociateWithGameNetwork();
            waitSignIn = true;
        }
        // Waits for the sign-in attempt to finish before checking its result.
        if (waitSignIn)
        {
            while (SocialHelper.instance.busy)
            {
                yield return null;
            }
        }
        if (!SocialHelper.instance.isSignIn)
        {
            if (doClear)
            {
                DoClear();
            }
            Connecting = false;
            yield break;
        }
        // Reset before the request so that only a reply received now counts; OnStatusUpdate sets
        // it.
        wasAnswer = false;
        yield return StartCoroutine(StatusRequest());
        // A failed request clears the old state only when the caller asked for clearing.
        if (doClear && !wasAnswer)
        {
            DoClear();
        }
        // Connecting is also reset when the coroutine exits early because sign-in failed.
        Connecting = false;
    }

    /// <summary>
    /// Drops the status, last result and race response, then notifies listeners so they see the
    /// empty state.
    /// </summary>
    private void DoClear()
    {
        Status = null;
        lastResult = null;
        raceResponse = null;
        if (onStatusUpdate != null)
        {
            onStatusUpdate();
        }
    }

    private void OnStatusUpdate(ChampionshipStatusResponse response, ChampionshipInfo info)
    {
        // Stores info and last result first, then Status, whose setter rebuilds ranks and timers;
        // the validation call and the listeners run only after all of these are stored.
        Info = info;
        wasAnswer = true;
        lastResult = response.LastResult;
        Status = response.Status;
        SupportRequest.ValidateChampionshipResult();
        fettyChampResultExtra = response.Extra;
        // A non-empty response Extra ensures that a winner-prize record exists on the stored
        // result.
        if(!String.IsNullOrEmpty(fettyChampResultExtra)) {
            if (ChampionshipResult.FettyChampWinerPrize == null){
                ChampionshipResult.FettyChampWinerPrize = new NetworkModel.ChampionshipFettyPrize();
            }
        }
        SaveRanks();
        // When no championship is running, announcement tracking is reset.
        if (!Started)
        {
            ResetAnnounceCurrentDay();
        }
        if (onStatusUpdate != null)
        {
            onStatusUpdate();
        }
    }

    /// <summary>
    /// reset CurrentAnnounceDay to decline duplicate announces in case event already finished
    /// </summary>
    private void ResetAnnounceCurrentDay()
    {
        const int reset = -1;
        // The profile is saved only when the value actually changes.
        if (ChampionshipResult.CurrentAnnounceDay != reset)
        {
            ChampionshipResult.CurrentAnnounceDay = reset;
            Settings.Instance.SaveProfile();
        }
    }

    private void OnRaceResponse(ChampionshipRaceResponse response)
    {
        raceResponse = response;
        if (onRaceUpdate != null)
        {
            onRaceUpdate(response);
        }
    }

    /// <summary>
    /// Copies the prize thresholds into the stored result only when its list is missing or empty,
    /// so the first status seen keeps them and later statuses do not overwrite them. Status must
    /// hold Prizes here.
    /// </summary>
    private void SaveRanks()
    {
        if (ChampionshipResult.RankInPercentList == null || ChampionshipResult.RankInPercentList.Count == 0)
        {
            ChampionshipResult.RankInPercentList = new List<int>();
            for (int i = 0; i < Status.Prizes.Count; i++)
            {
                ChampionshipResult.RankInPercentList.Add(Status.Prizes[i].RankInPercent);
            }
            Settings.Instance.SaveProfile();
        }
    }

    /// <summary>
    /// Folds the bonus reply into the last race response as deltas. If the race left rank 120 and
    /// the reply says 100, RankEarned changes by -20; if ScoreTotal goes from 500 to 560,
    /// ScoreEearnedWithBonus grows by 60. A stored race response is required.
    /// </summary>
    private void OnBoosterResponse(ChampionshipBonusResponse response)
    {
        raceResponse.Participants = response.Participants;
        // The delta must be taken before Rank is overwritten on the next line; the same order
        // holds for ScoreTotal below.
        raceResponse.RankEarned += response.Rank - raceResponse.Rank;
        raceResponse.Rank = response.Rank;
        raceResponse.ScoreEearnedWithBonus += response.ScoreTotal - raceResponse.ScoreTotal;
        raceResponse.ScoreTotal = response.ScoreTotal;
        raceResponse.BonusPurchasedBoosterInPercent = response.BonusPurchasedBoosterInPercent;
        if (onRaceUpdate != null)
        {
            onRaceUpdate(raceResponse);
        }
    }

    private void OnTicketResponse(ChampionshipGetTicketsResponse data)
    {
        tickets = data.Tickets;
    }

    /// <summary>
    /// Carries a worker thread's reply or error text; the coroutine reads it only after the thread
    /// ends.
    /// </summary>
    private class StatusResult
    {
        internal ChampionshipStatusResponse data;
        internal string message;
    }

    private class RaceResult
    {
        internal ChampionshipRaceResponse data;
        internal string message;
    }

    private class BoosterResult
    {
        internal ChampionshipBonusResponse data;
        internal string message;
    }

    private class TicketResult
    {
        internal ChampionshipGetTicketsResponse data;
        internal string message;
    }

    /// <summary>
    /// Up to three attempts, each with a fresh transport: the loop condition counts 3, 2, 1 and
    /// stops at 0. The first non-null reply ends the loop; otherwise message holds the last
    /// failure.
    /// </summary>
    private static StatusResult StatusWorker(string serverAddr, ChampionshipStatusRequest request)
    {
        int numRetries = 3;
        StatusResult result = new StatusResult();
        result.data = null;
        result.message = string.Empty;
        do
        {
            try
            {
                THttpClient transport = new THttpClient(new Uri(serverAddr));
                TCompactProtocol protocol = new TCompactProtocol(transport);
                ChampionshipService.Client client = new ChampionshipService.Client(protocol);
                transport.Open();
                result.data = client.status(request);
            }
            catch (ServiceException e)
            {
                result.message = "ChampionshipService: " + e.ToString();
            }
            catch (Exception e)
            {
           		result.message = "ChampionshipService: StatusWorker throws " + e.ToString();
            }
            if (result.data != null)
            {
                break;
            }
        }
        while (--numRetries > 0);
        return result;
    }

    private IEnumerator StatusRequest()
    {
        // A locked account skips the request entirely, which leaves wasAnswer false.
        if (Settings.Instance.profile.Account.ILocked)
        {
            yield break;
        }
        StatusResult result = null;
        ChampionshipStatusRequest request = new ChampionshipStatusRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        Action worker = () =>
            {
                result = StatusWorker(ServerAddr, request);
            };
        // The Thrift call blocks, so it runs on its own thread while this coroutine yields once
        // per frame until the thread ends. The thread writes result, which is only read after
        // that.
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        do
        {
            yield return null;
        }
        while (oThread.IsAlive);
        if (result.data == null)
        {
            Debug.LogError(result.message);
        }
        else
        {
            if (result.data != null)
            {
                // The info document is loaded before OnStatusUpdate, so the reply and its prize
                // info are handed over together.
                yield return StartCoroutine(LoadInfo(result.data.Status.Url));
            }
            OnStatusUpdate(result.data, championshipInfo);
        }
    }

    /// <summary>
    /// Leaves championshipInfo null on an empty url, a download error, a parse exception or a
    /// document missing any of the three prize URLs.
    /// </summary>
    private IEnumerator LoadInfo(string url)
    {
        championshipInfo = null;
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return null;
        }
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            yield break;
        }
        try
        {
            ChampionshipInfo info = FromXml(www.text);
            if (!string.IsNullOrEmpty(info.prizeUrl1) && !string.IsNullOrEmpty(info.prizeUrl2) && !string.IsNullOrEmpty(info.prizeUrl3))
            {
                championshipInfo = info;
            }
            else
            {
                Debug.LogError("Invalid championat info");
                yield break;
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Each row is a tag followed by a value. Tags compare case-insensitively, a row without a
    /// second cell gives an empty value, unknown tags are skipped, and a repeated tag keeps its
    /// last value.
    /// </summary>
    private ChampionshipInfo FromXml(string content)
    {
        Xml2Table.XmlData data = Xml2Table.LoadXmlFromString(content);
        ChampionshipInfo info = new ChampionshipInfo();
        List<string> headerRow = data.data[0];
        for (int i = 0; i < data.data.Count; i++)
        {
            List<string> row = data.data[i];
            if (row.Count == 0)
            {
                continue;
            }
            string tag = row[0].ToLower();
            string value = (row.Count <= 1) ? string.Empty : row[1];
            if (tag.Equals("url1"))
            {
                info.prizeUrl1 = value;
                continue;
            }
            if (tag.Equals("url2"))
            {
                info.prizeUrl2 = value;
                continue;
            }
            if (tag.Equals("url3"))
            {
                info.prizeUrl3 = value;
                continue;
            }
        }
        return info;
    }

    /// <summary>
    /// Clears the previous race reply first; outside a running championship it returns before
    /// building a request.
    /// </summary>
    public void SetupRace(int raceNum, int opponentRating, NetworkModel.Car car, bool hasBooster)
    {
        raceResponse = null;
        raceRequestInProgress = false;
        if (!Started)
        {
            return;
        }
        raceRequest = new ChampionshipRaceRequest();
        // A fresh id for each race; BoosterRequest copies it along with the player and
        // championship ids.
        raceRequest.RequestId = Settings.CreateNetworkId();
        raceRequest.ChampionshipId = Status.Id;
        raceRequest.ChampionshipDay = Status.Day;
        raceRequest.OpponentCarRating = opponentRating;
        raceRequest.RaceNumber = raceNum;
        raceRequest.CarId = car.Model;
        raceRequest.RaceCar = car.Upgrades.RaceMod;
        raceRequest.PurchasedBooster = hasBooster;
        raceRequest.PlayerId = SessionInfo.Instance.GetPlayerId();
    }

    /// <summary>
    /// Makes a single attempt, unlike StatusWorker.
    /// </summary>
    private static RaceResult RaceWorker(string serverAddr, ChampionshipRaceRequest request)
    {
        RaceResult result = new RaceResult();
        result.data = null;
        result.message = string.Empty;
        try
        {
            THttpClient transport = new THttpClient(new Uri(serverAddr));
            TCompactProtocol protocol = new TCompactProtocol(transport);
            ChampionshipService.Client client = new ChampionshipService.Client(protocol);
            transport.Open();
            result.data = client.race(request);
        }
        catch (ServiceException e)
        {
            result.message = "ChampionshipService: " + e.ToString();
        }
        catch (Exception e)
        {
            result.message = "ChampionshipService: RaceWorker throws " + e.ToString();
        }
        return result;
    }

    private IEnumerator RaceRequest()
    {
        // Exposed through RaceResultInProgress while the call runs.
        raceRequestInProgress = true;
        RaceResult result = null;
        Action worker = () =>
            {
                result = RaceWorker(ServerAddr, raceRequest);
            };
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        do
        {
            yield return null;
        }
        while (oThread.IsAlive);
        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }
            // A failed call still reaches OnRaceResponse with null, which clears raceResponse and
            // passes null to listeners.
            OnRaceResponse(result.data);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
        raceRequestInProgress = false;
    }

    /// <summary>
    /// Makes a single attempt, with the same transport setup as RaceWorker.
    /// </summary>
    private static BoosterResult BoosterWorker(string serverAddr, ChampionshipBonusRequest request)
    {
        BoosterResult result = new BoosterResult();
        result.data = null;
        result.message = string.Empty;
        try
        {
            THttpClient transport = new THttpClient(new Uri(serverAddr));
            TCompactProtocol protocol = new TCompactProtocol(transport);
            ChampionshipService.Client client = new ChampionshipService.Client(protocol);
            transport.Open();
          	result.data = client.bonus(request);
        }
        catch (ServiceException e)
        {
            result.message = "ChampionshipService: " + e.ToString();
        }
        catch (Exception e)
        {
           	result.message = "ChampionshipService: RaceWorker throws " + e.ToString();
        }
        return result;
    }

    private IEnumerator BoosterRequest()
    {
        BoosterResult result = null;
        ChampionshipBonusRequest request = new ChampionshipBonusRequest();
        request.RequestId = raceRequest.RequestId;
        request.PlayerId = raceRequest.PlayerId;
        request.ChampionshipId = raceRequest.ChampionshipId;
        Action worker = () =>
            {
                result = BoosterWorker(ServerAddr, request);
            };
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        do
        {
            yield return null;
        }
        while (oThread.IsAlive);
        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }
            // A null reply makes OnBoosterResponse throw; the exception is logged below, and
            // raceResponse keeps its earlier values.
            OnBoosterResponse(result.data);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    private ChampionshipStatus _status;
    private ChampionshipResult lastResult;
    private ChampionshipRaceResponse raceResponse;
    private bool initialTimeout;
    /// <summary>
    /// Set by OnStatusUpdate; lets ConnectToChampionat tell whether a reply arrived.
    /// </summary>
    private bool wasAnswer;
    private ChampionshipInfo championshipInfo;
    private ChampionshipRaceRequest raceRequest;
    private bool raceRequestInProgress;
    /// <summary>
    /// Local countdowns for the day end, championship end and next start, all restarted by the
    /// Status setter.
    /// </summary>
    private Timer dayTimer = new Timer();
    private Timer champTimer = new Timer();
    private Timer nextChampTimer = new Timer();
    private RanksTable ranks = new RanksTable();

    /// <summary>
    /// Makes a single attempt, with the same transport setup as the other workers.
    /// </summary>
    private static TicketResult TicketWorker(string serverAddr, ChampionshipGetTicketsRequest request)
    {
        TicketResult result = new TicketResult();
        result.data = null;
        result.message = string.Empty;
        try
        {
            THttpClient transport = new THttpClient(new Uri(serverAddr));
            TCompactProtocol protocol = new TCompactProtocol(transport);
            ChampionshipService.Client client = new ChampionshipService.Client(protocol);
            transport.Open();
            result.data = client.tickets(request);
        }
        catch (ServiceException e)
        {
            result.message = "ChampionshipService: " + e.ToString();
        }
        catch (Exception e)
        {
            result.message = "ChampionshipService: Tickets throws " + e.ToString();
        }
        return result;
    }

    private IEnumerator TicketRequest()
    {
        TicketResult result = null;
        ChampionshipGetTicketsRequest request = new ChampionshipGetTicketsRequest();
        request.PlayerId = SessionInfo.Instance.GetPlayerId();
        Action worker = () =>
        {
            result = TicketWorker(ServerAddr, request);
        };
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        do
        {
            yield return null;
        }
        while (oThread.IsAlive);
        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }
            // A failed call stores null tickets, so ticketsCount reads 0.
            OnTicketResponse(result.data);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Prize URLs read from the info document; LoadInfo accepts it only when all three are set.
    /// </summary>
    public class ChampionshipInfo
    {
        public string prizeUrl1;

        public string prizeUrl2;

        public string prizeUrl3;
    }

    /// <summary>
    /// Countdown that starts from a server value and runs on frame time, with Refresh resyncing it
    /// to the UnbiasedTime clock. For example, Init(100) followed by Refresh 30 unbiased seconds
    /// later gives 70, which then keeps falling with unscaled time.
    /// </summary>
    public class Timer
    {
        private long receiveTime;

        private float initialDuration;

        private float startTime;

        private float secondsLeft;

        public void Init(int duration)
        {
            receiveTime = UnbiasedTime.Instance.Now().Ticks;
            initialDuration = duration;
            startTime = Time.unscaledTime;
            secondsLeft = initialDuration;
        }

        public void Refresh()
        {
            long dt = UnbiasedTime.Instance.Now().Ticks;
            secondsLeft = initialDuration - (float)TimeSpan.FromTicks(dt - receiveTime).TotalSeconds;
            startTime = Time.unscaledTime;
        }

        /// <summary>
        /// Goes negative after expiry; Update uses this to detect a day that is more than 5 seconds
        /// over.
        /// </summary>
        public float SecondsLeft()
        {
            return secondsLeft - (Time.unscaledTime - startTime);
        }
    }
}
