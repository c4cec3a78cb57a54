using System;
using System.Collections.Generic;
using UnityEngine;

namespace spline
{
    /// <summary>
    /// A nearly straight stretch of a Spline between two spline parameters, sampled about once a
    /// metre. Positions inside the part are measured along its chord, 0 at the first point and 1 at
    /// the last, so a world point is placed on the part by a projection instead of a search along
    /// the curve. concurents lists the other parts of the same spline that overlap this one.
    /// </summary>
    [Serializable]
    public class LinearPart
    {
        /// <summary>
        /// Height of the road under a sampled point, when the points must follow the ground.
        /// </summary>
        public delegate float UpdateHeight(Vector3 point);

        [Serializable]
        public struct Point
        {
            public Vector3 p;
            public Vector3 t;
            /// <summary>
            /// Position along the chord.
            /// </summary>
            public float s;
        }

        public Point[] points;
        public List<int> concurents = new List<int>();

        [SerializeField]
        float from;
        [SerializeField]
        float to;
        [SerializeField]
        bool hasExtension;
        [SerializeField]
        Point extension;

        [NonSerialized]
        Vector3 dir;
        [NonSerialized]
        float chord;

        public LinearPart(float from, float to, Spline spline, UpdateHeight hmap)
        {
            this.from = from;
            this.to = to;
            int count = Mathf.Max(2, Mathf.CeilToInt((to - from) * spline.Length) + 1);
            points = new Point[count];
            for (int i = 0; i < count; ++i)
            {
                float param = from + (to - from) * i / (count - 1);
                Vector3 p = spline.GetPositionOnSpline(param);
                if (hmap != null)
                    p.y = hmap(p);
                points[i].p = p;
                points[i].t = spline.GetTangentToSpline(param).normalized;
            }
            InitInternalCaches();
            for (int i = 0; i < count; ++i)
                points[i].s = Project(points[i].p);
        }

        public float SegmentStart { get { return from; } }
        public float SegmentEnd { get { return to; } }
        public Point SegmentStartP { get { return points[0]; } }
        public Point SegmentEndP { get { return points[points.Length - 1]; } }
        public Vector3 Dir { get { return dir; } }

        /// <summary>
        /// The part's share of the spline's parameter range.
        /// </summary>
        public float Originallength { get { return to - from; } }

        /// <summary>
        /// The next part's second point: positions a little past the end, up to that point, still
        /// count as inside this part, so a point beside a bend never falls between two parts.
        /// </summary>
        public void SetSafetyExtensionPoint(Point point)
        {
            extension = point;
            hasExtension = true;
        }

        public void InitInternalCaches()
        {
            Vector3 d = points[points.Length - 1].p - points[0].p;
            chord = d.magnitude;
            dir = chord > 0f ? d / chord : points[0].t;
        }

        public float ToGlobalPosition(float position)
        {
            float hint = 0f;
            return from + (to - from) * IndexAt(position, ref hint) / (points.Length - 1);
        }

        /// <summary>
        /// Projects p onto the part; true when it lies between the part's ends.
        /// </summary>
        public bool GetParamWithCheck(Vector3 p, out float t)
        {
            t = Project(p);
            return t >= 0f && t <= 1f;
        }

        /// <summary>
        /// Places point on the part: pos is its chord position, position and tangent the curve
        /// there (clamped to the ends when outside), dist its signed horizontal distance from the
        /// curve, positive to the right. True when the point lies inside the part.
        /// </summary>
        public bool GetPositionOnSpline(Vector3 point, out float dist, out Vector3 position, out Vector3 tangent, out float pos)
        {
            pos = Project(point);
            float limit = hasExtension ? Mathf.Max(1f, Project(extension.p)) : 1f;
            bool inside = pos >= 0f && pos <= limit;
            float hint = 0f;
            GetExactPositionUnsafe(inside ? pos : Mathf.Clamp01(pos), ref hint, out position, out tangent);
            Vector3 right = Vector3.Cross(Vector3.up, tangent);
            right.y = 0f;
            dist = Vector3.Dot(point - position, right.normalized);
            return inside;
        }

        /// <summary>
        /// Curve point at a chord position, without range checks: outside 0..1 it continues along
        /// the first or last sampled step. hint is the point index to start the search from and
        /// comes back as the index found.
        /// </summary>
        public void GetExactPositionUnsafe(float position, ref float hint, out Vector3 pointOut, out Vector3 tangent)
        {
            float index = IndexAt(position, ref hint);
            int i = Mathf.Clamp(Mathf.FloorToInt(index), 0, points.Length - 2);
            float f = index - i;
            pointOut = points[i].p + (points[i + 1].p - points[i].p) * f;
            tangent = (points[i].t + (points[i + 1].t - points[i].t) * Mathf.Clamp01(f)).normalized;
        }

        /// <summary>
        /// Curve point at a spline parameter inside this part; s is its chord position.
        /// </summary>
        public void GetPositionOnSpline(float originalSplinePosition, ref Vector3 position, ref Vector3 tangent, out float s)
        {
            s = 1f;
            if (to - from <= 0f)
                return;
            float index = Mathf.Clamp((originalSplinePosition - from) / (to - from), 0f, 1f) * (points.Length - 1);
            int i = Mathf.Min(Mathf.FloorToInt(index), points.Length - 2);
            float f = index - i;
            position = points[i].p + (points[i + 1].p - points[i].p) * f;
            tangent = (points[i].t + (points[i + 1].t - points[i].t) * f).normalized;
            s = points[i].s + (points[i + 1].s - points[i].s) * f;
        }

        float Project(Vector3 p)
        {
            return chord > 0f ? Vector3.Dot(p - points[0].p, dir) / chord : 0f;
        }

        /// <summary>
        /// Fractional point index at a chord position, extrapolated past the ends.
        /// </summary>
        float IndexAt(float s, ref float hint)
        {
            int last = points.Length - 2;
            int i = Mathf.Clamp((int)hint, 0, last);
            while (i < last && s > points[i + 1].s)
                ++i;
            while (i > 0 && s < points[i].s)
                --i;
            hint = i;
            float span = points[i + 1].s - points[i].s;
            return i + (span > 0f ? (s - points[i].s) / span : 0f);
        }
    }
}
