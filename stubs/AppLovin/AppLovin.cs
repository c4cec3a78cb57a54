// Stand-in for the AppLovin SDK: never has an interstitial; preloading and showing send failure events to the listener object on the next frame.
using UnityEngine;

public static class AppLovin
{
    static string listenerName;

    public static void SetUnityAdListener(string gameObjectName)
    {
        listenerName = gameObjectName;
    }

    public static void InitializeSdk()
    {
        Debug.Log("AppLovin: initialised; no ads will be served");
    }

    public static void PreloadInterstitial()
    {
        SendEvent("LOADINTERFAILED");
    }

    public static bool HasPreloadedInterstitial()
    {
        return false;
    }

    public static void ShowInterstitial()
    {
        Debug.Log("AppLovin: no interstitial to show");
        SendEvent("DISPLAYFAILEDINTER");
    }

    // Events reach the listener as the message onAppLovinEventReceived sent to the GameObject of that name.
    static void SendEvent(string name)
    {
        string target = listenerName;
        if (string.IsNullOrEmpty(target))
        {
            return;
        }
        SdkSupport.Later.NextFrame(() =>
        {
            GameObject listener = GameObject.Find(target);
            if (listener != null)
            {
                listener.SendMessage("onAppLovinEventReceived", name, SendMessageOptions.DontRequireReceiver);
            }
        });
    }
}
