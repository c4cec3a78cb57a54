using UnityEngine;

/// <summary>
/// Curve through the positions of the child transforms, in child order (Catmull-Rom). Its
/// parameter runs from 0 to 1 along the length, so equal steps of it cover equal distances.
/// UpdateSpline rebuilds it after the nodes move.
/// </summary>
public class Spline : MonoBehaviour
{
    const int SamplesPerSegment = 32;

    Vector3[] nodes = new Vector3[0];
    // Length along the curve at each sample; sample i lies at segment i / SamplesPerSegment.
    float[] distances = new float[0];
    float length;

    public float Length { get { return length; } }

    void Awake()
    {
        UpdateSpline();
    }

    public void UpdateSpline()
    {
        nodes = new Vector3[transform.childCount];
        for (int i = 0; i < nodes.Length; ++i)
            nodes[i] = transform.GetChild(i).position;

        length = 0f;
        if (nodes.Length < 2)
        {
            distances = new float[0];
            return;
        }
        int samples = (nodes.Length - 1) * SamplesPerSegment;
        distances = new float[samples + 1];
        Vector3 prev = nodes[0];
        for (int i = 1; i <= samples; ++i)
        {
            Vector3 p = Point((float)i / SamplesPerSegment);
            length += Vector3.Distance(prev, p);
            distances[i] = length;
            prev = p;
        }
    }

    public Vector3 GetPositionOnSpline(float param)
    {
        if (nodes.Length == 0)
            return transform.position;
        return Point(SegmentParam(param));
    }

    /// <summary>
    /// Unit direction of the curve at param.
    /// </summary>
    public Vector3 GetTangentToSpline(float param)
    {
        if (nodes.Length < 2)
            return transform.forward;
        return Derivative(SegmentParam(param)).normalized;
    }

    /// <summary>
    /// Parameter of the curve point nearest to point: the best of iterations + 1 even samples,
    /// refined by halving the step around it.
    /// </summary>
    public float GetClosestPointParam(Vector3 point, int iterations)
    {
        iterations = Mathf.Max(1, iterations);
        float best = 0f;
        float bestDist = float.MaxValue;
        for (int i = 0; i <= iterations; ++i)
        {
            float t = (float)i / iterations;
            float d = (GetPositionOnSpline(t) - point).sqrMagnitude;
            if (d < bestDist)
            {
                bestDist = d;
                best = t;
            }
        }
        for (float step = 0.5f / iterations; step > 1e-6f; step *= 0.5f)
        {
            for (int side = -1; side <= 1; side += 2)
            {
                float t = Mathf.Clamp01(best + side * step);
                float d = (GetPositionOnSpline(t) - point).sqrMagnitude;
                if (d < bestDist)
                {
                    bestDist = d;
                    best = t;
                }
            }
        }
        return best;
    }

    /// <summary>
    /// Turns a length parameter into segment index plus the position inside that segment.
    /// </summary>
    float SegmentParam(float param)
    {
        if (length <= 0f)
            return 0f;
        float target = Mathf.Clamp01(param) * length;
        int lo = 0, hi = distances.Length - 1;
        while (hi - lo > 1)
        {
            int mid = (lo + hi) / 2;
            if (distances[mid] < target)
                lo = mid;
            else
                hi = mid;
        }
        float span = distances[hi] - distances[lo];
        float f = span > 0f ? (target - distances[lo]) / span : 0f;
        return (lo + f) / SamplesPerSegment;
    }

    void Controls(float u, out int i, out float t, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
    {
        int last = nodes.Length - 1;
        i = Mathf.Clamp(Mathf.FloorToInt(u), 0, Mathf.Max(0, last - 1));
        t = u - i;
        p1 = nodes[i];
        p2 = nodes[Mathf.Min(i + 1, last)];
        // The end segments mirror their far node, so the curve leaves the ends straight.
        p0 = i > 0 ? nodes[i - 1] : 2 * p1 - p2;
        p3 = i + 2 <= last ? nodes[i + 2] : 2 * p2 - p1;
    }

    Vector3 Point(float u)
    {
        int i; float t; Vector3 p0, p1, p2, p3;
        Controls(u, out i, out t, out p0, out p1, out p2, out p3);
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
    }

    Vector3 Derivative(float u)
    {
        int i; float t; Vector3 p0, p1, p2, p3;
        Controls(u, out i, out t, out p0, out p1, out p2, out p3);
        return 0.5f * ((p2 - p0) + 2 * (2 * p0 - 5 * p1 + 4 * p2 - p3) * t + 3 * (3 * p1 - p0 - 3 * p2 + p3) * t * t);
    }
}
