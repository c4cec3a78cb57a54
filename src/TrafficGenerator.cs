/*
 * Spawns scripted traffic agents onto spline tracks over time and keeps them updated each frame.
 * Serialized TrafficInfo records give a track, agent prefab, speed and spawn time. Awake resolves
 * their track ids. Start builds a time-sorted spawn queue and, depending on the activation mode,
 * starts at once, waits for a player trigger, or waits for StartTraffic or StartMain. Once
 * started, a coroutine calls GenerateIter every frame to spawn agents that are due. Update
 * advances the shared clock and updates the agents, grouped by their current track in a dictionary
 * that the track-change callbacks keep in sync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using dependency;
using UnityEngine;

[ExecuteInEditMode]
public class TrafficGenerator : MonoBehaviour {

	private bool generatorTest;

	[Range(0, (120f))]
	private float editorTime;

	public enum ActivateType
	{
		/// <summary>
		/// Traffic will start after trigger activated
		/// </summary>
		Trigger,
		/// <summary>
		/// Traffic will start together with the main traffic
		/// </summary>
		MainTraffic,
		/// <summary>
		/// Traffic will start after gameObject activated
		/// </summary>
		OnActivated,
		/// <summary>
		/// Traffic will start by calling StartTraffic method by external scripts
		/// </summary>
		Manual
	}

	/// <summary>
	/// One spawn record: which prefab to instantiate, on which track and in which direction, how
	/// fast, and how many seconds after start. trackId indexes the generator's track list and is
	/// restored from it in Awake.
	/// </summary>
	[Serializable]
	public class TrafficInfo : TableItem
	{
		[SerializeField]
		public CachedSpline track;
		[SerializeField]
		public int trackId = -1;

		[SerializeField]
		public TrafficAgent agent;
		[SerializeField]
		public float speed = 10f;
		[SerializeField]
		public float time;
		[SerializeField]
		public bool enabled = true;
		[SerializeField]
		public TrackDirection direction;
		[SerializeField]
		public Transform spawnPoint;
		[SerializeField]
		public RouteChange routeChange;
		[SerializeField]
		public List<RouteChange> nextChanges;
		[SerializeField]
		public CameraPOI camPoi;

		[SerializeField]
		public bool unstopable;
		[SerializeField]
		public bool registerDependency;
		[SerializeField]
		public string dependencyName = string.Empty;


		/// <summary>
		/// Weak reference to the agent last spawned from this record. When a cyclic run reaches the
		/// record again, a still-living agent is reconfigured instead of instantiated again.
		/// </summary>
		internal WeakReference createdAgent;

		/// <summary>
		/// Width along the prefab's x axis, taken from its collider bounds, or 5 when there is no
		/// agent or no collider.
		/// </summary>
		public float Size
		{
			get
            {
                    if (agent != null && agent.GetComponent<Collider>() != null)
                        return agent.GetComponent<Collider>().bounds.size.x;

                    return 5f;
            }
		}

		public TrafficInfo ()
		{
		}

		public TrafficInfo(TrafficInfo src)
		{
			track = src.track;
			trackId = src.trackId;
			agent = src.agent;
			speed = src.speed;
			time = src.time;
			enabled = src.enabled;
			direction = src.direction;
			spawnPoint = src.spawnPoint;
			routeChange = src.routeChange;
			// The route change list is copied, so edits to the copy leave the source's list
			// unchanged; every other reference field is shared.
			nextChanges = src.nextChanges != null ? new List<RouteChange>(src.nextChanges) : null;
            unstopable = src.unstopable;
			registerDependency = src.registerDependency;
			dependencyName = src.dependencyName;
        }
	}

	public struct GizmoInfo
	{
		public bool draw;
		public bool markTraffic;
		public Vector3 pos;
		public Color color;
	}

	[SerializeField]
	[HideInInspector]
	public SpeedControl speedController;

	VisibilityManager visibility;
	float currTime;

	[HideInInspector]
	[SerializeField]
	public List<TrafficInfo> traffic = new List<TrafficInfo>();

	[HideInInspector]
	[SerializeField]
	List<string> generatorTracksNames = new List<string>();
	/// <summary>
	/// Resolved at runtime from generatorTracksNames, index for index, so a TrafficInfo.trackId
	/// points into both lists.
	/// </summary>
	List<CachedSpline> generatorTracks = new List<CachedSpline>();

	TrackControl track;

	public ActivateType activateType;
	[HideInInspector]
	[SerializeField] bool mainTraffic;
	[HideInInspector]
	[SerializeField] bool startOnActivated;
	public bool checkForDelete;

	public bool skipVisibility;

	public bool cyclic;
	/// <summary>
	/// Generators that start together with the main traffic, filled in Awake and started as a group
	/// by StartMain.
	/// </summary>
	static List<TrafficGenerator> mainGenerators = new List<TrafficGenerator> ();
	public static string trafficStuffingTag = "TrafficEditorStuffing";

	bool started;
	bool awaitingPlayerTrigger;
	CarDragRace playerCar;
	Transform trafficOnRoad;

	public List<CachedSpline> GeneratorTracks { get { return generatorTracks; } }
	public List<string> GeneratorTrackNames { get { return generatorTracksNames; } }

	public void SetTestState(bool state, float time)
	{
        // Test mode only turns on for a non-negative time, so SetTestState(true, -1) leaves it off
        // and hides the container of spawned agents.
        generatorTest = state && time >= 0;
		editorTime = time;
		if (trafficOnRoad)
			trafficOnRoad.gameObject.SetActive(generatorTest);
	}

	public int TrackId(CachedSpline track) 
	{
		int index = GeneratorTracks.IndexOf (track);
		return index != -1 ? index : AddTrack (track);
	}

	int AddTrack(CachedSpline track)
	{
		// Names and tracks are appended together to keep both lists aligned; the new index is the
		// count before the append.
		int index = generatorTracks.Count;
		generatorTracksNames.Add (track.name);
		generatorTracks.Add (track);
		return index;
	}

	public bool StartOnActivated
	{
        get {
			// True when either the serialized flag or the activation mode asks for it.
			return startOnActivated || activateType == ActivateType.OnActivated;
		}
		set {
			startOnActivated = value;
		}
	}

	public bool MainTraffic
	{
		get {
			return mainTraffic || activateType == ActivateType.MainTraffic;
		}
		set {
			mainTraffic = value;
		}	
	}

	public static void StartMain()
	{
		foreach (var item in mainGenerators) {
			if (item.enabled)
			{
				item.StartTraffic();
			}
		}
	}

	bool IsActiveTrafficItem(TrafficInfo info)
	{
		return info.enabled;
	}

	void Awake () {

		// Registered in Awake, before any Start runs, so StartMain can reach every main generator.
		if (MainTraffic && !StartOnActivated)
			mainGenerators.Add (this);

		for (int i = 0; i < generatorTracksNames.Count; i++) 
		{
			string s = generatorTracksNames [i];
			// An empty name still adds a null entry, so later indices stay aligned with the stored
			// trackIds.
			if (s == null || s.Length == 0) 
			{
				generatorTracks.Add (null);
				continue;
			}
			var cs = this.ResolveType<CachedSpline> (s, true);
			generatorTracks.Add (cs);
		}

		// With no saved names, ids are assigned in order of first appearance, so records on tracks
		// A, B, A get ids 0, 1, 0.
		if (generatorTracksNames.Count == 0) {
			var trackToId = new Dictionary<CachedSpline, int>();
			foreach (var item in traffic) 
			{
				if (item.track == null)
				{
					BuildLog.Log("Unable restore track for traffic agent in" + gameObject.name, BuildLog.Verbosity.High);
					item.trackId = -1;
					continue;
				}
				// On a hit, TryGetValue writes the known id straight into the record.
				if (!trackToId.TryGetValue(item.track, out item.trackId) ) 
				{
					item.trackId = trackToId.Count;
					trackToId.Add (item.track, item.trackId);
					AddTrack (item.track);
				}
			}
		} 
		else 
		{
			bool foundNonSet = false;
			foreach (var item in traffic)
			{
				// Entries with no id are looked up by reference; a track not yet in the list
				// is appended to it.
				if (item.trackId == -1)
				{
					foundNonSet = true;
					item.trackId = item.track != null ? TrackId (item.track) : -1;		
				}
				else 
					item.track = generatorTracks[item.trackId];
			}
		}

		// Until Start runs, StartTraffic only records the request, and Start then launches it.
		notYetStarted = true;
		started = false;

		// Walking backwards keeps RemoveAt from shifting records not yet checked.
		for (int i = traffic.Count - 1; i >= 0; i--) {
			if (traffic[i].agent == null || traffic[i].track == null)
			{
				Debug.LogError("Invalid traffic agent record " + i + "  in " + this.name);
				traffic.RemoveAt(i);
			}

		}

		// Takes pooled instances of every sub part and lets the pool load until LoadOnce returns
		// false; Start hands these instances back to the pool.
		if (precacheVisual)
		{
			foreach (var item in traffic)
			{
				if (item.agent.subPart)
					precache.Add(TrafficPool.Instance.GetInstance(item.agent.subPart));
			}

			while(TrafficPool.Instance.LoadOnce())
			{
				
			}
		}
	}

	void OnTrigger(Collider c)
	{
		// Reacts only to a trigger whose collider belongs to this generator's own object.
		if (c.gameObject == gameObject)
			StartTraffic();
	}

	void OnDestroy()
	{
		
		if (Race.Instance)
			Race.Instance.CurrentGenerators.Remove (this);

		if (MainTraffic)
			mainGenerators.Remove (this);
		
		if (playerCar != null)
			playerCar.UnsetupTriggerReaction (OnTrigger);
	}

	List<Tuple<float, TrafficInfo>> toCreate = new List<Tuple<float, TrafficInfo>>();
	List<System.WeakReference> toDelete = new List<System.WeakReference>();

	List<Tuple<float, TrafficInfo>> GetCarListToCreate()
	{
		List<Tuple<float, TrafficInfo>> ret = new List<Tuple<float, TrafficInfo>>();
		foreach (TrafficInfo item in traffic) {
			
			if (!IsActiveTrafficItem(item))
				continue;
			
			ret.Add (Tuple.Create (item.time, item));    
		}

		// Sorts by spawn time, earliest first. The difference is scaled by 100 and truncated, so
		// times closer than 0.01 seconds compare as equal: 1.2 and 1.205 give 0.
		ret.Sort((Tuple<float, TrafficInfo> s1, Tuple<float, TrafficInfo> s2) => 
			{
				return (int)((s1._1 - s2._1) * 100);
			});

		return new List<Tuple<float,TrafficInfo>>(ret);
	}

	void OnEnable()
	{
		if (trafficOnRoad != null)
			trafficOnRoad.gameObject.SetActive(true);
	}

	void OnDisable()
	{
		ReleaseVisual();
		if (trafficOnRoad != null)
			trafficOnRoad.gameObject.SetActive(false);
	}

	void Start()
	{
		if (Race.Instance)
			Race.Instance.CurrentGenerators.Add (this);

		foreach (var instance in precache) {
			TrafficPool.Instance.ReleaseInstance (instance);
		}

		track = TrackControl.Instance;

		// Container that parents every spawned agent, so the whole set of traffic can be shown or
		// hidden at once.
		trafficOnRoad = new GameObject("_TrafficOnRoad_" + name).transform;
		if (skipVisibility)
			visibility = null;
		else {
			
			visibility = VisibilityManager.Instance;
			if (visibility == null)
			{
				Debug.LogWarning("No VisibilityManager found - unable to activate traffic visibility optimization.");
			}
		}
		notYetStarted = false;
		toCreate = GetCarListToCreate();
		currTime = 0;

		// started is true when StartTraffic was called before Start; it is cleared so the call
		// below passes its guard. Trigger-mode generators hook the player's trigger, or poll for
		// the player in Update until it resolves.
		if (started || StartOnActivated)
		{
			started = false;
			StartTraffic();
		} else if (!MainTraffic && activateType != ActivateType.Manual)
		{
			playerCar = CarDragRace.holder.Resolve("player");
			if (playerCar != null)
				playerCar.SetupTriggerReaction (OnTrigger);
			else
				awaitingPlayerTrigger = true;
		}
	}

	float SpeedConvertor(float baseSpeed)
	{
		return baseSpeed;
	}

	public int maxInstancesCreatePerFrame = 10;

	bool notYetStarted;

	public void StartTraffic()
	{
		if (notYetStarted) {
			started = true;
			return;
		}

		if (!started) {
			started = true;
			StartCoroutine(TrafficCoroutine());
		}
	}

	List<TrafficAgent> postActions = new List<TrafficAgent>();
	Vector3 PredictStartPos(Tuple<float, TrafficInfo> item)
	{
		// item._1 - currTime is how many seconds remain until the record is due.
		float position = PredictStartPos(item._2, item._1 - currTime);

		CachedSpline way = GetTrafficTrack(item._2);
		Vector3 pos, tangent;
		way.GetPositionOnSpline(position, out pos, out tangent);
		return pos;
	}

	public CachedSpline GetTrafficTrack(TrafficInfo item)
	{
		return item.track == null ? GeneratorTracks[item.trackId] : item.track;
	}

	public float PredictStartPos(TrafficInfo item, float timeOffset)
	{
		float speed = SpeedConvertor(item.speed);

		var point = item.spawnPoint;

		CachedSpline way = GetTrafficTrack(item);
		TrackDirection dir = item.direction;

		// Position is a spline parameter with 0 and 1 as the track ends. It is the spawn point
		// projected onto the track, or else the end that the direction starts from.
		var position = point != null ? way.GetPositionOnSpline(point.position).globalPosition : (dir == TrackDirection.Direct ? 0 : 1);

		// Moves back against the travel direction by the distance covered in the remaining time,
		// as a fraction of the track length. Example: speed 10, length 200, 4 seconds to go,
		// direct from 0 gives -0.2. An overdue record, with a negative offset, lands ahead
		// instead.
		position += -timeOffset * speed / way.Length * (dir == TrackDirection.Direct ? 1 : -1);
		return position;
	}

	int instancesCreatedInFrame;
	public float carNearZoneDist = 60;

	private void GenerateIter(float lastCreationTime, bool checkForDelete, CarDragRace player = null)
	{
		Transform camTransform = Camera.main.transform;
		float farClipDist2 = Mathf.Pow(Camera.main.farClipPlane, 2);
		float trafficBlockDist2 = carNearZoneDist * carNearZoneDist;
		instancesCreatedInFrame = 0;
		for (int i = 0; i < toCreate.Count; i++) 
		{
			// Caps spawns per call; the remaining records wait for the next frame.
			if (instancesCreatedInFrame >= maxInstancesCreatePerFrame)
				break;

			var item = toCreate[i];
			// The queue is sorted by time, so the first record not yet due ends the pass.
			if (currTime + float.Epsilon < item._1)
				break;

			if (player)
			{
				// Only records on tracks known to TrackControl are checked against the player.
				int trackId = track.FindTrack(GeneratorTracks[item._2.trackId]);
				if (trackId != -1)
				{
					var start = PredictStartPos(item);
					var carPos = player.transform.position;
					// A record due to appear within carNearZoneDist of the player (60 units, or
					// 3600 squared) is dropped from the queue without spawning. i steps back
					// because the removal shifts the next record into this slot.
					if (start.Distance2(carPos) < trafficBlockDist2)
					{
						toCreate.Remove(item);
						--i;
						continue;
					}
				}
			}

			TrafficAgent agent;
			// The null check on Target uses Unity's overloaded comparison, which also treats a
			// destroyed agent as null.
			if (item._2.createdAgent != null && item._2.createdAgent.IsAlive && (TrafficAgent)item._2.createdAgent.Target != null)
			{
				agent = (TrafficAgent)item._2.createdAgent.Target;
			}
			else 
				agent = Instantiate<GameObject>(item._2.agent.gameObject).GetComponent<TrafficAgent> ();

			item._2.createdAgent = new WeakReference(agent);

			agent.gameObject.transform.parent = trafficOnRoad;

			agent.theWay = GeneratorTracks[item._2.trackId];
			// Lets the agent place itself by how early or late it is relative to its scheduled
			// time.
			agent.timeOffset = item._1 - currTime;
			agent.speed = SpeedConvertor(item._2.speed);
			agent.direction = item._2.direction;
			agent.track = track;
			agent.spawnPoint = item._2.spawnPoint;
			agent.gameObject.SetActive(true);
			agent.routeChange = item._2.routeChange;
			agent.nextChanges = item._2.nextChanges != null ? item._2.nextChanges : new List<RouteChange>();
			agent.unstopable = item._2.unstopable;
			agent.controller = speedController;
            if (item._2.registerDependency)
			{
				agent.RegisterDependency(item._2.dependencyName);
			}

			if (item._2.camPoi != null)
			{
				item._2.camPoi.transform.parent = agent.transform;
				item._2.camPoi.transform.localPosition = Vector3.zero;
			}

			agent.DoStart(true);
			toCreate.Remove(item);
			--i;

			// Without a visibility manager, spawned agents are tracked for removal by distance
			// instead.
			if (!visibility)
				toDelete.Add(new WeakReference(agent));
			
			instancesCreatedInFrame++;
			// Registers the agent under its track so that UpdateInGame updates it.
			AddAgent(agent, agent.theWay);
		}

		if (checkForDelete)
		{
			for (int i = 0; i < toDelete.Count; i++)
			{
				var item = toDelete[i];
				// Drops references whose agent has already been collected.
				if (!item.IsAlive)
				{
					toDelete.Remove(item);
					continue;
				}
				else
				{
					TrafficAgent ta = (TrafficAgent)item.Target;
					// farClipDist2 holds the squared far clip distance, so the limit is
					// 1.5 times that squared value. The check uses the agent's local position
					// within the traffic parent.
					if (ta == null || (ta.transform.localPosition).Distance2(camTransform.position) > farClipDist2 * 1.5f)
					{
						if (ta)
							Destroy(ta.gameObject);
						toDelete.Remove(item);
					}
				}
			}
		}

		// Cyclic traffic restarts the clock and rebuilds the queue once the latest spawn time has
		// passed and every record has been spawned or dropped.
		if (cyclic && currTime >= lastCreationTime && toCreate.Count == 0)
		{
			currTime = 0;
			toCreate = GetCarListToCreate();
		}
	}

	IEnumerator TrafficCoroutine()
	{
		currTime = 0;
		float lastCreationTime = 0;
		// The latest time across all records, disabled ones included, marks the end of a cycle.
		foreach (TrafficInfo item in traffic)
		{
			lastCreationTime = Mathf.Max(lastCreationTime, item.time);
		}

		var player = CarDragRace.holder.Resolve("player");

		while (true)
		{
			// Keeps resolving the player until it exists; until then, the proximity check is
			// skipped.
			if (player == null)
				player = CarDragRace.holder.Resolve("player");

			// Runs once per frame for as long as the generator lives; the coroutine never ends on
			// its own.
			GenerateIter(lastCreationTime, checkForDelete, player);

			yield return null;
		}
	}

	public void OnDelete(TrafficAgent agent)
	{
		List<TrafficAgent> wayAgents;
		if (agents.TryGetValue(agent.theWay, out wayAgents))
			wayAgents.Remove(agent);
	}

	public void OnChangeWay(TrafficAgent agent, CachedSpline wayBefore)
	{
		List<TrafficAgent> wayAgents;
		if (agents.TryGetValue(wayBefore, out wayAgents))
			wayAgents.Remove(agent);

		AddAgent(agent, agent.theWay);
	}

	public void AddAgent(TrafficAgent agent, CachedSpline way)
	{
		List<TrafficAgent> wayAgents;
		if (!agents.TryGetValue(way, out wayAgents))
		{
			wayAgents = new List<TrafficAgent>();
			agents[way] = wayAgents;
		}

		wayAgents.Add(agent);
	}

	/// <summary>
	/// Agents grouped by the track they currently drive on. AddAgent, OnChangeWay and OnDelete keep
	/// these groups in sync.
	/// </summary>
	private Dictionary<CachedSpline, List<TrafficAgent>> agents = new Dictionary<CachedSpline, List<TrafficAgent>>();
	public bool precacheVisual = true;


	void Update()
	{
		// Polls for the player each frame until it appears, then hooks the trigger once.
		if (awaitingPlayerTrigger)
		{
			playerCar = CarDragRace.holder.Resolve("player");
			if (playerCar != null)
			{
				awaitingPlayerTrigger = false;
				playerCar.SetupTriggerReaction (OnTrigger);
			}
		}
		UpdateInGame(Time.deltaTime);
	}

	private List<TrafficPool.Pool.Instance> precache = new List<TrafficPool.Pool.Instance>();

	void UpdateInGame(float delta)
	{
		// The clock advances every frame, even before traffic starts, but TrafficCoroutine resets
		// it to 0 when it begins.
		currTime += delta;

		postActions.Clear();


		foreach (CachedSpline c in agents.Keys)
		{
			List<VisibilityManager.FromTo> vis = visibility == null ? null : visibility.GetVisibility(c);
			List<TrafficAgent> agents = this.agents[c];
			int count = agents.Count;
			for (int i = 0; i < count; ++i)
			{
				TrafficAgent ta = agents[i];
				ta.UpdateAgent(vis, delta);
				// An agent that switched track during its update is swap-removed: the last agent
				// fills slot i, and i steps back so that agent is still updated this frame. For
				// [A, B, C] with B leaving, the list becomes [A, C] and C is updated next.
				if (ta.theWay != c)
				{
					agents[i] = agents[count - 1];
					--i;
					--count;
					agents.RemoveAt(count);
					postActions.Add(ta);
				}
			}
		}


		// Moved agents are filed under their new track only after the key loop ends, because
		// adding a key while enumerating the dictionary throws. Agents left with no track are
		// dropped from tracking.
		for(int i = postActions.Count - 1; i >= 0; --i)
		{
			TrafficAgent ta = postActions[i];
			if (ta.theWay)
			{
				List<TrafficAgent> list;
				if (!agents.TryGetValue(ta.theWay, out list))
				{
					list = new List<TrafficAgent>(1);
					agents[ta.theWay] = list;
				}
				list.Add(ta);
			}
		}
	}

	void ReleaseVisual()
	{
		if (!TrafficPool.Exist || !TrafficPool.Instance.IsActive)
			return;
		
		foreach (CachedSpline c in agents.Keys)
		{
			List<TrafficAgent> agents = this.agents[c];
			int count = agents.Count;
			for (int i = 0; i < count; ++i)
			{
				TrafficAgent ta = agents[i];
				ta.ReleaseVisual();
			}
		}
	}

	public GizmoInfo gizmoInfo;

	void OnDrawGizmos()
	{
		// Marks each live agent with a yellow sphere raised by its collider height.
		if (gizmoInfo.markTraffic)
		{
			foreach (CachedSpline c in agents.Keys)
			{
				foreach (TrafficAgent ta in agents[c])
				{
					Gizmos.color = Color.yellow;
					float size = ta.GetComponent<Collider>().bounds.size.y;

					Gizmos.DrawSphere(ta.transform.position + size * Vector3.up, 1);
				}
			}
		}

		if (!gizmoInfo.draw)
			return;

		Gizmos.color = gizmoInfo.color;
		Gizmos.DrawSphere(gizmoInfo.pos, 1);
	}
}
