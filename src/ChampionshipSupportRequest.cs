/*
 * Sends one throttled championship-support request over TCP and stores the answer in the saved
 * profile. Send refuses while an earlier request is pending, unless more than 60 seconds have
 * passed. SendRequest builds the message from the encrypted online id, a serialized network save
 * and the player's social identity. onSupportResponse stores the returned request id, time and
 * championship code, then marks the request done.
 */
using System;
using UnityEngine;
using Thrift.Transport;
using com.selsario.services;
using NetworkModel;

public class ChampionshipSupportRequest
{
    private const double WAIT_SECONDS = 60;

    static TcpRequest tcpRequest;

    /// <summary>
    /// MinValue makes the first IsDone call report done.
    /// </summary>
    static DateTime timeRequested = DateTime.MinValue;

    static bool _isDone = false;

    /// <summary>
    /// Also acts as a timeout: once more than 60 seconds have passed since the last Send, a pending
    /// request counts as done even with no answer.
    /// </summary>
    public static bool IsDone()
    {
        TimeSpan timeFromLastRequest = DateTime.Now - timeRequested;
        if (timeFromLastRequest.TotalSeconds > WAIT_SECONDS)
        {
            _isDone = true;
        }
        return ChampionshipSupportRequest._isDone;
    }


    public static void Send(byte[] champID)
    {
        if (!IsDone())
        {
            return;
        }
        // Marked busy and time-stamped before sending, so repeated calls within 60 seconds return
        // early.
        ChampionshipSupportRequest._isDone = false;
        timeRequested = DateTime.Now;
        ChampionshipSupportRequest.SendRequest(ServiceOpp.SupportChampionship, champID, 0, new TcpRequest.OnResponse(ChampionshipSupportRequest.onSupportResponse));
    }

    private static void SendRequest(ServiceOpp oppType, byte[] champID, int env = 0, TcpRequest.OnResponse onResponse = null)
    {
        Debug.LogError(" Championship1PercentRequests  Send request ");
        if (ChampionshipSupportRequest.tcpRequest == null)
        {
            ChampionshipSupportRequest.tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);
        }
        byte[] onlineBuffer = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        MessageWrap messageWrap = new MessageWrap(onlineBuffer, oppType);
        GoogleSave googleSave = Settings.Instance.CreateNetworkSave();
        messageWrap.Profile = new UserProfile(TMemoryBuffer.SerializeCompact<GoogleSave>(googleSave)); 
        messageWrap.Profile.DeviceId = SocialHelper.instance.deviceId;
        messageWrap.Profile.Name = SocialHelper.instance.userName;
        messageWrap.Profile.SocialId = SessionInfo.Instance.SocialId();
        messageWrap.Env = env;
        messageWrap.SupportChampionship = new SupportChampionship(champID);
        messageWrap.SupportChampionship.ChampionshipNumber = 0;
        // Sets the lowest bit of Env; with the default env of 0 the sent value is 1.
        messageWrap.Env |= 1;
        CoroutineStarter.StartCoroutine(ChampionshipSupportRequest.tcpRequest.DoRequest(messageWrap, true, false, onResponse));
    }

    private static void onSupportResponse(byte[] data)
    {
        Debug.Log("ChampionshipSupportRequest.onSupportResponse ");
        try
        {
            SupportChampionshipAnswer supportChampionshipAnswer = TMemoryBuffer.DeSerializeCompact<SupportChampionshipAnswer>(data);
            // Without a request id nothing is stored, though the finally block still marks the
            // request done.
            if (string.IsNullOrEmpty(supportChampionshipAnswer.RequestId))
            {
                Debug.LogError("ChampionshipSupportRequest.OnSupportAnswer  requestId is empty!");
                return;
            }
            ServiceData serviceData = Settings.Instance.profile.ServiceData;
            serviceData.RequestId = supportChampionshipAnswer.RequestId;
            serviceData.RequestTime = UnbiasedTime.Instance.Now().Ticks;

            // Replaces any earlier prize record on the stored result with one that holds only the
            // new code.
            NetworkModel.ChampionshipFettyPrize fettyPrize = Championship.ChampionshipResult.FettyPrize = new NetworkModel.ChampionshipFettyPrize();
            fettyPrize.ChampionshipCode = supportChampionshipAnswer.ChampionshipCode;
            Debug.Log("ChampionshipCode " + supportChampionshipAnswer.ChampionshipCode);
            Settings.Instance.SaveProfile();
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
        finally
        {
            ChampionshipSupportRequest._isDone = true;
        }
    }
}
