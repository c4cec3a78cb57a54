// Stand-in for NGUI's UIRoot: the top of a UI, scaled to a fixed virtual height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    // The virtual screen height the UI is laid out for.
    public int activeHeight => manualHeight;
}
