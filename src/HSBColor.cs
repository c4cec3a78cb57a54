/*
 * The constructor takes hue from whichever RGB channel is largest. ToColor does the reverse: it
 * picks one of six hue sectors and builds the channels from brightness and saturation.
 */
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and brightness (each 0..1) with alpha; converts to and from Color.
/// </summary>
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(Color color)
    {
        float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
        float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
        float range = max - min;
        float hue = 0f;
        if (range > 0f)
        {
            // Before the divide by 6, hue falls in -1..1 when red is largest, 1..3 for green and
            // 3..5 for blue. For (1, 0.5, 0): range 1, hue 0.5, then 0.5/6 ≈ 0.083.
            if (max == color.r)
            {
                hue = (color.g - color.b) / range;
            }
            else if (max == color.g)
            {
                hue = 2f + (color.b - color.r) / range;
            }
            else
            {
                hue = 4f + (color.r - color.g) / range;
            }
            hue /= 6f;
            // A negative hue happens when red is largest and blue exceeds green. For (1, 0, 0.5)
            // it is -0.083, which wraps to 0.917.
            if (hue < 0f)
            {
                hue += 1f;
            }
        }
        h = hue;
        // Black has max 0; saturation is set to 0 so nothing is divided by zero.
        s = max > 0f ? range / max : 0f;
        b = max;
        a = color.a;
    }

    public Color ToColor()
    {
        float value = b;
        if (s <= 0f)
        {
            return new Color(value, value, value, a);
        }
        // Only the fractional part of h is used, so h of 1 or above wraps around. h = 1 lands in
        // sector 0, which is red.
        float sector = (h - Mathf.Floor(h)) * 6f;
        int index = (int)Mathf.Floor(sector);
        float fraction = sector - index;
        // Tracing h 0.083, s 1, b 1: sector 0.5, index 0, fraction 0.5, p 0, t 0.5. That gives (1,
        // 0.5, 0), the colour the example above started from.
        float p = value * (1f - s);
        float q = value * (1f - s * fraction);
        float t = value * (1f - s * (1f - fraction));
        switch (index)
        {
            case 0:
                return new Color(value, t, p, a);
            case 1:
                return new Color(q, value, p, a);
            case 2:
                return new Color(p, value, t, a);
            case 3:
                return new Color(p, q, value, a);
            case 4:
                return new Color(t, p, value, a);
            // The default case covers sector 5, from magenta back to red.
            default:
                return new Color(value, p, q, a);
        }
    }
}
