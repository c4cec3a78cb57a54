// Stand-in for NGUI's UIDrawCall: the materials of a batch of widgets; nothing is drawn, so widgets never get one.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public Material baseMaterial { get; set; }
    public Material dynamicMaterial { get; set; }
}
