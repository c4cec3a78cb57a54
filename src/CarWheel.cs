/*
 * Holds a wheel's geometry object, assigned in the inspector, read-only.
 */
using UnityEngine;

public class CarWheel : MonoBehaviour 
{
    [SerializeField]
    GameObject _geometry;

    public GameObject geometry
    {
        get
        {
            return _geometry;
        }
    }
}
