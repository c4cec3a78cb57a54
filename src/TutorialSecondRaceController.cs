/*
 * Tutorial car controller that guides the player with HUD hints. On its first activation it
 * resolves the player's PlayerAdviserHud and GoRight tip by car id and starts two coroutines. One
 * keeps the HUD slowdown hint on in the listed gears. The other, when rearangeAdviser is set,
 * shows the tip and slows time once when an obstacle gets close, until the player changes track.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dependency;

public class TutorialSecondRaceController : CarController
{
    public AnimationCurve slowdownRearange = new AnimationCurve();
    PlayerAdviserHud playerAdviserHud;

    public List<int> slowdownGears = new List<int>();

    public float rearangeDistance = 100;
    public bool rearangeAdviser = false;

    HudTip rearangeTip;

    bool inited = false;

    void InitCtrl()
    {
        // Guarded so that repeated activation does not start the coroutines twice.
        if (inited)
            return;
        inited = true;

        DependencyInjectionExt.ResolveObject(this, out playerAdviserHud, car.playerCarId.ToString());
        rearangeTip = HudTip.GetTip(HudTip.TipType.GoRight, car.playerCarId);

        StartCoroutine(CheckGear());
        if (rearangeAdviser)
            StartCoroutine(CheckRearange());
    }

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
            InitCtrl();
    }

    IEnumerator CheckRearange()
    {
        while (rearangeAdviser)
        {
            if (isActive)
            {
                yield return new WaitForSeconds(1.0f);

                // The track is recorded after a 1 s wait; a change from it ends the advice.
                int currentTrack = car.desiredTrack.trackId;

                // If the controller goes inactive, the outer loop waits and records the track
                // again after another second.
                while (isActive)
                {
                    Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool> maxSafe = Obstacles.Instance.GetSafeTime(car.obstacle, car.desiredTrack.trackId, 0f);
                    // Distance to the obstacle ahead is estimated as safe time times current
                    // speed; for example, 2 s at speed 30 gives 60.
                    float dist = maxSafe._1 * car.rigidbody.velocity.magnitude;

                    if (dist < rearangeDistance)
                    {
                        rearangeTip.isVisible = true;

                        float elapsed = 0;

                        while (car.desiredTrack.trackId == currentTrack)
                        {
                            // Unscaled time, unaffected by Time.timeScale, drives the curve while
                            // the player is slowed.
                            elapsed += Time.unscaledDeltaTime;
                            SloMoManager.Set(this, slowdownRearange.Evaluate(elapsed));

                            yield return null;
                        }

                        SloMoManager.Reset(this);
                        rearangeTip.isVisible = false;
                        // Ends the coroutine, so the advice is shown at most once.
                        yield break;
                    }

                    if (car.desiredTrack.trackId != currentTrack)
                        yield break;

                    yield return null;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

	IEnumerator CheckGear()
    {
        while (true)
        {
            if (isActive)
            {
                playerAdviserHud.useSlowdown = slowdownGears.Contains(car.carX.gear);
                playerAdviserHud.useHand = true;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
}
