/*
 * On Start, detaches this object from its parent, making it a scene root.
 */
using UnityEngine;

public class BeFree : MonoBehaviour
{
    void Start()
    {
        transform.parent = null;
    }
}
