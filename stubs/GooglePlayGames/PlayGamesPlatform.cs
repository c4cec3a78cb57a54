// Stand-in for Google Play Games: nobody is signed in; Authenticate answers false, achievements answer failure or NotAuthorized, all through their callbacks on the next frame.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        readonly ISavedGameClient savedGame = new UnauthorisedSavedGameClient();

        PlayGamesPlatform()
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>
        /// The configuration is dropped here; the SDK builds its instance with it.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
        }

        /// <summary>
        /// This only returns the instance; the SDK's Activate also makes it Unity's Social.Active,
        /// which this stub leaves alone.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGame; }
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        // What the platform answers while nobody is signed in.
        public string GetUserId()
        {
            return "0";
        }

        public string GetUserDisplayName()
        {
            return string.Empty;
        }

        public string GetUserImageUrl()
        {
            return null;
        }

        /// <summary>
        /// No sign-in screen is shown here, even when silent is false, where the SDK would show
        /// one.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            Log((silent ? "silent" : "interactive") + " sign-in refused: Google Play Games is not available");
            if (callback != null)
            {
                SdkSupport.Later.NextFrame(() => callback(false));
            }
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Log("achievement " + achievementId + " not reported: not signed in");
            if (callback != null)
            {
                SdkSupport.Later.NextFrame(() => callback(false));
            }
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            Log("achievements not shown: not signed in");
            if (callback != null)
            {
                SdkSupport.Later.NextFrame(() => callback(UIStatus.NotAuthorized));
            }
        }

        static void Log(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("Play Games: " + message);
            }
        }

        // Every saved-game request answers AuthenticationError, as nobody is signed in.
        sealed class UnauthorisedSavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                Answer(() => callback(SavedGameRequestStatus.AuthenticationError, null));
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                Answer(() => completedCallback(SavedGameRequestStatus.AuthenticationError, null));
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                Answer(() => callback(SavedGameRequestStatus.AuthenticationError, null));
            }

            static void Answer(Action answer)
            {
                Log("saved-game request refused: not signed in");
                SdkSupport.Later.NextFrame(answer);
            }
        }
    }
}
