/*
 * Player-side controller for a ladder race. When first activated it sends raceStart to the ladder
 * server on a background thread and keeps the countdown from starting until a valid race context
 * comes back. While racing it logs every gear change and the latest nitro use, with the overrevs
 * counted between changes, into the static raceInfo. It also moves opponents that are far ahead or
 * behind onto a layer without collisions. When deactivated after the race has started, it turns
 * the driver stats into a static RaceResult. The static fields outlive this component and are read
 * by other classes, such as OnlineLadder, which sends raceInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CarX;
using CodeStage.AntiCheat.ObscuredTypes;
using com.cyrevex.dragracing.protocol.ladder;
using dependency;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class OnlineLadderController : CarController
{

    /// <summary>
    /// context is set only when the response arrived and its RaceContext bytes deserialized without
    /// error.
    /// </summary>
    public class StartResponseWrap
    {
        public RaceStartResponse response;
        public RaceContext context;
        public string message;
    }

    public class RaceResult
    {
        public Opponent defeatedOpponent;
        public ObscuredInt place;
        public float raceTime;
    }

    /// <summary>
    /// state is true while the opponent sits on the no-collision layer, so the layer is only
    /// written when the flag changes.
    /// </summary>
    private class State
    {
        internal CarDragRace opp;
        internal bool state;
    }

    public static NetworkModel.SelectedGame ladderInfo;
    public static Dictionary<string, LadderInit.OpponentInfo> opponentsInfo;
    /// <summary>
    /// Counts start requests; every request after the first is sent with Replay set.
    /// </summary>
    public static ObscuredInt restartN;
    public static RaceResult raceResult;
    public static RaceStartResponse startResponse;
    public static NetworkModel.RaceInfo raceInfo;

    public float timeoutBeforeCountdown = 3.0f;

    public float nonCollidableOpponentsDistanceForward = 30.0f;
    public float nonCollidableOpponentsDistanceBack = 10.0f;


    private int overrevsCount;
    private bool raceStarted;
    private float optimalRpm;
    private bool inOverRev;
    private float startTime;
    private bool startRequest;
    private bool inRace;

    /// <summary>
    /// Runs on the worker thread started by StartRequest, so it touches no Unity objects; errors go
    /// into message instead of propagating.
    /// </summary>
    private static StartResponseWrap Start(string serverAddr, RaceStartRequest request)
    {
        var wrap = new StartResponseWrap();
        try
        {
            THttpClient transport = new THttpClient(new Uri(serverAddr));
            TProtocol protocol = new TCompactProtocol(transport);
            OnlineLadderService.Client client = new OnlineLadderService.Client(protocol);
            transport.Open();
            wrap.response = client.raceStart(request);
        }
        catch (ServiceException e)
        {
            wrap.message = "OnlineLadderService: " + e;
        }
        catch (Exception e)
        {
            wrap.message = "OnlineLadderService: raceStart throws " + e;
        }
        return wrap;
    }

    /// <summary>
    /// Coming back from a pause before a race result exists sends the player to the garage, because
    /// raceResult is null from race start until deactivation.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus && raceResult == null)
        {
            ActionButton.LoadGarage();
        }            
    }

    private IEnumerator StartRequest(RaceContextSigned signedContext)
    {
        var pauseBtn = this.ResolveType<ActionButton>("pauseBtn", true);
        if (pauseBtn)
        {
            pauseBtn.gameObject.SetActive(false);
        }
        Race race = Race.Instance;
        // startDisabled records whether input start was blocked here, and only in that case is GAS
        // re-enabled and the stage forced ready later.
        var startDisabled = race.DisableStartByInput();

        StartResponseWrap result = null;
        RaceStartRequest request = new RaceStartRequest();
        request.RaceContextSigned = signedContext;
        request.Replay = restartN > 0;
        restartN += 1;

        string addr = OnlineLadder.Instance.ServerAddr;
        System.Action worker = () =>
        {
            result = Start(addr, request);
        };

        // Unlike OnlineLadder.FinishRequest, thread creation here is not inside try/catch.
        System.Threading.Thread oThread = new System.Threading.Thread(new System.Threading.ThreadStart(worker));
        oThread.Start();

        yield return null; //supress: Only coroutines started on MonoBehaviours can be stopped as a coroutine (start on HSV).

        if (startDisabled)
        {
            race.enabledControls.Remove(Race.Controls.GAS);
        }
        
        do
        {
            yield return null;
        } while (oThread.IsAlive);

        // startResponse is stored even if the context bytes later fail to deserialize, but without
        // a context the player is still sent to the garage.
        if (result.response == null)
        {
            Debug.LogError(result.message);
        }
        else
        {
            startResponse = result.response;

            try
            {
                result.context = TMemoryBuffer.DeSerializeCompact<RaceContext>(result.response.RaceContextSigned.RaceContext);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        if (result.context == null)
        {
            ActionButton.LoadGarage();
        }
        else if (startDisabled)
        {
            // The countdown begins only after a valid context and a further timeoutBeforeCountdown
            // seconds, 3 by default.
            yield return new WaitForSeconds(timeoutBeforeCountdown);
            race.ForceStageReady(0);
        }
    }

    public override void Awake()
    {
        base.Awake();
        startRequest = false;
        // The static raceInfo is cleared so that a previous race's shift log is not reused before
        // OnRaceStart builds a new one.
        raceInfo = null;
    }
    
    public override void OnRaceStart()
    {
        base.OnRaceStart();

        // The log starts with a gear 1 entry holding the launch rpm, zero overrevs and zero time.
        raceInfo = new NetworkModel.RaceInfo(new List<NetworkModel.RaceOpperation>());
        raceInfo.Gears.Add(new NetworkModel.RaceOpperation(1, 0, car.carX.rpm, 0));
        raceResult = null;
        
        var c = car.carX;
        c.onGearChange += onGearChange;
        car.onNitro += onNitro;

        overrevsCount = 0;
        raceStarted = true;
        optimalRpm = car.rpmInterpolator.optimal;
        inOverRev = false;
        startTime = Time.time;
        inRace = true;
        StartCoroutine(NotCollidableOpponents());
    }

    /// <summary>
    /// Progress is a fraction of the race length, so both distances are converted to fractions. On
    /// a 400 m race the defaults give 0.075 ahead and 0.025 behind, so an opponent 0.1 ahead loses
    /// collisions and one 0.05 ahead keeps them. When inRace becomes false, every opponent goes
    /// back to the normal layer.
    /// </summary>
    IEnumerator NotCollidableOpponents()
    {
        var normalLayer = LayerMask.NameToLayer("Cars");
        var noCollisionLayer = LayerMask.NameToLayer("CarNoTrafficCollision");

        var oppStates = new List<State>();
        CarDragRace player = null;
        foreach (var car in Race.Instance.cars)
        {
            if (!car.isPlayerCar)
            {
                oppStates.Add(new State{opp = car});
            }
            else
            {
                player = car;
            }
        }

        var deltaFwd = nonCollidableOpponentsDistanceForward/TrackControl.Instance.GetRaceLength();
        var deltaBack = nonCollidableOpponentsDistanceBack/TrackControl.Instance.GetRaceLength();
        while (inRace)
        {
            yield return null;

            var playerPos = TrackControl.Instance.GetProgress(player);
            for (int i = 0; i < oppStates.Count; i++)
            {
                var relativePos = TrackControl.Instance.GetProgress(oppStates[i].opp) - playerPos;
                var state = relativePos < -deltaBack || deltaFwd < relativePos;
                if (oppStates[i].state != state)
                {
                    oppStates[i].state = state;
                    oppStates[i].opp.gameObject.layer = state ? noCollisionLayer : normalLayer;
                }
            }
        }

        for (int i = 0; i < oppStates.Count; i++)
        {
            oppStates[i].opp.gameObject.layer = normalLayer;
        }
    }

    /// <summary>
    /// The start request goes out on the first activation only, and it needs ladderInfo to be set
    /// beforehand. Deactivation ends the collision coroutine, and after a race has started it also
    /// unhooks the handlers.
    /// </summary>
    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state && !startRequest)
        {
            startRequest = true;            
            CoroutineStarter.StartCoroutine(StartRequest(ladderInfo.SignedContext));
        }
        if (!state)
        {
            inRace = false;
        }
        if (raceStarted)
        {
            if (!state)
            {
                var c = car.carX;
                c.onGearChange -= onGearChange;
                car.onNitro -= onNitro;

                // A result is built only when raceStart succeeded. A player missing from the stats
                // gets index -1, so place is 0.
                if (startResponse != null)
                {
                    raceResult = new RaceResult();
                    var list = stats.GetDriversStats();
                    var index = list.FindIndex(s => true == s.isPlayer);
                    raceResult.place = index + 1;
                    if (index >= 0 && list[index].success)
                    {
                        raceResult.raceTime = list[index].raceTime;
                        // Drivers listed after the player are searched. Among the ones found in
                        // opponentsInfo by name, the one with the lowest Rank becomes the defeated
                        // opponent: ranks 12 and 7 give 7.
                        for (int i = index + 1; i < list.Count; ++i)
                        {
                            LadderInit.OpponentInfo opp;
                            if (opponentsInfo.TryGetValue(list[i].driverName, out opp))
                            {
                                if ((raceResult.defeatedOpponent == null) ||
                                    (opp.opponent.Rank < raceResult.defeatedOpponent.Rank))
                                {
                                    raceResult.defeatedOpponent = opp.opponent;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each entry holds the new gear, the overrevs since the last change, the rpm at the shift and
    /// the seconds since the previous shift or the start. Shifting to 3 after 2.4 s with one
    /// overrev gives (3, 1, rpm, 2.4).
    /// </summary>
    void onGearChange(int gear)
    {
        raceInfo.Gears.Add(new NetworkModel.RaceOpperation(gear, overrevsCount, car.carX.rpm, Time.time - startTime));
        overrevsCount = 0;
        inOverRev = false;
        optimalRpm = car.rpmInterpolator.optimal;
        startTime = Time.time;
    }

    /// <summary>
    /// Each nitro use replaces NitroOn, so only the last one is kept, timed from the latest gear
    /// change.
    /// </summary>
    void onNitro()
    {
        raceInfo.NitroOn = new NetworkModel.RaceOpperation(car.carX.gear, overrevsCount, car.carX.rpm, Time.time - startTime);
    }

    /// <summary>
    /// An overrev counts once per rise to or above optimalRpm, not once per fixed step.
    /// </summary>
    public override void FixedUpdateImpl()
    {
        base.FixedUpdateImpl();
        
        if (car.carX.rpm >= optimalRpm)
        {
            if (!inOverRev)
            {
                overrevsCount += 1;
            }
            inOverRev = true;
        }
        else
        {
            inOverRev = false;
        }
        
    }
}
