/*
 * Runs in the editor and in play mode. It casts a ray 10 units straight down from this object onto
 * the listed layers and draws a blue gizmo sphere at the hit point.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class RoadCollisionTest : MonoBehaviour
{
    public GameObject collided;
    Vector3 collisionAt;
    bool collisionWas;
    public List<int> layers = new List<int> { 9, 10 };
    Vector3 prev = Vector3.zero;

    void Update()
    {
        if (ObjectExtensions.Distance2(transform.position, prev) < 0.01f)
            return;

        int mask = 0;
        foreach (int layer in layers)
        {
            // Each layer number sets one bit, so the default layers 9 and 10 give a mask of 512 +
            // 1024 = 1536.
            mask |= 1 << (layer);
        }

        RaycastHit hit;
        // An empty layer list leaves the mask at 0, and the cast then falls back to Unity's
        // default raycast layers.
        if (mask != 0)
            collisionWas = Physics.Raycast(new Ray(transform.position, -Vector3.up), out hit, 10, mask);
        else
            collisionWas = Physics.Raycast(new Ray(transform.position, -Vector3.up), out hit, 10);

        // After a miss, the last hit point is kept, but the gizmo is hidden because collisionWas
        // is false.
        if (collisionWas)
        {
            collisionAt = hit.point;
            collided = hit.collider.gameObject;
        }
    }

    void OnDrawGizmos()
    {
        if (collisionWas)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(collisionAt, 0.3f);
        }
    }
}
