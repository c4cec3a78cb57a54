/*
 * Static helpers for string parsing, device and screen queries, and the client version string.
 */
using UnityEngine;
using System.Security.Cryptography;

public class Utils
{

    /// <summary>
    /// Returns 0 for any null, unparsable or out-of-range input, so a failed parse cannot be told
    /// apart from "0".
    /// </summary>
    public static int ToInt(string Value)
    {
        int cvtInt = 0;
        if (int.TryParse(Value, out cvtInt))
        {
            return cvtInt;
        }
        return 0;
    }

    public static string GetAdvertisingId()
    {
        string AdId = string.Empty;

        // Reads the Settings.Secure android_id value via JNI, through the current activity's
        // content resolver.
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        AdId = secure.CallStatic<string>("getString", contentResolver, "android_id");

        return AdId;
    }

    public static int GetCurrentScreenWidthIgnoringPixelRatio()
    {
        // Multiplies the helper's screen width by the pixel ratio, for example 360 times 3 gives
        // 1080.
        return UniWebViewHelper.screenWidth * GetPixelRatio();
    }

    public static int GetCurrentScreenHeightIgnoringPixelRatio()
    {
        return UniWebViewHelper.screenHeight * GetPixelRatio();
    }

    public static int GetPixelRatio()
    {
        return UniWebViewPlugin.GetPixelRatio();
    }

    public static string GetClientVersion()
    {
        return "U-1.1.7";
    }
}
