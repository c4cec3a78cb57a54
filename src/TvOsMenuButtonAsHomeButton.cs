/*
 * Static state on whether exiting to the home screen is allowed: each enabled instance adds one to
 * a shared counter until disabled. Callers passing true set or clear a separate force flag
 * instead; every change calls UpdState.
 */
using UnityEngine;

public class TvOsMenuButtonAsHomeButton : MonoBehaviour {
    private static int allowExitToHomeCounter = 0;
    private static bool force = false;
    public static void AllowExit(bool cforce) {
        if (cforce)
            force = true;
        else
            allowExitToHomeCounter++;
        UpdState();
    }

    public static void ResetAllowExit(bool cforce) {
        if (cforce)
            force = false;
        else
            allowExitToHomeCounter--;
        UpdState();
    }

    private static void UpdState() {

    }

    void OnEnable() {
        AllowExit(false);
    }

    void OnDisable() {
        ResetAllowExit(false);
    }
}
