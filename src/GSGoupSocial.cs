/*
 * Connects the game to the GameKit account SDK and uploads the game's save to a separate save
 * service. Awake starts SignIn. SignIn waits for the static Init, which starts the login and save
 * service workers and then GameKit, and quits the app if GameKit fails. After that it calls
 * GameKit.Login. Account name, id and a device id derived from the id are fetched on first request
 * and cached per instance. SaveToCloud builds a save from Settings and passes it through
 * SaveToCloudStatic to GSGroupSaveUploader, which records the uploaded archive's MD5 on success.
 * LoadFromCloud does nothing.
 */
using UnityEngine;
using GSGroupSdk;
using System.Collections;
using GooglePlayGames.BasicApi.SavedGame;
using Ionic.Zlib;

public class GSGoupSocial : SocialBase
{
    public enum LogginState
    {
        NotYet,
        Logged,
        Error
    }

    /// <summary>
    /// PlayerPrefs key that stores the MD5 of the last save uploaded without error.
    /// </summary>
    const string LocalLastSaveMD5CacheKey = "GameKitSocial_lastSaveMD5";
    static string _LocalLastSaveMD5Cache;
    /// <summary>
    /// The setter writes both the static field and PlayerPrefs, so the value is kept between
    /// sessions. The getter returns only the in-memory field.
    /// </summary>
    static string LocalLastSaveMD5Cache {
        get
        {
            return _LocalLastSaveMD5Cache;
        }
        set
        {
            _LocalLastSaveMD5Cache = value;
            PlayerPrefs.SetString(LocalLastSaveMD5CacheKey, value);
        }
    }

    /// <summary>
    /// Resets only the in-memory copy to null. Init calls it on every run.
    /// </summary>
    static void LoadLocalLastSaveMD5Cache()
    {
        _LocalLastSaveMD5Cache = null;
    }

    /// <summary>
    /// Login progress shared by all instances. Init sets it to NotYet only on a run where GameKit
    /// is not yet initialised.
    /// </summary>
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
        return "GSGoupSocial";
    }
    public override bool IsSignIn()
    {
        return isInited;
    }
    public override bool IsCloudSaveEnabled()
    {
        return true;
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
    ISavedGameMetadata game;
    /// <summary>
    /// Holds the last save built by SaveToCloud, kept after it is passed to the uploader.
    /// </summary>
    NetworkModel.GoogleSave googleSave;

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
    /// Static, so once GameKit.Init has returned true, any later Init call skips initialisation.
    /// IsSignIn and IsAssociated report this flag.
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
    /// Reads the current GameKit user once and caches name, id and device id. namesReceived is set
    /// only after every step succeeds, so an exception leaves the fields unchanged (empty at
    /// first), and the next call tries again. The device id is the last '#'-separated part of the
    /// account id: "abc#123" gives "123", and an id with no '#' gives the whole id.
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
            Debug.LogError("GSGoupSocial " + exc.Message);
        }
    }

    /// <summary>
    /// Init must complete first so that Login runs against an initialised SDK. A Login exception is
    /// only logged and changes neither isInited nor state.
    /// </summary>
    public override IEnumerator SignIn()
    {
        Debug.Log("GSGoupSocial SignIn");
        yield return StartCoroutine(Init());
        try
        {
            GameKit.Login();
        }
        catch (System.Exception exc)
        {
            Debug.LogError("GSGoupSocial " + exc.Message);
        }
    }

    /// <summary>
    /// The two service workers are initialised on every call, before the early return for an
    /// already initialised GameKit.
    /// </summary>
    public static IEnumerator Init()
    {
        LoadLocalLastSaveMD5Cache();

        JcLoginServiceWorker.Init();
        JcSaveServiceWorker.Init();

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
            // Any of the three exception kinds leaves isInited false, and its text goes into
            // message for the log below.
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
        if (!isInited)
        {
            Debug.LogError(message);
            // A GameKit initialisation failure is fatal: the error is logged and the application
            // quits.
            Application.Quit();
            yield break;
        }
        TryLoggin();
        yield return null;
    }

    /// <summary>
    /// Yields one frame at a time until the connection helper reports a connection.
    /// </summary>
    private IEnumerator WaitLogin()
    {
        while (!JcConnectionHelper.IsConnected())
        {
            yield return null;
        }
    }

    public override IEnumerator AssociateWithGameNetwork()
    {
        yield break;
    }

    public override IEnumerator SaveToCloud(bool force)
    {
        Log("Save");
        // needSave is cleared before the connection check, so it is false afterwards whether or
        // not an upload happens.
        needSave = false;
        if (!JcLoginServiceWorker.IsConnected)
        {
            Log("Can't save because user is not connect to save server");
            yield break;
        }
        googleSave = GetGoogleSave();
        yield return SaveToCloudStatic(force, googleSave);
    }

    static NetworkModel.GoogleSave GetGoogleSave()
    {
        return Settings.Instance.CreateNetworkSave();
    }

    /// <summary>
    /// Static, so it can run without an instance; a null googleSave is replaced by a fresh save
    /// from Settings. Yielding the uploader waits until its own coroutine sets IsDone, because its
    /// MoveNext returns true until then.
    /// </summary>
    public static IEnumerator SaveToCloudStatic(bool force, NetworkModel.GoogleSave googleSave = null)
    {
        if (googleSave == null)
        {
            googleSave = GetGoogleSave();
        }
        var uploader = new GSGroupSaveUploader(googleSave);
        yield return uploader;

        // Only an upload with an empty Error updates the stored MD5. On failure the disconnect
        // error screen is shown instead.
        if (string.IsNullOrEmpty(uploader.Error))
        {
            LocalLastSaveMD5Cache = GSGroupSaveUploader.SubmitedMD5Cache;
        }
        else
        {
            Debug.LogError("Can't upload save to custom save service " + uploader.Error);
            GSServerConnectionSceneManager.ShowDisconectError();
        }
    }

    public override IEnumerator LoadFromCloud(bool force = false)
    {
        yield break;
    }

    /// <summary>
    /// Returns at once if Settings marks the save as unsupported. Otherwise it waits for the
    /// conflict screen and the garage, shows the conflict dialog and waits for the player's answer
    /// through handle. A restore answer runs LoadFromCloud first, and a forced SaveToCloud follows
    /// in both cases.
    /// </summary>
    protected override IEnumerator RestoreOrSave(NetworkModel.GoogleSave saveData)
    {
        if (Settings.UnsupportedSave)
        {
            yield break;
        }
        Log("RestoreOrSave");
        bool needRestore = false;
        bool requestDone = false;
        System.Action<bool> handle = (restore) =>
        {
            requestDone = true;
            needRestore = restore;
        };

        // Profile.TimeStamp must be text that DateTime.Parse accepts; otherwise this throws and
        // ends the coroutine.
        var lastModifiedTimestamp = System.DateTime.Parse(saveData.Profile.TimeStamp);

        while (
            ScreenController.instance == null
            || ScreenController.instance.GetScreen<SaveDataConflictScreen>(true) == null
            || GarageInitializer.Instance == null
        )
        {
            yield return null;
        }

        // The garage must also report IsInited, not just exist, before the dialog is shown.
        while (!GarageInitializer.Instance.IsInited)
        {
            yield return null;
        }

        SaveDataConflictScreen.Show(lastModifiedTimestamp.ToLocalTime(), handle);
        while (!requestDone)
        {
            yield return null;
        }

        if (needRestore)
        {
            yield return StartCoroutine(LoadFromCloud(true));
        }

        yield return StartCoroutine(SaveToCloud(true));
    }

    /// <summary>
    /// Empty: no progress is sent and reportRequest is not called.
    /// </summary>
    public override void ReportProgress(string id, double progress, System.Action<bool> reportRequest)
    {
    }

    public override IEnumerator UpdateAchievements(System.Collections.Generic.Dictionary<string, float> data)
    {
        yield break;
    }


    public override void ShowAchievementsUI()
    {
       
    }
}
