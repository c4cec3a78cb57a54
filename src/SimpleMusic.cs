/*
 * Starts an AudioSource once, at the end of the first frame in which a source is assigned and
 * playOnStart is set.
 */
using System.Collections;
using UnityEngine;

public class SimpleMusic : MonoBehaviour
{
    public AudioSource source;
    public bool playOnStart = true;
    private bool started = false;
    // Update is called once per frame
    void Update()
    {
        if (source != null && playOnStart && !started)
        {
            // started is set before the coroutine begins, so later frames don't start a second
            // one.
            started = true;
            StartCoroutine(StartMusic());
        }
    }

    private IEnumerator StartMusic()
    {      
        yield return new WaitForEndOfFrame();
        source.enabled = true;
        source.Play();
    }
}
