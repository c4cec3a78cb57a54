/*
 * Holds a rim's geometry object and icon texture, both assigned in the inspector and exposed
 * read-only.
 */
using UnityEngine;

public class CarRim : MonoBehaviour
{
    [SerializeField]
    GameObject _geometry;

    [SerializeField]
    Texture2D _icon;

    public GameObject geometry
    {
        get
        {
            return _geometry;
        }
    }

    public Texture2D icon
    {
        get
        {
            return _icon;
        }
    }
}
