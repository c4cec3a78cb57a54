/*
 * Builds the User-Agent header sent with advert requests by joining four parts with spaces: an
 * OS-and-device tag, the device model, the system language and the client version. On iOS the
 * device type comes from the model name. Elsewhere it comes from the Android screen diagonal,
 * measured through JNI, and any failure there leaves the type unknown and the tag empty.
 */
using System;
using UnityEngine;

public static class UserAgentHelper
{

    /// <summary>
    /// Sentinel that the screen-size probe returns when the JNI calls throw. Exact equality against
    /// it is reliable because it is returned unchanged.
    /// </summary>
    private static double unknownScreensize = -1;
    /// <summary>
    /// Diagonal in inches at or above which an Android device counts as a tablet; exactly 6.5 is a
    /// tablet.
    /// </summary>
    private static double tabletTreshold = 6.5;
    #region outstanding declaration

    public enum OperatingSystem
    {
        IOS,
        Android,
        Unknown
    }

    public enum DeviceType
    {
        Mobile,
        Tablet,
        Unknown
    }

    static class UserAgentTags
    {
        public static readonly string IOSMobile = "iPhone";
        public static readonly string IOSTablet = "iPad";
        public static readonly string AndroidMobile = "Android Mobile";
        public static readonly string AndroidTablet = "Android Tablet";
        /// <summary>
        /// An unknown platform or device type maps to this empty tag, so the user agent then starts
        /// with a space.
        /// </summary>
        public static readonly string Unknown = String.Empty;
    }

    #endregion

    public static string BuildUserAgent()
    {
        // For an Android phone with English as the system language this gives "Android Mobile
        // <model> English U-1.1.7", since the Android tags themselves contain a space.
        return String.Format("{0} {1} {2} {3}",
                                   BuildTagOSAndDeviceType(GetOperatingSystem(), GetDeviceType()),
                                   GetDeviceModel(),
                                   GetLanguage(),
                                   Utils.GetClientVersion());
    }

    private static string BuildTagOSAndDeviceType(OperatingSystem os, DeviceType type)
    {
        // Only the four iOS/Android and mobile/tablet pairs get a tag; Unknown on either side
        // falls through to the empty tag.
        if (os == OperatingSystem.IOS && type == DeviceType.Mobile)
        {
            return UserAgentTags.IOSMobile;
        }
        else if (os == OperatingSystem.IOS && type == DeviceType.Tablet)
        {
            return UserAgentTags.IOSTablet;
        }
        else if (os == OperatingSystem.Android && type == DeviceType.Mobile)
        {
            return UserAgentTags.AndroidMobile;
        }
        else if (os == OperatingSystem.Android && type == DeviceType.Tablet)
        {
            return UserAgentTags.AndroidTablet;
        }

        return UserAgentTags.Unknown;
    }

    private static OperatingSystem GetOperatingSystem()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return OperatingSystem.IOS;

            case RuntimePlatform.Android:
                return OperatingSystem.Android;
            default:
                return OperatingSystem.Unknown;
        }
    }

    /// <summary>
    /// On iOS the type comes from the device model; otherwise it comes from the Android probe, but
    /// the tag stays empty unless the platform is iOS or Android.
    /// </summary>
    private static DeviceType GetDeviceType()
    {
        DeviceType type = DeviceType.Unknown;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Ordinal prefix check, so any model string beginning "iPad" is a tablet and anything
            // else a phone.
            type = SystemInfo.deviceModel.StartsWith("iPad", StringComparison.Ordinal) ? DeviceType.Tablet : DeviceType.Mobile;
        }
        else
        {
            type = GetDeviceTypeAndroid();
        }

        return type;
    }

    private static DeviceType GetDeviceTypeAndroid()
    {

       double screenSizeInches = computeScreenSizeInchesAndroid();
        if (screenSizeInches == unknownScreensize)
        {
            return DeviceType.Unknown;
        }

        // Example: 1080x1920 pixels at 400 dpi on both axes gives 2.7 by 4.8 inches, a diagonal of
        // about 5.51, so Mobile.
        if (screenSizeInches >= tabletTreshold)
        {
            return DeviceType.Tablet;
        }

        return DeviceType.Mobile;
    }

    private static double computeScreenSizeInchesAndroid()
    {
        try
        {
            AndroidJavaClass playerclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            AndroidJavaClass DisplayMetricsclass = new AndroidJavaClass("android.util.DisplayMetrics");
            AndroidJavaObject displayMetricsObject = new AndroidJavaObject("android.util.DisplayMetrics");

            AndroidJavaObject activity = playerclass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject Window = activity.Call<AndroidJavaObject>("getWindowManager");
            AndroidJavaObject Display = Window.Call<AndroidJavaObject>("getDefaultDisplay");
            Display.Call("getMetrics", displayMetricsObject);

            int deviceH = displayMetricsObject.Get<int>("heightPixels");
            int deviceW = displayMetricsObject.Get<int>("widthPixels");

            float dpiX = displayMetricsObject.Get<float>("xdpi");
            float dpiY = displayMetricsObject.Get<float>("ydpi");


            float widthInches = deviceW / dpiX;
            float heightInches = deviceH / dpiY;

            // Pythagoras on the two physical sides gives the diagonal in inches.
            double screenSizeInches = Mathf.Sqrt(Mathf.Pow(widthInches, 2) + Mathf.Pow(heightInches, 2));

            return screenSizeInches;
        }
        catch (Exception)
        {
            // Any exception from the JNI calls, such as a missing class, becomes the sentinel
            // instead of propagating.
            return unknownScreensize;
        }
        
    }

    private static string GetDeviceModel()
    {
        return SystemInfo.deviceModel;
    }

    private static string GetLanguage()
    {
        return Application.systemLanguage.ToString();
    }
}
