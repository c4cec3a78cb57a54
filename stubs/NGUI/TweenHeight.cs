// Stand-in for NGUI's TweenHeight: changes a widget's height from one value to another.
using UnityEngine;

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.height = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    // Tweens the widget from its height now to height.
    public static TweenHeight Begin(UIWidget widget, float duration, int height)
    {
        TweenHeight comp = Begin<TweenHeight>(widget.gameObject, duration);
        comp.from = widget.height;
        comp.to = height;
        comp.FinishIfInstant();
        return comp;
    }
}
