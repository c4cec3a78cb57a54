/*
 * Starts the Facebook SDK and marks the app as activated on launch and on every return to the
 * foreground. It also logs purchases once the SDK is ready. The static instance follows the
 * component's enabled state rather than Awake.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoBehaviour 
{
	public static FacebookManager instance { get; private set; }

	private void Awake()
	{
        DontDestroyOnLoad(gameObject);
		ActivateApp();
	}

	public void ActivateApp()
	{
		try
		{
			// If the SDK is already up, activation is immediate. Otherwise it waits for the Init
			// callback and runs only if initialization succeeded. Any exception is logged, not
			// rethrown.
			if (FB.IsInitialized)
				FB.ActivateApp();
			else
				FB.Init(() =>
				{
					if (FB.IsInitialized)
					{
						FB.ActivateApp();
						Debug.Log("Facebook initialized successfully");
					}
					else
						Debug.LogError("Failed to initialize the Facebook SDK");
				});
		} catch (System.Exception e) {
			Debug.LogError("FACEBOOK : " + e.Message);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Unity passes false when the app resumes, which is when activation is repeated.
		if (!pauseStatus)
			ActivateApp();
	}

    void OnEnable()
    {
        instance = this;
    }
    void OnDisable()
    {
        instance = null;
    }

    public void NotifyTransaction(string productId, float price, string currency)
    {
		try
		{
			// Purchases made before initialization finishes are neither logged nor queued.
			if (FB.IsInitialized)
            {
			    Dictionary<string, object> parameters = new Dictionary<string, object>();
			    parameters.Add("packagename", productId);
			    FB.LogPurchase(price, currency, parameters);
				Debug.Log("Facebook LogPurchase("+price.ToString()+", "+currency+", "+productId+")");
            }
		} catch (System.Exception e) {
			Debug.LogError("FACEBOOK : " + e.Message);
		}
    }
}
