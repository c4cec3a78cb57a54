/*
 * Stages the scripted ending of a boss race. OnRaceStart registers BossDefeated and BossWin with
 * StagesManager and resolves the camera and the boss by name. Whichever handler runs first sets
 * activated; later calls return false. Each handler steers both cars to spline-derived targets
 * through RearrangeController, cuts throttle and steering, and takes the delay and stop agents
 * from winSettings or loseSettings. When the player's rearrangement ends, OnRearrangeFinish sets
 * the brakes, stops the listed traffic agents and, after the delay, passes the stored event back
 * to StagesManager.
 */
using UnityEngine;
using System.Collections.Generic;
using dependency;
using System.Collections;

public class FinalScene : CarController
{
    /// <summary>
    /// Seconds FinishRace waits before processing the event, copied from the active settings'
    /// delayBeforeScreen.
    /// </summary>
    protected float timer;
    public string opponentName = "opponent1";
    /// <summary>
    /// bossWay and playerAddWay are distances along a spline, turned into spline positions by
    /// dividing by the spline length.
    /// </summary>
    [System.Serializable]
    public class SceneSettings
    {
        public AnimationCurve timeScaleAnimation;

        public float cameraHeight;
        public List<Transform> stopAgents;

        public float bossWay = 50;
        public float playerAddWay = 5;

        public float timeScale = 0.2f;

        public float playerCurve1 = 1f;
        public float playerCurve2 = 0.2f;

        public float delayBeforeScreen = 2;

        public float forwardOffset = 10;

        public float moveAfter = 0.3f;
        public float moveDuration = 0.3f;

        public float forwardOffsetLast = 3;
    }

    public SceneSettings winSettings, loseSettings;

    protected CarDragRace boss;
    /// <summary>
    /// None until a handler runs; it serves both as the one-shot guard and as the event finally
    /// processed.
    /// </summary>
    protected StageBase.StageEvent activated;
    protected List<Transform> stopAgents;
    protected RearrangeController rearrange;

    protected FixedCamera camera2setup;

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        activated = StageBase.StageEvent.None;
        StagesManager.SetupProcessor(BossDefeated, StageBase.StageEvent.BossDefeated);
        StagesManager.SetupProcessor(BossWin, StageBase.StageEvent.BossGone);
        camera2setup = FixedCamera.holder.Resolve(carName);
        boss = CarDragRace.holder.Resolve(opponentName);
    }


    /// <summary>
    /// Scales speed by sqrt(1 - progress) + 0.05, e.g. progress 0.75 gives 0.55 times the original,
    /// and progress 1 still leaves 5 percent.
    /// </summary>
    protected float SpeedCorrector(float original, float progress)
    {
        return original * (Mathf.Sqrt(1 - progress) + 0.05f);
    }

    /// <summary>
    /// Grows from 0.01 at progress 0 to 1.21 at 1, e.g. 0.36 at 0.5.
    /// </summary>
    protected float BrakeProgress(float progress)
    {
        return (progress + 0.1f) * (progress + 0.1f);
    }

    protected bool BossDefeated(CarDragRace a, StageBase.StageEvent sevent)
    {
        if (activated != StageBase.StageEvent.None)
            return false;
        DoDefeat(car, boss);
        activated = sevent;
        return true;
    }

    /// <summary>
    /// The boss target lies bossWay ahead on its own spline. The player target lies playerAddWay
    /// further on, turned toward whichever side of the boss the player is on.
    /// </summary>
    protected void DoDefeat(CarDragRace player, CarDragRace boss, bool setupCam = true)
    {
        DisableHealth();
        CachedSpline splineBoss = track.Track(boss.desiredTrack.trackId);
        // The sign of the cross product's y tells which side of the boss the player sits on,
        // relative to the player's heading.
        bool dir = Vector3.Cross(player.transform.position - boss.transform.position, player.transform.forward).y < 0;

        Vector3 pos;
        Vector3 dir2;
        splineBoss.GetPositionOnSpline(boss.obstacle.Position() + (winSettings.bossWay / splineBoss.Length) * track.DirectionMul, out pos, out dir2);
        RearrangeController bossCtrl = boss.GetOrCreate<RearrangeController>();
        bossCtrl.Activate(boss, pos, dir2, 0, 0.5f, 1, speedCorrector: SpeedCorrector, angleRound: 45, brakesCorrector: BrakeProgress, camRangeFix: 180);
        // Boss tangent plus twice the sideways vector, normalized, gives an angled approach; the
        // player target is then pulled back one unit along it.
        Vector3 dirfix = (dir2 + UnityEngine.Vector3.Cross(dir2, UnityEngine.Vector3.up) * (dir ? 2 : -2)).normalized;
        Vector3 pos2 = splineBoss.GetPositionOnSpline(boss.obstacle.Position() + ((winSettings.bossWay + winSettings.playerAddWay) / splineBoss.Length) * track.DirectionMul);
        pos2 -= dirfix * 1;
        rearrange = player.GetOrCreate<RearrangeController>();
        // Only the player's rearrangement uses the win time scale and calls OnRearrangeFinish.
        rearrange.Activate(player, pos2, dirfix, winSettings.playerCurve1, winSettings.playerCurve2, winSettings.timeScale, speedCorrector: SpeedCorrector, angleRound: 45, brakesCorrector: BrakeProgress, rearrangeFinish: OnRearrangeFinish, camRangeFix: 180, timeScaleAnimation: winSettings.timeScaleAnimation);
        if (setupCam)
        {
            camera2setup.SetSecondPOI(new FixedCamera.CamPOIInfo(null, winSettings.cameraHeight, winSettings.forwardOffset, boss.transform, winSettings.moveDuration));
        }
        player.carX.accelerate = 0;
        boss.carX.accelerate = 0;
        DisableSteering(boss);
        DisableSteering(player);
        timer = winSettings.delayBeforeScreen;
        stopAgents = winSettings.stopAgents;
    }

    private void DisableSteering(CarDragRace cc)
    {
        TrackSteering ts = cc.GetController<TrackSteering>();
        if (ts)
        {
            ts.gameObject.SetActive(false);
        }
    }

    private void DisableHealth()
    {
        BossHealth bossHealth = this.ResolveType<BossHealth>();
        if (bossHealth)
        {
            bossHealth.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Lose-case camera: it waits moveAfter seconds at forwardOffset ahead of the car, then lerps
    /// over moveDuration to forwardOffsetLast, then stays put. The forward direction is captured
    /// once in SetupCamera.
    /// </summary>
    public class FinalCam : RearrangeController.CameraHolder
    {
        enum State
        {
            Wait,
            Move,
            Last,
        }

        SceneSettings settings;
        Transform transform;
        CarDragRace car;
        State state;
        float stateTimer;
        float moveTime;
        Vector3 startPos;
        Vector3 fwd;
        FixedCamera camera2setup;

        public FinalCam(SceneSettings settings, Transform transform, CarDragRace car, FixedCamera camera2setup)
        {
            this.camera2setup = camera2setup;
            this.settings = settings;
            this.transform = transform;
            this.car = car;
        }

        Vector3 Position(float forwardOffset)
        {
            return car.transform.position + settings.cameraHeight * Vector3.up + forwardOffset * fwd;
        }

        void SetupCamera()
        {
            fwd = car.transform.forward;
            transform.position = Position(settings.forwardOffset);
            camera2setup.SetSecondPOI(new FixedCamera.CamPOIInfo(null, 0, 0, car.transform, 0, 0, transform));
            stateTimer = settings.moveAfter;
            state = State.Wait;
        }

        public override void Start(int playerCarId)
        {
            SetupCamera();
        }

        public override void Stop(int playerCarId)
        {
        }

        public override void Update(float dt)
        {
            switch (state)
            {
                case State.Wait:
                    stateTimer -= dt;
                    if (stateTimer < 0)
                    {
                        state = State.Move;
                        stateTimer = 0;
                        startPos = transform.position;
                    }
                    break;
                case State.Move:
                    moveTime += dt;
                    // The target is recomputed from the car's current position each update, so the
                    // camera tracks the moving car.
                    transform.position = Vector3.Lerp(startPos, Position(settings.forwardOffsetLast), Mathf.Clamp(moveTime / settings.moveDuration, 0, 1));
                    if (moveTime > settings.moveDuration)
                    {
                        state = State.Last;
                    }
                    break;

            }
        }
    }



    /// <summary>
    /// Returns the point and tangent at pos on s1, plus the point and tangent that s2 gives for p1;
    /// s2's scalar position is discarded.
    /// </summary>
    protected void GetPositions(CachedSpline s1, CachedSpline s2, float pos, out Vector3 p1, out Vector3 t1, out Vector3 p2, out Vector3 t2)
    {
        s1.GetPositionOnSpline(pos, out p1, out t1);
        float p2fake;
        s2.GetPositionOnSpline(p1, out p2fake, out p2, out t2);
    }


    /// <summary>
    /// The boss target is the midpoint between its spline point and the matching player-spline
    /// point. The player target lies playerAddWay ahead on its own spline, heading tilted toward
    /// the boss's spline. The boss is then moved onto the player's track id.
    /// </summary>
    protected bool BossWin(CarDragRace a, StageBase.StageEvent sevent)
    {
        if (activated != StageBase.StageEvent.None)
            return false;
        DisableHealth();

        CarDragRace player = this.car;
        CachedSpline splineBoss = track.Track(boss.desiredTrack.trackId);
        CachedSpline splinePlayer = track.Track(player.desiredTrack.trackId);
        Vector3 p1, p2, t1, t2;
        float bossPos = boss.obstacle.Position() + (loseSettings.bossWay / splineBoss.Length) * track.DirectionMul;

        GetPositions(splineBoss, splinePlayer, bossPos, out p1, out t1, out p2, out t2);

        rearrange = boss.GetOrCreate<RearrangeController>();
        rearrange.Activate(boss, (p1 + p2) * 0.5f, t1, loseSettings.playerCurve1, loseSettings.playerCurve2, 1, angleRound: 45, camRangeFix: 180);
        Vector3 p3, p4, t3, t4;
        float pos = car.obstacle.Position() + (loseSettings.playerAddWay / splinePlayer.Length) * track.DirectionMul;

        GetPositions(splinePlayer, splineBoss, pos, out p3, out t3, out p4, out t4);

        // Example: tangent (0,0,1) and a gap of (4,0,0) give (0.4,0,1) before normalizing, a
        // slight turn toward the boss's spline.
        Vector3 endPos = (t3 + (p4 - p3) * 0.1f);
        Vector3 dir2 = endPos.normalized;

        Vector3 fin = p3;

        RearrangeController playerRearrange = player.GetOrCreate<RearrangeController>();
        playerRearrange.Activate(player, fin, dir2, loseSettings.playerCurve1, loseSettings.playerCurve2, loseSettings.timeScale, rearrangeFinish: OnRearrangeFinish, camHolder: new FinalCam(loseSettings, transform, car, camera2setup), speedCorrector: SpeedCorrector, angleRound: 45, brakesCorrector: BrakeProgress, camRangeFix: 180, timeScaleAnimation: loseSettings.timeScaleAnimation);
        player.carX.accelerate = 0;

        player.GetController<TrackSteering>().gameObject.SetActive(false);
        player.GetController<Pursuit>().gameObject.SetActive(false);

        boss.SetTrackId(player.desiredTrack.trackId);


        activated = sevent;
        timer = loseSettings.delayBeforeScreen;
        stopAgents = loseSettings.stopAgents;
        return true;
    }


    protected void OnRearrangeFinish()
    {
        // A defeat ends with both cars braking; a boss win releases both brakes.
        if (activated == StageBase.StageEvent.BossDefeated) {
            car.carX.brake = 1f;
            boss.carX.brake = 1f;
        } else {
            car.carX.brake = 0;
            boss.carX.brake = 0;
        }
      
        if (activated != StageBase.StageEvent.None)
        {
            if (stopAgents != null)
            {
                foreach (var transform in stopAgents)
                {
                    if (transform != null)
                    {
                        // The TrafficAgent is looked up on the parent of each listed transform.
                        var behaviour = transform.parent.gameObject.GetComponent<TrafficAgent>();
                        if (behaviour != null)
                        {
                            behaviour.forceStop = true;
                        }
                    }
                }
            }
            // Runs on this component, so processing the event depends on it staying active for the
            // delay.
            StartCoroutine(FinishRace(timer));
        }
    }

    protected IEnumerator FinishRace(float time)
    {
        yield return new WaitForSeconds(time);
        StagesManager.ProcessEvent(activated);
    }
}
