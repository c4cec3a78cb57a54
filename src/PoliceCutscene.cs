/*
 * Drives a police car along a route change for a cutscene. Runner waits one frame, takes the next
 * preloaded police car, wakes it with full brake, enables its stuffing instances and places it on
 * route1. The car faces backwards along the route when changeDir is set. With rules, Runner polls
 * every frame until an activator is active in the hierarchy and takes that rule's duration.
 * RunAction then starts the rearrange move with a linearly falling speed.
 */
using UnityEngine;
using dependency;
using System.Collections;
using System.Collections.Generic;
using System;

public class PoliceCutscene : MonoBehaviour
{
    [Serializable]
    public class Rule
    {
        public GameObject activator;
        public float duration;
    }
	public float duration;
	public RouteChange route;
	public bool changeDir;
    public List<Rule> rules;

    float startSpeed;
    float endSpeed;
    RearrangeController rr;
    CarDragRace police;
    List<StuffingInstance> stuff;

    void Start()
    {
        StartCoroutine(Runner());
    }

    IEnumerator Runner()
    {
        yield return null;
        police = this.ResolveType<PreloaderPoliceCars>().GetUnused();
        police.AwakeCar();

        police.carX.brake = 1;
        rr = police.GetOrCreate<RearrangeController>();

        stuff = ObjectExtensions.GetAllChildrenByType<StuffingInstance>(police.gameObject);
        foreach (var el in stuff)
            el.enabled = true;

        Vector3 pos;
        Vector3 tangent;
        route.route1.GetPositionOnSpline(route.posOnRoute1, out pos, out tangent);

        police.transform.position = pos;
        police.transform.forward = changeDir ? -tangent : tangent;

        var c = rules.Count;
        if (rules.Count > 0)
        {
            while (true)
            {
                // Rules are checked in list order, so the first active one wins.
                for (int i = 0; i < c; ++i)
                    if (rules[i].activator.activeInHierarchy)
                    {
                        duration = rules[i].duration;
                        RunAction();
                        yield break;
                    }
                yield return null;
            }
        }
        // Reached only when there are no rules, since the polling loop exits through yield break.
        RunAction();
    }

    void RunAction()
    {
        police.carX.brake = 0;
        rr.Activate(police, route, 1f, null, 45f, null, Progress2Speed, Progress2Brakes);
        // Starting at twice the mean speed makes a linear fall to zero cover the way in duration:
        // a 100-unit way over 10 seconds starts at 20.
        startSpeed = rr.Way.Length * 2 / duration;
        endSpeed = 0;
    }

    float Progress2Speed(float initialSpeed, float progress)
    {
        return Mathf.Lerp(startSpeed, endSpeed + 0.05f, progress);
    }

    float Progress2Brakes(float progress)
    {
        return 1;
    }
}
