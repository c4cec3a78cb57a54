// Stand-in for the giftgaming SDK's web view: logs the address it is asked to load and shows nothing.
using UnityEngine;

public class ggWebView : MonoBehaviour
{
    static string address;

    public static void setMargin(int left, int top, int right, int bottom)
    {
    }

    public static void loadURL(string url)
    {
        address = url;
        Debug.Log("giftgaming: asked to load " + url + "; no web view is available, nothing is loaded");
    }

    public static void show()
    {
        Debug.Log("giftgaming: asked to show " + address + "; nothing is shown");
    }

    public static void hide()
    {
    }
}
