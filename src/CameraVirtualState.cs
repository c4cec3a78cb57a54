/*
 * Component exposing one public, inspector-editable boolean named virtualState.
 */
using UnityEngine;

public class CameraVirtualState : MonoBehaviour
{
    public bool virtualState;
}
