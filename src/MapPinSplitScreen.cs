/*
 * Split-screen pin whose OnClick, on the TV build, shows a message and stops when fewer than two
 * joysticks are connected; otherwise it pushes the local multiplayer screen.
 */
using UnityEngine;

public class MapPinSplitScreen : MapPin
{
    static string errorMessageNoController = "Please connect second controller.";

    public override bool isAvailable
    {
        get
        {
            return base.isAvailable;
        }
    }

    void OnClick()
    {
        if ( Settings.TvVersion && Input.GetJoystickNames().Length < 2 )
        {
            MsgBox.ShowMsgBox(errorMessageNoController, (EventDelegate)null);
            return;
        }
        ScreenController.instance.PushScreen<LocalMultiplayerMainScreen>(true, true);
    }
    
}
