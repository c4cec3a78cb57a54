// Stand-in for NGUI's UISprite: keeps the sprite name and fill amount.
using UnityEngine;

public class UISprite : UIWidget
{
    float fill = 1f;

    public string spriteName { get; set; }

    public float fillAmount
    {
        get { return fill; }
        set { fill = Mathf.Clamp01(value); }
    }

    // Would size the sprite to its atlas image; there are no atlas images here, so the size stays.
    public void MakePixelPerfect()
    {
    }
}
