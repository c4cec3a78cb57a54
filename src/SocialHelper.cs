using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Front end for cloud save and achievements that owns one persistent GooglePlay platform component
/// and runs its coroutines one at a time. Save and achievement requests only store a flag or data,
/// and Update starts at most one platform job per idle frame through StartProcess, which keeps busy
/// set until that job ends. Sign-in helpers show a message box when sign-in fails. The static
/// InitSaveData loads the server save and either uploads the local profile or force-applies the
/// loaded one.
/// </summary>
public class SocialHelper : MonoBehaviour {
    
    public static SocialHelper instance { get; protected set; }

    private SocialBase platform;

	public Texture2D savedImage;
	public string saveDescr = "Save game at {0}.";
	[Multiline(8)]
	public string icloudErrorText;
    public bool isSignIn { get { return platform.IsSignIn(); } }

    /// <summary>
    /// Set by _StartProcess for the whole run of a job started through StartProcess; Update and
    /// StartProcess start nothing while it is true.
    /// </summary>
    public bool busy { get; protected set; }
    public bool loadingProfile { get; protected set; }

    public bool associated { get { return platform.IsAssociated(); } }
    public bool cloudSaveEnabled { get { return platform.IsCloudSaveEnabled(); } }

    public string userId { get { return platform.UserId(); } }
    public string deviceId { 
    	get 
    	{ 
    		return platform.DeviceId();
    	} 
    } 

	/// <summary>
	/// Holds only the latest pending achievement data; a second UpdateAchievements call before
	/// Update runs replaces the first.
	/// </summary>
	private Dictionary<string, float> achievementsData;
	public string fakeDeviceId = string.Empty;

    public string userName { get { return platform.UserName(); } }

    public string avatarUrl { get { return platform.AvatarUrl(); } }

    public Texture2D avatar { get { return platform.Avatar(); } }
    
    /// <summary>
    /// A later copy destroys its whole GameObject; the first becomes the instance and survives
    /// scene loads.
    /// </summary>
    private void Awake()
    {
        if (instance)
        {
            Destroy (gameObject);
        }
        else
        {
            Debug.Log ("Social: Awake ");
            instance = this;
            DontDestroyOnLoad(gameObject);

            platform = gameObject.AddComponent<GooglePlay>();
			platform.saveDescr = saveDescr;
			platform.savedImage = savedImage;
            
            // Every Settings save only raises needSave, and Update uploads it later.
            Settings.Instance.OnSave += SaveToCloud;

            Debug.Log ("Social: inited");
            // sign in can raise popup due to presence of third-party SDK libraries
            // this will cause black screen on multitasking false positive
            if (cloudSaveEnabled)
            {
                Debug.Log ("Social: platform.LoadFromCloud");
                StartProcess(platform.LoadFromCloud(false)); // not force. just check start up loading
            }
        }
    }

    void OnDestroy()
    {
        if (Settings.Instance && instance == this)
        {
            Settings.Instance.OnSave -= SaveToCloud;
            Debug.Log ("Social: destroyed");
        }
    }

    /// <summary>
    /// Saving takes priority, so pending achievements wait until no save is pending and no job is
    /// running.
    /// </summary>
    private void Update()
    {
        if (!busy)
		{
            if (cloudSaveEnabled && platform.needSave)
            {
                Debug.Log ("Social: platform.SaveToCloud");
                StartProcess(platform.SaveToCloud(false));
                platform.needSave = false;
            }
            else if (associated && achievementsData != null)
            {
                Debug.Log ("Social: platform.UpdateAchievements");
                StartProcess(platform.UpdateAchievements(achievementsData));
                achievementsData = null;
            }
        }
    }

    //---------------------------------END MONO BEHAVIOUR----------------------------------
    private void StartProcess(IEnumerator coroutine, System.Action callback = null)
    {
        if (busy)
        {
            Debug.Log ("Social: Couldn't start new coroutine because previous is running!");
            return;
        }

        // clear IEnumerators queue just in case
        StopAllCoroutines();
        StartCoroutine(_StartProcess(coroutine, callback));
    }

    /// <summary>
    /// The callback runs only after busy is cleared, so it may start another process.
    /// </summary>
    private IEnumerator _StartProcess(IEnumerator coroutine, System.Action callback = null)
    {
        busy = true;
        yield return StartCoroutine(coroutine);
        busy = false;
        if (callback != null)
        {
            callback();
        }
    }

    public void AssociateWithGameNetwork()
    {
        Debug.Log ("Social: platform.AssociateWithGameNetwork");
        StartProcess(platform.AssociateWithGameNetwork(), ShowMsgBoxIfNotConnected);
    }

    public void SignIn()
    {
        StartProcess(ForceSignIn(), null);
    }

    /// <summary>
    /// Deferred: Update starts the upload once the helper is idle and cloud save is enabled.
    /// </summary>
    public void SaveToCloud()
    {
        Debug.Log ("Social: SaveToCloud");
        platform.needSave = true;
    }

    public void UpdateAchievements(Dictionary<string, float> data)
    {
        Debug.Log ("Social: UpdateAchievements");
        achievementsData = data;
    }

	public void ShowAchievementsUI()
    {
        Debug.Log ("Social: ShowAchievementsUI");
        if (!isSignIn)
        {
            ShowMsgBoxIfNotConnected();
        } 
        else
        {
            platform.ShowAchievementsUI();            
        }
    }

	/// <summary>
	/// Runs outside StartProcess, so it does not set busy and can overlap a running job.
	/// </summary>
	public void ShowSigninUI()
	{
        Debug.Log ("Social: ShowAchievementsUI");
        StartCoroutine(ShowSignIn());
    }

	private IEnumerator ForceSignIn()
	{
		if (!isSignIn)
		{
            yield return StartCoroutine(platform.SignIn());
        }

        if (!isSignIn)
        {
            ShowMsgBoxIfNotConnected();
        } 
	}

	private IEnumerator ShowAchievements()
	{
        if (!isSignIn)
		{
            yield return StartCoroutine(platform.SignIn());
        }

        if (!isSignIn)
        {
            ShowMsgBoxIfNotConnected();
        } 
        else
        {
            platform.ShowAchievementsUI();
        }
    }	

    private IEnumerator ShowSignIn()
	{
        if (!isSignIn)
		{
            yield return StartCoroutine(platform.SignIn());
        }
        
        if (!isSignIn)
        {
            ShowMsgBoxIfNotConnected();
        } 
	}

    /// <summary>
    /// Shows the box only when a screen controller exists; otherwise the failure is only logged.
    /// </summary>
    private void ShowMsgBoxIfNotConnected()
    {
        if (!isSignIn)
        {
			Debug.Log("Cann`t sign in...");
        	if(ScreenController.instance)
          		MsgBox.ShowMsgBox("You should authorize to proceed.");
        }
    }

    private static IEnumerator CheckAndSetProfileForceStatic(NetworkModel.GoogleSave save, bool wasConverted)
    {
        yield return SocialBase.CheckAndSetProfileForceStatic(save, wasConverted);
    }

    /// <summary>
    /// A load error shows the disconnect error and stops; no server save means the local profile is
    /// uploaded, otherwise the server save is applied by force without the conflict dialog.
    /// </summary>
    public static IEnumerator InitSaveData()
    {
        GSGroupSaveLoader saveLoader = new GSGroupSaveLoader();
        yield return saveLoader;

        // Case: No Internet conntection
        if (!string.IsNullOrEmpty(saveLoader.Error))
        {
            GSServerConnectionSceneManager.ShowDisconectError();
            yield break;
        }

        if (saveLoader.save == null)
        {
            yield return UploadSaveToServer();
        }
        else
        {
            yield return CheckAndSetProfileForceStatic(saveLoader.save, false);
        }
    }

    public static IEnumerator UploadSaveToServer()
    {
        yield return GSGoupSocial.SaveToCloudStatic(true, null);
    }
}
