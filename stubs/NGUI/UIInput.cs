// Stand-in for NGUI's UIInput: an edit field with a caret; typing runs onChange and the label shows the text.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum InputType
    {
        Standard,
        AutoCorrect,
        Password
    }

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string text = "";
    string hint;
    int caret;

    // What the label shows while the field is empty.
    public string defaultText
    {
        get
        {
            KeepHint();
            return hint ?? "";
        }
        set
        {
            hint = value;
            UpdateLabel();
        }
    }

    // Setting the value from code puts the caret at the end and does not run onChange.
    public string value
    {
        get { return text; }
        set
        {
            KeepHint();
            text = value ?? "";
            caret = text.Length;
            UpdateLabel();
        }
    }

    public void Insert(string chars)
    {
        if (string.IsNullOrEmpty(chars))
            return;
        text = text.Insert(caret, chars);
        caret += chars.Length;
        Changed();
    }

    public void ProcessBackspace()
    {
        if (caret == 0)
            return;
        text = text.Remove(caret - 1, 1);
        caret--;
        Changed();
    }

    // The shift flag would extend a selection; there is none here.
    public void ProcessLeftArrow(bool shift)
    {
        caret = Mathf.Max(0, caret - 1);
    }

    public void ProcessRightArrow(bool shift)
    {
        caret = Mathf.Min(text.Length, caret + 1);
    }

    // Drops the caret and selection drawings; nothing is drawn here.
    public void Cleanup()
    {
    }

    void Awake()
    {
        KeepHint();
    }

    // The label's first text is the hint, as it was set up before any typing.
    void KeepHint()
    {
        if (hint == null && label != null)
            hint = label.text;
    }

    void Changed()
    {
        KeepHint();
        UpdateLabel();
        EventDelegate.Execute(onChange);
    }

    void UpdateLabel()
    {
        if (label == null)
            return;
        if (text.Length == 0)
            label.text = defaultText;
        else
            label.text = inputType == InputType.Password ? new string('*', text.Length) : text;
    }
}
