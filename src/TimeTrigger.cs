/*
 * Activates each listed object after its time in seconds, waiting only the gap between sorted
 * entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeTrigger : MonoBehaviour
{
    [System.Serializable]
    public class Info
    {
        [SerializeField]
        public float time;
        [SerializeField]
        public GameObject target;
    }

    public List<Info> triggers;

    void Start()
    {
        // Truncating 100 times the difference makes times under 0.01 s apart compare equal, e.g.
        // 1.005 vs 1.0 gives 0.
        triggers.Sort((Info a, Info b) => (int)(100 * (a.time - b.time)));
        StartCoroutine(ActivateObjects());
    }

    IEnumerator ActivateObjects()
    {
        float time = 0f;
        foreach(Info obj in triggers)
        {
            // Entries not later than the elapsed time fire immediately.
            if(obj.time > time)
            {
                float delta = obj.time - time;
                yield return new WaitForSeconds(delta);
                time += delta;
            }

            if(obj.target)
            {
                obj.target.SetActive(true);
            }
        }
    }
}
