/*
 * Checks internet access by starting a ping and waiting up to maxPingTime seconds of unscaled time
 * for it to finish; the outcome goes into a static flag and, optionally, to a callback.
 */
using System;
using System.Collections;
using UnityEngine;


public class NetworkHelper : MonoBehaviour
{
    static bool _internetReachability;
    static float maxPingTime = 2f;
    // The address pinged comes from the game's settings (Resources/PingAddress).
    static string pingAddress = (Resources.Load("PingAddress") as TextAsset).text.Trim();

    public static bool internetReachability
    {
        // Even a stored true reads as false while the platform reports no network.
        get { return Application.internetReachability != NetworkReachability.NotReachable && _internetReachability; }
        private set { _internetReachability = value; }
    }

    public static void UpdateStatus()
    {
        CoroutineStarter.StartCoroutine(_InternetCheck());
    }

    public static void InternetCheck(Action<bool> resultHandler)
    {
        CoroutineStarter.StartCoroutine(_InternetCheck(resultHandler));
    }

    private static IEnumerator _InternetCheck(Action<bool> resultHandler = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            internetReachability = false;

            if (resultHandler != null)
            {
                resultHandler(false);
            }
            yield break;
        }

        // Unscaled time keeps the timeout independent of Time.timeScale.
        var elapsed = 0f;
        var ping = new Ping(pingAddress);
        while (!ping.isDone && elapsed < maxPingTime)
        {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        // A ping still pending at the timeout counts as unreachable.
        internetReachability = ping.isDone;

        if (resultHandler != null)
        {
            resultHandler(ping.isDone);
        }
    }
}
