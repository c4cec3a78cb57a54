// Stand-in for NGUI's UIWidget: keeps colour, alpha, depth and size; its corners and bounds are computed around its centre.
using UnityEngine;

public class UIWidget : UIRect
{
    Color widgetColor = Color.white;
    int widgetWidth = 100;
    int widgetHeight = 100;
    bool shown = true;

    public int depth;

    public Color color
    {
        get { return widgetColor; }
        set { widgetColor = value; }
    }

    public override float alpha
    {
        get { return widgetColor.a; }
        set { widgetColor.a = value; }
    }

    public int width
    {
        get { return widgetWidth; }
        set { widgetWidth = Mathf.Max(value, 2); }
    }

    public int height
    {
        get { return widgetHeight; }
        set { widgetHeight = Mathf.Max(value, 2); }
    }

    // Nothing is drawn, so no draw call is ever made.
    public UIDrawCall drawCall => null;

    // Whether the game wants it drawn: active, enabled, not hidden by UpdateVisibility, and not fully transparent.
    internal bool isShown => shown && isActiveAndEnabled && widgetColor.a > 0.001f;

    public void UpdateVisibility(bool visible)
    {
        shown = visible;
    }

    // The four corners in local space, bottom-left first and clockwise.
    Vector3[] LocalCorners()
    {
        float x = widgetWidth * 0.5f;
        float y = widgetHeight * 0.5f;
        return new[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) };
    }

    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = LocalCorners();
            for (int i = 0; i < 4; i++)
                c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    public Bounds CalculateBounds()
    {
        Vector3[] c = LocalCorners();
        var b = new Bounds(c[0], Vector3.zero);
        b.Encapsulate(c[2]);
        return b;
    }
}
