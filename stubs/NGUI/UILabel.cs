// Stand-in for NGUI's UILabel: keeps the text and the text settings the game sets.
using UnityEngine;

public class UILabel : UIWidget
{
    // The game's blend modes for glyph geometry.
    public enum BlendingType
    {
        Normal,
        Additive
    }

    string labelText = "";

    public string text
    {
        get { return labelText; }
        set { labelText = value ?? ""; }
    }
}
