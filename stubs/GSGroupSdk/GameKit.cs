// Stand-in for the GS Group GameKit SDK: initialises, but nobody is ever signed in; Login and GetCurrentUser refuse with GSPlatformException.
using System;
using UnityEngine;

namespace GSGroupSdk
{
    /// <summary>
    /// Init only logs the app id and returns true; it never reads the data path or the secret.
    /// </summary>
    public class Account
    {
        public string name;
        public string account_id;
    }

    public class GSPlatformException : Exception
    {
        public GSPlatformException(string message)
            : base(message)
        {
        }
    }

    public class GSGameKitException : Exception
    {
        public GSGameKitException(string message)
            : base(message)
        {
        }
    }

    public static class GameKit
    {
        public static bool Init(string dataPath, string appId, string appSecret)
        {
            Debug.Log("GameKit: initialised for app " + appId + "; sign-in is not available");
            return true;
        }

        public static void Login()
        {
            throw new GSPlatformException("GameKit sign-in is not available");
        }

        public static Account GetCurrentUser()
        {
            throw new GSPlatformException("No GameKit user is signed in");
        }
    }
}
