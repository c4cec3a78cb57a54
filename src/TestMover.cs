/*
 * Waits timeOffset seconds, then ramps the Rigidbody's velocity along forward, scaled from 0 up to
 * speed over duration seconds, with one step per physics update.
 */
using UnityEngine;
using System.Collections;

public class TestMover : MonoBehaviour
{
    public float timeOffset;
    public float duration;
    public float speed;

    public Vector3 forward;

    void Start ()
    {
        StartCoroutine(Movement());
    }

    IEnumerator Movement()
    {
        yield return new WaitForSeconds(timeOffset);

        float time = 0;
        while(time < duration)
        {
            time += Time.fixedDeltaTime;
            // For example, with duration 2 and speed 10, the velocity at time 1 is forward * 5.
            GetComponent<Rigidbody>().velocity = forward * Mathf.Lerp(0, speed, time / duration);
            yield return new WaitForFixedUpdate();
        }
    }
}
