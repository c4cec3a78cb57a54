// Stand-in for NGUI's NGUIMath: the world bounds of the widgets under a transform.
using UnityEngine;

public static class NGUIMath
{
    // The box around the world corners of the enabled widgets under trans; a point at trans when there are none.
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        var b = new Bounds(trans.position, Vector3.zero);
        bool any = false;
        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled)
                continue;
            foreach (Vector3 c in w.worldCorners)
            {
                if (!any)
                    b = new Bounds(c, Vector3.zero);
                else
                    b.Encapsulate(c);
                any = true;
            }
        }
        return b;
    }
}
