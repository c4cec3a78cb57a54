/*
 * Provides the social interface on GameKit account sign-in alone, with cloud save switched off.
 * Awake starts SignIn, which waits for the static Init and then calls GameKit.Login. Init
 * initialises GameKit once, since isInited is static, and quits the application if that fails.
 * User name, id and device id come from the current GameKit user and are read once and cached per
 * instance. Save, load, restore, profile checks and achievements are either empty or only log an
 * error.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using GSGroupSdk;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;

public class GameKitSocial : SocialBase
{
    public enum LogginState
    {
        NotYet,
        Logged,
        Error
    }
    public static LogginState state
    {
        get;
        set;
    }
    public static LogginState TryLoggin()
    {
        if (state == LogginState.Logged)
        {
            return state;
        }
        return state;
    }
    public static LogginState TryLogginThrow()
    {
        return state;
    }

    public override string Name()
    {
        return "GameKitSocial";
    }
    public override bool IsSignIn()
    {
        return isInited;
    }
    public override bool IsCloudSaveEnabled()
    {
        // With cloud save reported as off, the save and load overrides below only log errors.
        return false;
    }
    public override bool IsAssociated()
    {
        return isInited;
    }
    public override string UserId()
    {
        GetNames();
        return account_id;
    }
    public override string DeviceId()
    {
        GetNames();
        return _deviceId;
    }
    GSGroupSdk.Account account;

    public override string UserName()
    {
        GetNames();
        return account_name;
    }

    public override string AvatarUrl()
    {
        return null;
    }

    /// <summary>
    /// Becomes true only when GameKit.Init returns true. Static, so every instance and later Init
    /// calls share it.
    /// </summary>
    public static bool isInited
    {
        get;
        private set;
    }

    bool namesReceived = false;
    string _deviceId = string.Empty;
    string account_name = string.Empty;
    string account_id = string.Empty;

    override protected void Awake()
    {
        StartCoroutine(SignIn());
    }

    /// <summary>
    /// Fetches the current user once. namesReceived is set only after all fields are filled, so an
    /// exception leaves the cached values empty and allows another attempt on the next call. The
    /// device id is the text after the last '#' in the account id: "x#y#42" gives "42".
    /// </summary>
    private void GetNames()
    {
        if (namesReceived)
        {
            return;
        }

        try
        {
            account = GameKit.GetCurrentUser();
            account_name = account.name;
            account_id = account.account_id;
            var splitted = account.account_id.Split('#');
            if (splitted.Length == 0)
            {
                Debug.LogError("Unbale extract device id from account_id: " + account.account_id);
                _deviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                _deviceId = splitted[splitted.Length - 1];
            }
            namesReceived = true;
        }
        catch (System.Exception exc)
        {
            Debug.LogError("GameKitSocial " + exc.Message);
        }
    }

    public override IEnumerator SignIn()
    {
        Debug.Log("GameKitSocial SignIn");
        // Login is attempted only after Init has ended. If Init quit the application, it is never
        // reached in practice.
        yield return StartCoroutine(Init());
        try
        {
            GameKit.Login();
        }
        catch (System.Exception exc)
        {
            Debug.LogError("GameKitSocial " + exc.Message);
        }
    }

    /// <summary>
    /// Returns early once initialised. Otherwise it resets state, tries GameKit.Init and collects
    /// any exception's text into message.
    /// </summary>
    public static IEnumerator Init()
    {
        if (isInited)
        {
            TryLoggin();
            yield break;
        }
        state = LogginState.NotYet;
        Debug.Log("GS_PLATFORM start");

        var message = string.Empty;
        try
        {
            isInited = GameKit.Init(Application.persistentDataPath, "YOUR_APP_ID", "YOUR_APP_SECRET");
        }
        catch (GSGameKitException exc)
        {
            message = "GsLogin failed with GSGameKitException " + exc.ToString();
        }
        catch (GSPlatformException exc)
        {
            message = "GsLogin failed with GSPlatformException " + exc.ToString();
        }
        catch (System.Exception exc)
        {
            message = "GsLogin failed with unknown exception " + exc.ToString();
        }
        // Failure to initialise is treated as fatal: the message is logged and the application
        // quits.
        if (!isInited)
        {
            Debug.LogError(message);
            Application.Quit();
            yield break;
        }
        TryLoggin();
        yield return null;
    }

    public override IEnumerator AssociateWithGameNetwork()
    {
        yield break;
    }

    /// <summary>
    /// These only log an error and end, since cloud save is reported as disabled.
    /// </summary>
    public override IEnumerator SaveToCloud(bool force)
    {
        Debug.LogError("GameKitSocial Should not be called");
        yield break;
    }

    public override IEnumerator LoadFromCloud(bool force = false)
    {
        Debug.LogError("GameKitSocial Should not be called");
        yield break;
    }

    protected override IEnumerator RestoreOrSave(NetworkModel.GoogleSave saveData)
    {
        yield break;
    }

    /// <summary>
    /// Empty override: no loaded profile is ever checked or applied.
    /// </summary>
    protected override IEnumerator CheckAndSetProfile(NetworkModel.GoogleSave save, bool wasConverted, bool force)
    {
        yield break;
    }

    public override void ReportProgress(string id, double progress, System.Action<bool> reportRequest)
    {
    }

    public override IEnumerator UpdateAchievements(Dictionary<string, float> data)
    {
        yield break;
    }


    public override void ShowAchievementsUI()
    {
       
    }
}
