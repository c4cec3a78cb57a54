/*
 * A popup screen pushed onto ScreenController's stack that shows one of two labels according to
 * its type. Show first removes any existing instance, then pushes a new one and sets its type,
 * which repaints the labels. A RatingUpdating popup closes itself once minShowTime has passed and
 * Settings no longer reports a rating update; a Connecting popup stays until Hide is called.
 */
using System;
using UnityEngine;

public class ProgressPopup : IScreen {
    public enum Type { 
        RatingUpdating,
        Connecting
    }

    private Type _type;
    public UILabel ratingUpdatingLabel;
    public UILabel connectingLabel;

    private float timeout;
    public float minShowTime = 2.0f;

    public Type type
    {
        get { return _type; }
        set
        {
            _type = value;
            Repaint();
        }
    }

    void OnEnable()
    {
        // The minimum display time restarts on every enable.
        timeout = minShowTime;
        Repaint();
    }

    void Repaint()
    {
        ratingUpdatingLabel.gameObject.SetActive(type == Type.RatingUpdating);
        connectingLabel.gameObject.SetActive(type == Type.Connecting);
    }

    void Update()
    {
        timeout -= Time.deltaTime;
        if (type == Type.RatingUpdating && timeout <= 0 && !Settings.Instance.IsRatingUpdating)
        {
            Hide();
        }
    }

    public static void Show(Type dlgType)
    {
        Hide();
        var dlg = ScreenController.instance.PushScreen<ProgressPopup>(false, true);
        dlg.type = dlgType;
    }

    public static void Hide()
    {
        var existed = ScreenController.instance.GetScreen<ProgressPopup>(true);

        // Pops the popup if it is the top screen; otherwise removes it from deeper in the stack.
        if (ScreenController.instance.currentScreen == existed.name)
        {
            ScreenController.instance.PopScreen(1);
        }
        else
        {
            ScreenController.instance.RemoveScreenFromStack<ProgressPopup>();
        }
    }

}
