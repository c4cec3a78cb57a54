/*
 * Each frame shows the bar value times koef in the label using format, so 0.5 with koef 100 and
 * format "0" shows 50.
 */
using UnityEngine;

public class ProgressBarValue : MonoBehaviour
{
    public UIProgressBar bar;
    public UILabel label;

    public string format = string.Empty;
    public float koef = 1;

    void Update()
    {
        if (bar != null && label != null)
        {
            label.text = (bar.value * koef).ToString(format);
        }
    }
}
