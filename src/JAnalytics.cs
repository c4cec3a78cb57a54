/*
 * Sends analytics events and profile snapshots to a TCP server, and keeps them in the player's
 * profile while the server can't be reached. SendEvent, SendProfiel and OnSpend wrap data in a
 * MessageWrap and put it into a 16-slot ring buffer. A worker thread started in Start drains that
 * buffer, writing each message with a 4-byte length prefix. On the main thread, Update runs an
 * Offline/Resend/Online state machine. While offline, queued actions move into the profile's
 * AnalyticsStorage, and once the network is back they are put into the queue again before the
 * state returns to Online. writerIdx is changed by put and by the offline drain, readerIdx only by
 * the worker, and queueLock keeps a batch send and the drain apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using com.selsario.analytics;
using Thrift.Transport;
using UnityEngine;

public class JAnalytics : MonoBehaviour
{
    private enum State
    {
        Online = 0,
        Resend,
        Offline,
    }

    /// <summary>
    /// The ring buffer keeps one slot empty so a full queue can be told from an empty one, so at
    /// most 15 messages wait at a time.
    /// </summary>
    private const int queueSize = 16;

    public bool NetworkAvailable
    {
        get
        {
            // tcpConnected starts true. Until the worker's first connection attempt fails, the
            // network counts as available whenever the device reports internet reachability.
            return tcpConnected && Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
    public bool cheatInetOff = false;

    /// <summary>
    /// readerIdx is the next message to send and writerIdx is the next free slot; equal values mean
    /// the queue is empty.
    /// </summary>
    private volatile int readerIdx;
    private volatile int writerIdx;

    private volatile bool terminating = false;
    private volatile bool sendInProgress = false;
    private volatile bool establishing = false;
    /// <summary>
    /// Update sets this each frame from the stored actions. While stored data waits, it keeps the
    /// worker connecting even with an empty queue, so NetworkAvailable can turn true and start a
    /// resend.
    /// </summary>
    private volatile bool dataIsAvailable = true;
    private volatile bool tcpConnected = true;

    private MessageWrap[] queue = new MessageWrap[queueSize];
    private readonly object queueLock = new object();
    private byte[] answerBuffer = new byte[queueSize];

    private float profileLastSend = 0f;
    public float profileSendDelay = 30f;

    private State state = State.Offline;
    private int requestId = 0;

    public static JAnalytics Instance
    {
        get;
        private set;
    }

    private Thread oThread;

    private bool queueWasProcessed = false;

    private bool put(UserAction act)
    {
        MessageWrap wrap = new MessageWrap();
        wrap.Action = act;
        return put(wrap);
    }

    private bool put(MessageWrap wrap)
    {
        // The queue is full when writerIdx already sits on the slot just before readerIdx. With
        // readerIdx 0 and writerIdx 15, newWriterIdx is 15 and the put fails, so the caller keeps
        // the message.
        int newWriterIdx = (readerIdx - 1 + queueSize) % queueSize;
        if (newWriterIdx == writerIdx)
        {
            return false;
        }

        // The slot is filled before writerIdx moves past it, so the worker sees the message before
        // it sees the new index.
        queue[writerIdx] = wrap;
        writerIdx = (writerIdx + 1) % queueSize;

        return true;
    }

    /// <summary>
    /// Worker loop that runs on its own thread until terminating is set. Each pass either idles,
    /// connects, or sends one batch. A SocketException marks the link as down, waits 10 seconds and
    /// then closes the client.
    /// </summary>
    void SendWorker(string addr = "localhost")
    {
        int ansLen = 0;
        TcpClient myClient = null;
        NetworkStream writer = null;

        int idleCounter = 10;

        while (!terminating)
        {
            int sleepTime = 0;
            bool releaseResources = false;

            try
            {
                // With nothing queued and nothing stored, the connection is closed after 10 idle
                // passes of 100 ms (about one second). A closed client is no longer Connected, so
                // the next send reconnects.
                if (readerIdx == writerIdx && !dataIsAvailable)
                {
                    idleCounter--;
                    if (idleCounter <= 0)
                    {
                        if (myClient != null)
                        {
                            myClient.Close();
                        }
                        if (writer != null)
                        {
                            writer.Close();
                        }
                    }
                    Thread.Sleep(100);
                    continue;
                }
                else
                {
                    idleCounter = 10;
                }

                // Connects when there is no client, when the client was closed, or when the stream
                // can't be written. While establishing is set, Update skips its state machine.
                if (myClient == null || !myClient.Connected || !writer.CanWrite)
                {
                    establishing = true;

                    myClient = new TcpClient(addr, 159);
                    writer = myClient.GetStream();

                    establishing = false;
                }

                // Reaching this line means the connection is up, which is what lets
                // NetworkAvailable become true again after an outage.
                tcpConnected = true;

                // The connection was made only because stored data waits. There is nothing to send
                // yet; the Resend state will fill the queue.
                if (readerIdx == writerIdx)
                {
                    Thread.Sleep(100);
                    continue;
                }

                lock (queueLock)
                {
                    sendInProgress = true;

                    int sendSize = 0;
                    ansLen = 0;

                    int newIdx = readerIdx;
                    int numReadItems = 0;
                    // Writes messages from readerIdx until the queue is empty or the bytes written
                    // exceed SendBufferSize. The check runs before each write, so a batch can
                    // overshoot the limit by one message.
                    while (newIdx != writerIdx && sendSize <= myClient.SendBufferSize)
                    {
                        sendSize += DoWrite(queue[newIdx], writer);
                        numReadItems++;
                        newIdx = (readerIdx + numReadItems) % queueSize;
                    }
                    writer.Flush();

                    // readerIdx moves only after Flush returns, so an exception in the middle of a
                    // batch leaves the whole batch queued and it is sent again.
                    readerIdx = (readerIdx + numReadItems) % queueSize;
                }

                if (writer.DataAvailable)
                {
                    writer.Read(answerBuffer, ansLen, queueSize);
                }
            }
            catch (SocketException)
            {
                // NetworkAvailable turns false, so Update leaves Online or Resend for Offline. The
                // 10-second sleep below happens before the client is closed.
                tcpConnected = false;
                releaseResources = true;
                sleepTime = 10000;
            }
            catch (Exception)
            {
                // ignore other exceptions
            }
            finally
            {
                sendInProgress = false;
                establishing = false;
            }

            if (sleepTime > 0)
            {
                try
                {
                    // An Interrupt from ProcessOffline ends a sleep early. The resulting
                    // ThreadInterruptedException is caught here, or by the general catch for the
                    // 100 ms sleeps.
                    Thread.Sleep(sleepTime);
                }
                catch (Exception)
                {
                }
            }

            if (releaseResources)
            {
                try
                {
                    if (myClient != null)
                    {
                        myClient.Close();
                    }
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }
                catch (Exception)
                {
                    /* ignore */
                }
            }
        }

        if (myClient != null)
        {
            myClient.Close();
        }
        if (writer != null)
        {
            writer.Close();
        }
    }

    private int DoWrite(MessageWrap messageWrap, NetworkStream stream)
    {
        // Each frame is a 4-byte big-endian payload length followed by the compact-serialized
        // message. A 300-byte payload goes out as 00 00 01 2C plus 300 bytes, and the method
        // returns 304.
        byte[] data = TMemoryBuffer.SerializeCompact(messageWrap);
        int len = 4 + data.Length;
        byte[] header = BitConverter.GetBytes(data.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(header);
        }

        stream.Write(header, 0, 4);
        stream.Write(data, 0, data.Length);

        return len;
    }

    public static void SendProfiel(bool force)
    {
        if (Instance != null)
        {
            Instance._SendProfile(force);
        }
    }
    
    private void _SendProfile(bool force)
    {
        // Unforced sends are throttled by unscaled time. With the last send at 100 s and a delay
        // of 30 s, a call at 120 s is skipped and a call at 131 s goes out.
        if (!force && Time.unscaledTime - profileLastSend < profileSendDelay)
        {
            return;
        }
        profileLastSend = Time.unscaledTime;

        NetworkModel.Profile profile = Settings.Instance.profile;
        int tunedCarsCount = 0;
        for (int carIdx = 0; carIdx < profile.Cars.Count; carIdx++)
        {
            if (profile.Cars[carIdx].Upgrades.RaceMod)
            {
                tunedCarsCount++;
            }
        }
        Money fund = Settings.Instance.fund;
        // Each Currency is built from the in-game part of the balance and the rest of it. For
        // example, a premium balance of 50 with 30 in-game gives (30, 20).
        UserProfile profileData = new UserProfile(
            profile.Version.StrId,

            (int)profile.ProgressEvents.IngameTime,
            profile.ProgressEvents.Sessions,
            profile.ProgressEvents.LastTutorEvent,

            Fame.instance.level,
            new Currency((int)fund.premium_ingame_part, (int)(fund.premium - fund.premium_ingame_part)),
            new Currency((int)fund.common_ingame_part, (int)(fund.common - fund.common_ingame_part)),
            
            profile.Cars.Count,
            tunedCarsCount,

            profile.Analytics.PaymentBase,
            TMemoryBuffer.SerializeCompact(profile.Analytics.ExtProfile));

        MessageWrap wrap = new MessageWrap();
        wrap.Profile = profileData;
        // The result of put is not checked, so with a full queue this snapshot is not kept
        // anywhere.
        put(wrap);
    }

    /// <summary>
    /// Depends on the order of the enum. Every value from BuyMoney1 to DeliveryToTrash and from
    /// BetFromCar to CoinsCollectedRacer, both ranges inclusive, counts as a money event, as do
    /// SpendGold and PotentialPurchase. A new member placed inside either range becomes a money
    /// event too.
    /// </summary>
    private static bool isMoneyEvt(GameEvents.Event evt)
    {
        if ((int)GameEvents.Event.BuyMoney1 <= (int)evt && (int)evt <= (int)GameEvents.Event.DeliveryToTrash)
        {
            return true;
        }

        if ((int)GameEvents.Event.BetFromCar <= (int)evt && (int)evt <= (int)GameEvents.Event.CoinsCollectedRacer)
        {
            return true;
        }

        if (evt == GameEvents.Event.SpendGold || evt == GameEvents.Event.PotentialPurchase)
        {
            return true;
        }

        return false;
    }

    private static UserAction wrap(GameEvents.Event evt, params string[] parms)
    {
        NetworkModel.Profile profile = Settings.Instance.profile;
        // Stamps the action with the version, the in-game time and the session count at the moment
        // it is wrapped, not when it is sent.
        UserAction act = new UserAction(profile.Version.StrId, (int)evt, (int)profile.ProgressEvents.IngameTime, profile.ProgressEvents.Sessions);
        act.Params = new List<string>(parms);
        return act;
    }

    private IEnumerator SendEventRoutine(GameEvents.Event evt, params string[] parms)
    {
        // Money events skip the wait, so a newer request never supersedes them.
        int current = ++requestId;
        // wait 2 frames before sending; a newer event requested meanwhile supersedes this one
        if (!isMoneyEvt(evt))
        {
            yield return null;
            yield return null;
            if (requestId != current)
            {
                yield break;
            }
        }

        UserAction action = wrap(evt, parms);

        // When the state is not Online or the queue is full, the action goes to storage. Money
        // actions are appended; a non-money action replaces LastAction, so only the latest one is
        // kept.
        if (state != State.Online || !put(action))
        {
            AnalyticsStorage profile = Settings.Instance.profile.Analytics;
            if (isMoneyEvt(evt))
            {
                profile.MonetizationAction.Add(action);
            }
            else
            {
                profile.LastAction = action;
            }
        }
    }

    void Start()
    {
        Instance = this;
        state = State.Offline;

        // The server's address comes from the game's settings (Resources/AnalyticsAddress).
        string addr = (Resources.Load("AnalyticsAddress") as TextAsset).text.Trim();
        oThread = new Thread(() => { SendWorker(addr); });
        oThread.Start();
        // The first profile skips the throttle and is queued while the state is still Offline. If
        // the device reports internet reachability, the first Update moves to Resend instead of
        // draining the queue.
        _SendProfile(true);
    }

    void Update()
    {
        AnalyticsStorage profile = Settings.Instance.profile.Analytics;
        dataIsAvailable = profile.MonetizationAction.Count > 0 || profile.LastAction != null;

        // While the worker is inside its connect step, no state change is made.
        if (establishing)
        {
            return;
        }

        switch (state)
        {
            case State.Offline:
                ProcessOffline();
                break;

            case State.Resend:
                ResendEvents();
                break;

            case State.Online:
                ProcessOnline();
                break;
        }
    }

    private void ProcessOffline()
    {
        // When the network is back, the state switches to Resend and the worker is interrupted so
        // it stops sleeping and serves the queue.
        if (NetworkAvailable)
        {
            state = State.Resend;
            oThread.Interrupt();
            return;
        }

        // The queue is drained into storage only once per offline period. ProcessOnline and
        // ResendEvents clear the flag when the network is lost.
        if (queueWasProcessed)
        {
            return;
        }

        // TryEnter does not block, so a batch send in progress never stalls the frame; the drain
        // is retried on the next frame.
        if (sendInProgress || !Monitor.TryEnter(queueLock))
        {
            return;
        }

        try
        {
            queueWasProcessed = true;

            AnalyticsStorage profile = Settings.Instance.profile.Analytics;
            int idx = readerIdx;
            while (idx != writerIdx)
            {
                MessageWrap msg = queue[idx];
                idx = (idx + 1) % queueSize;

                // Profile messages have no Action and are dropped along with the rest of the
                // queue. Money actions are appended in queue order; for other actions, the newest
                // one overwrites LastAction.
                if (msg.Action != null)
                {
                    if (isMoneyEvt((GameEvents.Event)msg.Action.Action))
                    {
                        profile.MonetizationAction.Add(msg.Action);
                    }
                    else
                    {
                        profile.LastAction = msg.Action;
                    }
                }
            }
            writerIdx = readerIdx;
        }
        finally
        {
            Monitor.Exit(queueLock);
        }
    }

    private void ProcessOnline()
    {
        if (!NetworkAvailable)
        {
            // Clearing the flag lets the next offline period drain the queue again.
            queueWasProcessed = false;

            state = State.Offline;
        }
    }

    private void ResendEvents()
    {
        if (!NetworkAvailable)
        {
            queueWasProcessed = false;
            state = State.Offline;
            return;
        }

        int idx = 0;
        AnalyticsStorage profile = Settings.Instance.profile.Analytics;
        // Stored money actions are put back in order until the queue fills. With 20 stored and an
        // empty queue, 15 go in, RemoveRange drops those 15, and 5 stay for later frames.
        for (; idx < profile.MonetizationAction.Count; idx++)
        {
            if (!put(profile.MonetizationAction[idx]))
            {
                break;
            }
            profile.MonetizationAction[0] = null;
        }
        profile.MonetizationAction.RemoveRange(0, idx);

        // LastAction is queued only after every money action has been queued, so it stays behind
        // them.
        if (profile.MonetizationAction.Count == 0 && profile.LastAction != null && put(profile.LastAction))
        {
            profile.LastAction = null;
        }

        // The state becomes Online only once storage is empty; until then Update calls this method
        // every frame.
        if (profile.MonetizationAction.Count == 0 && profile.LastAction == null)
        {
            state = State.Online;
        }
    }

    public static void OnSpend(int realPrime, int realComm)
    {
        if (Instance == null)
        {
            return;
        }

        // Any real spending forces a profile send past the throttle; otherwise profileSendDelay
        // applies.
        Instance._SendProfile(realPrime > 0 || realComm > 0);
    }

    public static void SendEvent(GameEvents.Event evt, params string[] parms)
    {
        if (!Instance)
        {
            return;
        }

        switch (evt)
        {
            // LevelStats events are never sent or stored.
            case GameEvents.Event.LevelStats: return;
        }

        // When the state is not Online, the event is stored at once with no two-frame wait, and a
        // money event is moved from LastAction into MonetizationAction.
        if (Instance.state != State.Online)
        {
            AnalyticsStorage profile = Settings.Instance.profile.Analytics;
            profile.LastAction = wrap(evt, parms);
            if (isMoneyEvt(evt))
            {
                profile.MonetizationAction.Add(profile.LastAction);
                profile.LastAction = null;
            }
        }
        else
        {
            Instance.StartCoroutine(Instance.SendEventRoutine(evt, parms));
        }
    }

    void OnDestroy()
    {
        // The worker checks this flag only at the top of its loop, so it may first finish a sleep
        // of up to 10 seconds.
        terminating = true;
    }
}
