// Stand-in for NGUI's UIProgressBar: a value in 0..1 that runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public delegate void OnDragFinished();

    // The bar whose onChange list is running.
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnDragFinished onDragFinished;

    float barValue = 1f;

    public float value
    {
        get { return barValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == barValue)
                return;
            barValue = v;
            UIProgressBar before = current;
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
}
