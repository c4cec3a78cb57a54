using UnityEngine;

/// <summary>
/// Velocity of a moving object that cars can ride on; a car's moving ground set from this object
/// reads it.
/// </summary>
public class MovingPlatform : MonoBehaviour
{
    public Vector3 velocity;
}
