// Stand-in for NGUI's UIScrollView: a dragged area; nothing scrolls here, so it is always at its start.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom
    }

    public Movement movement = Movement.Horizontal;
    public float scrollWheelFactor = 0.25f;
    // Whether the content is larger than the view and may be dragged (public in the game's copy of NGUI).
    public bool mShouldMove;

    // Puts the content back at its start, where it already is.
    public void ResetPosition()
    {
    }
}
