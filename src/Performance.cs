/*
 * Accumulates how long named code sections take within each frame. Begin stacks a sample and
 * stamps the real time, and End closes the latest one and adds its elapsed seconds. Update zeroes
 * the totals, and OnGUI prints them in milliseconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class Performance : MonoBehaviour
{
    public enum Sample
    {
        GPU,
        // Add custom samples here
        Count
    };

    static float[] _beginTime = new float[(int)Sample.Count];
    static float[] _time = new float[(int)Sample.Count];

    static float[] _smothTime = new float[(int)Sample.Count];

    static Stack<Sample> _stack = new Stack<Sample>(20);

    public static void Begin(Sample sample)
    {
        _stack.Push(sample);
        _beginTime[(int)sample] = Time.realtimeSinceStartup;
    }

    public static void End()
    {
        // Calls must pair with Begin, because the stack decides which sample is closed; nested
        // sections therefore end innermost first.
        int index = (int)_stack.Pop();
        _time[index] += (Time.realtimeSinceStartup - _beginTime[index]);
    }

    void Update()
    {
        for(int i = 0; i < _time.Length; ++i)
        {
            _time[i] = 0;
        }
    }

    void OnGUI()
    {
        GUI.color = Color.red;
        GUILayout.Space(70);
        for (int i = 0; i < _time.Length; ++i)
        {
            if (Time.frameCount % 10 == 0)
            {
                _smothTime[i] = _time[i];
            }
            GUILayout.Label(((Sample)i).ToString() + " " + (_smothTime[i] * 1000f).ToString("f3") + " " + (_time[i] * 1000).ToString("f3"));
        }
    }
}
