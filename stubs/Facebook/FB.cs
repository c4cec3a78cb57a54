// Stand-in for the Facebook SDK (Facebook.Unity): initialises on the next frame and writes app events to the console; nobody is ever logged in.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            SdkSupport.Later.NextFrame(() =>
            {
                IsInitialized = true;
                Debug.Log("FB: initialised");
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("FB app event: activate app");
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            string details = parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("FB app event: purchase " + logPurchase + " " + currency + details);
        }
    }
}
