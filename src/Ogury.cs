/*
 * Shows one Ogury interstitial through the WPresage SDK and receives the SDK's ad callbacks as its
 * handler. Awake keeps a single persistent instance that initializes the SDK. Start requests an ad
 * when no career exists or the bank present tip has already been shown. Once an ad is found, later
 * ShowAds calls only log.
 */
using UnityEngine;

public class Ogury : MonoBehaviour, WPresage.IADHandler
{
    private bool showed = false;

    public static Ogury instance
    {
        get;
        private set;
    }

    void Awake()
    {
        if (instance)
        {
            // A duplicate object is destroyed before initializing, so the SDK is initialized only
            // by the first instance.
            Destroy(gameObject);
            return;
        }

        WPresage.Initialize();
        instance = this;
        DontDestroyOnLoad(gameObject);

        Debug.Log("Ogury inited!");
    }

    void Start()
    {
        if (Career.instance == null || Career.TipWasShowed(MenuTips.TipType.BankPresent))
        {
            ShowAds();
        }
    }

    public void ShowAds()
    {
        if (showed)
        {
            Debug.Log("Ogury ads has been already showed");
            return;
        }

        Debug.Log("Ogury show ads");
        WPresage.AdToServe("interstitial", this);
    }

    public void OnAdNotFound()
    {
        Debug.Log("Ogury onAdNotFound");
    }

    public void OnAdFound()
    {
        Debug.Log("Ogury onAdFound");
        // Setting the flag on found, not on displayed, stops further requests as soon as an ad is
        // available.
        showed = true;
    }

    public void OnAdClosed()
    {
        Debug.Log("Ogury onAdClosed");
    }

    public void OnAdError(int code)
    {
        Debug.Log("Ogury OnAdError code =" + code);
    }

    public void OnAdDisplayed()
    {
        Debug.Log("Ogury OnAdDisplayed");
    }
}
