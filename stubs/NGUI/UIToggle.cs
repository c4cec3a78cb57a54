// Stand-in for NGUI's UIToggle: an on/off switch that runs onChange when its value changes; switching one of a group on switches the others off.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> active = new List<UIToggle>();

    // The toggle whose onChange list is running.
    public static UIToggle current;

    // Toggles sharing a group other than 0 are exclusive.
    public int group;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool isOn;

    public bool value
    {
        get { return isOn; }
        set { Set(value); }
    }

    void OnEnable()
    {
        active.Add(this);
    }

    void OnDisable()
    {
        active.Remove(this);
    }

    // A click flips the toggle; the chosen one of a group stays on.
    void OnClick()
    {
        if (enabled && !(group != 0 && isOn))
            value = !isOn;
    }

    void Set(bool state)
    {
        if (state == isOn)
            return;
        if (state && group != 0)
            foreach (UIToggle other in active.ToArray())
                if (other != this && other != null && other.group == group)
                    other.Set(false);
        isOn = state;
        UIToggle before = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = before;
        }
    }
}
