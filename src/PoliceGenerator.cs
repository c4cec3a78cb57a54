/*
 * Runs police pursuits around the controlled car and decides when it is busted. OnRaceStart
 * prepares an OfficierInfo for each preloaded police car, and the RunEscort coroutine then starts
 * waves through _RunEscort: it picks a weighted pattern from the active Behaviour and sends
 * officers onto tracks next to the car. Collisions with an officer ahead keep per-officer timers
 * running, and Update turns sustained contact or low speed into Busted. Entering a busted volume
 * starts the BeforeBusted slow-motion cutscene instead. The startedCutscene flag is shared by all
 * these paths, so only one of them reaches Busted.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoliceGenerator : CarController
{
  [HideInInspector]
  public Behaviours behaviours;
  public ControllerGenerator controls;
  public PreloaderPoliceCars preloaded;
  /// <summary>
  /// Trigger colliders that start the busted cutscene; each one's referenceObject z marks where
  /// braking effects begin.
  /// </summary>
  public List<BustedInfo> bustedVolumes;
  public WheelsFx bustedFx;
  /// <summary>
  /// Time-scale curve sampled with the front wheels' z distance past the volume's reference point.
  /// </summary>
  public AnimationCurve bustedBrakes;
  public AnimationCurve bustedTimescale;
  public CallbackAction actions;
  public float timeBeforeStart = 5.0f;
  // Воссоздать прерванную патруль-ситуацию через timeAfterPrevFail
  public float timeAfterPrevFail = 2.0f;
  /// <summary>
  /// Seconds an officer's contact timer is refilled to on each qualifying collision, so contact
  /// counts as continuous across short gaps.
  /// </summary>
  public float bustIncrement = 0.2f;
  public float bustDuration = 4f;
  public float blockSafeTime = 1.0f;
	public float setRearrangeAfterCollision = 20f;
  public float bustedSpeedBound = 10f;
  public float bustBackDistance = 10f;
  public float bustSpeedAdd = 30f;
  /// <summary>
  /// Upper cap written into the car's weight.upPercent at race start; a value of zero or less
  /// leaves the car description alone.
  /// </summary>
  public float fakeCenterMassY = 15f;

  /// <summary>
  /// One entry per preloaded police car that has a PoliceAgent; current holds the subset now
  /// pursuing, as the same objects.
  /// </summary>
  private List<OfficierInfo> officers = new List<OfficierInfo>();
  private List<OfficierInfo> current = new List<OfficierInfo>();
  private Behaviour behaviour;
  private float bustTimer = 0f;
  private bool inBlock = false;
  private int pursuitLayer;
  private int normalLayer;
  private CarDragRace bust_officier;
  /// <summary>
  /// Officer running the BlockLine pattern in the current wave; when it fails, the others are told
  /// through OnMainFail.
  /// </summary>
  private OfficierInfo main;
  private TrackControl trackControl;
  private bool startedCutscene = false;

  public bool InBlock { get { return inBlock; } }

  /// <summary>
  /// Called by an agent whose pursuit ended; its car and controllers go back to sleep and it leaves
  /// current, so RunEscort can start the next wave once current is empty.
  /// </summary>
  public void OnFail(PoliceAgent agent) {
    OfficierInfo info = current.Find(a => a.agent == agent);
    info.OnEndPursuit();
    current.Remove(info);
    if (info == main) {
      foreach(OfficierInfo next in current) {
        next.agent.OnMainFail();
      }
    }
  }

  /// <summary>
  /// Refills the contact timer only for a pursuing officer whose car lies ahead of a point one unit
  /// in front of the controlled car, so side and rear contact never counts toward a bust.
  /// </summary>
  private void UpdBust(Collision c) {
    foreach(OfficierInfo info in current) {
      if (c.gameObject != info.car.gameObject) { continue; }
      Vector3 rel = c.gameObject.transform.position - (car.transform.position + car.transform.forward);
      if (Vector3.Dot(rel, car.transform.forward) > 0) {
        info.bustTimer = bustIncrement;
      }
      break;
    }
  }

  private void OnCollisionStart(Collision c) {
    UpdBust(c);
  }

  private void OnCollisionStay(Collision c) {
    UpdBust(c);
  }

  /// <summary>
  /// Entering a listed busted volume runs the cutscene coroutine; the gameObject is activated first
  /// because coroutines cannot start on an inactive object.
  /// </summary>
  private void OnTrigger(Collider c) {
    // Start busted cutscene
    BustedInfo info = bustedVolumes.Find(bi => bi.volume == c);
    if (info != null) {
      // Включим подчинённых полицейских, т.к. busted жив пока живы они
      gameObject.SetActive(true);
      StartCoroutine(BeforeBusted(info));
    }
  }

  /// <summary>
  /// Keeps the car in slow motion with handbrake and wheel effects until its speed drops to
  /// bustedSpeedBound, stepping once per physics update, and then raises the Busted stage event.
  /// </summary>
  private IEnumerator<YieldInstruction> BeforeBusted(BustedInfo bi) {
    List<FxContainer> rearFxs = null;
    List<FxContainer> frontFxs = null;
    // Если нет инпута, против лома нет приёма, бустим сразу.
    // Особенно при автоматическом тестировании
    var inpt = car.GetController<QteInputController>();
    if (!inpt) {
      CheckBusted(true);
      yield break;
    }
    // Setting the flag here stops RunEscort's loop and makes later Busted calls return early.
    startedCutscene = true;
    car.DelController<TrackSteering>(StagesManager.CurrentStages()[0]);
    Vector3 velocity = car.rigidbody.velocity;
    float overSpeed = velocity.magnitude - bustedSpeedBound;
    float zRange = bi.referenceObject.position.z;
    while (overSpeed > 0f) {
      // Насколько передние колёса внутри busted volume
      float frontDist = zRange - car.wheelFL.position.z;
      if (frontFxs == null) {
        // The front wheels passed the reference z, so the car gets a random steer and handbrake
        // once and the front effects start; frontFxs being non-null keeps this from repeating.
        if (frontDist < 0f) {
          car.carX.SetSteer(Random.Range(-0.5f, 0.5f));
          proxy.OnPress(EventIds.HAND_BRAKE, true, 0f);
          frontFxs = bustedFx.ActivateFront(car);
        }
      }
      if (rearFxs == null) {
        if (car.wheelRL.position.z >= zRange) {
          rearFxs = bustedFx.ActivateRear(car);
        }
      }
      // Нужно проиграть fx и остановиться
      SloMoManager.Set(this, Mathf.Max(0.01f, bustedTimescale.Evaluate(frontDist)));
      // Ждём следующего обновления
      yield return new WaitForFixedUpdate();
      // на случай, если игрок в полицию врежется
      overSpeed = car.rigidbody.velocity.magnitude - bustedSpeedBound;
    }
    if (frontFxs != null) {
        // Effects are stopped from the last one to the first.
        for (int i = frontFxs.Count; i != 0; i--) {
           frontFxs[i - 1].Stop();
        }
    }
    if (rearFxs != null) {
        for (int i = rearFxs.Count; i != 0; i--) {
            rearFxs[i - 1].Stop();
        }
    }
    SloMoManager.Reset(this);
    StagesManager.instance.OnEvent(StageBase.StageEvent.Busted, car);
  }

  public override void OnRaceStart() {
    base.OnRaceStart();
    // The first behaviour stays active until an action registered under another behaviour's name
    // replaces it.
    behaviour = behaviours.behaviours[0];
    foreach(var b in behaviours.behaviours) {
      b.Init();
      if (actions) {
        // Each lambda captures its own b, so each action switches to the behaviour it was
        // registered for.
        actions.Add(b.name, () => { behaviour = b; });
      }
    }
    trackControl = TrackControl.Instance;
    // Fake bottom blancing of car
    if (fakeCenterMassY > float.Epsilon) {
      CarX.CarDesc desc;
      car.carX.GetCarDesc(out desc);
      // Mathf.Min only lowers upPercent, e.g. 15 against a car value of 40 gives 15, while a car
      // value of 10 stays 10.
      desc.weight.upPercent = Mathf.Min(fakeCenterMassY, desc.weight.upPercent);
      car.carX.SetCarDesc(desc);
    }
    // Parent object for the generated controllers, kept under this generator.
    var parent = new GameObject("_Generated");
    parent.transform.parent = transform;
    pursuitLayer = LayerMask.NameToLayer("CarNoTrafficCollision");
    normalLayer = LayerMask.NameToLayer("Cars");
    car.SetupCollisionReaction(OnCollisionStart, OnCollisionStay);
    car.SetupTriggerReaction(OnTrigger);
    bust_officier = preloaded.bust_officier;
    foreach(var description in preloaded.cars) {
      OfficierInfo info = new OfficierInfo();
      info.car = description;
      if (controls) {
        controls.GenerateFor(description, ref info.controllers, parent.transform);
      }
      // Generated controllers start inactive and are switched on only by StartPursuit; if several
      // are PoliceAgent, the last one becomes the agent.
      foreach(var c in info.controllers) {
        c.gameObject.SetActive(false);
        var agent = c as PoliceAgent;
        if (agent) {
          info.agent = agent;
        }
      }
      if (info.agent == null) {
        Debug.LogError("No PoliceAgent controller found");
        continue;
      }
      officers.Add(info);
    }
  }

  /// <summary>
  /// Lists trackId with its neighbours: it follows the first Left neighbour repeatedly,
  /// reprojecting the start point onto each track, then reverses that chain and appends the Right
  /// chain. With left tracks A then B and right track C, the result is B, A, trackId, C. A repeated
  /// id or a missing neighbour ends each walk.
  /// </summary>
  private List<int> Neigbours(int trackId, float startPoint, Vector3 startPoint3D) {
    var ret = new List<int>();
    ret.Add(trackId);
    int prev = trackId;
    float prePoint = startPoint;
    var tracks = trackControl.AvailableTracks(prev, prePoint, 0f, TrackControl.Arrangement.Left);
    while (tracks.Count > 0 && !ret.Contains(tracks[0].trackId)) {
      var ti = tracks[0];
      prev = ti.trackId;
      prePoint = trackControl.GetPositionOnTrack(startPoint3D, prev).globalPosition;
      ret.Add(tracks[0].trackId);
      tracks = trackControl.AvailableTracks(prev, prePoint, 0f, TrackControl.Arrangement.Left);
    }
    ret.Reverse();
    prev = trackId;
    prePoint = startPoint;
    tracks = trackControl.AvailableTracks(prev, prePoint, 0f, TrackControl.Arrangement.Right);
    while (tracks.Count > 0 && !ret.Contains(tracks[0].trackId)) {
      var ti = tracks[0];
      prev = ti.trackId;
      prePoint = trackControl.GetPositionOnTrack(startPoint3D, prev).globalPosition;
      ret.Add(tracks[0].trackId);
      tracks = trackControl.AvailableTracks(prev, prePoint, 0f, TrackControl.Arrangement.Right);
    }
    return ret;
  }

  /// <summary>
  /// Advances from to the first neighbour on the given side and appends it if that neighbour is
  /// available; otherwise it sets -1, and later calls with -1 return at once, so chained calls stop
  /// at the first gap.
  /// </summary>
  private void GetTrack(ref int from, TrackControl.Arrangement where, ref List<int> container) {
    if (from == -1) {
      return;
    }
    var ts = trackControl.AvailableTracks(from, car, where, 0f);
    if (ts.Count > 0 && ts[0].available) {
      from = ts[0].trackId;
      container.Add(from);
    }
    else {
      from = -1;
    }
  }

  /// <summary>
  /// The escort coroutine restarts each time the object is enabled, and disabling stops it along
  /// with any running cutscene coroutine.
  /// </summary>
  private void OnEnable() {
    StartCoroutine(RunEscort());
  }

  private void OnDisable() {
    StopAllCoroutines();
  }

  private System.Collections.IEnumerator RunEscort() {
    yield return new WaitForSeconds(timeBeforeStart);
    if (setRearrangeAfterCollision > 0f) {
      var cavoid = car.GetController<CollisionAvoid>();
      if (cavoid) {
        cavoid.goBackAfterCollision = setRearrangeAfterCollision;
      }
    }
    // After the random behaviour delay, the inner loop retries every timeAfterPrevFail; _RunEscort
    // only runs once no officer is left pursuing, because the || short-circuits.
    while (!IsFinished() && !startedCutscene) {
      yield return new WaitForSeconds(behaviour.Delay());
      while (current.Count > 0 || !_RunEscort()) {
        yield return new WaitForSeconds(timeAfterPrevFail);
      }
    }
  }

  [System.Serializable]
  public class Pattern
  {
    public List<PoliceAgent.Pattern> patterns = new List<PoliceAgent.Pattern>();
    public float probability = 1f;
  }

  [System.Serializable]
  public class Behaviour
  {
    public string name = string.Empty;
    public List<Pattern> patterns = new List<Pattern>();
    public Vector2 runTimeDelta;
    private float probabilitySumm;

    public void Init() {
      probabilitySumm = 0f;
      foreach(var pattern in patterns) {
        probabilitySumm += pattern.probability;
      }
      // Sorts by descending weight; the difference is scaled by 100 and cast to int, so weights
      // closer than 0.01 compare as equal.
      patterns.Sort((a, b) => (int)((b.probability - a.probability) * 100f));
    }
    public float Delay() {
      // Uniform delay between runTimeDelta.x and runTimeDelta.y seconds.
      return Mathf.Lerp(runTimeDelta.x, runTimeDelta.y, UnityEngine.Random.Range(0f, 1f));
    }
    /// <summary>
    /// Weighted pick over the totals from Init. With weights 0.5, 0.3 and 0.2, a roll of 0.65
    /// exceeds 0.501, drops to 0.15 and stops at the second pattern. Before Init the total is zero,
    /// so the first pattern is returned.
    /// </summary>
    public Pattern Pattern() {
      if (patterns.Count == 0) { return null; }
      float rand = UnityEngine.Random.Range(0f, probabilitySumm);
      int i = 0;
      while (rand > patterns[i].probability + 0.001f) {
        rand -= patterns[i].probability;
        i++;
      }
      return patterns[i];
    }
  }

  [System.Serializable]
  public class Behaviours
  {
    public List<Behaviour> behaviours;
  }

  [System.Serializable]
  public class BustedInfo
  {
    public Collider volume;
    public Transform referenceObject;
  }

  private class OfficierInfo
  {
    internal PoliceAgent agent;
    internal CarDragRace car;
    internal float bustTimer;
    internal List<CarController> controllers = new List<CarController>();

    /// <summary>
    /// Wakes the car and starts every controller before the agent receives its target, track and
    /// pattern.
    /// </summary>
    internal void StartPursuit(CarDragRace outlow, int trackId, TrackControl track, PoliceGenerator gen, PoliceAgent.Pattern mode, int layer1, int layer2, List<int> neigbours) {
      car.AwakeCar();
      foreach(var next in controllers) {
        next.SetActive(true);
        next.OnRaceStart();
      }
      agent.StartPursuit(outlow, trackId, track, gen, mode, layer1, layer2, neigbours);
    }
    internal void OnEndPursuit() {
      foreach(var next in controllers) {
        next.SetActive(false);
      }
      car.SleepCar(false);
    }
  }

  /// <summary>
  /// Starts one wave and returns whether any officer started. The officer count is limited by the
  /// pattern's entries, the free tracks beside the car's own and the available officers. Officers
  /// and tracks are picked at random, and taken entries are marked null or -1 and skipped by
  /// stepping forward cyclically, so no officer or track is used twice.
  /// </summary>
  private bool _RunEscort() {
    var pattern = behaviour.Pattern();
    if (pattern == null) { return false; }
    var candidates = new List<OfficierInfo>(officers);
    int count = pattern.patterns.Count;
    current.Clear();
    var levels = Neigbours(car.desiredTrack.trackId, car.obstacle.Position(), car.transform.position);
    var outer = new List<int>(levels);
    // Officers never start on the car's own track, although levels still includes it.
    outer.Remove(car.desiredTrack.trackId);
    int i = 0;
    main = null;
    for (i = 0; i < Mathf.Min(count, outer.Count, candidates.Count); i++) {
      int next = UnityEngine.Random.Range(0, candidates.Count);
      while (candidates[next] == null) {
        next = (next + 1) % candidates.Count;
      }
      var agent = candidates[next];
      candidates[next] = null;
      current.Add(agent);
      int newtrack = UnityEngine.Random.Range(0, outer.Count);
      while(outer[newtrack] == -1) {
        newtrack = (newtrack + 1) % outer.Count;
      }
      agent.StartPursuit(car, outer[newtrack], trackControl, this, pattern.patterns[i], pursuitLayer, normalLayer, levels);
      if (pattern.patterns[i] == PoliceAgent.Pattern.BlockLine) {
        main = agent;
      }
      outer[newtrack] = -1;
    }
    // Returns false when there are no outer tracks or no officers, so RunEscort waits and tries
    // again.
    return i > 0;
  }

  private void CheckBusted(bool forced = false) {
    if (!forced) {
      // Without forcing, a bust needs the car at or below bustedSpeedBound and no cutscene already
      // running.
      if (startedCutscene || car.rigidbody.velocity.magnitude > bustedSpeedBound) { return; }
    }
    Busted(true);
  }

  /// <summary>
  /// Ends the chase once. It gathers up to two tracks on each side in the order left 1, right 1,
  /// left 2, right 2, and picks the available one with the largest positive safe time. If none is
  /// found it only crashes the car and raises the event. Otherwise idle officers are sent onto the
  /// remaining tracks, and with runCutscene the bust officer takes the chosen one.
  /// </summary>
  private void Busted(bool runCutscene) {
    if (startedCutscene) { return; }
    startedCutscene = true;
    int track = -1;
    float max = 0f;
    var stage1 = trackControl.AvailableTracks(car.desiredTrack.trackId, car, TrackControl.Arrangement.Left, 1f);
    var stage2 = stage1.Count <= 0 ? new List<TrackControl.NeigbourTrack>() : trackControl.AvailableTracks(stage1[0].trackId, car, TrackControl.Arrangement.Left, 1f);
    var stage3 = trackControl.AvailableTracks(car.desiredTrack.trackId, car, TrackControl.Arrangement.Right, 1f);
    var stage4 = stage3.Count <= 0 ? new List<TrackControl.NeigbourTrack>() : trackControl.AvailableTracks(stage3[0].trackId, car, TrackControl.Arrangement.Right, 1f);
    stage1.AddRange(stage3);
    stage1.AddRange(stage2);
    stage1.AddRange(stage4);
    foreach (TrackControl.NeigbourTrack nt in stage1) {
      if (!nt.available) { continue; }
      var safe = Obstacles.Instance.GetSafeTime(car.obstacle, nt.trackId);
      if (max < safe._1) {
        track = nt.trackId;
        max = safe._1;
      }
    }

    var col = car.GetController<CollisionAvoid>();
    if (col) {
      col.Crash(null, FixedCamera.holder.Resolve("player"));
    }
    if (track == -1) {
      StagesManager.instance.OnEvent(StageBase.StageEvent.Busted, car);
      return;
    }
    if (runCutscene) {
      // Keeps the chosen track free for the bust officer.
      stage1.RemoveAll(nt => nt.trackId == track);
    }
    var levels = Neigbours(car.desiredTrack.trackId, car.obstacle.Position(), car.transform.position);
    // Each listed track, available or not, gets the first idle officer; once officers run out, the
    // remaining tracks get none.
    for (int i = 0; i < stage1.Count; i++) {
      foreach(var next in officers) {
        if (current.Contains(next)) { continue; }
        next.StartPursuit(car, stage1[i].trackId, trackControl, this, PoliceAgent.Pattern.ShutSideForcedSpeed, pursuitLayer, normalLayer, levels);
        current.Add(next);
        break;
      }
    }
    if (runCutscene) {
      CarDragRace.holder.Register(bust_officier, bust_officier.driverName);
      // Бустим
      var track1 = trackControl.tracks[track];
      var pos = track1.GetPositionOnSpline(car.transform.position).globalPosition;
      // Spline positions are normalised, so the distance is divided by the track length and given
      // the track's direction sign; for example 10 on a 500-unit track moves 0.02 backwards.
      pos -= bustBackDistance / track1.Length * trackControl.DirectionMul;
      Vector3 position;
      Vector3 look;
      track1.GetPositionOnSpline(pos, out position, out look);
      bust_officier.transform.position = position;
      bust_officier.transform.forward = look;
      // With the defaults the bust officer starts at 10 + 30 = 40 along the track direction, so it
      // catches up with the slowed car.
      bust_officier.rigidbody.velocity = look * (bustedSpeedBound + bustSpeedAdd);
      bust_officier.AwakeCar();
    }
    StagesManager.instance.OnEvent(StageBase.StageEvent.Busted, car);
  }

  private void Update() {
    bool minus = false;
    foreach(var next in officers) {
      // Contact timers drain here; while any is running, the shared bustTimer accumulates, and
      // with the defaults 4 seconds of nearly continuous contact busts without a cutscene.
      if (next.bustTimer > 0f) {
        next.bustTimer -= Time.deltaTime;
        minus = true;
      }
    }
    if (minus) {
      bustTimer += Time.deltaTime;
      if (bustTimer > bustDuration) {
        Busted(false);
      }
    }
    else {
      bustTimer = 0f;
      // With no contact, a car at or below bustedSpeedBound is busted through the cutscene path.
      CheckBusted();
    }
    inBlock = false;
    // The car counts as blocked only when at least two officers pursue and the nearest obstacle on
    // its track, reached in under blockSafeTime, is one of their cars; in that case a brake tip is
    // shown.
    if (current.Count > 1) {
      var result = Obstacles.Instance.GetSafeTime(car.obstacle, car.desiredTrack.trackId);
      if (result._1 < blockSafeTime) {
        GameObject obj = result._3.Owner();
        foreach(var next in current) {
          if (next.car.gameObject == obj) {
            inBlock = true;
            HudTip.ShowTip(HudTip.TipType.Brake, car.playerCarId);
            break;
          }
        }
      }
    }
  }
}
