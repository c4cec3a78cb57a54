// Stand-in for the NGUI colour picker: holds the colour the game sets or reads; no picker is drawn.
using UnityEngine;

public class ColorPickerNgui : MonoBehaviour
{
    public Color color { get; set; } = Color.white;
}
