// Stand-in for NGUI's UIButton: a clickable widget whose OnClick message runs its onClick list.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    // The button whose onClick list is running.
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    // A button takes clicks while it is enabled and its collider, if it has one, is on.
    public bool isEnabled
    {
        get
        {
            if (!enabled)
                return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
                col.enabled = value;
            else
                enabled = value;
        }
    }

    // Adds a plain method to onClick unless it is there already; false when it was.
    protected virtual void OnClick()
    {
        if (current != null || !isEnabled)
            return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
