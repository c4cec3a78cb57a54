/*
 * Models a cubic Bezier curve from four control points and moves a cursor along it by world
 * distance. Constructors either take the control points directly or build the inner two from
 * endpoint tangents, and then call Init. Init approximates the arc length and resets the cursor to
 * the start. Move turns a distance into a parameter step by dividing by that length, so equal
 * distances give equal steps in t rather than equal arc length. Position and Tangent evaluate the
 * curve and its derivative for any t.
 */
using UnityEngine;
using System;


public class BezierRearrange
{
    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;

    /// <summary>
    /// Sum of ten chord lengths measured by Init; Move divides distances by it to get parameter
    /// steps.
    /// </summary>
    float lenght;
    /// <summary>
    /// Current curve parameter, starting at 0 and advanced only by Move.
    /// </summary>
    float position;
    float step;

    /// <summary>
    /// Copies the measured length and the current progress as well, so the copy resumes where the
    /// source is without measuring again.
    /// </summary>
    public BezierRearrange(BezierRearrange src)
    {
        p0 = src.p0;
        p1 = src.p1;
        p2 = src.p2;
        p3 = src.p3;

        lenght = src.lenght;
        position = src.position;
        step = src.step;
    }

    public BezierRearrange(Vector3 start, Vector3 end, Vector3 p1, Vector3 p2)
    {
        p0 = start;
        p3 = end;
        this.p1 = p1;
        this.p2 = p2;
        Init();
    }

    /// <summary>
    /// Each inner point lies between the chord midpoint (curveParam 0) and the endpoint offset
    /// along its tangent by distance*curveParam2 (curveParam 1). Example: start (0,0,0), end
    /// (10,0,0), startTan (1,0,0), curveParam 1, curveParam2 0.5 gives p1 = (5,0,0).
    /// </summary>
    public BezierRearrange(Vector3 start, Vector3 startTan, Vector3 end,
                            Vector3 endTan, float curveParam, float curveParam2)
    {
        float distance = Vector3.Distance(start, end);

        p0 = start;
        p3 = end;

        var midPoint = (p0 + p3) * 0.5f;
        p1 = Vector3.Lerp(midPoint, p0 + startTan * distance * curveParam2, curveParam);
        p2 = Vector3.Lerp(midPoint, p3 - endTan * distance * curveParam2, curveParam);

        Init();
    }

    /// <summary>
    /// Sums chords between p0 and samples at t = 0.1 … 1.0. Chords are never longer than the arc
    /// they span, so the result can be shorter than the true length on bent curves.
    /// </summary>
    void Init()
    {
        this.lenght = 0;

        Vector3 p = p0;
        const int stepsCount = 10;
        step = 1.0f / stepsCount;
        for (int i = 1; i <= stepsCount; ++i)
        {
            Vector3 pos = Position(step * i);
            lenght += (pos - p).magnitude;
            p = pos;
        }

        position = 0;
    }

    /// <summary>
    /// Bernstein form: t = 0 returns p0 and t = 1 returns p3.
    /// </summary>
    public Vector3 Position(float t)
    {
        float invT = 1 - t;

        return      invT*invT*invT       *p0 +
               3f * t     *invT*invT       *p1 +
               3f * t*t        *invT       *p2 +
                    t*t*t                  *p3;
    }

    /// <summary>
    /// Derivative of Position, not normalized; at t = 0 it equals 3*(p1 - p0).
    /// </summary>
    public Vector3 Tangent(float t)
    {
        float invT = 1 - t;

        return   -3 *       invT*invT    *p0 +
                  3 * (invT     *invT - 2*t*invT) *p1 +
                  3 * (2*t*invT - t*t            )*p2 +
                  3 * t*t                          *p3;

    }


    /// <summary>
    /// Example: length 20 and dist 2 advance t by 0.1. Once t reaches 1 it returns false and leaves
    /// pos and tan unchanged.
    /// </summary>
    public bool Move(float dist, ref Vector3 pos, ref Vector3 tan)
    {
        position += dist/lenght;

        if (position >= 1)
            return false;

        tan = Tangent(position).normalized;
        pos = Position(position);
        return true;
    }

    public float Length
    {
        get { return lenght;}
    }

    public float Progress
    {
        get { return position; }
    }

    /// <summary>
    /// The samples use whatever Gizmos color is current, and the method leaves the color set to
    /// green.
    /// </summary>
    public void DrawSplineGizmos(int steps = 10)
    {
        float step = 1.0f/steps;
        for (int i = 0; i <= steps; ++i)
        {
            Gizmos.DrawSphere(Position(i*step), 0.3f);
        }

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(p0, 0.3f);
        Gizmos.DrawSphere(p3, 0.3f);
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(p1, 0.3f);
        Gizmos.DrawSphere(p2, 0.3f);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(p0, p1);
        Gizmos.DrawLine(p2, p3);


    }


}
