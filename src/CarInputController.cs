/*
 * Drives a player's car from input events. While the car is active, gear events shift gears on
 * press, and left, right and swipe events move the car to a neighbouring track. Each finish check
 * stores the last two progress samples, so Finished can remove the part of the last fixed step
 * spent past the line. PredictFinish turns the remaining distance into a time delta. Every frame,
 * Update sets the redzone haptic from the RPM interpolator that activation takes from the car.
 */
using UnityEngine;
using System.Collections.Generic;
using CarX;

public class CarInputController : CarController
{
    public bool autoGearUp;
    public bool autoGearDown;
    public bool invertLeftRight;

    public AlternativeFinish finish;

    /// <summary>
    /// Progress from the previous and the latest CheckFinished calls, reset to zero at race start.
    /// </summary>
    private float _progressBefore;
    private float _progressAfter;

    private CarRpmInterpolator rpm;

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        if (registerStats)
        {
            stats.OnReaction(car);
        }

        _progressBefore = 0;
        _progressAfter = 0;

        car.carX.autoClutch = true;

        HapticIntegration.UpateStage(HapticIntegration.RacingStage.STAGE_RACE);
    }

    public override void SetActive(bool state)
    {
        // Returning on an unchanged state keeps handlers from being added twice.
        if (isActive == state) return;

        base.SetActive(state);

        if (state == true)
        {
            proxy.Add(EventIds.GEAR, OnGear);
            proxy.Add(EventIds.GEAR_DOWN, OnGearDown);

            proxy.Add(EventIds.LEFT, OnMove);
            proxy.Add(EventIds.RIGHT, OnMove);

			// A swipe uses the same handler, and the sign of its pressure picks the direction.
			proxy.Add(EventIds.SWIPE_REARRANGE, OnMove);

            rpm = car.rpmInterpolator;
            if(autoGearUp || autoGearDown)
                car.SetAutoGear(this, autoGearUp, autoGearDown);
        
        } 
        else
        {
            car.RemoveAutoGear(this);

            // Clears the redzone haptic when input control ends.
            HapticIntegration.SetEvent(HapticIntegration.GameEvent.Redzone, false, 0);

            if((bool)proxy)
            {
                proxy.Remove(EventIds.GEAR, OnGear);
                proxy.Remove(EventIds.GEAR_DOWN, OnGearDown);

                proxy.Remove(EventIds.LEFT, OnMove);
                proxy.Remove(EventIds.RIGHT, OnMove);

                proxy.Remove(EventIds.SWIPE_REARRANGE, OnMove);
            }
        }
    }

    private void OnGear(EventIds id, bool isDown, float pressure)
    {
        if (isDown == false) return;

        car.carX.GearUp();
    }

    private void OnGearDown(EventIds id, bool isDown, float pressure)
    {
        if (isDown == false) return;

        car.carX.GearDown();
    }

    public override bool CheckFinished(TrackControl track, out bool succedded)
    {
        float progress = track.GetProgress(car.obstacle);

        // Shifts the samples so that Finished can interpolate the moment the car crossed the line.
        _progressBefore = _progressAfter;
        _progressAfter = progress;

        // Defaults to success, and only the finish component can report otherwise.
        succedded = true;

        if (isFinished)
            return true;
        else if(finish != null)
        {
            return finish.Finished(car.obstacle.TrackId(), car.obstacle.Position(), out succedded);
        }
        else
            return progress >= 1.0f;
    }

    public override void Finished(bool success = true, float timeDelta = 0)
    {
        HapticIntegration.UpateStage(HapticIntegration.RacingStage.STAGE_FINISH);
        if (_progressAfter > 1.0f)
        {
            // This is the fraction of the last step's progress that lies past 1. For example,
            // before 0.98 and after 1.02 give 0.02 / 0.04 = 0.5, so half a fixed step is
            // subtracted from the time delta.
            float percent = (_progressAfter - 1.0f) / (_progressAfter - _progressBefore);
            timeDelta -=  Time.fixedDeltaTime * percent;
        }

        base.Finished(success, timeDelta);
    }

    public override void PredictFinish(TrackControl track, bool playerCrashed)
    {
        if (isFinished) return;
        
        float dist = 0;

        bool succeded = true;
        // The distance from the finish component is scaled by the current track's length. Without
        // a prediction from it, the track's own distance to finish is used.
        if(finish != null && finish.PredictFinish(car.obstacle.TrackId(), car.obstacle.Position(), out succeded, out dist))
        {
            dist *= track.Track(car.obstacle.TrackId()).Length;
        }
        else
            dist = track.DistanceToFinish(car.obstacle);

        // Remaining time is distance over current speed; a car with no speed cannot finish and
        // is reported as unsuccessful.
        float speed = car.carX.speedMPS;
        if (speed > 0)
            Finished(true, dist / speed);
        else
            Finished(false, 0);
    }



    internal virtual void OnMove(EventIds id, bool isPressed, float pressure)
    {
        if (isPressed == false || car.InJump) return;
        
        float amplification = 1.0f;

        // The swipe's magnitude becomes the amplification. For example, pressure -0.6 becomes LEFT
        // with amplification 0.6. Pressure within ±Epsilon is ignored.
        if (id == EventIds.SWIPE_REARRANGE)
        {
            amplification = Mathf.Abs(pressure);

            if (pressure > Mathf.Epsilon)
                id = EventIds.RIGHT;
            else if (pressure < -Mathf.Epsilon)
                id = EventIds.LEFT;
            else
                return;
        }

        // Here id is always LEFT or RIGHT, so this swaps them.
        if (invertLeftRight)
            id = (id == EventIds.LEFT) ? EventIds.RIGHT : EventIds.LEFT;

        TrackControl.Arrangement arrange = (id == EventIds.LEFT) ? TrackControl.Arrangement.left : TrackControl.Arrangement.right;

        // Only the first neighbour returned is used. If it is unavailable, the press does nothing.
        List<TrackControl.NeigbourTrack> list = track.AvailableTracks(car.desiredTrack.trackId, car, arrange, 1.0f, 0.5f, 1.0f);
        
        using(var enumerator = list.GetEnumerator())
        {
            if(enumerator.MoveNext())
            {
                var item = enumerator.Current;
                if(item.available)
                {
                    SetNewTrack(item.trackId, amplification);
                    car.AnimateMoving(arrange);
                }
            }
            else
            {
                // The retry uses looser arguments and runs only when the first query returns no
                // neighbours. This path plays no move animation.
                List<TrackControl.NeigbourTrack> second_run = track.AvailableTracks(car.desiredTrack.trackId, car, arrange, 1.0f, 0.2f, 0.4f);
                using (var en = second_run.GetEnumerator())
                {
                    if (en.MoveNext())
                    {
                        var item = en.Current;
                        if (item.available)
                        {
                            SetNewTrack(item.trackId, amplification);
                        }
                    }
                }
            }
        }
    }

    internal virtual void SetNewTrack(int newTrack, float amplification)
    {
        car.SetTrackId(newTrack);

        car.desiredTrack.amplificaion = amplification;
    }

    private void Update()
    {
        // The redzone is on at or above optimal RPM. The intensity is the share of the range from
        // optimal to max. For example, optimal 6000, max 8000 and rpm 7000 give 0.5.
        HapticIntegration.SetEvent(HapticIntegration.GameEvent.Redzone, (rpm.rpm >= rpm.optimal), (rpm.rpm - rpm.optimal) / (rpm.maxRpm - rpm.optimal));
    }
}
