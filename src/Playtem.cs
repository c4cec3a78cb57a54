using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class Playtem
{

    // The advert service's address comes from the game's settings (Resources/PlaytemApiUrl).
    private static string apiUrl = (Resources.Load("PlaytemApiUrl") as TextAsset).text.Trim();
    private static string apiKey;
    private static string userId;
    private static Dictionary<string, string> extendedData;
		
		
	public static float TIME_OUT_DELAY = 5f;
	
    private static bool loadCompleted;


    private static Helper monoBehaviour;
    private static GameObject webviewGameObject;
    private static PlaytemWebView webview;
	
	private static int screenWidth;
	private static int screenHeight;

    private static int windowWidthPortrait;
    private static int windowHeightPortrait;
		
	private static int SCREEN_MINIMUM_SIZE_ALLOWED = 540;
	
	public delegate void CallbackOnLoad(bool success, string error);
	public delegate void CallbackOnClick();
	public delegate void CallbackOnClose();
	
	private static CallbackOnLoad callbackOnLoad;
	private static CallbackOnClick callbackOnClick;
	private static CallbackOnClose callbackOnClose;
	
    public static void Init(string apiKey_, string userId_)
    {
        apiKey = apiKey_;
        userId = userId_;
		screenWidth = Utils.GetCurrentScreenWidthIgnoringPixelRatio();
		screenHeight = Utils.GetCurrentScreenHeightIgnoringPixelRatio();
        extendedData = new Dictionary<string, string>();
        SetDefaultExtendedData();

        if (webviewGameObject != null)
        {
            GameObject.Destroy(webviewGameObject);
        }

        webviewGameObject = new GameObject("webview");
        GameObject.DontDestroyOnLoad(webviewGameObject);
        monoBehaviour = webviewGameObject.AddComponent<Helper>();

        SetupWebview();
    }

    public static void SetDefaultExtendedData()
    {
        if (!extendedData.ContainsKey("AdvertisingId"))
        {
            extendedData.Add("AdvertisingId", Utils.GetAdvertisingId());
        }
    }

    public static void AddExtendedData(string key, string value)
    {
        if (extendedData.ContainsKey(key))
        {
            extendedData[key] = value;
        }
        else
        {
            extendedData.Add(key, value);
        }
    }

    public static void AddExtendedData(Dictionary<string, string> dictionary)
    {
        foreach (KeyValuePair<string, string> pair in dictionary)
        {
            if (extendedData.ContainsKey(pair.Key))
            {
                extendedData[pair.Key] = pair.Value;
            }
            else
            {
                extendedData.Add(pair.Key, pair.Value);
            }
        }
    }

    public static void ClearExtendedData()
    {
        extendedData.Clear();
        SetDefaultExtendedData();
    }
	
	private static bool validateScreenSize()
	{
		if (screenWidth < SCREEN_MINIMUM_SIZE_ALLOWED || screenHeight < SCREEN_MINIMUM_SIZE_ALLOWED)
		{
			return false;
		}
		return true;
	}
	
	private static IEnumerator GetAd()
	{
		
		if (!validateScreenSize())
		{				
		if (callbackOnLoad != null){
				callbackOnLoad(false, "screen too small to display our ads. minimum: " + SCREEN_MINIMUM_SIZE_ALLOWED + " x " + SCREEN_MINIMUM_SIZE_ALLOWED);	
		}
				yield break;
		}


        string query = "?UserId=" + WWW.EscapeURL(userId);
        query += "&ApiKey=" + WWW.EscapeURL(apiKey);
		query += "&ApplicationWidth=" + WWW.EscapeURL(screenWidth.ToString());
		query += "&ApplicationHeight=" + WWW.EscapeURL(screenHeight.ToString());
		query += "&ClientVersion=" + WWW.EscapeURL(Utils.GetClientVersion());
        query += "&ExtendedData=" + WWW.EscapeURL(MiniJSON.Json.Serialize(extendedData));

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Accept", "application/json");
        headers.Add("User-Agent", UserAgentHelper.BuildUserAgent());

        WWW w = new WWW(apiUrl + query, null, headers);
        yield return w;

        if (!string.IsNullOrEmpty(w.error))
        {
           if (callbackOnLoad != null){
				   callbackOnLoad(false, "loading advert error: " + w.error);	
			}
            yield break;
        }

        if (string.IsNullOrEmpty(w.text))
        {
             if (callbackOnLoad != null){
				   callbackOnLoad(false, "No response from server: " + apiUrl);	
			}
            yield break;
        }

        Campaign campaign = Campaign.CreateFromJson(w.text);
		

        if (campaign == null)
        {
            if (callbackOnLoad != null){
				callbackOnLoad(false, "Unable to create campaign object from json response.");
			}
            yield break;
        }

        if (!campaign.isAvailable())
        {
            if( callbackOnLoad != null){
				callbackOnLoad(false, campaign.statusMessage);
			}
            yield break;
        }


        SetDimension(campaign.width, campaign.height);

        webview.url = campaign.url;
		webview.Load();
        monoBehaviour.StartCoroutine(Playtem.TimeOut());
    }

    public static void TryToLoadAd(CallbackOnLoad callbackOnLoad_ = null, CallbackOnClick callbackOnClick_ = null, CallbackOnClose callbackOnClose_ = null)
    {
		callbackOnLoad = callbackOnLoad_;
		callbackOnClick = callbackOnClick_;
		callbackOnClose = callbackOnClose_;
		loadCompleted = false;
        try
        {
            monoBehaviour.StartCoroutine(Playtem.GetAd());
        }
        catch (System.Exception exception)
        {
            if( callbackOnLoad != null){
				callbackOnLoad(false, "GetAd exception: " + exception.ToString());
			}
        }
    }

    public static void ShowAd()
    {
        webview.Show();
    }

    public static void CloseAd()
    {
        webview.Stop();
        webview.Hide();
    }

	public static IEnumerator TimeOut()
	{
		yield return new WaitForSeconds(TIME_OUT_DELAY);
		
		if(!loadCompleted)
		{
    		webview.Stop();
    		webview.Hide();
			
	        if (callbackOnLoad != null)
	        {
	            callbackOnLoad(false, "Server timeout");
	        }
		}
		
	}
	

    public static void SetupWebview()
    {
        webview = webviewGameObject.AddComponent<PlaytemWebView>();
        webview.SetTransparentBackground(true);
        webview.SetUseWideViewPort(true);
        webview.SetShowSpinnerWhenLoading(false);
		

        webview.OnAdClicked += new PlaytemWebView.AdClickedDelegate(Playtem.OnAdClicked);
        webview.OnLoadComplete += new UniWebView.LoadCompleteDelegate(Playtem.OnLoadComplete);
        webview.OnReceivedMessage += new UniWebView.ReceivedMessageDelegate(Playtem.OnReceivedMessage);
       webview.OnWebViewShouldClose += new UniWebView.WebViewShouldCloseDelegate(Playtem.OnWebViewShouldClose);
	   

       webview.InsetsForScreenOreitation += new UniWebView.InsetsForScreenOreitationDelegate(InsetsForScreenOrientation);
	   
    }
	
    private static void OnLoadComplete(UniWebView webView, bool success, string error)
    {
	    loadCompleted = true;
        if (callbackOnLoad != null)
        {
            callbackOnLoad(success, error);
        }
    }

    private static void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (string.Equals(message.path, "close"))
        {
            OnWebViewShouldClose(webView);
        }

    }

    private static void OnAdClicked(UniWebView webView, UniWebViewMessage message)
    {
		Debug.Log("click");

        CloseAd();

        if (callbackOnClick != null)
        {
            callbackOnClick();
        }
    }

    private static bool OnWebViewShouldClose(UniWebView webView)
    {
        CloseAd();

        if (callbackOnClose != null)
        {
            callbackOnClose();
        }

        if (webView == webview)
        {
            return false;
        }
        return true;
    }
		
		
	private static void SetDimension(int _windowWidthPortrait, int _windowHeightPortrait)
	{
		windowWidthPortrait	= _windowWidthPortrait;
		windowHeightPortrait = _windowHeightPortrait;	
	}
	
    private static UniWebViewEdgeInsets GetInsets(UniWebViewOrientation orientation)
    {
		
		int orientedWindowWidth = 0;
		int orientedWindowHeight = 0;
		
		switch(orientation)
		{
			case UniWebViewOrientation.Portrait:
				orientedWindowWidth = windowWidthPortrait;
				orientedWindowHeight = windowHeightPortrait;
				break;
				
			case UniWebViewOrientation.LandScape:
				orientedWindowWidth = windowHeightPortrait;
				orientedWindowHeight = windowWidthPortrait;
				break;

		}
		
		UniWebViewEdgeInsets edgeInsets = null;
			
		#if UNITY_ANDROID
		edgeInsets = ComputeInsetsForAndroid(orientedWindowWidth, orientedWindowHeight);
		#endif
		
		return edgeInsets;
		
    }
	
	private static UniWebViewEdgeInsets ComputeInsetsForAndroid(int orientedWindowWidth, int orientedWindowHeight)
	{		
		
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		
		int WidthMargin = screenWidth - orientedWindowWidth;
		int heightMargin = screenHeight - orientedWindowHeight;
		
		int top = heightMargin/2;
		int left = WidthMargin/2;
		int bottom = 0;
		int right = WidthMargin/2;
		
        return new UniWebViewEdgeInsets(top, left, bottom, right);
	
	}


	
    private static UniWebViewEdgeInsets InsetsForScreenOrientation(UniWebView webView, UniWebViewOrientation orientation)
    {
        return GetInsets(orientation);
    }

    private static void Error(string errorMessage)
    {
        webview.Stop();
        webview.Hide();
		
        if (callbackOnLoad != null)
        {
            callbackOnLoad(false, errorMessage);
        }
    }

    private class Campaign
    {
        public string ID;
        public string url;
        public string statusMessage;
        public int statusCode;
        public int type;
        public int width;
        public int height;

        public static Campaign CreateFromJson(string json)
        {
            Campaign campaign = new Campaign();
            Dictionary<string, object> root = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

            if (root == null)
            {
                if (callbackOnLoad != null)
                {
                    callbackOnLoad(false, "couldn't parse json.");
                }
                return null;
            }

            if (!root.ContainsKey("StatusCode"))
            {
                if (callbackOnLoad != null)
                {
                    callbackOnLoad(false, "couldn't parse json: missing required element StatusCode");
                }
                return null;
            }

            campaign.statusCode = Utils.ToInt(root["StatusCode"].ToString());
            campaign.statusMessage = root["StatusMessage"].ToString();

            if (campaign.isAvailable())
            {
                Dictionary<string, object> response = root["Response"] as Dictionary<string, object>;
                campaign.ID = response["CampaignId"].ToString();
                campaign.url = string.Format("{0}", response["CampaignData"].ToString()).Replace("\"", string.Empty).Trim();
                campaign.type = Utils.ToInt(response["CampaignType"].ToString());
                Debug.Log("URL" + campaign.url);

                if (response.ContainsKey("DisplayProperties"))
                {
                    Dictionary<string, object> displayProperties = response["DisplayProperties"] as Dictionary<string, object>;
                    if (displayProperties != null)
                    {
                        if (displayProperties.ContainsKey("Width"))
                        {
                            campaign.width = Utils.ToInt(displayProperties["Width"].ToString());
                        }
                        if (displayProperties.ContainsKey("Height"))
                        {
                            campaign.height = Utils.ToInt(displayProperties["Height"].ToString());
                        }
                    }
                }
            }

            return campaign;
        }

        public bool isAvailable()
        {
            return statusCode == 0;
        }
    }
	
}
