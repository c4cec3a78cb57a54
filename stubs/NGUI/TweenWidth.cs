// Stand-in for NGUI's TweenWidth: changes a widget's width from one value to another.
using UnityEngine;

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.width = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    // Tweens the widget from its width now to width.
    public static TweenWidth Begin(UIWidget widget, float duration, int width)
    {
        TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
        comp.from = widget.width;
        comp.to = width;
        comp.FinishIfInstant();
        return comp;
    }
}
