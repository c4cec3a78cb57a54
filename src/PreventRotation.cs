/*
 * Each frame, rebuilds the local rotation from the value captured in Awake, turned about local X
 * by minus the signed angle between the parent's up and world up, measured toward the cross
 * product of the parent's right axis and world up.
 */
using UnityEngine;

public class PreventRotation : MonoBehaviour
{
    private Quaternion _localRotation;

    private void Awake()
    {
        _localRotation = transform.localRotation;
    }

    private void Update()
    {
        // tilt turn direction 
        Vector3 bikeForward = transform.parent.right;
        Vector3 bikeProjected = bikeForward.normalized;
        Vector3 bikeUp = Vector3.up;
        Vector3 bikeComputedUp = Vector3.Cross(bikeProjected, bikeUp).normalized;
        Vector3 wheelUp = transform.parent.up;

        float turnAngle = Mathf.Atan2(Vector3.Dot(wheelUp, bikeComputedUp), Vector3.Dot(wheelUp, bikeUp)) * Mathf.Rad2Deg;

        transform.localRotation = Quaternion.AngleAxis(-turnAngle, Vector3.right) * _localRotation;
    }
}
