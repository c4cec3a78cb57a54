/*
 * Keeps a single persistent instance, and static calls forward to it to show or hide a banner or
 * show an interstitial. While no instance has woken, the static calls do nothing.
 */
using UnityEngine;

public class iAdHelper : MonoBehaviour
{
    private static iAdHelper _instance;

    #region public api
    public static void ShowBanner()
    {
        if (_instance != null)
            _instance._ShowBanner();
    }

    public static void HideBanner()
    {
        if (_instance != null)
            _instance._HideBanner();
    }

    public static void ShowInterstitial()
    {
        if (_instance != null)
            _instance._ShowInterstitial();
    }
    #endregion

    #region unity
    void Awake()
    {
        // A second copy, for example from reloading a scene, destroys its own object so only the
        // first one stays.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        Debug.Log("iAdHelper inited!");
    }
    #endregion

    #region internal
    private void _ShowBanner()
    {
    }

    private void _HideBanner()
    {
    }

    private void _ShowInterstitial()
    {
    }
    #endregion
}
