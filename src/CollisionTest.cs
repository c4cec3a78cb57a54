/*
 * Times downward raycasts, one batch per frame for testCases frames. Each batch casts pointsInCase
 * rays, each 10 units long and starting 5 units above a stored point, and LogProfiler measures it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionTest : MonoBehaviour
{
    int frameId;
    LogProfiler logProfiler;
    public List<GameObject> collision = new List<GameObject>();
    public List<Vector3> points = new List<Vector3>();
    public int testCases = 100;
    public int pointsInCase = 1000;
    
    void Start()
    {
        logProfiler = new LogProfiler("CollisionTest", 100);
    }

    void Update()
    {
        if (frameId >= testCases)
            return;

        logProfiler.OnEnter();
        for (int i = 0; i < pointsInCase; ++i)
        {
            // Frame n reads entries n*pointsInCase through (n+1)*pointsInCase-1. With the
            // defaults, points needs 100*1000 = 100000 entries.
            Vector3 p = points[frameId * pointsInCase + i]  ;
            RaycastHit hit;
            Physics.Raycast(new Ray(p + Vector3.up * 5, -Vector3.up), out hit, 10);
        }
        logProfiler.OnLeave();
        ++frameId;
    }
}
