/*
 * Shows a one-button message screen through ScreenController. ShowMsgBox fetches the MsgBox
 * screen, sets its label text, stores an optional callback and pushes the screen. Pressing the
 * button pops one screen and then runs the stored callback.
 */
using UnityEngine;
using System;

public class MsgBox : IScreen
{
    public const string networkNotReachableText = "Internet connection needed";

    [NonSerialized]
    public EventDelegate eventDelegate;
	public UILabel label;
    public UIButton button;

    void OnEnable() {
        button.onClick.Clear();
        // onClick is cleared first, so enabling the screen again does not add a second OnClick
        // handler.
        button.onClick.Add(new EventDelegate(this, "OnClick"));        
    }

    void OnClick() {
        // The box is popped before the callback runs, so a screen the callback pushes is not
        // removed by this pop.
        ScreenController.instance.PopScreen(1);
        if (eventDelegate != null) {
            eventDelegate.Execute();
        }
    }

    public static void ShowMsgBox(string text, EventDelegate.Callback callback) {
        ShowMsgBox(text, new EventDelegate(callback));
    }

    public static IScreen ShowMsgBox(string text, EventDelegate del = null) {
        if (ScreenController.instance == null) {
            Debug.LogError("MsgBox.ShowMsgBox : ScreenController is NULL");
            return null;
        }
        MsgBox msgBox = ScreenController.instance.GetScreen<MsgBox>(true);
		msgBox.label.text = text;
        // A null delegate is allowed, and the button then only closes the box.
        msgBox.eventDelegate = del;
        return ScreenController.instance.PushScreen(msgBox.name, false, true);
    }

    public static IScreen ShowMsgBoxNetworkNotReachable(EventDelegate del = null)
    {
        return ShowMsgBox(networkNotReachableText, del);
    }
}
