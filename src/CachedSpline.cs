/*
 * Splits a spline once into a chain of nearly straight linear parts, stores them serialized, and
 * answers projections against those parts instead of the curve. CreateCache picks parameter
 * breakpoints, either from placed transforms or from tangent turns, and builds one part per
 * consecutive pair. It links parts that overlap or turn sharply as concurrents, then builds a
 * 128-bucket index from normalized spline position to part index. Point queries walk from a
 * previous segment along the chain or, in goingBack mode, also test concurrent parts, or every
 * part when there is no previous position. Lookups by normalized position go through the bucket
 * index, so both parts and index must exist before queries.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

using System;

using System.Diagnostics;

using dependency;

/// <summary>
/// Unity lifecycle methods also run in the editor, so Awake and OnEnable rebuild the search index
/// whenever the component loads there.
/// </summary>
[ExecuteInEditMode]
public class CachedSpline : MonoBehaviour
{
    /// <summary>
    /// Optional manual breakpoints: when set, each transform in its points list gives one
    /// breakpoint, in list order, replacing the tangent-based split.
    /// </summary>
    [SerializeField]
    public LinearApproximation linearPoints = null;

    [SerializeField]
    public Spline spline;

    /// <summary>
    /// Cached linear parts in spline order; each part's concurents list holds indices of other
    /// parts that a projection may also belong to.
    /// </summary>
    [SerializeField]
    public spline.LinearPart[] parts;
    /// <summary>
    /// Adjacent parts whose direction dot product falls below this are linked as concurrents in
    /// CreateCache.
    /// </summary>
    public float concurrentScalarThreshold = .5f;
    /// <summary>
    /// Normalized tangent dot product below which getLinearParts starts a new part; 0.998 is a turn
    /// of about 3.6 degrees, and values nearer 1 give more, shorter parts.
    /// </summary>
    public float splineLinearThreshold = .998f;
    /// <summary>
    /// Selects the projection mode in GetPositionOnSpline: false walks along the chain only, true
    /// also weighs overlapping parts so a path that doubles back can be resolved.
    /// </summary>
    public bool goingBack = false;

    /// <summary>
    /// Spline length captured by CreateCache; Length falls back to the live spline while this is
    /// still zero.
    /// </summary>
    [SerializeField]
    private float length;

    /// <summary>
    /// When set, AbsDist_up adds hackLength per unit of global position moved away from the
    /// previous position, so nearby candidates win between overlapping parts.
    /// </summary>
    [SerializeField]
    public bool hackDistance = false;

    [SerializeField]
    public float hackLength = 4f;

    public CachedSpline()
    {
    }

    public CachedSpline(Spline spline, LinearApproximation linearPoints)
    {
        this.linearPoints = linearPoints;
        this.spline = spline;
    }
    public float Length {
        get {
            // Before any cache is built length is 0, so the spline's own length is returned, or 0
            // when no spline is assigned (Unity's object-to-bool test).
            return !(length > Mathf.Epsilon) ? (!spline ? 0 : spline.Length) : length;
        }
    }

    public SplinePosition startSplinePos {
        get {
            return new SplinePosition();
        }
    }

    public SplinePosition endSplinePos {
        get {
            // Reads parts, so the cache must exist; the result is the last part at local position
            // 1 and global position 1.
            return new SplinePosition(parts.Length - 1, 1, 1);
        }
    }

    private List<float> getLinearParts(Spline s)
    {
        // Samples the tangent at (int)Length evenly spaced parameters and starts a new part when
        // the tangent has turned too far from the direction at the start of the current part,
        // placing the break one sample before the turn is seen. Example: Length 10.7 gives steps
        // of 0.1; if the tangent at 0.5 falls below splineLinearThreshold against the reference,
        // 0.4 is recorded and the tangent at 0.5 becomes the new reference. The list starts with 0
        // and ends with 1.
        List<float> t = new List<float>();
        t.Add(0f);

        int total = (int)s.Length;
        float st = 1f / total;
        var n = s.GetTangentToSpline(0f).normalized;
        for (int i = 1; i < total; ++i)
        {
            var n2 = s.GetTangentToSpline(i * st).normalized;
            if (Vector3.Dot(n, n2) < splineLinearThreshold)
            {
                n = n2;
                t.Add((i - 1) * st);
            }
        }
        t.Add(1f);
        return t;
    }


    public bool IsCached()
    {
        return parts != null && parts.Length > 0;
    }

    public void CreateCache(spline.LinearPart.UpdateHeight hmap = null, bool rebuild = false)
    {
        // Existing parts are kept unless rebuild is set; hmap is handed to every new part.
        if (parts != null && parts.Length > 0 && !rebuild) return;
        if (spline == null)
        {
            BuildLog.LogError("Unable build cache - null spline.", BuildLog.Verbosity.High);
            return;
        }
        // A zero length may only mean the spline hasn't been computed yet, so it is updated once
        // and checked again before giving up.
        if (spline.Length < Mathf.Epsilon)
        {
            spline.UpdateSpline();
            if (spline.Length < Mathf.Epsilon)
            {
                BuildLog.LogError("Unable build cache. Check Spline Gizmo state.", BuildLog.Verbosity.High);
                return;
            }
        }
        length = spline.Length;

        List<float> linears;
        // Manual breakpoints are projected onto the spline as closest parameters and kept in the
        // order of the transforms, not sorted.
        if (linearPoints != null)
        {
            linears = new List<float>();
            foreach (Transform tr in linearPoints.points)
            {
                linears.Add(spline.GetClosestPointParam(tr.position, 100));
            }
        }
        else
        {
            linears = getLinearParts(spline);
        }
        float start = linears[0];
        float end = linears.Last();
        // Makes the breakpoints cover the whole spline: a list like [0.2, 0.6] becomes [0, 0.2,
        // 0.6, 1].
        if (start > Mathf.Epsilon) linears.Insert(0,0);
        if (1 - end > Mathf.Epsilon) linears.Add(1);
        
        // N breakpoints give N-1 parts; for example [0, 0.3, 0.7, 1] gives parts 0–0.3, 0.3–0.7
        // and 0.7–1.
        parts = new spline.LinearPart[linears.Count <= 1 ? 0 : linears.Count - 1];
        float prev = !linears.Any() ? 0 : linears.First();
        int index = 0;
        // prev trails one value behind f, so the first pass only records the start and each later
        // pass builds the part from the previous breakpoint to this one.
        foreach (float f in linears)
        {
            if (index > 0)
                parts[index - 1] = new spline.LinearPart(prev, f, spline, hmap);
            ++index;
            prev = f;
        }
        // Every part but the last gets the second point of the following part as its safety
        // extension point.
        for (int i = 0; i < parts.Length - 1; ++i)
        {
            parts[i].SetSafetyExtensionPoint(parts[i + 1].points[1]);
        }

        // Links are symmetric: whenever j goes into i's list, i goes into j's. Neighbours are
        // linked when an endpoint of one passes GetParamWithCheck on the other or their directions
        // differ enough; parts two or more apart only on the endpoint test, which catches a path
        // that loops back over itself. Every pair is tested, so cost grows with the square of the
        // part count.
        int len = parts.Length - 1;
        for (int i = 0; i < len; ++i)
        {
            spline.LinearPart currentPart = parts[i];
            spline.LinearPart nextPart = parts[i + 1];
            float t;
            // Only the bool results of GetParamWithCheck matter here; the t output is discarded.
            if (nextPart.GetParamWithCheck(currentPart.SegmentStartP.p, out t) || currentPart.GetParamWithCheck(nextPart.SegmentEndP.p,out t)
                || Vector3.Dot(currentPart.Dir, nextPart.Dir) < concurrentScalarThreshold)
            {
                currentPart.concurents.Add(i + 1);
                nextPart.concurents.Add(i);

            }
           
            for (int j = i + 2; j < parts.Length; ++j)
            {
                spline.LinearPart otherPart = parts[j];
                if (
                    otherPart.GetParamWithCheck(currentPart.SegmentStartP.p, out t)
                    || otherPart.GetParamWithCheck(currentPart.SegmentEndP.p, out t)
                    || currentPart.GetParamWithCheck(otherPart.SegmentStartP.p, out t)
                    || currentPart.GetParamWithCheck(otherPart.SegmentEndP.p, out t)
                    )
                {
                    currentPart.concurents.Add(j);
                    otherPart.concurents.Add(i);

                }
            }
        }
        // Forced so the search index is rebuilt from the new parts at once instead of keeping one
        // built for the old parts.
        InitInternalCaches(true);
    }

    private void Awake()
    {
        // Forced rebuild: an index deserialized with the component is discarded and rebuilt from
        // the parts.
        InitInternalCaches(true);
        // Registered under the GameObject's name, which OnDestroy must still match to unregister.
        dependency.DependencyInjectionExt.RegisterDependency(this, name);
    }

    private void OnDestroy()
    {
        dependency.DependencyInjectionExt.UnregisterDependency(this, name);
    }

    private void OnEnable()
    {
        // Not forced, so the index built in Awake is reused when the component is re-enabled.
        InitInternalCaches();
    }

    private void InitInternalCaches(bool force = false)
    {
        // With force the old index is dropped first; without it an existing index is kept. Nothing
        // is built while there are no parts, so the index stays null until CreateCache runs, and
        // each part initializes its own caches whenever the index is built.
        if (force)
        {
            partIndexSearchCache = null;
        }

        if (IsCached() && partIndexSearchCache == null)
        {
            partIndexSearchCache = PartIndexSearchCache.Create(parts);

            for (var i = 0; i < parts.Length; i++)
            {
                parts[i].InitInternalCaches();
            }
        }
    }

    private void Start()
    {
        if ((parts == null) || (parts.Length == 0))
            UnityEngine.Debug.LogError("Empty ar not precomputed CachedSpline " + name);
    }

    /// <summary>
    /// Divides normalized spline position [0,1] into 128 equal buckets and records for each the
    /// range of part indices it can hit, so a lookup scans a few parts instead of all.
    /// cachedLength[i] is the running sum of Originallength through part i.
    /// </summary>
    [Serializable]
    private class PartIndexSearchCache
    {
        private const int EntryCount = 128;
        private const float SplinePositionToIndex = 1f / EntryCount;

        [Serializable]
        private struct Entry
        {
            public int begin, end;
        }

        [SerializeField]
        private float[] cachedLength;

        [SerializeField]
        private Entry[] entries = new Entry[EntryCount];

        public static PartIndexSearchCache Create(spline.LinearPart[] parts)
        {
            // Per bucket, parts are added to the running sum until it reaches the bucket's upper
            // bound (i+1)/128; the bucket covers begin through the last part added, and the next
            // bucket begins at that part since it straddles the boundary. Example with two parts
            // of Originallength 0.5: buckets 0–63 get [0,0]; bucket 64 (bound 65/128) adds part 1,
            // sum 1, and gets [0,1]; buckets 65–127 get [1,1]. Reads parts[0], so at least one
            // part is required.
            var result = new PartIndexSearchCache();

            result.cachedLength = new float[parts.Length];

            int begin = 0; int end = 1;

            result.cachedLength[0] = parts[0].Originallength;
            float curSum = parts[0].Originallength;

            for (int i = 0; i < EntryCount; i++)
            {
                for (float t = (i + 1) * SplinePositionToIndex; (curSum < t) && (end < parts.Length); end++)
                {
                    curSum += parts[end].Originallength;
                    result.cachedLength[end] = curSum;
                }

                result.entries[i].begin = begin;
                result.entries[i].end = end - 1;

                begin = end - 1;
            }

            // Forces the last running sum to 1 so the final part closes the whole range.
            result.cachedLength[parts.Length - 1] = 1f;

            return result;
        }

        public int GetPartIndex(float originalSplinePosition)
        {
            // Expects a value in (0,1): 1 would index bucket 128, past the end, so the caller
            // handles values at or beyond the ends. Example with the two-part cache: 0.504 lands
            // in bucket 64 [0,1]; cachedLength[0] is 0.5, below 0.504, so the loop finds nothing
            // and part 1 is returned.
            var entry = entries[Mathf.FloorToInt(originalSplinePosition * EntryCount)];
            if (entry.begin == entry.end)
                return entry.begin;

            for (int i = entry.begin; i < entry.end; i++)
            {
                if (originalSplinePosition <= cachedLength[i])
                {
                    return i;
                }
            }
            return entry.end;
        }
    }

    /// <summary>
    /// Location on the cached chain: segment is a part index, position the local value within that
    /// part (0 at its start, 1 at its end), globalPosition the normalized position along the whole
    /// spline.
    /// </summary>
    public class SplinePosition
    {
        public SplinePosition()
        {
            
            segment = 0;
            position = 0;
            globalPosition = 0;
        }
        public SplinePosition(int s, float p, float gp)
        {
            Set(s, p, gp);
        }
        public SplinePosition Duplicate()
        {
            return new SplinePosition(segment, position, globalPosition);
        }
        /// <summary>
        /// Returns this so a reused instance can be filled and passed on in one expression.
        /// </summary>
        public SplinePosition Set(int s, float p, float gp)
        {
            segment = s;
            position = p;
            globalPosition = gp;
            return this;
        }

        public int segment
        {
            get; internal set;
        }

        public float position
        {
            get; internal set;
        }

        public float globalPosition
        {
            get; internal set;
        }

        public override bool Equals(object obj)
        {
            // Equality uses segment and local position only, ignoring globalPosition; positions
            // closer than Mathf.Epsilon count as equal.
            var other = obj as SplinePosition;
            if (other == null) return false;

            return (segment == other.segment) && (Mathf.Abs(position - other.position) < Mathf.Epsilon);
        }

        public override int GetHashCode()
        {
            return segment.GetHashCode() ^ position.GetHashCode();
        }
    }
    [SerializeField]
    private PartIndexSearchCache partIndexSearchCache;

    private void OnDrawGizmosSelected()
    {
        // Draws each part's chord in rotating colours and, on every 40th cached point from index
        // 10, a red arrowhead pointing along the tangent, lifted 0.1 above the curve; its legs run
        // back along the tangent and sideways along up × tangent.
        if (parts == null) return;

        Color[] colors = { Color.green, Color.yellow, Color.magenta };
        int color = 0;
        foreach (spline.LinearPart p in parts)
        {
            UnityEngine.Gizmos.color = colors[color++ % colors.Length];
            UnityEngine.Gizmos.DrawLine(p.SegmentStartP.p, p.SegmentEndP.p);

            for (int i = 10; i < p.points.Length; i+= 40)
            {
                var pi = p.points[i];

                Vector3 norm = Vector3.up * .1f;
                Vector3 rt = Vector3.Cross(Vector3.up, pi.t);
                Gizmos.color = Color.red;
                Gizmos.DrawLine(pi.p + norm, pi.p - pi.t + rt + norm);
                Gizmos.DrawLine(pi.p + norm, pi.p - pi.t - rt + norm);
            }
        }
    }

    public void OnDrawGizmosRanges(List<VisibilityManager.FromTo> visibilityRanges)
    {
        // Merges parts and visibility ranges like two sorted lists, so both must be in increasing
        // spline order. A range ending before the part is skipped, a part ending before the range
        // is skipped, and otherwise the clipped overlap is drawn and only the part advances, since
        // the same range may continue over the next part.
        if (parts == null) return;

        int pi = 0;
        Color[] colors = { Color.green, Color.yellow, Color.magenta };
        int color = 0;
        for (int i = 0; i < parts.Length;)
        {
            spline.LinearPart f = parts[i];
            if (pi >= visibilityRanges.Count) return;
            VisibilityManager.FromTo r = visibilityRanges[pi];

            if (r.to <= f.SegmentStart)
            {
                ++pi;
            }
            else if (f.SegmentEnd < r.from)
            {
                ++i;
            }
            else
            {
                Vector3 start = f.SegmentStart > r.from ? f.SegmentStartP.p : GetPositionOnSpline(r.from);
                Vector3 end = f.SegmentEnd < r.to ? f.SegmentEndP.p : GetPositionOnSpline(r.to);
                UnityEngine.Gizmos.color = colors[color++ % colors.Length];
                UnityEngine.Gizmos.DrawLine(start, end);
                ++i;
            }
        }
    }

    public void GetExactPosition(SplinePosition coord, out Vector3 position, out Vector3 tangent)
    {
        // coord.segment must be a valid part index; prev is only a scratch value the part call
        // needs.
        float prev = 0;
        parts[coord.segment].GetExactPositionUnsafe(coord.position, ref prev, out position, out tangent);
    }

    /// <summary>
    /// Unfortunately standard spline is not a function, so sometimes we can't just trace it.
    /// So, we found continious linear part and point, which we look for now is in this part, or in bounds.
    /// </summary>
    private SplinePosition _GetPositionOnLinearSpline(Vector3 point, out float dist, out Vector3 position, out Vector3 tangent, SplinePosition prevPosition = null)
    {
        // Starts at the previous segment when its index is below the part count, else part 0, and
        // steps toward the side where the projection fell outside. dir locks the walk to its first
        // direction, so a point in the gap outside a corner, past the end of part i but before the
        // start of part i+1, is clamped to the start of part i+1 instead of bouncing between them.
        // When the walk can go no further the result is the part's endpoint and dist is the
        // unsigned straight distance.
        float pos;
        int dir = 0;
        int seg = prevPosition != null && prevPosition.segment < parts.Length ? prevPosition.segment : 0;
        while (parts[seg].GetPositionOnSpline(point, out dist, out position, out tangent, out pos) == false)
        {
            if (pos > 1 - Mathf.Epsilon)
            {
                if (seg < parts.Length - 1 && dir >= 0)
                {
                    dir = 1;
                    ++seg;
                    continue;
                }
                position = parts[seg].SegmentEndP.p;
                tangent = parts[seg].SegmentEndP.t;
                dist = Vector3.Distance(point, position);
                return SplinePositionExt.SetOrCreate(prevPosition, seg, 1, parts[seg].SegmentEnd);
            }
            else
            {
                if (seg > 0 && dir <= 0)
                {
                    dir = -1;
                    --seg;
                    continue;
                }
                position = parts[seg].SegmentStartP.p;
                tangent = parts[seg].SegmentStartP.t;
                dist = Vector3.Distance(point, position);
                return SplinePositionExt.SetOrCreate(prevPosition, seg, 0, parts[seg].SegmentStart);
            }
        }
        return SplinePositionExt.SetOrCreate(prevPosition, seg, pos, parts[seg].ToGlobalPosition(pos));
    }

    private float AbsDist(Vector3 point, Vector3 pointOnSpline, float distance)
    {
        // Score for choosing among parts: projection distance plus height difference, so a part at
        // another height scores worse; distance 2 with a height gap of 3 scores 5.
        return Mathf.Abs(distance) + Math.Abs(pointOnSpline.y - point.y);
    }
    private float AbsDist_up(Vector3 point, Vector3 pointOnSpline, float distance, spline.LinearPart segment, float localPos, SplinePosition prevPosition)
    {
        // With hackDistance and a previous position, hackLength times the global position jump is
        // added; with hackLength 4, a candidate 0.1 along the spline from prevPosition pays 0.4
        // more.
        float r = Mathf.Abs(distance) + Math.Abs(pointOnSpline.y - point.y);
        if (hackDistance && prevPosition != null)
        {
            var globalPos = segment.ToGlobalPosition(localPos);
            r += Math.Abs(prevPosition.globalPosition - globalPos) * hackLength;

        }
        return r;
    }

    private CachedSpline.SplinePosition _GetPositionOnGoingBackSpline(Vector3 point, out float signedDistance, out Vector3 position, out Vector3 tangent)
    {
        // Used when no previous position exists: tests every part. A hit inside a part scores by
        // AbsDist; a miss scores by straight distance to the nearer endpoint, compared in squared
        // form, with its sign from the projection's signed distance. The first part always sets a
        // result because both scores start at infinity, and position and tangent are recomputed
        // exactly from the winner.
        SplinePosition ret = new SplinePosition(-1, 0, 0);

        float minDist = float.PositiveInfinity;
        float minSqrDist = float.PositiveInfinity;
        signedDistance = float.PositiveInfinity;
        for (int p = 0; p < parts.Length; ++p)
        {
            float t;
            Vector3 pp;
            Vector3 tt;
            if (parts[p].GetPositionOnSpline(point, out t, out pp, out tt, out float localPos))
            {
                var dst = AbsDist(point, pp, t);
                if (dst < minDist)
                {
                    signedDistance = t;
                    minDist = dst;
                    minSqrDist = minDist * minDist;
                    ret.segment = p;
                    ret.position = localPos;
                    position = pp;
                    tangent = tt;
                }
            }
            else
            {
                float d1,d2;
                {
                    d1 = point.Distance2(parts[p].SegmentStartP.p);
                    d2 = point.Distance2(parts[p].SegmentEndP.p);
                }
                if (d1 < d2)
                {
                    if (d1 < minSqrDist)
                    {
                        minSqrDist = d1;
                        minDist = Mathf.Sqrt(d1);
                        signedDistance = minDist * (t < 0 ? -1 : 1);
                        ret.segment = p;
                        ret.position = 0;
                        position = parts[p].SegmentStartP.p;
                        tangent = parts[p].SegmentStartP.t;
                    }
                }
                else
                {
                    if (d2 < minSqrDist)
                    {
                        minSqrDist = d2;
                        minDist = Mathf.Sqrt(d2);
                        signedDistance = minDist * (t < 0 ? -1 : 1);
                        ret.segment = p;
                        ret.position = 1;
                        position = parts[p].SegmentEndP.p;
                        tangent = parts[p].SegmentEndP.t;
                    }
                }
            }
        }
        ret.globalPosition = parts[ret.segment].ToGlobalPosition(ret.position);
        GetExactPosition(ret, out position, out tangent);
        return ret;
    }

    private CachedSpline.SplinePosition _GetPositionOnGoingBackSpline(Vector3 point, out float distance, out Vector3 position, out Vector3 tangent, SplinePosition prevPosition)
    {
        float dist;
        // Starts from the chain walk, then re-projects onto that segment to score it with
        // AbsDist_up; if the point lies outside, the distance to the nearer endpoint, signed from
        // the projection, becomes the returned distance. Concurrent parts whose projection falls
        // inside them replace the result when they score lower; those that miss are ignored.
        CachedSpline.SplinePosition first = _GetPositionOnLinearSpline(point, out dist, out position, out tangent, prevPosition);
        float d;
        Vector3 p;
        Vector3 t;
        float chosenDist = float.PositiveInfinity;
        float chosenDistUp = float.PositiveInfinity;
        if (parts[first.segment].GetPositionOnSpline(point, out dist, out p, out t, out d))
        {
            position = p;
            tangent = t;
            chosenDist = dist;
            chosenDistUp = AbsDist_up(point, position, dist, parts[first.segment], d, prevPosition);
        }
        else
        {
            {
                if (d < 0)
                {
                    chosenDist = Vector3.Distance(point, parts[first.segment].SegmentStartP.p);
                }
                else
                {
                    chosenDist = Vector3.Distance(point, parts[first.segment].SegmentEndP.p);
                }
                chosenDist *= dist < 0 ? -1 : 1;
                chosenDistUp = AbsDist_up(point, position, dist, parts[first.segment], d, prevPosition);
            }
        }

        int f;
        foreach (int x in parts[first.segment].concurents)
        {
            f = x;
            if (parts[f].GetPositionOnSpline(point, out dist, out p, out t, out d))
            {
                float dist_up = AbsDist_up(point, p, dist, parts[f], d, prevPosition);
                if (dist_up < chosenDistUp)
                {

                    chosenDist = dist;
                    chosenDistUp = dist_up;
                    {
                        first.segment = f;
                        first.position = d;
                        position = p;
                        tangent = t;
                    }
                }
            }
        }

        first.globalPosition = parts[first.segment].ToGlobalPosition(first.position);
        distance = chosenDist;
        return first;
    }

    public SplinePosition GetPositionOnSpline(Vector3 point, out float signedDistance, out Vector3 position, out Vector3 tangent, SplinePosition prevPosition = null)
    {
        // Without goingBack only the chain walk runs; with it, the all-parts search runs when
        // there is no previous position and walk-plus-concurrents otherwise. Passing the last
        // result back as prevPosition keeps the walk short and lets hackDistance favour nearby
        // candidates.
        if (!goingBack) return _GetPositionOnLinearSpline(point, out signedDistance, out position, out tangent, prevPosition);
        return prevPosition != null ?
        _GetPositionOnGoingBackSpline(point, out signedDistance, out position, out tangent, prevPosition) :
        _GetPositionOnGoingBackSpline(point, out signedDistance, out position, out tangent);
    }

    public SplinePosition GetPositionOnSpline(Vector3 point, SplinePosition prevPosition = null)
    {
        float signedDistance;
        Vector3 position, tangent;
        return GetPositionOnSpline(point, out signedDistance, out position, out tangent, prevPosition);
    }

    /// <summary>
    /// Signed distance of point from the spline, positive to the right; position is the search start
    /// and comes back as the spline position found.
    /// </summary>
    public float SignedDistanceToSpline(Vector3 point, ref SplinePosition position)
    {
        float signedDistance;
        Vector3 onSpline, tangent;
        position = GetPositionOnSpline(point, out signedDistance, out onSpline, out tangent, position);
        return signedDistance;
    }

    public void GetPositionOnSpline(float originalSplinePosition, out Vector3 position, out Vector3 tangent, SplinePosition positionContainer = null)
    {
        // Values at or below 0 clamp to the start of part 0 and values at or above 1 to the end of
        // the last part, yet positionContainer keeps the raw value as global position: -0.2 gives
        // segment 0, position 0, global -0.2. Interior values need the index built by
        // InitInternalCaches.
        position = Vector3.zero;
        tangent = Vector3.zero;
        if (originalSplinePosition <= 0)
        {
            var pointInfo = parts[0].SegmentStartP;
            position = pointInfo.p;
            tangent = pointInfo.t;

            if (positionContainer != null)
                positionContainer.Set(0, 0, originalSplinePosition);

            return;
        }

        if (originalSplinePosition >= 1)
        {
            var pointInfo = parts.Last().SegmentEndP;
            position = pointInfo.p;
            tangent = pointInfo.t;

            if (positionContainer != null)
                positionContainer.Set(parts.Length - 1, 1f, originalSplinePosition);

            return;
        }
        int idx = partIndexSearchCache.GetPartIndex(originalSplinePosition);
        spline.LinearPart part = parts[idx];
        // The part end is loaded as the starting value because the part takes position and tangent
        // by ref and refines them, returning the local position in s.
        var pointInfo2 = part.SegmentEndP;
        position = pointInfo2.p;
        tangent = pointInfo2.t;
        float s;
        part.GetPositionOnSpline(originalSplinePosition, ref position, ref tangent, out s);
        
        if (positionContainer != null)
        {
            positionContainer.Set(idx, s, originalSplinePosition);
        }
    }

    public Vector3 GetPositionOnSpline(float originalSplinePosition)
    {
        GetPositionOnSpline(originalSplinePosition, out var pos, out var tan);
        return pos;
    }

    public Vector3 GetTangentToSpline(float originalSplinePosition)
    {
        GetPositionOnSpline(originalSplinePosition, out var pos, out var tan);
        return tan;
    }
    public override int GetHashCode()
    {
        // XOR of part hashes, so the result does not depend on part order.
        int res = 0;
        foreach (var part in this.parts)
        {
            res ^= part.GetHashCode();
        }
        return res;
    }
}
