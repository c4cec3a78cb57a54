// Stand-in for NGUI's UIKeyBinding: turns a key into a click on its object; no key is pressed here, so it only holds its enabled state.
using UnityEngine;

public class UIKeyBinding : MonoBehaviour
{
}
