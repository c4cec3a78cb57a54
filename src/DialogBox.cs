/*
 * Modal yes/no dialog shown through ScreenController. Show fetches the DialogBox screen, fills its
 * labels, stores the callback and pushes the screen. Either button pops the dialog and then
 * reports true for done or false for cancel. Only one callback is held, so showing the dialog
 * again before an answer replaces the earlier callback. DialogBoxText bundles the four strings for
 * the overload that takes it.
 */
using System;
using UnityEngine;

public class DialogBox : IScreen
{
    [SerializeField, Header("Buttons")]
    UIButton _doneButton;
    [SerializeField]
    UIButton _cancelButton;

    [SerializeField, Header("Labels")]
    UILabel _headerLabel;
    [SerializeField]
    UILabel _mainLabel;

    [SerializeField]
    UILabel _doneButtonLabel;
    [SerializeField]
    UILabel _cancelButtonLabel;

    [SerializeField, Header("Default texts")]
    string _doneButtonTextDefault;
    [SerializeField]
    string _cancelButtonTextDefault;

    [NonSerialized]
    private Action<bool> _callBack;

    private void Start()
    {
        _doneButton.AddOnClick(new EventDelegate(OnDoneClick));
        _cancelButton.AddOnClick(new EventDelegate(OnCancelClick));
    }
    
    private void OnDoneClick()
    {
        Release(true);
    }
    
    private void OnCancelClick()
    {
        Release(false);
    }

    /// <summary>
    /// The screen is popped first and the callback is invoked afterwards with the button's result;
    /// Show may have left the callback null.
    /// </summary>
    private void Release(bool result)
    {
        ScreenController.instance.PopScreen(1);
        _callBack.SafetyInvoke(result);
    }

    /// <summary>
    /// if you have not installed a ScreenController, the procedure will return null and write about it in the logs
    /// </summary>
    /// <param name="headerText"></param>
    /// <param name="mainText"></param>
    /// <param name="doneButtonText"></param>
    /// <param name="cancelButtonText"></param>
    /// <param name="callBack">the call of this action happens after the popup is popped</param>
    /// <returns></returns>
    public static IScreen Show(string headerText, string mainText, string doneButtonText = null, string cancelButtonText = null, Action<bool> callBack = null)
    {
        if (ScreenController.instance == null)
        {
            Debug.LogError("Can't create DialogBox. ScreenController is NULL");
            return null;
        }
        
        // Labels and callback are set on the fetched instance before it is pushed, so the dialog
        // appears with the new texts.
        var dialogBox = ScreenController.instance.GetScreen<DialogBox>(true);
        dialogBox.SetTexts(headerText, mainText, doneButtonText, cancelButtonText);
        dialogBox._callBack = callBack;
        return ScreenController.instance.PushScreen(dialogBox.name, false, true);
    }

    public static IScreen Show(DialogBoxText dialogBoxText, Action<bool> callBack = null)
    {
        return Show(dialogBoxText.Header, dialogBoxText.MainText, dialogBoxText.DoneText, dialogBoxText.CancelText, callBack);
    }

    private void SetTexts(string headerText, string mainText, string doneButtonText = null, string cancelButtonText = null)
    {
        _headerLabel.text = headerText;
        _mainLabel.text = mainText;
        // Null or empty button text falls back to the inspector default. For example,
        // Show("Title", "Body") shows _doneButtonTextDefault and _cancelButtonTextDefault.
        _doneButtonLabel.text = !string.IsNullOrEmpty(doneButtonText) ? doneButtonText : _doneButtonTextDefault;
        _cancelButtonLabel.text = !string.IsNullOrEmpty(cancelButtonText) ? cancelButtonText : _cancelButtonTextDefault;
    }
}

[Serializable]
public class DialogBoxText
{
    public string Header;
    public string MainText;
    
    [Tooltip("stay empty for use default value")]
    public string DoneText;
    [Tooltip("stay empty for use default value")]
    public string CancelText;
}
