/*
 * Drives a container that takes in a named car once that car catches up to it. Start points the
 * distance label from that car to this object and starts CheckDoor. CheckDoor waits until the car
 * is within openDist, opens the door, then waits for goInsideDist. If the car's track differs from
 * the enclosing traffic agent's track, an accident event follows after a second. Otherwise
 * steering is removed, both cars get aligners matched to the traffic, and a Bezier move carries
 * the car inside, ending in OnContainerEnter and the BossDefeated event.
 */
using UnityEngine;
using System.Collections;
using dependency;

public class CarReceiver : MonoBehaviour {

    private BossDistance bossDistance;
    private Transform arrows;
    public string carName = "opponent1";
    public float openDist = 200;
    public float goInsideDist = 60;
	public PursuitAligner aligner;
    public PursuitAligner playerAligner;
    public Animation doorAnim;
    public string closeAnimName;
    bool opened = false;

    CarDragRace car;
    CarDragRace playerCar;

	void Start () 
    {
        this.ResolveObject(out bossDistance);
        this.car = CarDragRace.holder.Resolve(carName);
        
        if (this.bossDistance)
        {
            this.bossDistance.gameObject.SetActive(true);
            this.bossDistance.target = this.gameObject;
            this.bossDistance.source = this.car.gameObject;
        }
        if (doorAnim) this.doorAnim.Play(closeAnimName);
        StartCoroutine(CheckDoor());
	}

    /// <summary>
    /// Callback at the end of the Bezier move: it halts the car and parents it to this object so it
    /// rides along. It closes the door and resets the arrows if they are still open, then reports
    /// the boss as defeated.
    /// </summary>
    void OnContainerEnter()
    {
        this.car.rigidbody.velocity = Vector3.zero;
        this.car.rigidbody.Sleep();
        this.car.transform.parent = transform;
        if (opened)
        {
            opened = false;
            if (doorAnim) this.doorAnim.Play(closeAnimName);
            if (this.arrows) this.arrows.GetComponent<Animator>().SetInteger("state", 0);
        }
        StagesManager.ProcessEvent(StageBase.StageEvent.BossDefeated, playerCar);
    }

    /// <summary>
    /// Replaces any speed, pursuit or track-switch controllers on receiver for this stage with
    /// ctrl, aimed at the given traffic agent; a null ctrl leaves receiver untouched.
    /// </summary>
    void SetupAligner(StageBase stage, PursuitAligner ctrl, CarDragRace receiver, TrafficAgent traffic)
    {
        if (ctrl == null)
            return;
        receiver.DelController<SpeedAlignerToCar>(stage);
        receiver.DelController<PursuitAligner>(stage);
        receiver.DelController<TrackSwitcher>(stage);
        
        ctrl.carName = receiver.driverName;
        ctrl.Target = traffic;
        receiver.AddController(ctrl, stage);
    }

    IEnumerator CheckDoor()
    {
        yield return new WaitForSeconds(0.1f);
        // Distance starts at float.MaxValue, so this loop keeps waiting until the label has
        // measured a real distance within openDist.
        while (openDist < this.bossDistance.Distance)
            yield return null;
        if (this.bossDistance)
            this.bossDistance.gameObject.SetActive(false);
        opened = true;
        this.arrows = this.transform.parent.FindChild("Truck_arrows");
        if (doorAnim)
        {
            this.arrows.GetComponent<Animator>().SetInteger("state", 1);
            doorAnim.Play(doorAnim.clip.name);
        }
        while (goInsideDist < Vector3.Distance(this.bossDistance.source.transform.position, this.bossDistance.target.transform.position))
            yield return null;
        
        var trafficGo = this.gameObject.transform;
        // Walks up from this object, itself included, to the nearest ancestor that carries a
        // TrafficAgent.
        while (trafficGo != null && trafficGo.gameObject.GetComponent<TrafficAgent>() == null)
            trafficGo = trafficGo.transform.parent;

        var trafficAgent = trafficGo != null ? trafficGo.gameObject.GetComponent<TrafficAgent>() : null;
        if (car.desiredTrack.trackId != trafficAgent.TrackId())
        {
            yield return new WaitForSeconds(1);
            StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, playerCar);
            yield break;
        }

        var stage = StagesManager.CurrentStages()[0];
        EnabledControls ctrls = Race.Instance.enabledControls;
        ctrls.Remove(Race.Controls.STEER);
        ctrls.Remove(Race.Controls.STEER_L);
        ctrls.Remove(Race.Controls.STEER_R);

        var tip = this.ResolveType<RadioCarTip>();
        tip.gameObject.SetActive(false);

        SetupAligner(stage, aligner, car, trafficAgent);

        playerCar = CarDragRace.holder.Resolve("player");
        playerCar.SetTrackId(car.desiredTrack.trackId);
        playerCar.GetComponent<Collider>().enabled = false;
        
        SetupAligner(stage, playerAligner, playerCar, trafficAgent);
        var movement = this.gameObject.GetComponent<BezierMovement>();
        // The car's own aligner stays active until the car is within the Distance2 threshold of 2
        // from the movement's start point t0. The aligner is then removed so PerformMovement alone
        // moves the car.
        while (movement.t0.position.Distance2(car.transform.position) > 2)
            yield return null;
        car.DelController(aligner, stage);
        StartCoroutine(movement.PerformMovement(car, car.rigidbody.velocity, trafficAgent.velocity, trafficAgent.theWay, OnContainerEnter));
	}

}
