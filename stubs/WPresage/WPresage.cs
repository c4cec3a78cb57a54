// Stand-in for the Ogury (Presage) SDK: never finds an ad; AdToServe answers OnAdNotFound on the next frame.
using UnityEngine;

public static class WPresage
{
    public interface IADHandler
    {
        void OnAdNotFound();
        void OnAdFound();
        void OnAdClosed();
        void OnAdError(int code);
        void OnAdDisplayed();
    }

    public static void Initialize()
    {
        Debug.Log("Ogury: initialised; no ads will be served");
    }

    public static void AdToServe(string type, IADHandler handler)
    {
        Debug.Log("Ogury: no " + type + " ad found");
        if (handler != null)
        {
            SdkSupport.Later.NextFrame(handler.OnAdNotFound);
        }
    }
}
