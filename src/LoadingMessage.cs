/*
 * Shows a pending loading message on the active loading screen. A message pushed while no screen
 * is active is stored and shown on the next activation.
 */
using UnityEngine;

public class LoadingMessage : IScreen
{
    static string loadingMessage;
    static bool persistant;
    
    public UILabel message;
    public GameObject messageRoot;
    static LoadingMessage current;

    public static void PushMessage(string message, bool persistant = false)
    {
        LoadingMessage.loadingMessage = message;
        LoadingMessage.persistant = persistant;
        if (current) current.SetMessage();
    }

    public override void Activate()
    {
        current = this;
        SetMessage();
    }

    public override void OnDeactivate()
    {
        if (current == this) current = null;
    }

    public void SetMessage()
    {
        if (loadingMessage != null && loadingMessage.Length > 0)
        {
            message.text = loadingMessage;
            messageRoot.SetActive(true);
            // A non-persistent message is consumed on first display. A persistent one is reapplied
            // each time the screen activates or a new push arrives.
            if (!persistant) loadingMessage = null;
        }
    }
}
