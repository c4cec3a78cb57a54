#define RESTRICTED
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using dependency;

public class TrackControl : MonoBehaviour {

	public float maxDistToTrack = 4;
	public float BreakDelta = 6;
	[SerializeField]
	private List<Break>[] breakes;

	// avaliable tracks
	public CachedSpline[] tracks;
	public CachedSpline[] trafficTracks;
	// restricted tracks
	public List<CachedSpline> forbidden = new List<CachedSpline>();
	public List<FromTo> forbiddenPairs = new List<FromTo>();

	public bool[] isMain;

	[System.Serializable]
	public class Break
	{
		public float from, to;
		public int wayTo;

		public Break() { }

		public Break(CachedSpline track, Collider obstacle, int tto, float delta)
		{
			wayTo = tto;

			var halfLength = delta / track.Length;

			var cordMin = track.GetPositionOnSpline(obstacle.bounds.min);
			var cordMax = track.GetPositionOnSpline(obstacle.bounds.max);

			from = Mathf.Min(cordMin.globalPosition - halfLength, cordMax.globalPosition - halfLength);
			to = Mathf.Max(cordMin.globalPosition + halfLength, cordMax.globalPosition + halfLength);
		}
		public Break(int wayTo, float f, float t)
		{
			this.wayTo = wayTo;
			from = f;
			to = t;
		}
	}

	[System.Serializable]
	public class FromTo
	{
		public CachedSpline from;
		public CachedSpline to;
	}

	[System.Serializable]
	public class Joint
	{
		public bool blocked;
		public float from;
		public float to;
		public int track;
		public Joint(int t)
		{
			track = t;
			blocked = false;
		}
		public Joint(int t, float from, float to, bool blocked)
		{
			this.track = blocked ? -1 : t;
			this.blocked = blocked;
			this.from = from;
			this.to = to;
		}
	}

	[System.Serializable]
	public class Joints
	{
		public List<Joint> left = new List<Joint>();
		public List<Joint> right = new List<Joint>();
		public Joints()
		{
		}

		public void Update(List<Joint> joints, ref Joint inProgress, float pos, int currT)
		{
			inProgress.to = pos;

			if(inProgress.track != currT)
			{
				inProgress = new Joint(currT);
				inProgress.from = pos;
				joints.Add(inProgress);
			}
		}

		class BreakIter
		{
			internal List<Break>.Enumerator iter;
			internal bool valid;
		}

		void Inc<T>(ref List<T>.Enumerator it, ref bool valid)
		{
			valid = it.MoveNext();
		}

		internal List<Joint> ApplyBreaks(List<Joint> joints, List<Break> brks)
		{
			// per track list of brakes
			var breks = new Dictionary<int, List<Break>>();
			foreach (var b in brks)
			{
				List<Break> l;
				if(!breks.TryGetValue(b.wayTo, out l))
				{
					l = new List<Break>();
					breks[b.wayTo] = l;
				}
				l.Add(b);
			}

			var states = new Dictionary<int, BreakIter>();
			foreach(var kvp in breks)
			{
				var it = kvp.Value.GetEnumerator();
				var valid = it.MoveNext();
				states[kvp.Key] = new BreakIter() { iter = it, valid=valid };
			}

			var rslt = new List<Joint>();

			var jIt = joints.GetEnumerator();
			bool jValid = jIt.MoveNext();

			while(jValid && states.Keys.Count > 0)
			{
				var j = jIt.Current;
				BreakIter bit;
				if(!states.TryGetValue(j.track, out bit))
				{
					// no breaks - copy all to res
					rslt.Add(j);
					Inc(ref jIt, ref jValid);
					continue;
				}

				var bk = bit.iter.Current;

				if (bk.to <= j.from + Mathf.Epsilon)
				{
					// too early - bk advance
					Inc(ref bit.iter, ref bit.valid);
					if(!bit.valid)
						states.Remove(j.track);
				}
				else if (j.to < bk.from)
				{
					// break further - accept all
					rslt.Add(j);
					Inc(ref jIt, ref jValid);
				} 
				else
				{
					// brk in progress

					if (j.from + Mathf.Epsilon < bk.from)
					{
						// add part that is before brk
						rslt.Add(new Joint(j.track, j.from, bk.from, false));
					}

					// add break region
					rslt.Add(new Joint(j.track, bk.from, bk.to, true));

					if (bk.to <= jIt.Current.to)
					{
						jIt.Current.@from = bk.to;
					}
					else
					{
						Inc(ref jIt, ref jValid);
					}
				}
			}

			while(jValid)
			{
				var j = jIt.Current;
				rslt.Add(j);
				Inc(ref jIt, ref jValid);
			}

			return rslt;
		}
	}

	TrackProgress progress;

	List<Rearrange> rearrange = new List<Rearrange>();
	List<Rearrange> progressRearrange = new List<Rearrange>();

	public struct RearrangeInfo
	{
		public int from;
		public int to;
		public float zoneStart;
		public float zoneEnd;
		public float fromParam;
		public float toParam;
		public bool bySelfPos;
	}

	List<RearrangeInfo>[] trackRearranges;
	List<RearrangeInfo>[] progressRearranges;

	public enum TrackSurface
	{
		Asphalt,
		Sand,
		Gravel,
		Metal
	}

	public TrackEffects trackEffects;
	public TrackSurface[] tracksSurface;

	public GameObject obstaclesRoot;

	public const float TrackDist = 6f;
	public const float TrackDist2 = TrackDist*TrackDist;
	public const float DrawStep = 5f;

	List<RearrangeInfo>[] BuildRearranges(List<Rearrange> rearrangesObjects)
	{
		var _trackRearranges = new List<RearrangeInfo>[tracks.Length];

		foreach (var rr in rearrangesObjects)
		{
			var from = FindTrack(rr.from);
			var to = FindTrack(rr.to);

			if(from == to || from == -1 || to == -1)
				continue;

			bool okFrom, okTo;

			float f,t;

			if(rr.mode == Rearrange.Mode.Position)
			{
				okFrom = progress.Distance(from, rr.Point(rr.from), directionMul, out f);
				okTo = progress.Distance(to, rr.Point(rr.to), directionMul, out t);
			}
			else
			{
				if(rr.mode == Rearrange.Mode.FromTo)
				{
					f = 1;
					t = 0;
				}
				else
				{
					f = 0;
					t = 1;
				}
				okFrom = okTo = true;
			}

			if(!okFrom && !okTo)
			{
				Debug.Log("Unable setup rearrange from "+rr.gameObject.name);
				continue;
			}

			var ri = new RearrangeInfo();

			ri.bySelfPos = rr.byCarPosition;

			if(f > t)
			{
				ri.from = from;
				ri.to = to;

				var startRelative = rr.activationDistance / tracks[from].Length;

				ri.fromParam = rr.Point(rr.from);
				ri.toParam = rr.Point(rr.to);
				ri.zoneStart = ri.fromParam - startRelative*.5f;
				ri.zoneEnd = ri.zoneStart + startRelative;
			}
			else
			{
				ri.from = to;
				ri.to = from;

				var startRelative = rr.activationDistance / tracks[to].Length;

				ri.fromParam = rr.Point(rr.to);
				ri.toParam = rr.Point(rr.from);
				ri.zoneStart = ri.fromParam - startRelative * .5f;
				ri.zoneEnd = ri.zoneStart + startRelative;
			}

			if(_trackRearranges[ri.from] == null)
				_trackRearranges[ri.from] = new List<RearrangeInfo>();

			_trackRearranges[ri.from].Add(ri);
		}

		foreach (var l in _trackRearranges)
		{
			if(l != null)
				l.Sort((t1, t2) => (int)((t1.zoneStart - t2.zoneStart) * 1000));
		}

		return _trackRearranges;
	}

	public void Register(Rearrange r)
	{
		if(r.trackProgress)
		{
			if(r.mode == Rearrange.Mode.Position)
			{
				Debug.LogError("Invalid mode for progress rearrange, use FromTo or ToFrom.");
				return;
			}

			progressRearrange.Add(r);
		}
		else
			rearrange.Add(r);
	}

	public int CheckForRearrange(int desiredTrack, float pFrom, float pTo, out float shiftedTo, bool progress = false)
	{
		var resTrackRearranges = progress ? progressRearranges : trackRearranges;

		shiftedTo = 0;

		if(resTrackRearranges[desiredTrack] == null)
			return -1;

		if(pTo < pFrom)
		{
			var tmp = pTo;
			pTo = pFrom;
			pFrom = tmp;
		}

		foreach (var ri in resTrackRearranges[desiredTrack])
		{
			var pf = pFrom;
			var pt = pTo;

			if(ri.bySelfPos)
			{
				pf = pFrom - (pTo - pFrom);
				pt = pFrom;
			}

			if(pf <= ri.zoneStart && ri.zoneStart <= pt || 
				ri.zoneStart <= pf && pf <= ri.zoneEnd)
			{
				shiftedTo = ri.toParam;
				return ri.to;
			}
		}
		return -1;
	}

	public TrackEffects.SurfaceEffect TrackEffect(int i)
	{
		return i < 0 ? null : trackEffects.Get(tracksSurface[i]);
	}

	void ResolveDependencies()
	{
		trackEffects = this.ResolveType<TrackEffects>(string.Empty, true);
		obstaclesRoot = this.ResolveType<GameObject>("TrackObstacles", true);
		progress = this.ResolveType<TrackProgress>(string.Empty, false);
	}

	static public TrackControl Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		if(trafficTracks == null)
			trafficTracks = new CachedSpline[0];
	}

	void OnDestroy()
	{
		Instance = null;
	}


	void Start () {
		var dist = -1f;
		if(Settings.Instance.levelData != null)
		{
			if(Settings.Instance.levelData.raceType == LevelData.RaceType.DragRace)
				dist = Opponents.Distance.Lengths[(int) Settings.Instance.levelData.dragDistance];

			if(raceLength < 0)
			{
				InitRaceDistance(dist);
				if(Settings.Instance.levelData.raceType == LevelData.RaceType.Slalom)
					CheckRaceDistance();
			}
		}
	}

	public CachedSpline Track(int n)
	{
		return tracks[n];
	}

	public CachedSpline TrafficTrack(int n)
	{
		return trafficTracks[n];
	}

	public int TracksNum { get { return tracks.Length; } }
	public int TrafficTracksNum { get { return trafficTracks.Length; } }

	public TrackDirection Direction { get { return direction; } }

	public CachedSpline.SplinePosition StartPosition(int track)
	{
		return startPoints[track];
	}

	public int FindTrack(CachedSpline spl)
	{
		return FindTrack_Impl(spl, tracks);
	}

	public int FindTrafficTrack(CachedSpline spl)
	{
		return FindTrack_Impl(spl, trafficTracks);
	}

	static int FindTrack_Impl(CachedSpline spl, CachedSpline[] splines)
	{
		for (int i = splines.Length; i > 0; --i)
		{
			if(splines[i-1] == spl)
				return i-1;
		}
		return -1;
	}

	public void InitRaceDistance(float dist = -1)
	{
		ResolveDependencies();
		var gstart = this.ResolveType<StartMarker>(string.Empty, false);
		var gend = this.ResolveType<EndMarker>(string.Empty, false);
		InitRaceDistance(gstart, gend, progress, dist);

		if(tracksSurface == null || tracksSurface.Length < tracks.Length)
		{
			var newSurfaces = new TrackSurface[tracks.Length];

			if(tracksSurface != null)
			{
				for (int i = 0; i < tracksSurface.Length; i++)
					newSurfaces[i] = tracksSurface[i];
			}
			tracksSurface = newSurfaces;
		}

		if(trackEffects == null)
		{
			trackEffects = gameObject.AddComponent<TrackEffects>();
		}
	}

	public float DirectionMul { get { return directionMul; } }

	public void InitRaceDistance(StartMarker gstart, EndMarker gend, TrackProgress progressIn, float dist = -1)
	{
		progress = progressIn;

		if(dist > 0)
		{
			var p = gend.transform.localPosition;
			p.x = dist;
			gend.transform.localPosition = p;
		}
		endPosition = gend.transform.position;

		BuildJoints();

		progressRearranges = BuildRearranges(progressRearrange);

		progress.BuildProgress(endPosition, this, true);

		raceLength = 0;

		bool rebuild = isMain == null || isMain.Length != tracks.Length;

		if(rebuild)
			isMain = new bool[tracks.Length];


		startPoints = new CachedSpline.SplinePosition[tracks.Length];

		float[] params01 = new float[tracks.Length];

		float sumDir = 0;

		for (int i = 0; i < tracks.Length; ++i)
		{
			tracks[i].CreateCache();
			var sp = this.ResolveTypeDef<StartMarker>(gstart, i.ToString(), true);

			Vector3 orientation;

			float t;
			Vector3 tangent;
			startPoints[i] = tracks[i].GetPositionOnSpline
				(
					sp.transform.position,
					out t,
					out orientation,
					out tangent,
					sp.fromStart ? tracks[i].startSplinePos : tracks[i].endSplinePos
				);

			if(rebuild)
				isMain[i] =  orientation.Distance2XZ(sp.transform.position) < 20*20;

			if(isMain[i])
			{


				float distFinish;
				if(progress.DistanceByRange(i, startPoints[i].globalPosition, out distFinish, out params01[i]))
				{
					sumDir = params01[i];
					raceLength = Mathf.Max(raceLength, distFinish);
				}
			}
		}

		direction = sumDir > 0 ? TrackDirection.FORWARD : TrackDirection.REVERSE;
		directionMul = sumDir;

		trackRearranges = BuildRearranges(rearrange);
	}

	public void CheckRaceDistance()
	{
		if(Mathf.Abs(Opponents.Distance.Lengths[Settings.Instance.levelData.RaceDistance] - GetRaceLength()) >= .01f)
		{
			Debug.LogError(string.Format("Actual race length {0} is non equal to LevelData race length {1}",
				GetRaceLength(), 
				Opponents.Distance.Lengths[Settings.Instance.levelData.RaceDistance]));
		}
	}

	public Vector3 EndMarker { get { return endPosition; } }

	public int DirectionMultiplyer(TrackDirection relativeDirection = TrackDirection.FORWARD)
	{
		return (relativeDirection == direction) ? 1 : -1;
	}


	public float DistanceToFinish(int track, float trackPosition)
	{
		float distToFinish;
		if(track == -1 || !progress.Distance(track, trackPosition, directionMul, out distToFinish))
			return raceLength;
		
		return distToFinish;
	}

	public float PositionByDistanceToFinish(int track, float distance)
	{
		float trackPosition;
		if(track == -1 || !progress.Position(track, out trackPosition, directionMul, distance))
			return -1;

		return trackPosition;
	}

	public float DistanceToFinish(IObstacle obj)
	{
		float distToFinish;
		if(obj.TrackId() == -1 || !progress.Distance(obj.TrackId(), obj.Position(), directionMul, out distToFinish))
			return raceLength;

		return distToFinish;
	}

	public float GetProgress(IObstacle obj)
	{
		return 1 - DistanceToFinish(obj) / raceLength;
	}

	public float GetProgress(int track, float distance)
	{
		return 1 - DistanceToFinish( track, distance) / raceLength;
	}

	public float GetRaceLength()
	{
		return raceLength;
	}

	public float GetProgress(CarDragRace obj)
	{
		return obj.obstacle != null ? GetProgress(obj.obstacle) : 0;
	}

	public struct NeigbourTrack
	{
		public int trackId;
		public bool available;
		public Arrangement arrangement;

		internal NeigbourTrack(Joint j, Arrangement arr)
		{
			trackId = j.track;
			available = !j.blocked;
			arrangement = arr;
		}
	}

	public List<NeigbourTrack> AvailableTracks(int trackFrom, CarDragRace car, Arrangement filter = Arrangement.Both, float predictionParam = 1.0f, float predictFrom = .5f, float predictTo = 1.0f)
	{
		return AvailableTracks(trackFrom, GetPositionOnTrack(car.transform.position, trackFrom).globalPosition, car.obstacle.Velocity() * predictionParam, filter, predictFrom, predictTo);
	}

	public List<NeigbourTrack> AvailableTracks(int currentTrack, float position, float rearragmentDist, Arrangement filter = Arrangement.Both, float predictFrom = .5f, float predictTo = 1.0f)
	{

		var res = new List<NeigbourTrack>();
		var leftArr = Arrangement.Left;
		var rightArr = Arrangement.Right;

		if(direction == TrackDirection.REVERSE)
		{
			leftArr = Arrangement.Right;
			rightArr = Arrangement.Left;
		}

		if((filter & leftArr) != 0)
		{
			var joint = GetJoint(currentTrack, Arrangement.Left, position + rearragmentDist * predictFrom, position+rearragmentDist*predictTo);
			if(joint != null && joint.track >= 0)
			{
				res.Add( new NeigbourTrack(joint, Arrangement.Left));
			}
		}
		if((filter & rightArr) != 0)
		{
			var joint = GetJoint(currentTrack, Arrangement.Right, position + rearragmentDist * predictFrom, position+rearragmentDist* predictTo);
			if(joint != null && joint.track >= 0)
			{
				res.Add(new NeigbourTrack(joint, Arrangement.Right));
			}
		}
		return res;
	}

	public Tuple<int, CachedSpline.SplinePosition, float> GetTrack(Vector3 point, int currentTrack = -1, bool unlimitedMaxDist = false)
	{
		Vector3 rst;
		return GetTrackWithPos(point, out rst, currentTrack, unlimitedMaxDist);
	}

	public Tuple<int, CachedSpline.SplinePosition, float> GetTrafficTrack(Vector3 point, int currentTrack = -1, bool unlimitedMaxDist = false)
	{
		Vector3 rst;
		return GetTrafficTrackWithPos(point, out rst, currentTrack, unlimitedMaxDist);
	}

	public Tuple<int, CachedSpline.SplinePosition, float> GetTrafficTrackWithPos(Vector3 point, out Vector3 posOut, int currentTrack = -1, bool unlimitedMaxDist = false)
	{
		return GetTrackWithPos_Impl(trafficTracks, maxDistToTrack, point, out posOut, currentTrack, unlimitedMaxDist);
	}

	public Tuple<int, CachedSpline.SplinePosition, float> GetTrackWithPos(Vector3 point, out Vector3 posOut, int currentTrack = -1, bool unlimitedMaxDist = false)
	{
		return GetTrackWithPos_Impl(tracks, maxDistToTrack, point, out posOut, currentTrack, unlimitedMaxDist);
	}

	public static Tuple<int, CachedSpline.SplinePosition, float> GetTrackWithPos_Impl(CachedSpline[] tracks, float maxDistToTrack, Vector3 point, out Vector3 posOut, int currentTrack, bool unlimitedMaxDist)
	{
		float sigDist = unlimitedMaxDist ? float.MaxValue : maxDistToTrack;
		float sigDistAbs = unlimitedMaxDist ? float.MaxValue : maxDistToTrack;

		posOut = point;
		CachedSpline.SplinePosition coord = null;

		if(currentTrack != -1)
		{
			Vector3 tangent;
			coord = tracks[currentTrack].GetPositionOnSpline(point, out sigDist, out posOut, out tangent, coord);

			sigDistAbs = Mathf.Abs(sigDist);

			if(sigDistAbs < maxDistToTrack / 2)
			{
				return Tuple.Create(currentTrack, coord, sigDist);
			}
		}

		for (int i = 0; i < tracks.Length; ++i)
		{
			if(i == currentTrack)
				continue;

			float sigDistT;
			Vector3 posOutT, tangent;
			CachedSpline.SplinePosition coordT =  tracks[i].GetPositionOnSpline(point, out sigDistT, out posOutT, out tangent);

			float distT = Mathf.Abs(sigDistT);

			if(distT < sigDistAbs)
			{
				posOut = posOutT;
				sigDist = sigDistT;
				sigDistAbs = distT;
				
				currentTrack = i;
				coord = coordT;
			}
		}

		return Tuple.Create(currentTrack, coord,  sigDist);
	}

	public CachedSpline.SplinePosition GetPositionOnTrack(Vector3 position, int desiredTrack, CachedSpline.SplinePosition from = null)
	{
		return tracks[desiredTrack].GetPositionOnSpline(position, from);
	}

	public CachedSpline.SplinePosition GetTrackInfo( Vector3 position, int desiredTrack, out float signedDistance, out Vector3 posOnTrack, out Vector3 tangent, CachedSpline.SplinePosition from = null)
	{
		from =  tracks[desiredTrack].GetPositionOnSpline(position, out signedDistance, out posOnTrack, out tangent, from);
		tangent = tangent * directionMul;
		return from;
	}

	public void GetTrackInfo( float position, int desiredTrack, out Vector3 posOnTrack, out Vector3 tangent, CachedSpline.SplinePosition positionContainer = null)
	{
		tracks[desiredTrack].GetPositionOnSpline(position, out posOnTrack, out tangent, positionContainer);
		tangent = tangent * directionMul;
	}

	public Vector3 GetPositionOnTrack(float position, int desiredTrack)
	{
		Vector3 tangent, posOnTrack;
		tracks[desiredTrack].GetPositionOnSpline(position, out posOnTrack, out tangent);
		return posOnTrack;
	}

	public void GetPositionOnTrack(float position, int desiredTrack, out Vector3 posOnTrack)
	{
		Vector3 tangent;
		tracks[desiredTrack].GetPositionOnSpline(position, out posOnTrack, out tangent);
	}


	public void GetTrackDirection(float position, int desiredTrack, out Vector3 tangent)
	{
		Vector3 posOnTrack;
		tracks[desiredTrack].GetPositionOnSpline(position, out posOnTrack, out tangent);
		tangent = tangent * directionMul;
	}

	public void GetPointOnTrack(CachedSpline.SplinePosition coord, int trackN, out Vector3 position, out Vector3 tangent)
	{
		tracks[trackN].GetExactPosition(coord, out position, out tangent);
		tangent = tangent * directionMul;
	}

	CachedSpline.SplinePosition[] startPoints;
	Vector3 endPosition;
	float raceLength = -1;
	TrackDirection direction;
	float directionMul;

	void OnDrawGizmos()
	{
		if(startPoints != null)
		{
			Gizmos.color = Color.yellow;
			Vector3 start, tang;
			for (int i = 0; i < tracks.Length; i++)
			{
				tracks[i].GetExactPosition(startPoints[i], out start, out tang);
				Gizmos.DrawSphere(start, .5f);
			}
		}
	}

	// restricted tracks impl
	// breaks - region at track that closed for transition
	// if between self and other one break exists you can't move from

	bool IsAllowed(int from, int to, float posF, float posT)
	{
		if(posT < posF)
		{
			float t = posT;
			posT = posF;
			posF = t;
		}

		foreach (var b in breakes[from])
		{
			if(b.wayTo == to && b.from <= posT && posF <= b.to)
				return false;
		}
			
		return true;
	}

	void CalculateBreaks()
	{
		var tCollidesObs = obstaclesRoot != null ? obstaclesRoot.GetAllChildrenByType<Collider>().FindAll(a =>
			{
				var c = a.bounds.center;
				return c.y + a.bounds.extents.y > Mathf.Epsilon;
			}) : new List<Collider>();

		var tId = new Dictionary<CachedSpline, int>();

		breakes = new List<Break>[tracks.Length];
		for (int i = 0; i < breakes.Length; i++)
		{
			tId[tracks[i]] = i;
			breakes[i] = new List<Break>();
		}

		// unconditional breaks
#if RESTRICTED
		var breakers = UnityEngine.Object.FindObjectsOfType<TrackRestrictedZone>();

		var splines = new Dictionary<CachedSpline, List<Tuple<float, CachedSpline, TrackRestrictedZone>>>();

		foreach (var b in breakers)
		{
			List<Tuple<float, CachedSpline, TrackRestrictedZone>> bks;
			if(!splines.TryGetValue(b.from, out bks))
			{
				bks = new List<Tuple<float, CachedSpline, TrackRestrictedZone>>();
				splines[b.from] = bks;
			}
			bks.Add(Tuple.Create( b.from.GetPositionOnSpline(b.transform.position).globalPosition, b.to, b));

			bks.Sort((a, t) => (int)((a._1 - t._1) * 1000));
		}

		foreach (var s in splines)
		{
			
			int id = -1;
			if(!tId.TryGetValue( s.Key, out id))
			{
				Debug.LogWarning("Spline with restrictions not from track "+s.Key.name);
				continue;
			}

			for (int i = 0; i < s.Value.Count; i++)
			{
				var b = s.Value[i];
				var endFound = b;
				for (int j = i+1; j < s.Value.Count; j++)
				{
					if(s.Value[j]._2 == b._2)
					{
						endFound = s.Value[j];
						s.Value.RemoveAt(j);
						break;
					}
				}

				if(endFound == b)
				{
					Debug.LogWarning("Unpaired restricted zone start "+b._3.name);
					continue;
				}

				int id2 = -1;
				if(!tId.TryGetValue(b._2, out id2))
				{
					Debug.LogWarning("Restricted spline  not from track "+b._2.name);
					continue;
				}

				Debug.Log("Add break from "+id+" to "+id2+" at range ["+b._1+", "+endFound._1+"]");

				breakes[id].Add(new Break(id2, b._1, endFound._1));
			}
		}

#endif
		// collidable breaks

		float[] sign = new float[tracks.Length];

		CachedSpline.SplinePosition pos = null;

		foreach (var c in tCollidesObs)
		{
			for (int i = 0; i < tracks.Length; i++)
			{
				if(tracks[i] == null)
				{
					sign[i] = 0;
					continue;
				}
				sign[i] = tracks[i].SignedDistanceToSpline(c.bounds.center, ref pos);
			}

			// looking for worst pair
			float worst = -100;
			var wIdx = Tuple.Create(-1, -1);

			for (int i = 0; i < tracks.Length; i++)
			{
				for (int j = i+1; j < tracks.Length; j++)
				{
					var summ = sign[i]*sign[j];
					if(summ < 0 && worst < summ)
					{
						worst = summ;
						wIdx._1 = i;
						wIdx._2 = j;
					}
				}
			}

			if(wIdx._1 != -1)
			{
				breakes[wIdx._1].Add(new Break(tracks[wIdx._1], c, wIdx._2, BreakDelta));
				breakes[wIdx._2].Add(new Break(tracks[wIdx._2], c, wIdx._1, BreakDelta));
			}
		}

		// sort by ways and prepare for merge
		for (int i = 0; i < breakes.Length; i++)
		{
			breakes[i].Sort((b1, b2) => b1.wayTo == b2.wayTo ? (int)((b1.from - b2.from) * 1e6f) : b1.wayTo - b2.wayTo );

			// merge intersected region(it can be useful in case of switch back)
			var c = new Break(-1, -1, -1);

			var merged = new List<Break>();

			foreach (var b in breakes[i])
			{
				if(b.wayTo != c.wayTo || c.to < b.from)
				{
					c = new Break(b.wayTo, b.from, b.to);
					merged.Add(c);
				}
				else
				{
					c.to = Mathf.Max(c.to, b.to);
				}
			}

			breakes[i] = merged;
		}
	}

	[SerializeField]int[] order;

	public int[] TrackOrder { get { return order; } }

	[SerializeField]
	Joints[] trackJoints;

	public void BuildJoints(bool rebuild = false, bool buildOrder = true, spline.LinearPart.UpdateHeight hmap = null)
	{
		if(trackJoints != null && trackJoints.Length > 0 && !rebuild)
			return;

		trackJoints = new Joints[tracks.Length];

		foreach (var t in tracks)
			t.CreateCache(hmap, rebuild);


		var restrictedSplines = new bool[tracks.Length];

		foreach (var f in forbidden)
		{
			var n = FindTrack(f);
			if(n >= 0)
				restrictedSplines[n] = true;
		}

		var restrictedPairs = new bool[tracks.Length, tracks.Length];

		foreach (var pair in forbiddenPairs)
		{
			var n = FindTrack(pair.from);
			var o = FindTrack(pair.to);

			if(n >= 0 && o >= 0)
				restrictedPairs[n, o] = true;
		}

		CalculateBreaks();

		var lefts = new Dictionary<Tuple<int, int>, Tuple<int, int>>();

		for (int i = 0; i < tracks.Length; ++i)
		{
			trackJoints[i] = new Joints();
			BuildJoint(i, lefts, restrictedSplines, restrictedPairs);

			trackJoints[i].left = trackJoints[i].ApplyBreaks(trackJoints[i].left, breakes[i]);
			trackJoints[i].right = trackJoints[i].ApplyBreaks(trackJoints[i].right, breakes[i]);
		}

		int maxTicks = tracks.Length * tracks.Length;

		order = new int[tracks.Length];
		for (int i = 0; i < order.Length; i++)
			order[i] = i;

		if(buildOrder)
		{
			// there shoukld'nt be self intersections
			foreach (var key in lefts.Keys)
			{
				if(lefts.ContainsKey(Tuple.Create(key._2, key._1)))
				{
					Debug.LogError("Unbale build track order - splines "+key._1+" and "+key._2+" conflict ");
					return;
				}
			}

			for (int i = 1; i < order.Length; ++i)
			{
				--maxTicks;
				if(maxTicks < 0)
				{
					Debug.LogError("Unbale build track order!!!");
					break;
				}

				for (int j = 0; j < i; j++)
				{
					if(lefts.ContainsKey(Tuple.Create(order[i], order[j])))
					{
						for (int k = i; k > j; k--)
						{
							var v = order[k];
							order[k] = order[k-1];
							order[k-1] = v;
						}
						i = j;
						break;
					}
				}
			}
		}
	}
		
	int check(int p, Vector3 f, Vector3 t)
	{
		if(p == -1)
			return p;

		var d = t - f;
		var l = d.magnitude;

		var rayRes = Physics.RaycastAll(f + Vector3.up*.3f, d/l, l);
		foreach (var r in rayRes)
		{
			if(!r.collider.isTrigger)
				return -1;
		}

		return p;
	}

	void BuildJoint(int trackN, Dictionary<Tuple<int, int>, Tuple<int, int>> lefts, bool[] forbidden, bool[,] forbiddenPairs)
	{
		if(forbidden[trackN])
			return;


		var track = tracks[trackN];
		var joints = trackJoints[trackN];

		joints.left.Clear();
		joints.right.Clear();

		var jLft = new Joint(-2);
		var jRght = new Joint(-2);

		int cnt = (int)track.Length;
		float delta = (1f /((float)cnt));
		for (int i = 0; i <= cnt; i++)
		{
			var param = i * delta;

			var poss = track.GetPositionOnSpline(param);
			var tang = track.GetTangentToSpline(param);

			var norm = Vector3.Cross(tang, Vector3.up);

			float minLftDist = TrackDist,  minRghtDist = -TrackDist;
			int lftN = -1, rghtN = -1;

			Vector3 rghtPos = poss, lftPos = poss;

			for (int k = 0; k < tracks.Length; k++)
			{
				if(trackN == k || forbidden[k] || forbiddenPairs[trackN, k])
					continue;

				Vector3 posOnTrack, posTangent;
				float sgnDist;
				tracks[k].GetPositionOnSpline(poss, out sgnDist, out posOnTrack, out posTangent);

				if(posOnTrack.Distance2(poss) > TrackDist2 || Mathf.Abs(poss.y - posOnTrack.y) > 2)
					continue;

				var dist = Vector3.Dot(norm, posOnTrack-poss);
	
				if(dist > 0 && dist < minLftDist)
				{
					minLftDist = dist;
					rghtN = k;
					rghtPos = posOnTrack;
				}

				if(dist < 0 && dist > minRghtDist)
				{
					minRghtDist = dist;
					lftN = k;
					lftPos = posOnTrack;
				}
			}

			lftN = check(lftN, poss, lftPos);
			rghtN = check(rghtN, poss, rghtPos);

			var pair = Tuple.Create(rghtN, trackN);

			if(!lefts.ContainsKey(pair))
				lefts.Add(pair, pair);

			joints.Update(joints.left, ref jLft, param, rghtN);
			joints.Update(joints.right, ref jRght, param, lftN);
		}
	}

	Joint GetJoint(int track, Arrangement arr, float from, float to)
	{
		var joints = trackJoints[track];
		var jIt = (arr == Arrangement.Left) ? joints.left.GetEnumerator() : joints.right.GetEnumerator();
		while(jIt.MoveNext())
		{
			if(from < jIt.Current.to)
			{
				var mid = (from+to)/2;

				var res = new Joint(jIt.Current.track, from, to, jIt.Current.blocked);
				do
				{
					res.blocked &= jIt.Current.blocked;

					if(jIt.Current.from < from && mid < jIt.Current.to)
					{
						res.track = jIt.Current.track;
					}
				}while(jIt.Current.to < to && jIt.MoveNext());
				return res;
			}
		}
		return null;
	}

	public enum Arrangement
	{
		None = 0x0,
		Right = 0x1,
		Left = 0x2,
		Both = 0x3,
		right = Right,
		left = Left,
	}

	void DrawAllow(Vector3 from, Vector3 to, bool allowed)
	{
		var f = from + Vector3.up*.2f;
		var t = to + Vector3.up * .2f;

		var perp = Vector3.Cross((to-from).normalized, Vector3.up);

		var perpL = from + perp;
		var perpR = from - perp;

		Gizmos.color = allowed ? Color.green : Color.red;

		var mid = (f+f+t)/3;
		Gizmos.DrawLine(f, mid);

		Gizmos.DrawLine(mid, (perpL+mid)/2);
		Gizmos.DrawLine(mid, (perpR+mid)/2);
	}

	void DrawSide(List<Joint> joints, CachedSpline track)
	{
		var jIt = joints.GetEnumerator();
		var step = DrawStep / (int)track.Length;
		var param = 0f;
		while(jIt.MoveNext())
		{
			if(jIt.Current.to < param || jIt.Current.track < 0)
				continue;

			param = Mathf.Max(param, jIt.Current.from);

			while(param < jIt.Current.to)
			{
				var spl = track.GetPositionOnSpline(param);

				var pt1 = tracks[jIt.Current.track].GetPointOnSpline(spl);

				DrawAllow(spl, pt1, !jIt.Current.blocked);

				param += step;
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		if(tracks == null || trackJoints == null || trackJoints.Length == 0)
			return;

		for (int i = 0; i < tracks.Length; i++)
		{
			var track  = tracks[i];
			if(track == null || trackJoints[i] == null)
				continue;

			DrawSide(trackJoints[i].left, track);
			DrawSide(trackJoints[i].right, track);
		}
	}
}
