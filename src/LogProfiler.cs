using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Times the code between OnEnter and OnLeave and logs the average every samplesToLog runs.
/// </summary>
public class LogProfiler
{
    readonly string name;
    readonly int samplesToLog;
    readonly Stopwatch watch = new Stopwatch();
    int samples;

    public LogProfiler(string name, int samplesToLog)
    {
        this.name = name;
        this.samplesToLog = samplesToLog;
    }

    public void OnEnter()
    {
        watch.Start();
    }

    public void OnLeave()
    {
        watch.Stop();
        if (++samples >= samplesToLog)
        {
            Debug.Log(string.Format("{0}{1:F3} ms average of {2}", name, watch.Elapsed.TotalMilliseconds / samples, samples));
            samples = 0;
            watch.Reset();
        }
    }
}
