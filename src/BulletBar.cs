/*
 * Runs a timed boss-shooting sequence for a car race. OnRaceStart copies the configured charges
 * into the working bullets list, initialises each one and attaches its target to the opponent car.
 * Update then advances a shared clock, moves bullets in list order and treats the first bullet in
 * aim as the one to shoot. A press of the shoot control, or a bullet running past its last path
 * point, goes through DoShot. DoShot scores the hit, lowers the boss health kept in currentState
 * and ends the stage when health or charges run out. UI code can read the state through
 * CurrentState or subscribe to delegateUI.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using dependency;

public class BulletBar : CarController {

    private Race race;
    public float height;
    public float width;
    private const int verticesNum = 14;
    private const int trianglesNum = 6;

    public List<Race.Controls> controls;
    public Camera uiCamera;

    [SerializeField]
    public List<Bullet> charges;
    /// <summary>
    /// DoShot compares a bullet's scaled distance against these zones. The great check runs first,
    /// so a greatZone larger than goodZone hides the Good result.
    /// </summary>
    public float greatZone = 0f;
    public float goodZone = 0f;
    public float shootZone=0f;
    /// <summary>
    /// Update sets this each frame from the pursuit controller, or to 1 when there is none. It
    /// scales the hit distance in DoShot and is the input for the bullet's size curve.
    /// </summary>
    private float shootScale;
    /// <summary>
    /// Starting health copied into currentState on race start. Each scored shot subtracts greatHit
    /// or goodHit from it.
    /// </summary>
    public int bossHealth = 20;
    public int greatHit = 6;
    public int goodHit = 3;
    /// <summary>
    /// Bullet currently in aim, chosen in Update. DoShot does nothing while it is null.
    /// </summary>
    Bullet nearest;
    [SerializeField]
    private List<Bullet> bullets = new List<Bullet>();

    public float switchTime=1f;
    private Transform playerCrossPoi;
    private Transform bossTargetPoi;
    public float playerPoiOffset=1f;
    public float crossHeightOffset;
    public float crossDistanceOffset;
    public FixedCamera camera2setup;
    public float bossPoiOffset;
    public AnimationCurve onShootHeight;
    public AnimationCurve onShootDistance;
    public PostProcessorParams defaultPP;
    public PostProcessorParams shootPP;
    CarDragRace player;
    Pursuit pursuit;
    private FixedCamera.AnimValue onShootHeight_v, onShootDistance_v;

    /// <summary>
    /// Mutable struct edited in place through this field. CurrentState hands out copies.
    /// </summary>
    ShootingState currentState;
    public delegate void OnShootUIEvent(ShootType shoot);
    public OnShootUIEvent delegateUI;
    public FxSet shootEffect;
    public List<DamageEffect> damageEffect;
    public Transform shootPosition;

    public List<AudioClip> showSight;
    public List<AudioClip> perfectShot;
    public List<AudioClip> goodShot;
    public List<AudioClip> missShot;

    public GUIText debugText;
    public float debugTextDuration;
    private float debugTextCounter;

    /// <summary>
    /// On the first call only, creates a cross point ahead of the player car and a target point
    /// ahead of the opponent, which the camera info methods use as follow and look targets. Later
    /// calls return early because playerCrossPoi already exists.
    /// </summary>
    public void InitPoi() {
        if (playerCrossPoi)
            return;
        player = CarDragRace.holder.Resolve("player");
        CarDragRace boss = CarDragRace.holder.Resolve("opponent1");
        playerCrossPoi = new GameObject("_CrossPoi").transform;
        playerCrossPoi.parent = player.transform;
        playerCrossPoi.localPosition = Vector3.forward*playerPoiOffset;
        bossTargetPoi = new GameObject("_TargetPoi").transform;
        bossTargetPoi.parent = boss.transform;
        bossTargetPoi.localPosition = Vector3.forward * bossPoiOffset;
    }

    /// <summary>
    /// Takes the first camera on the NGUI layer. When no camera matches, uiCamera keeps its value.
    /// </summary>
    private void FindUICam() {
        int uiLayer = LayerMask.NameToLayer("NGUI");
        foreach (var cam in Camera.allCameras) {
            if (cam.gameObject.layer == uiLayer) {
                uiCamera = cam;
                break;
            }
        }
    }

    /// <summary>
    /// Resets the sequence: fresh state, curve players, the shoot handler and the bullet list. The
    /// clock restarts at 0 so bullet start times count from here, and the controls stay off until a
    /// bullet comes into aim.
    /// </summary>
    public override void OnRaceStart() {
        base.OnRaceStart();
        InitPoi();
        currentState = new ShootingState(bossHealth, charges.Count);
        onShootHeight_v = new FixedCamera.AnimValue(onShootHeight, false);
        onShootDistance_v = new FixedCamera.AnimValue(onShootDistance, false);
        CarDragRace boss = CarDragRace.holder.Resolve("opponent1");
        race = Race.Instance;
        proxy.Add(EventIds.SHOOT, OnPressShoot);
        bullets = new List<Bullet>(charges);
        foreach (Bullet bul in bullets) {
            bul.Init();
            // Targets keep their local offset but now ride on the boss car.
            Attach(boss.transform, bul.target);
        }
        time = 0;
        race.ControlsActivate(controls, false);
        Attach(car.transform, shootPosition);
    }

    /// <summary>
    /// Re-parents the child and restores its local position and rotation, so it keeps its offset
    /// relative to the new parent rather than its world pose. A null child is ignored.
    /// </summary>
    void Attach(Transform parent, Transform child) {
        if (child == null)
            return;
        Quaternion locR = child.localRotation;
        Vector3 p = child.localPosition;
        child.parent = parent;
        child.localPosition = p;
        child.localRotation = locR;
    }

    private void SetDebugText( string text) {
    }

    public void ClearCharges() {
        bullets.Clear();
    }

    /// <summary>
    /// Waits out the last bullet's remaining flight before ending the stage as BossGone.
    /// </summary>
    IEnumerator NoBullets(float timeout) {
        yield return new WaitForSeconds(timeout);
        Complete(StageBase.StageEvent.BossGone);
    }

    void Complete( StageBase.StageEvent evnt) {
        StagesManager.ProcessEvent(evnt, null);
        // Hiding the object stops Update from running any further.
        gameObject.SetActive(false);
    }

    public float TimeBeforeShoot() {
        return timeBeforeShootStarted;
    }

    /// <summary>
    /// Camera setup for entering the shooting view. It follows the cross point, looks at the boss
    /// target and blends over switchTime, with no animated offsets.
    /// </summary>
    public FixedCamera.CamPOIInfo CameraInfo() {
        Transform followPoi = playerCrossPoi;
        return new FixedCamera.CamPOIInfo(
            shootPP,
            crossHeightOffset, crossDistanceOffset,
            bossTargetPoi,
            switchTime,
            0f,
            followPoi,
            null,
            null
        );
    }
    /// <summary>
    /// Same as CameraInfo, but with zero blend time and with the height and distance curves
    /// restarted and attached.
    /// </summary>
    public FixedCamera.CamPOIInfo ShootCameraInfo() {
        onShootHeight_v.Reset();
        onShootDistance_v.Reset();
        Transform followPoi = playerCrossPoi;
        return new FixedCamera.CamPOIInfo(
            shootPP,
            crossHeightOffset, crossDistanceOffset,
            bossTargetPoi,
            0f,
            0f,
            followPoi,
            onShootHeight_v,
            onShootDistance_v
            );
    }
    private void ShootCameraAnim( FixedCamera cam ) {
        onShootHeight_v.Reset();
        onShootDistance_v.Reset();
        cam.SetHO(onShootHeight_v);
        cam.SetDO(onShootDistance_v);
    }

    float time=0f;
    /// <summary>
    /// Time until the earliest pending bullet reaches mid-flight, recomputed each Update and capped
    /// at 10.
    /// </summary>
    float timeBeforeShootStarted=10f;
    [System.Serializable]
    public class Bullet {
        internal float param;
        internal BulletState state;
        internal float duration;
        public Transform target;

        public float startTime;
        private float startOffset;
        public float baseDuration = 5f;
        public float baseRadius = 0.1f;
        /// <summary>
        /// Mean angle step in radians between path points. Each step is scaled by a random factor
        /// in 1 ± speedRandRange and gets a random sign.
        /// </summary>
        public float averageSpeed = Mathf.PI;
        // 0..1
        public float speedRandRange=0.1f;
        public AnimationCurve size;
        public AnimationCurve distance;

        struct Point {
            internal float angle;
            internal float radius;
            internal float time;
        }

        List<Point> movements = new List<Point>();

        /// <summary>
        /// The first distance key time is added here without being scaled by baseDuration.
        /// </summary>
        internal float Start {
            get { return startTime + startOffset; }
        }
        private float currentDist;
        /// <summary>
        /// Linearly interpolates angle and radius between the path points around the local time and
        /// multiplies the radius by baseRadius. Example: keys at 0, 0.5 and 1 with baseDuration 5
        /// give points at 0, 2.5 and 5. At local time 1.25, localParam is 0.5, halfway between the
        /// first two points. Past the last point, or with fewer than two points, the bullet is
        /// marked shot.
        /// </summary>
        internal BulletState Move(float time, ref Vector2 angleRadius ) {
            if (state == BulletState.Shooted)
                return BulletState.Shooted;
            if (time < Start)
                return BulletState.InMagazine;
            state = BulletState.InAim;
            float localTime = time - startTime;
            for( int it = 1; it < movements.Count; it++) {
                if (localTime < movements[it].time) {
                    float localParam = (localTime - movements[it - 1].time) / (movements[it].time - movements[it - 1].time);
                    angleRadius.x = movements[it - 1].angle * (1f - localParam) + movements[it].angle * localParam;
                    currentDist = movements[it - 1].radius * (1f - localParam) + movements[it].radius * localParam;
                    currentDist *= baseRadius;
                    angleRadius.y = currentDist;
                    return state;
                }
            }
            OnShoot();
            return state;
        }

        internal float CarsInPositionAt {
            get { return startTime + duration/2f; }
        }

        internal float Dist2Target {
            get { return currentDist; }
        }

        /// <summary>
        /// Remaining flight time, never negative.
        /// </summary>
        internal float TimeBeforeMiss(float time) {
            return Mathf.Max(0f, startTime + duration - time);
        }

        internal void OnShoot() {
            state = BulletState.Shooted;
        }

        /// <summary>
        /// Builds one path point per distance key, with times scaled by baseDuration and radii
        /// taken from the key values. The first angle is random in 0..2π. With no keys, duration is
        /// 0 and no path exists, so the bullet counts as missed as soon as it starts.
        /// </summary>
        internal void Init() {
            currentDist = 1f;
            var times = distance.keys;
            if (times.Length > 0) {
                startOffset = times[0].time;
                duration = times[times.Length - 1].time* baseDuration;
                float curAngle = Random.value * 2f * Mathf.PI;
                movements.Add(new Point() { angle = curAngle, radius = times[0].value, time = times[0].time * baseDuration });
                for ( int it = 1; it < times.Length; it++) {
                    float delta = averageSpeed * Random.Range(1f - speedRandRange, 1f + speedRandRange);
                    curAngle += delta * (Random.value < 0.5f ? 1f : -1f);
                    movements.Add(new Point() { angle = curAngle, radius = times[it].value, time = times[it].time * baseDuration });
                }
            } else {
                this.duration = 0f;
            }
        }

    }
    internal enum BulletState {
        InMagazine,
        InAim,
        Shooted
    }

    /// <summary>
    /// Bullets earlier in the list take priority. The scan stops at the first bullet in aim, so
    /// later bullets are not moved that frame.
    /// </summary>
    void Update() {
        time += Time.deltaTime;
        if (debugTextCounter > 0f) {
            debugTextCounter -= Time.deltaTime;
            if( debugTextCounter < 0f) {
                debugText.text = string.Empty;
            }
        }
        nearest = null;
        timeBeforeShootStarted=10f;
        Vector2 angleRadius = Vector2.zero;
        foreach (Bullet bullet in bullets) {
            BulletState oldState = bullet.state;
            BulletState newState = bullet.Move(time, ref angleRadius);
            // A bullet that turned shot inside Move ran out of path and is scored as a Miss.
            // Comparing with the old state stops this from repeating, including after a pressed
            // shot.
            if (newState == BulletState.Shooted) {
                if (oldState != newState) {
                    nearest = bullet;
                    DoShot(ShootType.Miss);
                    nearest = null;
                }
            } else {
                timeBeforeShootStarted = Mathf.Min(bullet.CarsInPositionAt - time, timeBeforeShootStarted);
                if( newState == BulletState.InAim ) {
                    nearest = bullet;
                    if (pursuit == null)
                        pursuit = player.GetController<Pursuit>();
                    shootScale = pursuit != null ? pursuit.TargetReachedParam() : 1f;
                    break;
                }
            }
        }
        if (nearest != null && nearest.target != null) {
            if (uiCamera == null)
                FindUICam();
            // The aim is offset from the target by the path angle and radius, with the radius
            // taken as a fraction of screen width. A radius of 0.05 on a 1000-pixel screen shifts
            // the aim 50 pixels.
            Vector3 worldP = Camera.main.WorldToScreenPoint(nearest.target.position);
            Vector3 pp = uiCamera.ScreenToWorldPoint(worldP );
            pp.z = 0f;
            Vector3 aim = worldP;
            aim.x += Mathf.Cos(angleRadius.x) * angleRadius.y * Screen.width;
            aim.y += Mathf.Sin(angleRadius.x) * angleRadius.y * Screen.width;
            Vector3 worldPTarget = uiCamera.ScreenToWorldPoint(aim);
            worldPTarget.z = 0f;
            PlaceAim(pp, worldPTarget, nearest.size.Evaluate(shootScale));
        } else {
            HideAim();
        }
        var oldCtrlState = currentState.aiming;
        currentState.aiming = nearest != null;
        if( currentState.aiming ) {
            currentState.aimingTimeLeft = nearest.TimeBeforeMiss(time);
        }
        // Controls are switched only when aiming starts or stops.
        if (currentState.aiming != oldCtrlState) {
            if (currentState.aiming)
                SetDebugText("SHOOT");
            race.ControlsActivate(controls, currentState.aiming);
        }
    }

    /// <summary>
    /// With None, the result is derived from distance. Example: greatZone 0.02, goodZone 0.05,
    /// Dist2Target 0.04 and shootScale 1 give 0.04, which lands in the good zone, so the result is
    /// Good and health drops by goodHit. A type passed in from Update skips scoring.
    /// </summary>
    private void DoShot(ShootType shoot=ShootType.None) {
        if (nearest != null) {
            if (shoot == ShootType.None) {
                float distance = nearest.Dist2Target * shootScale;
                shoot = ShootType.Miss;
                if (distance < greatZone) {
                    currentState.health -= greatHit;
                    shoot = ShootType.Perfect;
                } else if (distance < goodZone) {
                    currentState.health -= goodHit;
                    shoot = ShootType.Good;
                }
            }
            ShootCameraAnim(camera2setup);
            OnShootUI(shoot, nearest.target);
            // Health is an int, so this holds at 0 or below. The stage then ends without spending
            // a charge.
            if (currentState.health < Mathf.Epsilon) {
                Complete(StageBase.StageEvent.BossDefeated);
            } else {
                // Marking the bullet shot keeps Update from also scoring it as a timeout Miss.
                nearest.OnShoot();
                currentState.chargesLeft -= 1;
                if (currentState.chargesLeft < 1) {
                    StartCoroutine(NoBullets(nearest.TimeBeforeMiss(time)));
                }
            }
        }
    }

    /// <summary>
    /// Only presses fire; releases are ignored.
    /// </summary>
    private void OnPressShoot(EventIds id, bool isDown, float pressure) {
        if( isDown) {
            DoShot();
        }
    }

    /// <summary>
    /// DamageEffect.Distance uses the enum values, so reordering these changes which effect gets
    /// picked.
    /// </summary>
    public enum ShootType {
        Miss,
        Good,
        Perfect,
        EagleEye,
        None
    }

    private void OnDrawGizmos() {
        Gizmos.DrawCube(transform.position, new Vector3(width, height));
    }

    public void SetHudState( bool state) {
        currentState.hudEnabled = state;
    }

    public ShootingState CurrentState {
        get { return currentState; }
    }

    /// <summary>
    /// Keeps the effect with the smallest Distance below 20, and ties keep the earlier entry. A
    /// type mismatch costs 2 per step while a wrong point costs 1, so the right type on another
    /// point beats a neighbouring type on the right point. Returns null for an empty list.
    /// </summary>
    FxSet GetEffect( ShootType st, Transform target) {
        int distance = 20;
        FxSet effect = null;
        foreach( var damEff in damageEffect) {
            int newDist = damEff.Distance(target, st);
            if (newDist < distance) {
                distance = newDist;
                effect = damEff.effect;
            }
        }
        return effect;
    }

    private void Play (FxSet eff, Transform target) {
        if (eff != null) {
            Attach(target, eff.transform);
            eff.transform.localPosition = Vector3.zero;
            eff.Play();
        }
    }

    /// <summary>
    /// Records and broadcasts the result, then plays the hit effect, muzzle effect, haptic pulse
    /// and a sound. Miss and None both use missShot.
    /// </summary>
    internal void OnShootUI(ShootType shoot, Transform target) {
        currentState.lastShoot = shoot;
        if (delegateUI != null)
            delegateUI(shoot);
        Play(GetEffect(shoot, target), target);
        Play(shootEffect, shootPosition);
        HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.Shoot);
        switch (shoot) {
        case ShootType.Perfect:
        case ShootType.EagleEye:
            AudioTools.PlayRandomSound(perfectShot);
            break;
        case ShootType.Good:
            AudioTools.PlayRandomSound(goodShot);
            break;
        default:
            AudioTools.PlayRandomSound(missShot);
            break;
        }
    }

    /// <summary>
    /// The sight sound plays only when the sight goes from hidden to shown.
    /// </summary>
    internal void PlaceAim(Vector3 targetP, Vector3 aimP, float targetScale ) {
        currentState.targeUIPos = targetP;
        currentState.aimUIPos = aimP;
        currentState.targetScale = targetScale;
        if ( !currentState.visualAiming ) {
            AudioTools.PlayRandomSound(showSight);
        }
        currentState.visualAiming = true;
    }
    internal void HideAim() {
        currentState.visualAiming = false;
    }

    public struct ShootingState {
        public bool aiming;
        public float aimingTimeLeft;
        public int chargesLeft;
        public int health;
        public bool visualAiming;
        public Vector3 targeUIPos;
        public float targetScale;
        public Vector3 aimUIPos;
        public bool hudEnabled;
        public ShootType lastShoot;

        public ShootingState( int health, int charges ) {
            aimingTimeLeft = 10f;
            chargesLeft = charges;
            this.health = health;
            visualAiming = aiming = false;
            targeUIPos = aimUIPos = Vector3.zero;
            targetScale = 0f;
            lastShoot = ShootType.None;
            hudEnabled = false;
        }
    }

    [System.Serializable]
    public class DamageEffect {
        public Transform point;
        public ShootType type;
        public FxSet effect;

        /// <summary>
        /// Example: a Good effect on another point, asked for Perfect, scores 1×2 + 1 = 3.
        /// </summary>
        public int Distance( Transform t, ShootType st) {
            int typeDist = Mathf.Abs((int)type - (int)st)*2;
            int ptDist = point == t ? 0 : 1;
            return typeDist + ptDist;
        }
    }
}
