/*
 * Keeps one persistent ladder object and reports each finished race to the ladder server. On its
 * first frame it waits briefly, then requires the player to be signed in to the game network
 * before it clears Connecting. FinishRequest builds a RaceEndRequest whose payload is the player's
 * serialized profile, cars and shift log. It sends the request over Thrift compact-over-HTTP on a
 * background thread and polls that thread once per frame. When a reply arrives it grants money and
 * passes the returned race context and player to SetupCurrent. SetupCurrent stores them as the
 * selected game in the profile, with every reward amount multiplied by five.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using com.cyrevex.dragracing.protocol.common;
using com.cyrevex.dragracing.protocol.ladder;
using dependency;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class OnlineLadder : MonoBehaviour
{
    /// <summary>
    /// The getter returns productionAddr_ol; testAddr_ol is never read here.
    /// </summary>
    public string ServerAddr
    {
        get { return productionAddr_ol; }
    }
    /// <summary>
    /// WIN_URL_PREFIX, LEADERBOARD_SIZE and Attemps are not read anywhere in this class.
    /// </summary>
    public const string WIN_URL_PREFIX = "win_url:";
    public const int LEADERBOARD_SIZE = 16;
    public const int Attemps = 3;

    private static OnlineLadder _instance;
    private static bool _exit;

    public string productionAddr_ol;
    public string testAddr_ol;

    /// <summary>
    /// Creates the component on a new GameObject the first time it is read, but only while _exit is
    /// false; otherwise it returns whatever _instance already holds, which can be null.
    /// </summary>
    public static OnlineLadder Instance
    {
        get
        {
            if (!_exit)
            {
                if (_instance == null)
                {
                    _instance = new GameObject("OnlineLadder").AddComponent<OnlineLadder>();
                }
            }
            return _instance;
        }
    }

    private bool _connecting;
    private Player _player;

    /// <summary>
    /// A second OnlineLadder that awakes after the first one disables itself and keeps the existing
    /// _instance, so only the first survives scene loads.
    /// </summary>
    void Awake()
    {
        if (_instance)
        {
            enabled = false;
            return;
        }
        Connecting = false;

        DontDestroyOnLoad(gameObject);

        OnlineLadder._instance = this;
    }

    private bool initialTimeout;
    public float timeout = 0;

    /// <summary>
    /// Connecting and initialTimeout stay true through a 0.1 s wait and the end of the next frame,
    /// then Connect starts the sign-in routine.
    /// </summary>
    IEnumerator Start()
    {
        Connecting = true;
        initialTimeout = true;

        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();

        Connect(false);

        initialTimeout = false;
    }

    /// <summary>
    /// Both parameters are ignored; each call starts a new ConnectRoutine.
    /// </summary>
    public void Connect(bool force, bool clear = true)
    {
        StartCoroutine(ConnectRoutine());
    }

    private int topRankOnThisDevice = int.MaxValue;

    /// <summary>
    /// Starts sign-in only when the player is not signed in, then waits while SocialHelper reports
    /// busy. If sign-in still fails the routine exits with Connecting left true, so Connecting
    /// becomes false only for a signed-in player.
    /// </summary>
    IEnumerator ConnectRoutine()
    {
        var waitSignIn = false;
        if (!SocialHelper.instance.isSignIn)
        {
            SocialHelper.instance.AssociateWithGameNetwork();
            waitSignIn = true;
        }
        if (waitSignIn)
        {
            while (SocialHelper.instance.busy)
            {
                yield return null;
            }
        }
        if (!SocialHelper.instance.isSignIn)
        {
            yield break;
        }
        Connecting = false;
    }

    public com.cyrevex.dragracing.protocol.ladder.Player Player
    {
        get { return _player; }
    }

    /// <summary>
    /// Sixteen letters act as hex digits for bytesToHex: nibble 0 maps to 'a' and 15 to 'p'.
    /// </summary>
    protected static char[] codeArray = "abcdefghijklmnop".ToCharArray();

    public bool Connecting { get; private set; }

    void Update()
    {
        
    }

    /// <summary>
    /// Changes the player object in place: DailyReward 40 becomes 200. A second call on the same
    /// object would give 1000.
    /// </summary>
    private static void Denominate(com.cyrevex.dragracing.protocol.ladder.Player player)
    {
        if (player == null)
        {
            return;
        }

        player.DailyReward *= 5;
        player.NextReward *= 5;
        if (player.CollectedDailyReward != null)
        {
            player.CollectedDailyReward.Reward *= 5;
        }
    }

    /// <summary>
    /// Selected is assigned before the loop because the loop reads the opponents from
    /// onlineLadder.Selected.Context. That context is deserialized from contextSigned, so those
    /// opponents are the ones scaled.
    /// </summary>
    public static void SetupCurrent(RaceContextSigned contextSigned, com.cyrevex.dragracing.protocol.ladder.Player player)
    {

        NetworkModel.OnlineLadder onlineLadder = Settings.Instance.profile.ProgressEvents.OnlineLadder;
        NetworkModel.SelectedGame selectedGame = new NetworkModel.SelectedGame(contextSigned, 
            Notifications.GetGlobalTime(), TMemoryBuffer.DeSerializeCompact<RaceContext>(contextSigned.RaceContext));
        onlineLadder.Selected = selectedGame;
        selectedGame.Player = player;

        Denominate(player);

        foreach (Opponent opponent in onlineLadder.Selected.Context.Opponents)
        {
            opponent.DailyReward *= 5;
            opponent.NextReward *= 5;
        }
    }

    /// <summary>
    /// Runs FinishRequest on the singleton, which is created if needed. A null opponent is sent as
    /// a null id, and the shift log recorded by OnlineLadderController.raceInfo is attached.
    /// </summary>
    public static void OnRaceResult(int place, Opponent defeatedOpponent, float raceTime, RaceContextSigned context)
    {
        Instance.StartCoroutine(Instance.FinishRequest(place,
            defeatedOpponent == null ? null : defeatedOpponent.Id,
            raceTime,
            context,
            OnlineLadderController.raceInfo));
    }

    /// <summary>
    /// Replaces a null name or avatar URL with an empty string before they go into the serialized
    /// payload.
    /// </summary>
    private static string NotNull(string str)
    {
        return str == null ? string.Empty : str;
    }

    /// <summary>
    /// Appends the grade of each card with Grade above zero, then a 0 terminator. Grades [2, 0, 3]
    /// become bytes 2, 3, 0, so a zero byte always marks the end of a group.
    /// </summary>
    private static void Push(List<byte> bytes, List<NetworkModel.UpgradeCard> cards)
    {
        for (int k = 0; k < cards.Count; ++k)
        {
            if (cards[k].Grade > 0)
            {
                bytes.Add((byte) cards[k].Grade);
            }            
        }
        bytes.Add(0);
    }

    /// <summary>
    /// For each car in the profile, the seven upgrade groups are written in a fixed order, each
    /// ending with its own 0. A car without upgrades therefore gives seven zero bytes.
    /// </summary>
    private static List<NetworkModel.SCar> CollectCars()
    {
        List<NetworkModel.SCar> cars = new List<NetworkModel.SCar>();
        for (int i = 0; i < Settings.Instance.profile.Cars.Count; ++i)
        {
            NetworkModel.Car src = Settings.Instance.profile.Cars[i];

            List<byte> upgrades = new List<byte>();
            Push(upgrades, src.Upgrades.Engine);
            Push(upgrades, src.Upgrades.Induction);            
            Push(upgrades, src.Upgrades.Drivetrain);
            Push(upgrades, src.Upgrades.Intake);
            Push(upgrades, src.Upgrades.Tires);
            Push(upgrades, src.Upgrades.Weight);
            Push(upgrades, src.Upgrades.Nitro);

            NetworkModel.SCar dst = new NetworkModel.SCar(src.Model, src.Upgrades.RaceMod, src.Upgrades.TurboCharged,
                                                src.Upgrades.NitroSystem, upgrades.ToArray());
            cars.Add(dst);
        }

        return cars;
    }

    /// <summary>
    /// Fills Sprof on the object it is given and returns that same object, so it can wrap the
    /// constructor call.
    /// </summary>
    private static NetworkModel.OnlineOpponentInfo FillInfo(NetworkModel.OnlineOpponentInfo opp)
    {
        opp.Sprof = new NetworkModel.SProfile(Settings.Instance.profile.ProgressEvents.Tutorial,
                    Settings.Instance.profile.ProgressEvents.PurchaseNumber,
                    CollectCars(),
                    Settings.Instance.fund.premium,
                    Settings.Instance.fund.common,
                    Settings.Instance.profile.CareerData.Fame
                    );
        return opp;
    }

    /// <summary>
    /// The worker sets message only when the service call throws; on success it sets data.
    /// </summary>
    public class EndResponseWrap
    {
        public RaceEndResponse data;
        public string message;
    }

    public bool inFinishRequest { get; private set; }

    /// <summary>
    /// Each byte becomes two letters from codeArray, high nibble first: 0x3C gives "dm".
    /// </summary>
    public static string bytesToHex(byte[] bytes)
    {
        char[] c = new char[bytes.Length*2];

        for (int i = 0; i < bytes.Length; ++i) 
        {
            int b = bytes[i] & 0xff;
            c[i * 2] = codeArray[b >> 4];  
            c[i * 2 + 1] = codeArray[b & 0x0f];
        }

        var result = new string(c);
        return result;
    }

    /// <summary>
    /// Runs on a worker thread and touches no Unity objects. ServiceException is caught first so
    /// that errors reported by the server get a different message prefix from transport or URI
    /// failures.
    /// </summary>
    private static EndResponseWrap RaceFinishWorker(string serverAddr, RaceEndRequest request)
    {
        var wrap = new EndResponseWrap();
        try
        {
            THttpClient transport = new THttpClient(new Uri(serverAddr));
            TProtocol protocol = new TCompactProtocol(transport);
            OnlineLadderService.Client client = new OnlineLadderService.Client(protocol);
            transport.Open();
            wrap.data = client.raceEnd(request);
        }
        catch (ServiceException e)
        {
            wrap.message = "OnlineLadderService: " + e;
        }
        catch (Exception e)
        {
            wrap.message = "OnlineLadderService: raceEnd throws " + e;
        }
        return wrap;
    }

    /// <summary>
    /// inFinishRequest stays true from the start until the reply has been handled, and it is also
    /// cleared when the thread cannot be started.
    /// </summary>
    public IEnumerator FinishRequest(int place, byte[] opponentId, float raceTime, RaceContextSigned signedContext, NetworkModel.RaceInfo raceInfo)
    {         
        inFinishRequest = true;
        
        RaceEndRequest request = new RaceEndRequest();
        request.RaceContextSigned = signedContext;
        request.RaceDetails = new RaceDetails();
        // Seconds become whole milliseconds: 12.3456 s gives 12345.
        request.RaceDetails.RaceTimeInMillis = (int) (raceTime*1000f);
        if (opponentId != null)
        {
            request.DefeatedOpponentId = opponentId;
        }

        var payloadObject = FillInfo(new NetworkModel.OnlineOpponentInfo(NotNull(SocialHelper.instance.userName),
            Settings.Instance.currentCar, raceInfo, NotNull(SocialHelper.instance.avatarUrl)));
        request.RaceDetails.Payload = TMemoryBuffer.SerializeCompact(payloadObject);
        

        EndResponseWrap result = null;
        // The address is read here on the main thread so the worker only captures a string.
        string serverAddr = Instance.ServerAddr;
        System.Action worker = () => { result = RaceFinishWorker(serverAddr, request); };
        System.Threading.Thread oThread;
        try
        {
            oThread = new System.Threading.Thread(new System.Threading.ThreadStart(worker));
            oThread.Start();
        }
        catch (Exception e)       
        {
            Debug.LogException(e);

            inFinishRequest = false;
            yield break;
        }
        // Yields at least one frame, then polls until the worker ends. After that, result has been
        // assigned by the lambda and is safe to read.
        do
        {
            yield return null;   
        } while (oThread.IsAlive);

        if (result.data == null)
        {
            Debug.LogError(result.message);
        }
        else
        {
            try
            {
                // The second Money value is 4 minus place: first place gives 3 and third place
                // gives 1.
                Money.AddIt(new Money(0, (4 - place)));
                // An exception from granting money or storing the new context is logged, and
                // inFinishRequest is still reset below.
                SetupCurrent(result.data.RaceContextSigned, result.data.Player);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            } 
        }

        inFinishRequest = false;
    }
}
