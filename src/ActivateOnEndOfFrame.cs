/*
 * Turns on the assigned object at the end of the frame this component first updates in, then
 * disables itself; with nothing assigned it only disables.
 */
using UnityEngine;
using System.Collections;

public class ActivateOnEndOfFrame : MonoBehaviour
{
    public GameObject toActivate;

    void Update()
    {
        if(toActivate != null)
            StartCoroutine(Activate());
        else
            enabled = false;
    }

    IEnumerator Activate()
    {
        yield return new WaitForEndOfFrame();
        toActivate.SetActive(true);
        enabled = false;
    }
}
