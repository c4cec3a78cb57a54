/*
 * Knocks a prop away the first time something on the Cars layer hits it. It applies an impulse
 * scaled by the car's velocity and its own mass, plus an explosion force centred near the averaged
 * contact point. It then moves to another layer and disables its collider, so it reacts at most
 * once.
 */
using UnityEngine;

public class EnvironmentObstacle : MonoBehaviour {
    private bool collided;

    /// <summary>
    /// Static layer ids resolved once and shared by every instance; -1 marks them as not yet looked
    /// up.
    /// </summary>
    static int layerAfterCollision = -1;
    static int carCollision = -1;

    private void Awake()
    {
        if (layerAfterCollision == -1)
        {
            layerAfterCollision = LayerMask.NameToLayer("OnRoadCollision");
            carCollision = LayerMask.NameToLayer("Cars");
        }
    }

    public float ForceOther = 1;
    public float ExpForceOther = 1.2f;

    void OnCollisionEnter(Collision collision)
    {
        var other = collision.contacts[0].otherCollider;

        if (other.gameObject.layer != carCollision || collided)
            return;

        collided = true;

        var end_speed = other.gameObject.GetComponent<Rigidbody>().velocity;
        Vector3 p = Vector3.zero;
        // Averages the contact points; for example, contacts at (0,0,0) and (2,0,0) give (1,0,0).
        foreach (var c in collision.contacts)
            p += c.point;
        p /= collision.contacts.Length;

        
        gameObject.layer = layerAfterCollision;

        GetComponent<Rigidbody>().AddForceAtPosition(end_speed
             * ForceOther * GetComponent<Rigidbody>().mass,
             collision.transform.position, ForceMode.Impulse);
        // The centre is jittered by a random point in the unit sphere, with a blast radius of 3.
        GetComponent<Rigidbody>().AddExplosionForce(end_speed.magnitude*ExpForceOther
            *GetComponent<Rigidbody>().mass, p+Random.insideUnitSphere, 3);

        gameObject.GetComponent<Collider>().enabled = false;
    }
}
