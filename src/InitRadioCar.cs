/*
 * Runs the opening of a radio-car stage: the controlled car jumps out of a named container, lands,
 * and is then placed behind the player to be aligned. Activation sets the car's track, disables
 * the delayed controllers and starts JumpOut, which animates the camera and runs a Bezier move out
 * of the container. OnJumpOut then starts ActivateSteering, which waits for the landing, adds the
 * controllers and, after startDelay, respawns the car and adds the aligner. The stage counts as
 * finished once that aligner reaches ALIGN.
 */
using UnityEngine;
using System.Collections;
using dependency;
using System.Collections.Generic;
using System;

public class InitRadioCar : CarController
{
    public TrackSteering steering;
    public PursuitAligner aligner;

    public CarRadioChannelFx carRadioChannelFx;

    public CachedSpline desiredTrack;

    public FixedCamera cameraController;
    CarDragRace playerCar;
    TrackControl trackControl;

    public float startDelay = 3;
    /// <summary>
    /// Controllers kept inactive through the jump and added to the car only after it lands.
    /// </summary>
    public List<CarController> delayedControllers = new List<CarController>();

    public AnimationCurve heightOffset;
    public AnimationCurve angleOffset;
    public AnimationCurve distanceOffset;
    public AnimationCurve rightOffset;
    public AnimationCurve timeScale;
    public string containerName = "TargetTruck";
    public float speedAfterJump = 0.8f;
    public float spawnDistance = 10;
    public float spawnSpeedCoef = 1.3f;

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            playerCar = CarDragRace.holder.Resolve("player");
            trackControl = TrackControl.Instance;
            var id = trackControl.FindTrack(desiredTrack);
            car.SetTrackId(id);
            foreach (var ctrl in delayedControllers)
            {
                ctrl.SetActive(false);
            }
            StartCoroutine(JumpOut());
        }
        else
            car.RemoveAutoGear(this);
    }

    /// <summary>
    /// Creates an extra point of interest under the camera's current one and runs for the longer of
    /// the rightOffset and timeScale curves. During that time it slides the point sideways by
    /// rightOffset and applies timeScale as slow motion. Values at or below 0.05 are skipped, which
    /// leaves the last applied value in place. The previous point of interest and normal time are
    /// restored at the end.
    /// </summary>
    IEnumerator MovePoi(FixedCamera camera)
    {
        var additionalPOi = new GameObject("_Poi_offset");
        var poi = additionalPOi.transform;
        var prevPoi = camera.SwitchPoi(poi);
        poi.parent = prevPoi;
        poi.localPosition = Vector3.zero;
        poi.localRotation = Quaternion.identity;

        var duration = Math.Max(rightOffset.Duration(), timeScale.Duration());
        var timer = 0.0f;
        while (timer < duration)
        {
            yield return null;
            timer += Time.deltaTime;
            Vector3 offset = Vector3.zero;
            offset.x = rightOffset.Evaluate(timer);
            poi.localPosition = offset;
            float ts = timeScale.Evaluate(timer);
            if (ts > 0.05f)
                SloMoManager.Set(this, ts);
        }
        SloMoManager.Reset(this);
        camera.SwitchPoi(prevPoi);
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        if (raceCtrl)
        {
            stats.OnStageStart(playerCar);
        }
    }

    public override void Finished(bool success = true, float deltaTime = 0)
    {
        base.Finished(success, deltaTime);
        if (raceCtrl)
        {
            stats.OnStageComplete(playerCar, success, deltaTime);
        }
    }

    IEnumerator JumpOut()
    {
        yield return new WaitForSeconds(0.1f);
        
        if (cameraController != null)
        {
            cameraController.SetHO(new FixedCamera.AnimValue(heightOffset, false));
            cameraController.SetAO(new FixedCamera.AnimValue(angleOffset, false));
            cameraController.SetDO(new FixedCamera.AnimValue(distanceOffset, false));
            cameraController.instantRotationSpeed = 0;
            cameraController.StartCoroutine(MovePoi(cameraController));
        }

        var container = this.ResolveType<TrafficTarget>(containerName);
        
        var jumpOut = container.GetComponent<BezierMovement>();
        var traffic = container.gameObject.GetComponent<TrafficAgent>();
        // The car leaves with the container's velocity and ends at speedAfterJump of it; with 0.8,
        // a container moving at 20 m/s hands over 16 m/s.
        StartCoroutine(jumpOut.PerformMovement(car, traffic.velocity, traffic.velocity * speedAfterJump, traffic.theWay, OnJumpOut));
    }

    void OnJumpOut()
    {
        car.GetComponent<Collider>().enabled = true;
        StartCoroutine(ActivateSteering());
    }
    
    IEnumerator ActivateSteering() 
    {
        if (carRadioChannelFx)
        {
            var fx = UnityEngine.Object.Instantiate(carRadioChannelFx);
            fx.source = playerCar.gameObject;
            fx.destination = car.gameObject;
            fx.gameObject.SetActive(true);
        }
        // Waits until at least three wheels are touching, which counts as landed.
        while (car.wheelsWithCollision < 3)
            yield return null;

        car.SetAutoGear(this, car != null, true);
        
        var stage = StagesManager.CurrentStages()[0];

        foreach (var ctrl in delayedControllers)
        {
            car.AddController(ctrl, stage);
        }
        car.AddController(steering, stage);
        // Direction checks stay off until the respawn below places the car facing along the track.
        if (steering)
            steering.checkDirection = false;
        
        yield return new WaitForSeconds(startDelay);
        
        float dist;
        Vector3 position;
        Vector3 tangent;
        // Projects the player onto desiredTrack and puts the car spawnDistance behind that point
        // along the tangent, moving at spawnSpeedCoef times the player's velocity. With 10 and
        // 1.3, a player at 30 m/s gets the car 10 units behind at 39 m/s.
        desiredTrack.GetPositionOnSpline(playerCar.transform.position, out dist, out position, out tangent);
        car.transform.position = position - tangent*spawnDistance;
        car.transform.forward = tangent;
        car.rigidbody.velocity = playerCar.rigidbody.velocity*spawnSpeedCoef;
        steering.ResetTrackPosition();
        car.AddController(aligner, stage);
        if (steering != null)
            steering.checkDirection = true;
    }

    /// <summary>
    /// Success is always reported; the stage ends when the aligner has switched to ALIGN.
    /// </summary>
    public override bool CheckFinished(TrackControl track, out bool succedded)
    {
        succedded = true;
        return aligner.mode == PursuitAligner.Mode.ALIGN;
    }
}
