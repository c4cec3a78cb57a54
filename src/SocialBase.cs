/*
 * Defines the cloud save and achievements behaviour that a platform component overrides: by
 * default it is never signed in, cloud save is off, and the sign-in, load and save coroutines end
 * at once. The shared coroutines build on those hooks. AssociateWithGameNetwork signs in, loads,
 * then marks the profile connected; CheckAndSetProfile either force-applies a cloud save or, when
 * the save came from another device or profile, asks the player through RestoreOrSave. The profile
 * and achievement coroutines stop at once while Settings.UnsupportedSave is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;

public class SocialBase : MonoBehaviour
{
	public Texture2D savedImage;
	public string saveDescr = "Save game at {0}.";

	public virtual string Name()
	{
		return "SocialBase";
	}

	public virtual bool IsSignIn()
	{
		return false;
	}

	/// <summary>
	/// Reads the stored profile flag, so it can be true while not signed in.
	/// </summary>
	public virtual bool IsAssociated()
	{
		return Settings.Instance.profile.Account.ConnectToGooglePlus;
	}

	public virtual bool IsCloudSaveEnabled()
	{
		return false;
	}

	public virtual IEnumerator SignIn()
	{
		yield break;
	}

	public virtual IEnumerator LoadFromCloud(bool force)
	{
		yield break;
	}

	public virtual IEnumerator SaveToCloud(bool force)
	{
		yield break;
	}

	public virtual string UserId()
	{
		return string.Empty;
	}

	public virtual string DeviceId()
	{
		return Settings.DeviceId;
	}

	public virtual string UserName()
	{
		return SystemInfo.deviceName;
	}

	public virtual string AvatarUrl()
	{
		return null;
	}

	public virtual Texture2D Avatar()
	{
		return null;
	}

	protected string saveName
	{
		get { return Settings.saveName; }
	}

	protected string deviceId
	{
		get { return Settings.DeviceId.ToString(); }
	}

	protected string profileId
	{
		get { return Settings.Instance.profile.Version.UniqSaveId; }
	}

	public bool needSave { get; set; }

	protected virtual void Awake()
	{
	}

	/// <summary>
	/// Stops after SignIn if the platform still reports no sign-in; the connected flag is set and
	/// saved only after the non-forced load finishes.
	/// </summary>
	public virtual IEnumerator AssociateWithGameNetwork ()
	{
		Log ("AssociateWithGameNetwork");
		yield return StartCoroutine (SignIn ());
		if (!IsSignIn ()) {
			Log ("Couldn't sign in");
			yield break;
		}
		
		yield return StartCoroutine (LoadFromCloud (false));
		Settings.Instance.profile.Account.ConnectToGooglePlus = true;
		Settings.Instance.SaveProfile ();
	}
	
	/// <summary>
	/// Returns true when either the device id or the profile's save id differs; the device check
	/// runs first, so only its message is logged when both differ.
	/// </summary>
	public bool SaveDataMismatches(NetworkModel.GoogleSave saveData)
	{
		if (saveData.DeviceId != deviceId) {
			Log (string.Format ("last save was got from different device, currentDevice[{0}], SaveDevice[{1}]", deviceId, saveData.DeviceId));
			return true;
		}
		
		if (saveData.Profile.Version.UniqSaveId != profileId) {
			Log (string.Format ("last save has different profile id, currentProfileId[{0}], SaveProfileId[{1}]", profileId, saveData.Profile.Version.UniqSaveId));
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Waits until the screen controller, its conflict screen and the garage are all ready, since
	/// the dialog needs them. A restore answer loads the cloud save by force first; either answer
	/// then force-saves, so cloud and local end up matching.
	/// </summary>
	protected virtual IEnumerator RestoreOrSave(NetworkModel.GoogleSave saveData)
	{
			if(Settings.UnsupportedSave)
				yield break;
		Log ("RestoreOrSave");
		bool needRestore = false;
		bool requestDone = false;
		Action < bool > handle = (restore) => {
			requestDone = true;
			needRestore = restore;
		};
		// DateTime.Parse throws if the timestamp is not in a parsable format.
		DateTime lastModifiedTimestamp = DateTime.Parse (saveData.Profile.TimeStamp);
		while (ScreenController.instance == null || ScreenController.instance.GetScreen < SaveDataConflictScreen > (true) == null || GarageInitializer.Instance == null) {
			yield return null;
		}
		while (!GarageInitializer.Instance.IsInited) {
			yield return null;
		}
		
		SaveDataConflictScreen.Show (lastModifiedTimestamp.ToLocalTime (), handle);
		while (!requestDone) {
			yield return null;
		}
		if (needRestore) {
			yield return StartCoroutine (LoadFromCloud (true));
		}
		yield return StartCoroutine (SaveToCloud (true));
	}

	protected virtual IEnumerator CheckAndSetProfile(NetworkModel.GoogleSave save, bool wasConverted, bool force)
	{
			if(Settings.UnsupportedSave)
				yield break;
	    
		Log ("CheckAndSetProfile");
		// Forced loads apply the save without asking and clear needSave; unforced loads only act
		// when SaveDataMismatches reports a difference.
		if (force) {
			yield return CheckAndSetProfileForceStatic (save, wasConverted);
			needSave = false;
			Log ("Actual profile has been loaded");
			ActionButton.LoadGarage();
		} else 
		if (SaveDataMismatches (save)) {
			yield return StartCoroutine (RestoreOrSave (save));	
		}

	}

    public static IEnumerator CheckAndSetProfileForceStatic(NetworkModel.GoogleSave save, bool wasConverted)
    {
		if(Settings.UnsupportedSave)
			yield break;
	    NetworkModel.Profile newProfile = save.Profile;
	    newProfile.Account.ConnectToGooglePlus = true;

	    // Saving stays disabled while balances and the profile are replaced, so a partial state is
	    // not saved.
	    Settings.Instance.DisableSaving();
        ShopDescription.ClearObsoleteCurrencies();
	    int convert = 1;
	    // Profiles without a conversion mark get premium balances scaled by 10, for example 25
	    // becomes 250, and are marked converted; common money is never scaled.
	    if (newProfile.Account.CurrencyConversion == 0)
	    {
	        newProfile.Account.CurrencyConversion = 1; // drag compatibility
	        convert = 10;
	    }
        Money.ResetBalance((int)save.PremiumMoney_bought * convert, (int)save.PremiumMoney * convert,
                            (int)save.CommonMoney_bought, (int)save.CommonMoney);

		if (newProfile.ServiceData != null)
			newProfile.ServiceData.AdIdRegistred = false;

	    Settings.Instance.SetProfile(newProfile, wasConverted);
	    Settings.EnableSaving();

	    if (Settings.Instance.currentCar.CustomPresetInfo != null)
	    {
	        // Fixed newly added cars on old device. Here we force regenerate thumbnail.
	        Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
	        Settings.Instance.SaveProfile();
	    }
    }

	/// <summary>
	/// Overrides must invoke reportRequest once per call, since UpdateAchievements waits on it
	/// before moving to the next entry.
	/// </summary>
	public virtual void ReportProgress(string id, double progress, Action<bool> reportRequest)
	{}
	
	public virtual IEnumerator UpdateAchievements(Dictionary<string, float> data)
	{
			if(Settings.UnsupportedSave)
				yield break;
		Log("UpdateAchievements");

		if (!IsSignIn())
		{
		    yield return StartCoroutine (SignIn ());
            if (!IsSignIn())
            {
                Log("Can't update achievement states because user is not signed");
                yield break;
            }		    
		}

		bool requestDone = false;
		bool success = false;
		Action<bool> reportRequest = result => {
			Log ("ReportProgress result " + result.ToString());
			requestDone = true;
			success = result;
		};
		
		// Entries are reported one at a time; a failure is logged and the loop moves on.
		foreach(var elm in data)
		{
			requestDone = false;
			success = false;
			ReportProgress(elm.Key, elm.Value, reportRequest);
			
			while(!requestDone)
			{
				yield return null;
			}
			
			if (!success)
			{
				Log("Failed on update achievement "+elm.Key);
			}
		}
	}
	
	protected virtual void Log (string str)
	{
	}

	public virtual void ShowAchievementsUI()
	{
		Social.ShowAchievementsUI();
	}
}
