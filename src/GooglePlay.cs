/*
 * Provides the social interface on Google Play Games: sign-in, cloud save in one saved-game slot,
 * and achievements. Awake configures the platform with saved games and then signs in. SaveToCloud
 * opens the slot and, unless forced, reads it to compare with local data, sending a mismatch to
 * RestoreOrSave. Otherwise it writes a fresh save. LoadFromCloud signs in if needed, reads the
 * slot, rejects saves from a newer saver version and passes the rest to CheckAndSetProfile. The
 * fields game, googleSave and wasConverted carry data between these coroutines.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Thrift.Transport;


public class GooglePlay : SocialBase
{
    ISavedGameMetadata game;
    NetworkModel.GoogleSave googleSave;
    /// <summary>
    /// Set by _LoadDataByMeta when the data could only be read in the legacy format and was
    /// converted. LoadFromCloud passes it to CheckAndSetProfile.
    /// </summary>
    bool wasConverted = false;


    public GooglePlay()
    {
    }


    #region INetworkSystem implementation

    public override string Name()
    {
        return "GooglePlay";
    }

    public override bool IsSignIn()
    {
        return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();
    }

    public override bool IsCloudSaveEnabled()
    {
        // Follows the profile's stored choice, which the first sign-in attempt sets to its result.
        return Settings.Instance.profile.Account.ConnectToGooglePlus;
    }

    public override string UserId()
    {
        return GooglePlayGames.PlayGamesPlatform.Instance.GetUserId();
    }

    public override string UserName()
    {
        return GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();
    }

    #endregion

    public ISavedGameClient savedGameClient
    {
        get
        {
            return GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        }
    }

    /// <summary>
    /// Formats the inherited saveDescr with the current local time as argument {0}.
    /// </summary>
    public string saveDescription
    {
        get
        {
            return string.Format(saveDescr, DateTime.Now);
        }
    }

    public override string AvatarUrl()
    {
        return GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl();
    }

    /// <summary>
    /// Applies to the next Authenticate call only; SignIn clears it right after that call.
    /// </summary>
    bool _silentAuthenticate;

    override protected void Awake()
    {
        PlayGamesClientConfiguration.Builder builder = new PlayGamesClientConfiguration.Builder();
        PlayGamesClientConfiguration config = builder.EnableSavedGames().Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;

        PlayGamesPlatform.Activate();

        // An associated player is signed in silently. Otherwise sign-in is tried at launch only
        // until the first attempt has been recorded, so a player who failed or declined once is
        // not asked again here.
        if (IsAssociated())
        {
            //skip sigin, because we connected to GPG before
            _silentAuthenticate = true;
            StartCoroutine(SignIn());
        }
        else
        {
            if (!Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried)
            {
                StartCoroutine(SignIn());
            }
        }
    }

    public override IEnumerator SignIn()
    {
        Log("Try to sign into Google");
        bool requestDone = false;

        // Only the first attempt's outcome is stored: the attempt is marked as tried and its
        // success becomes the cloud save choice.
        Action<bool> onAuthenticate = success =>
        {
            if (!Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried)
            {
                Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried = true;
                Settings.Instance.profile.Account.ConnectToGooglePlus = success;
                Settings.Instance.SaveProfile();
            }

            Log("Authenticate result " + success);
            requestDone = true;
        };

        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(onAuthenticate, _silentAuthenticate);
        _silentAuthenticate = false;
        while (!requestDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Opens the named slot from the network only, resolving conflicts by longest playtime. game is
    /// reset first so the caller's null check reflects this call and not an earlier one.
    /// </summary>
    IEnumerator _LoadMeta()
    {
        Log("LoadMeta");
        bool requestDone = false;
        game = null;

        Action<SavedGameRequestStatus, ISavedGameMetadata> onGameOpen = (status, meta) =>
        {
            Log("Open game for loading from Google " + status);
            game = meta;
            requestDone = true;
        };
        ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, onGameOpen);

        while (!requestDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Reads the opened slot's bytes. It tries the current format first, and if that throws, reads
    /// the legacy format and converts it, which sets wasConverted. If both fail, googleSave stays
    /// null and the error is logged.
    /// </summary>
    IEnumerator _LoadDataByMeta()
    {
        Log("LoadDataByMeta");
        bool requestDone = false;
        googleSave = null;

        Action<SavedGameRequestStatus, byte[]> onLoad = (status, data) =>
        {
            Log("Load data from Google " + status);
            try
            {
                try
                {
                    googleSave = TMemoryBuffer.DeSerialize<NetworkModel.GoogleSave>(data);
                }
                catch (Exception)
                {
                    var legacySave = TMemoryBuffer.DeSerialize<NetworkModel.GoogleSaveLegacy>(data);
                    googleSave = new NetworkModel.GoogleSave(
                        legacySave.DeviceId,
                        legacySave.CommonMoney, legacySave.PremiumMoney,
                        Settings.ConvertProfile(legacySave.Profile));

                    wasConverted = true;
                }
            }
            catch (Exception e)
            {
                Log("Unexpected error during deserialization " + e);
                googleSave = null;
            }
            requestDone = true;
        };

        // Reset before the read so that an earlier conversion is not reported again.
        wasConverted = false;

        ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ReadBinaryData(game, onLoad);

        while (!requestDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Writes googleSave to the open slot with a description and, when savedImage is set, a PNG
    /// cover. needSave is cleared when the write callback fires, whatever its status.
    /// </summary>
    IEnumerator _SaveDataByMeta()
    {
        Log("SaveDataByMeta");

        byte[] savedData = TMemoryBuffer.Serialize(googleSave);

        var builder = new SavedGameMetadataUpdate.Builder()
            .WithUpdatedDescription(saveDescription);
        if (savedImage != null)
        {
            byte[] pngData = savedImage.EncodeToPNG();
            builder = builder.WithUpdatedPngCoverImage(pngData);
        }
        SavedGameMetadataUpdate updatedMetadata = builder.Build();

        bool requestDone = false;

        Action<SavedGameRequestStatus, ISavedGameMetadata> onSavedGameWritten = (status, meta) =>
        {
            Log("Save game to Google " + status);
            requestDone = true;
            needSave = false;
        };

        Log("CommitUpdate with device id " + googleSave.DeviceId);
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, onSavedGameWritten);

        while (!requestDone)
        {
            yield return null;
        }
    }

    public override IEnumerator SaveToCloud(bool force)
    {
        Log("Save");
        needSave = false;
        if (!IsSignIn())
        {
            Log("Can't save because user is not signed");
            yield break;
        }

        yield return StartCoroutine(_LoadMeta());
        if (game == null)
        {
            Log("Can't save because saved game could not be opened");
            yield break;
        }

        // A forced save skips reading the remote data, so it overwrites the slot without a
        // conflict check.
        if (!force && game != null)
        {
            yield return StartCoroutine(_LoadDataByMeta());
            // A remote save that differs from the local data goes to RestoreOrSave for the
            // player's choice, and this save attempt ends.
            if (googleSave != null && SaveDataMismatches(googleSave))
            {
                yield return StartCoroutine(RestoreOrSave(googleSave));
                yield break;
            }
        }

        // The payload is rebuilt from current local settings just before writing and replaces
        // anything read above.
        Settings.Instance.CheckOldVersionBeforeCloudSave();
        googleSave = Settings.Instance.CreateNetworkSave();
        yield return StartCoroutine(_SaveDataByMeta());
    }

    public override IEnumerator LoadFromCloud(bool force = false)
    {
        Log("Load");
        if (!IsSignIn())
        {
            yield return StartCoroutine(SignIn());
            // If sign-in still fails, cloud save is turned off in the profile and the profile is
            // saved.
            if (!IsSignIn())
            {
                Log("Couldn't sign in Google");
                Settings.Instance.profile.Account.ConnectToGooglePlus = false;
                Settings.Instance.SaveProfile();
                yield break;
            }
        }

        yield return StartCoroutine(_LoadMeta());

        if (game != null)
        {
            googleSave = null;
            yield return StartCoroutine(_LoadDataByMeta());
            if (googleSave != null)
            {
                // A save written by a newer saver version, for example remote 5 against local 4,
                // marks the save as unsupported and is not applied.
                if (Settings.saverVersion < googleSave.Profile.Version.SaverVersion)
                {
                    Settings.SetUnsupportedSave();
                    yield break;
                }

                yield return StartCoroutine(CheckAndSetProfile(googleSave, wasConverted, force));
            }
        }
    }

    public override void ReportProgress(string id, double progress, Action<bool> reportRequest)
    {
        Log(string.Format("report achievement {0} progress {1}", id, progress));
        GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(id, progress, reportRequest);
    }

    public override void ShowAchievementsUI()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI(OnShowAchievements);
    }

    /// <summary>
    /// NotAuthorized from the dialog means the player signed out there, so cloud save is turned off
    /// in the stored profile.
    /// </summary>
    void OnShowAchievements(UIStatus status)
    {
        if (status == UIStatus.NotAuthorized)
        {
            Log("User signed-out from achievements dialog");
            Settings.Instance.profile.Account.ConnectToGooglePlus = false;
            Settings.Instance.SaveProfile();
        }
    }
}
