/*
 * Talks to the support service through one lazily created TcpRequest. OnSendRequest uploads the
 * serialized profile, and the answer's Uid is stored in the profile's ServiceData as the pending
 * request id. CheckForSolution later asks the service whether that id has a solution, and sends a
 * fresh AES session key so the returned solution can be decrypted. If the garage is loaded, a
 * received solution is applied or offered in a popup at once; otherwise it is held until
 * CheckSolution is called. ValidateProfile waits for initialization and connectivity, then sends a
 * status check when money, car count or blueprint-only cars pass fixed limits, and sets
 * ProfileCheck on a successful answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.cyrevex.dragracing.protocol.championship;
using com.selsario.services;
using NetworkModel;
using NetworkModel.Support;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class SupportRequest 
{
    /// <summary>
    /// Shared by every send; it is created on first use from the session's service address and
    /// port, then reused.
    /// </summary>
    private static TcpRequest tcpRequest;
    /// <summary>
    /// A solution that arrived while no garage was loaded; CheckSolution consumes it and clears it.
    /// </summary>
    private static Solution solutionReceived;
    /// <summary>
    /// Goes up on each ValidateProfile call, so only the most recent waiting coroutine runs the
    /// check.
    /// </summary>
    private static int requestId;

    public static void OnSendRequestNoParams()
    {
        OnSendRequest(ServiceOpp.SupportRequest, 0);
    }
    /// <summary>
    /// With no callback, the answer goes to OnSupportRequestAnswer, which stores the returned Uid
    /// as the pending request id.
    /// </summary>
    public static void OnSendRequest(ServiceOpp oppType = ServiceOpp.SupportRequest, int env = 0, TcpRequest.OnResponse onResponse = null)
    {
        if (tcpRequest == null)
        {
            tcpRequest = new TcpRequest( SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);
        }

        byte[] sid = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        MessageWrap request = new MessageWrap(sid, oppType);

        GoogleSave profile = Settings.Instance.CreateNetworkSave();
        request.Profile = new UserProfile(TMemoryBuffer.SerializeCompact(profile)) 
            { DeviceId = SocialHelper.instance.deviceId, Name = SocialHelper.instance.userName, SocialId = SessionInfo.Instance.SocialId() };
        request.Env = env;

        // Bit 0 is always set, so env 0 goes out as 1 and the env 2 from
        // ValidateChampionshipResult goes out as 3.
        request.Env |= 1; // NOTE: always from new client

        CoroutineStarter.StartCoroutine(tcpRequest.DoRequest(request, true, onResponse: onResponse != null? onResponse : OnSupportRequestAnswer));
    }
    public static void CheckForSolution()
    {
        CoroutineStarter.StartCoroutine(_CheckForSolution());
    }
    /// <summary>
    /// Waits until SessionInfo exists, because the service address and port come from it.
    /// </summary>
    private static IEnumerator _CheckForSolution()
    {
        while (SessionInfo.SafeInstance == null) yield return null;

        ServiceData sdata = Settings.Instance.profile.ServiceData;

        // This starts the validation coroutine alongside this one and does not wait for its
        // result.
        ValidateProfile();

        // Stops only when there is no pending request id and the profile is unchecked; if either
        // is present, it goes on to ask for a solution.
        if (sdata.RequestId == null & !sdata.ProfileCheck) yield break;
               
        if (tcpRequest == null) tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);

        byte[] sid = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        MessageWrap request = new MessageWrap(sid, ServiceOpp.SolutionCheck);

        // The session key travels with the request and is captured by the callback, so
        // OnSupportSolution decrypts with the same key.
        var protection = Protection.Instance.GenerateSessionAes();
        request.Session = new SessionId(protection.aes_sec_key, protection.IV);

        request.RequestUid = sdata.RequestId;

        CoroutineStarter.StartCoroutine(tcpRequest.DoRequest(request, true, onResponse: data => OnSupportSolution(data, protection)));        
    }

    private static IEnumerator WaitForInitComplete()
    {
        // For example, two calls raise the counter to 1 and then 2; when the first coroutine
        // finishes waiting it sees 1 != 2 and skips, so only one validation runs.
        int current = ++requestId;

        while (SessionInfo.SafeInstance == null) yield return null;
        while (SocialHelper.instance == null) yield return null;

        while (Application.internetReachability == NetworkReachability.NotReachable) yield return null; 

        if (current == requestId)
        {
            _ValidateProfile();
        }
    }

    public static void ValidateProfile()
    {
        CoroutineStarter.StartCoroutine(WaitForInitComplete());
    }

    private static void _ValidateProfile()
    {
        Profile profile = Settings.Instance.profile;

        if (profile.ServiceData.ProfileCheck)  // already send good values
        {
            return;
        }

        Money fund = Settings.Instance.fund;
        double comMoney = fund.common;
        double premMoney = fund.premium;

        bool send = false;

        // Any one limit is enough. For example, 1500000 common money, 100 premium and 8 cars sends
        // because of the car count.
        if (comMoney > 2000000 || premMoney > 20000)
        {
            send = true;
        }
        else if (profile.Cars.Count > 7)
        {
            send = true;
        } 
        else if (BlueprintCars(profile.Cars) > 2)
        {
            send = true;
        }

        if (send)
        {
            // Uses OnValidateAnswer instead of the default handler, so a status check does not
            // overwrite the stored support request id.
            TcpRequest.OnResponse cb = OnValidateAnswer;
            OnSendRequest(ServiceOpp.StatusCheck, 0, cb);
        }
    }
    private static void OnValidateAnswer(byte[] data)
    {
        try
        {
            SupportRequestAnswer answer = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            // Only an answer carrying a Uid marks the profile as checked; otherwise ProfileCheck
            // stays false and a later validation can send again.
            if (answer.Uid != null)
            {
                Settings.Instance.profile.ServiceData.ProfileCheck = true;
                Settings.Instance.SaveProfile();
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
    public static void ValidateChampionshipResult()
    {
        if (Championship.IsCollectedPrize) return;
        
        ChampionshipResult championshipResult = Championship.Instance.LastResult;
        if (championshipResult == null || championshipResult.Prize == null) return;

        // last championship in API != last played Championship.LastResult (Instance state changes on server answer)
        if (championshipResult.Prize.RankInPercent < 2 || !string.IsNullOrEmpty(championshipResult.Prize.Car))
        {
            Settings.Instance.profile.ServiceData.ProfileCheck = true;  // apply only one time
            OnSendRequest(ServiceOpp.StatusCheck, env: 2);
        }
    }

    /// <summary>
    /// Counts the cars whose model is blueprint-only; _ValidateProfile compares the count against a
    /// limit of 2.
    /// </summary>
    private static int BlueprintCars(List<Car> cars)
    {
        int result = 0;
        for (int i = 0; i < cars.Count; i++)
        {
            if (CarBlueprints.BlueprintsOnlyCar(cars[i].Model)) result++;
        }
        return result;
    }

    private static void OnSupportSolution(byte[] data, Protection.ProtectionInfo protection)
    {
        try
        {
            SupportRequestAnswer answer = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            // With no solution yet, the stored request id is kept so a later check can ask again.
            if (answer.Solution == null) return;

            byte[] schema = Protection.Decrypt(protection, answer.Solution);
            Solution solution = TMemoryBuffer.DeSerializeCompact<Solution>(schema);

            ServiceData sdata = Settings.Instance.profile.ServiceData;
            // A solution for another request id clears the stored id, so CheckForSolution stops
            // asking unless ProfileCheck is set.
            if (solution.RequestUid != sdata.RequestId)
            {
                sdata.RequestId = null;
                return;
            }
            // Drops any solution held earlier, so only the newest is kept.
            solutionReceived = null;

            // With the garage loaded, a forced solution applies at once and any other goes to the
            // confirmation popup; otherwise it waits for CheckSolution.
            if (GarageInitializer.Instance != null)
            {
                if (solution.Forced)
                {
                    ApplySolution(solution);
                }
                else
                {
                    ConfirmSolutionScreen.solution = solution;
                    ScreenController.instance.PushPopup<ConfirmSolutionScreen>();
                }
            }
            else
            {
                solutionReceived = solution;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
    /// <summary>
    /// Returns true only when it pushed the confirmation popup; it returns false when nothing was
    /// held or a forced solution was applied directly.
    /// </summary>
    public static bool CheckSolution()
    {
        if (solutionReceived == null) return false;

        Solution solution = solutionReceived;
        solutionReceived = null;

        if (solution.Forced)
        {
            ApplySolution(solution);
            return false;
        }
        else
        {
            ConfirmSolutionScreen.solution = solution;
            ScreenController.instance.PushPopup<ConfirmSolutionScreen>();
            return true;
        }
    }
    private static void OnSupportRequestAnswer(byte[] data)
    {
        try
        {
            SupportRequestAnswer answer = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            if (answer.Uid != null)
            {
                ServiceData sdata = Settings.Instance.profile.ServiceData;
                sdata.RequestId = answer.Uid;
                // This tick stamp drives the request button's cooldown in SupportRequestButton.
                sdata.RequestTime = UnbiasedTime.Instance.Now().Ticks;
                SupportRequestButton.OnServiceData(sdata);

                Settings.Instance.SaveProfile();
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
    public static void ApplySolution(Solution solution)
    {
        // The id is cleared before either branch runs, so the same solution is not requested
        // again.
        Settings.Instance.profile.ServiceData.RequestId = null;    // clear request

        // A full profile takes precedence; Actions are ignored whenever Profile is present.
        if (solution.Profile != null)   // reset whole profile
        {
            GoogleSave profile = solution.Profile;

            // Saving stays off while the balance and profile are swapped; EnableSaving then stores
            // the new state and the garage reloads.
            Settings.Instance.DisableSaving();

            ShopDescription.ClearObsoleteCurrencies();
            Money.ResetBalance((int)profile.PremiumMoney_bought, (int)profile.PremiumMoney, (int)profile.CommonMoney_bought, (int)profile.CommonMoney);
            Settings.Instance.SetProfile(profile.Profile, false);

            Settings.EnableSaving(); // save profile and tournaments
            ActionButton.LoadGarage();
        } 
        else if (solution.Actions != null)  // modify profile
        {
            Profile profile = Settings.Instance.profile;
            // One action can carry several changes, applied in this fixed order, and the profile
            // is saved once after all actions.
            foreach (SolutionAction act in solution.Actions)
            {
                AddCar(act);
                DelCar(act);
                AddUpgrade(act);
                UpdMoney(act);
                UpdExt(act);
            }
            Settings.Instance.SaveProfile();
        }
    }
    private static void AddCar(SolutionAction act)
    {
        if (act.AddCar == null) return;
        string model = act.AddCar.Model;

        // A model the player already owns is left alone, so a repeated AddCar action does not
        // duplicate it.
        if (!Settings.Instance.HasCar(model))
        {
            int preset = 0;
            var vs = CarVisualSettings.LoadSettingsByCarName(model, true);
            bool isRaceMod = act.AddCar.Race;
            // Takes the first preset whose RaceOnly flag matches the action's Race flag; a race
            // car also gets every blueprint part filled.
            preset = vs.Presets.Find(p => p.RaceOnly == isRaceMod).Id;
            Settings.Instance.AddCar(model, preset, UpgradeData2.UpgradeGrade.Nothing, false);
            if (isRaceMod) CarBlueprints.FillAllBlueprintParts(model);
        }
    }

    private static void DelCar(SolutionAction act)
    {
        if (act.DelCar == null) return;
        if (!Settings.Instance.HasCar(act.DelCar)) return;
        // Removes every car with that model, not just one.
        Settings.Instance.profile.Cars.RemoveAll(a => a.Model == act.DelCar);
    }

    private static void AddUpgrade(SolutionAction act)
    {
        if (act.Upgrade == null) return;
         
        UpgradeFix upgrade = act.Upgrade;
        Settings.Instance.AddUpgradeCard((InfoCarData.CarClass)upgrade.Cls, (UpgradeData2.UpgradeCategory)upgrade.Category, (UpgradeData2.UpgradeGrade)upgrade.Grade);
    }

    private static void UpdMoney(SolutionAction act)
    {
        _UpdMoney(act.PremiumDelta, true);
        _UpdMoney(act.CommonDelta, false);
    }

    private static void _UpdMoney(int amount, bool prem)
    {
        if (amount == 0) return;

        // The sign picks add or spend, and the absolute value sets the amount. For example, a
        // premium delta of -50 builds Money(0, 50) and spends it as a support solution.
        Money mon = prem ? new Money(0, Mathf.Abs(amount)) : new Money(Mathf.Abs(amount), 0);
        if (amount > 0) mon.AddIt();
        else if (amount < 0) mon.SpendIt(Money.SpendType.SupportSolution);
    }

    private static void UpdExt(SolutionAction act)
    {
        // Copies ILocked only when the action flagged it, so an action without it leaves the
        // account lock unchanged.
        if (act.__isset.iLocked) Settings.Instance.profile.Account.ILocked = act.ILocked;
    }
}
