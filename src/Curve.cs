/*
 * Keeps an editable AnimationCurve on a GameObject together with a free-text note.
 */
using UnityEngine;

public class Curve : MonoBehaviour
{
    public AnimationCurve curve;
    public string comment;
}
