// Stand-in for NGUI's UIPanel: a group of widgets with its own depth and alpha.
using UnityEngine;

public class UIPanel : UIRect
{
    float panelAlpha = 1f;

    public int depth;

    public override float alpha
    {
        get { return panelAlpha; }
        set { panelAlpha = Mathf.Clamp01(value); }
    }
}
