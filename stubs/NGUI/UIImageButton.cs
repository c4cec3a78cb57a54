// Stand-in for NGUI's UIImageButton: a button that swaps sprites on hover and press; here it only holds its enabled state.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
}
