// Stand-in for NGUI's UIDragScrollView: passes drags on an item to its scroll view; nothing is dragged here.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
