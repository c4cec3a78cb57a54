/*
 * Runs a trigger volume that detects when a player car leaves the ground inside it. For the length
 * of the jump it pushes a randomly picked jump camera for that player and drives slow motion from
 * a curve. Each player has a Context in contexts, indexed by playerCarId: two in split screen, one
 * otherwise. OnTriggerEnter binds the car and resets it to BeforeJump. Update then moves it
 * through Jump, Fall and JumpEnded. SetState applies each transition's camera, steering and
 * slow-motion side effects. OnTriggerExit ends an unfinished jump and unbinds the car.
 */
using UnityEngine;
using System.Collections.Generic;

public class BarrelCameraVolume : MonoBehaviour
{
    /// <summary>
    /// Camera pool for player 0, or the only player; in split screen player 1 draws from
    /// secondCameras instead.
    /// </summary>
    public List<Camera> cameras;
    /// <summary>
    /// Created only in split screen; it stays null otherwise, which SetState checks before choosing
    /// a pool.
    /// </summary>
    List<Camera> secondCameras;
    /// <summary>
    /// Slow-motion time scale, sampled by barrelElapsed, the seconds since the jump began.
    /// </summary>
    public AnimationCurve timeScale = new AnimationCurve();
    /// <summary>
    /// Fall ends once the car drops below its start height plus this value, e.g. start y 5.0 with
    /// 1.0 ends the jump below y 6.0.
    /// </summary>
    public float switchOffHeight = 1.0f;
    /// <summary>
    /// A negative value means no track switch at jump start; Start overwrites it when
    /// switchToTrackSpline is set.
    /// </summary>
    public int switchToTrack = -1;
    public CachedSpline switchToTrackSpline;
    public bool switchOffSteering = false;

    /// <summary>
    /// Per-player jump tracking; barrelCamera is non-null exactly while this volume has a camera
    /// pushed for that player.
    /// </summary>
    protected class Context
    {
        internal Camera barrelCamera;
        internal CameraVirtualState camState;
        internal float barrelElapsed;
        internal State state;
        internal float startHeight;
        internal float maxHeight;
        internal CarDragRace target;
    }
    Context[] contexts;

    internal enum State
    {
         BeforeJump = 0,
         Jump = 1,
         Fall = 2,
         JumpEnded = 3,
    }

    /// <summary>
    /// Airborne means fewer than two wheels in contact; subclasses may redefine when a jump counts.
    /// </summary>
    protected virtual bool isJump(Context ctx)
    {
        return ctx.target != null && ctx.target.wheelsWithCollision < 2;
    }
    protected virtual bool isSlowMo(Context ctx)
    {
		return ctx.state == State.Jump || ctx.state == State.Fall;
	}

    void Start()
    {
        if (Settings.SplitScreen)
        {
            contexts = new Context[2] { new Context { state = State.BeforeJump }, new Context { state = State.BeforeJump } };

            secondCameras = new List<Camera>();
            foreach (Camera camera in cameras)
            {
                // Duplicates of the jump cameras are built for the second player and are
                // selected by SetState for that player.
                secondCameras.Add(Instantiate(camera.gameObject).GetComponent<Camera>());
            }
        }
        else
        {
            contexts = new Context[1] { new Context { state = State.BeforeJump } };
        }
        // Adds a StaticObstacle to the parent only when the parent's first Collider is a
        // BoxCollider and it has no StaticObstacle yet.
        if (transform.parent && transform.parent.GetComponent<Collider>() as BoxCollider && transform.parent.GetComponent<StaticObstacle>() == null)
        {
            transform.parent.gameObject.AddComponent<StaticObstacle>();
        }

        if (switchToTrackSpline != null)
        {
            // Resolves the spline to a track index once, replacing any inspector value.
            switchToTrack = TrackControl.Instance.FindTrack(switchToTrackSpline);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        CarDragRace target = other.GetComponent<CarDragRace>();
        if (target != null && target.isPlayerCar)
        {
            Context ctx = contexts[target.playerCarId];
            // Pops any camera left from an earlier jump before binding the car; it is a no-op if
            // the state is already BeforeJump.
            SetState(State.BeforeJump, target.playerCarId);
            ctx.target = target;
        }
	}

    void OnTriggerExit(Collider other)
    {
        CarDragRace target = other.GetComponent<CarDragRace>();
        
        if (target == null || (!target.isPlayerCar)) return;
        
        Context ctx = contexts[target.playerCarId];
        
        // Only the exit of the bound car counts, so another collider of the same player leaving
        // does nothing.
        if (target == ctx.target)
        {
            // Outside a jump no camera was pushed, so JumpEnded, which pops one, is skipped.
            if (ctx.state != State.BeforeJump)
            {
                SetState(State.JumpEnded, target.playerCarId);
            }
            
            ctx.target = null;
        }
    }

    /// <summary>
    /// Registered as the deactivation callback in CamerasStack.Push, so losing the jump camera also
    /// clears this player's slow motion.
    /// </summary>
    protected void CamDeactivated(int i)
    {
        SloMoManager.Reset(contexts[i], false);
    }

    void Update()
    {
        for (int i = 0; i < contexts.Length; i++)
        {
            Context ctx = contexts[i];

            if (ctx.target == null)
            {
                continue;
            }

            // A crash clears slow motion; the check at the slow-motion step keeps it from being
            // applied again.
            if (ctx.target.crashed)
            {
                SloMoManager.Reset(ctx, false);
            }

            if (isJump(ctx) && ctx.state == State.BeforeJump)
            {
                SetState(State.Jump, ctx.target.playerCarId);
            }
            else if (!isJump(ctx) && ctx.state != State.BeforeJump)
            {
                SetState(State.JumpEnded, i);
            }
            else
            {
                // Jump tracks the peak height and switches to Fall once the car is 0.3 below it,
                // e.g. peak 8.0, then y 7.6 gives Fall.
                if (ctx.state == State.Jump)
                {
                    float y = ctx.target.transform.position.y;
                    if (y > ctx.maxHeight)
                    {
                        ctx.maxHeight = y;
                    }
                    else if (y < ctx.maxHeight - 0.3f)
                    {
                        SetState(State.Fall, i);
                    }
                }
                else if (ctx.state == State.Fall)
                {
                    float y = ctx.target.transform.position.y;
                    if (y < ctx.startHeight + switchOffHeight)
                    {
                        SetState(State.JumpEnded, i);
                    }
                }
            }

            // Slow motion advances only while the game is not paused and the car has not crashed;
            // elapsed time uses scaled deltaTime.
            if(isSlowMo(ctx) && Time.timeScale > 0 && !ctx.target.crashed)
            {
                ctx.barrelElapsed += Time.deltaTime;
                SloMoManager.Set(ctx, timeScale.Evaluate(ctx.barrelElapsed), false);
            }

            // While the jump camera is in its virtual state, this player's main camera is turned
            // to face the car.
            if (ctx.barrelCamera && ctx.camState.virtualState)
            {
                Race.Instance.MainCameras[i].transform.LookAt(ctx.target.transform.position);
            }
        }
    }

    /// <summary>
    /// Repeating the current state does nothing; otherwise the entry side effects run first and the
    /// new state is stored last.
    /// </summary>
    void SetState(State newState, int playerId)
    {
        Context ctx = contexts[playerId];

        if (newState == ctx.state)
        {
            return;
        }

        switch (newState)
        {
        case State.BeforeJump:
            if (ctx.barrelCamera != null)
            {
                CamerasStack.Pop(ctx.barrelCamera, playerId);
                ctx.barrelCamera = null;
                ctx.camState = null;
            }
            break;
        case State.Jump:
            {
                // Steering is turned off for the jump and turned back on in JumpEnded.
                if (switchOffSteering)
                {
                    TrackSteering trackSteering = ctx.target.GetController<TrackSteering>();
                    if (trackSteering)
                    {
                        trackSteering.enabled = false;
                    }
                }

                if (switchToTrack >= 0)
                {
                    ctx.target.SetTrackId(switchToTrack, null, 0.0f);
                }
                ctx.maxHeight = ctx.startHeight = ctx.target.transform.position.y;
                List<Camera> pool = (playerId == 1 && secondCameras != null) ? secondCameras : cameras;
                // The int overload of Random.Range excludes the upper bound, so the index is 0 to
                // Count-1.
                ctx.barrelCamera = pool[UnityEngine.Random.Range(0, pool.Count)];
                ctx.camState = CamerasStack.Push(ctx.barrelCamera, playerId, null, () => CamDeactivated(playerId));

                // The curve's value at time 0 is applied at once, so slow motion starts before the
                // next Update advances barrelElapsed.
                SloMoManager.Set(ctx, timeScale.Evaluate(0.0f), false);
                ctx.barrelElapsed = 0.0f;
            }
            break;
        // Fall has no side effects; it only changes which height check Update runs.
        case State.Fall:
            break;
        case State.JumpEnded:
            if (switchOffSteering)
            {
                TrackSteering trackSteering = ctx.target.GetController<TrackSteering>();
                if (trackSteering)
                {
                    trackSteering.enabled = true;
                }
            }
            
            CamerasStack.Pop(ctx.barrelCamera, playerId);
            ctx.barrelCamera = null;
            ctx.camState = null;
            break;
        }

        ctx.state = newState;
    }
}
