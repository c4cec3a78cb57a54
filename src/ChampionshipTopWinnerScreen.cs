/*
 * Winner screen that shows the player's name and the championship code, and posts a screenshot of
 * its background area to Instagram. The post button saves the widget's screen rectangle to a fixed
 * file. The save callback then either posts that file or, on failure, explains that storage
 * permission is needed.
 */
using System.IO;
using UnityEngine;

public class ChampionshipTopWinnerScreen : IScreen
{
    /// <summary>
    /// Saving and posting use the same path, so each post overwrites the previous screenshot.
    /// </summary>
    public static string screenshotPath { get { return Path.Combine(Application.persistentDataPath, "screenshot_championship.png"); } }

    [SerializeField]
    private UILabel nickNameTxt;

    [SerializeField]
    private UILabel champCodeTxt;

    [SerializeField]
    private UIButton postButton;

    [SerializeField]
    private UITexture screenShotBackgroundTexture;


    void Awake()
    {
        postButton.AddOnClick(new EventDelegate(onPostClick));
    }


    void onPostClick()
    {
        Debug.Log("onPostClick!");

        Screenshot.SaveOnDisk(screenshotPath, getRectByTransform(screenShotBackgroundTexture.transform),
            onSave);
    }


    /// <summary>
    /// Called by Screenshot.SaveOnDisk with whether the file was written.
    /// </summary>
    private void onSave(bool success)
    {
        if (success)
        {
            Instagram.Post(screenshotPath);
        }
        else
        {
            CongratDialog.ShowDialog(
                "To post you screenshot to Instagram, memory permission is requered.\n You can add permission from device Settings menu and restart app",
                null, "PERMISSION REQUIRED");
        }
    }



    public override void OnPush()
    {
        Repaint();
    }


    private void Repaint()
    {
        nickNameTxt.text = SocialHelper.instance.userName;

        var prizeInfo = Championship.ChampionshipResult.FettyPrize;
        // The code label keeps its current text when there is no prize result.
        if (prizeInfo != null)
        {
            champCodeTxt.text = prizeInfo.ChampionshipCode;
        }
    }


    /// <summary>
    /// Converts a widget's world bounds into a screen-space rectangle through the UI camera. For
    /// example, min (100, 200) and max (500, 800) give x 100, y 200, width 400 and height 600.
    /// Relies on UICamera.currentCamera being set when the click arrives.
    /// </summary>
    private static Rect getRectByTransform(Transform trans)
    {
        Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(trans);

        Vector3 min = UICamera.currentCamera.WorldToScreenPoint(bounds.min);
        Vector3 max = UICamera.currentCamera.WorldToScreenPoint(bounds.max);

        var x = min.x;
        var y = min.y;
        var width = max.x - min.x;
        var height = max.y - min.y;

        return new Rect(x, y, width,height);
    }
}
