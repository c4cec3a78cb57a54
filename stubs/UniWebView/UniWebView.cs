// Stand-in for the UniWebView plugin: logs the address it is asked to load or show and shows nothing; a load answers OnLoadComplete(false) on the next frame.
using UnityEngine;

public enum UniWebViewOrientation
{
    Portrait,
    LandScape
}

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}

// A message sent by a page through a uniwebview:// link; the stand-in shows no page, so none arrives.
public struct UniWebViewMessage
{
    public string path { get; private set; }
}

public static class UniWebViewHelper
{
    // The screen size in points, as the web view measures it.
    public static int screenWidth
    {
        get { return Screen.width / UniWebViewPlugin.GetPixelRatio(); }
    }

    public static int screenHeight
    {
        get { return Screen.height / UniWebViewPlugin.GetPixelRatio(); }
    }
}

public static class UniWebViewPlugin
{
    // Screen pixels per point; the stand-in's screen has one pixel per point.
    public static int GetPixelRatio()
    {
        return 1;
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event LoadCompleteDelegate OnLoadComplete;

    public event ReceivedMessageDelegate OnReceivedMessage;

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

    public string url { get; set; }

    public void SetTransparentBackground(bool transparent)
    {
    }

    public void SetUseWideViewPort(bool use)
    {
    }

    public void SetShowSpinnerWhenLoading(bool show)
    {
    }

    public void Load()
    {
        Debug.Log("UniWebView: asked to load " + url + "; no web view is available, nothing is loaded");
        string address = url;
        SdkSupport.Later.NextFrame(() =>
        {
            LoadCompleteDelegate handler = OnLoadComplete;
            if (this && handler != null)
            {
                handler(this, false, "No web view is available to load " + address);
            }
        });
    }

    public void Show()
    {
        Debug.Log("UniWebView: asked to show " + url + "; nothing is shown");
    }

    public void Hide()
    {
    }

    public void Stop()
    {
    }
}
