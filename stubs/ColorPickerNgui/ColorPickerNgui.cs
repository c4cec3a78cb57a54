// Stand-in for the NGUI colour picker: holds the colour the game sets or reads and its saturation slider; no picker is drawn.
using UnityEngine;

public class ColorPickerNgui : MonoBehaviour
{
    public Color color { get; set; } = Color.white;

    // The picker's saturation slider, set in the inspector.
    public UISlider saturationSlider;
}
