/*
 * Shooting-stage controller. On activation it binds a traffic target, sight and ammo clip, listens
 * for the SHOOT event and runs a per-frame targeting loop that aims the sight at the current
 * target while SHOOT is enabled. Each shot spends one round and disables SHOOT for reloadTime, or
 * for fullReloadTime if the clip is empty, in which case the clip is then refilled. A shot hits
 * the sighted target when the sight zone index is 0 or 1. The stage succeeds once every target has
 * been hit.
 */
using UnityEngine;
using System.Collections;
using dependency;

public class ShootTrafficTarget : CarInputController
{
  public string trafficTarget;
  public int ammoCpacity = 8;
  public float reloadTime = 2f;
  public float fullReloadTime = 6f;
  public bool showBackSight = true;
  public CachedSpline desiredTrack;
  public AnimationCurve camDistanceReaction;

  TargetSight targetSight;
  AmmoClip ammoClip = null;
  FixedCamera camera;
  TrafficTarget targetCar;
  Race race;

  int shootCount = 0;
  
  bool allTargetsDestroyed = false;

  public override void SetActive(bool state)
  {
    base.SetActive(state);
    if (state)
    {
      race = Race.Instance;

      // The traffic target is resolved as optional, while sight and clip are required; none of
      // them is null-checked below.
      this.ResolveObject<TrafficTarget>(out targetCar, trafficTarget, true);
      this.ResolveObject<TargetSight>(out targetSight, string.Empty, false);
      this.ResolveObject<AmmoClip>(out ammoClip, string.Empty, false);

      camera = FixedCamera.holder.Resolve("player");

      targetCar.iconsVisible = true;
      targetSight.showBacksight = showBackSight;

      proxy.Add(EventIds.SHOOT, OnPressShoot);
      StartCoroutine(Targeting());

      if (desiredTrack)
      {
        var ctrl = TrackControl.Instance;
        car.SetTrackId(ctrl.FindTrack(desiredTrack));
      }
    }
    else
    {
      targetCar.iconsVisible = false;
      proxy.Remove(EventIds.SHOOT, OnPressShoot);
      StopAllCoroutines();
    }

    if (ammoClip)
    {
      ammoClip.gameObject.SetActive(state);
    }

    if (targetSight)
    {
      targetSight.gameObject.SetActive(state);
    }
  }

  public override bool CheckFinished(TrackControl track, out bool succedded)
  {
    var base_result = base.CheckFinished(track, out succedded);
    succedded = allTargetsDestroyed;
    // Finished if the base says so or all targets are down; succedded reflects only target
    // destruction.
    return base_result || succedded;
  }

  IEnumerator Targeting()
  {
    while(targetCar != null && !targetCar.allTargetsDestroyed)
    {
      var currentTarget = targetCar.GetCurrentTarget();
      // The sight gets no target while SHOOT is disabled, for example during a reload.
      targetSight.target = race.enabledControls.Contains(Race.Controls.SHOOT) ? currentTarget : null;
      // Shows the next target's 1-based number: with 2 of 5 hit it reads 3/5.
      targetSight.countLabel.text = string.Format("{0}/{1}", targetCar.hitedTargets.Count + 1, targetCar.targets.Count);
      yield return new WaitForEndOfFrame();
    }

    // Reached once every target is hit, which makes CheckFinished report success.
    allTargetsDestroyed = true;
    targetCar.AllTargetsDestroyed();
  }

  IEnumerator Reloading()
  {
    race.enabledControls.Remove(Race.Controls.SHOOT);
    ammoClip.SetBtnBkg(true);

    // A clip that still holds rounds waits reloadTime; an empty one waits fullReloadTime and is
    // refilled afterwards.
    yield return new WaitForSeconds(!ammoClip.isEmpty? reloadTime : fullReloadTime);

    ammoClip.SetBtnBkg(false);
    if (ammoClip.isEmpty)
    {
      ammoClip.Reload();
    }

    race.enabledControls.Add(Race.Controls.SHOOT);
  }

  void DoShot()
  {
    // Only a successful UsePatron leads to the reload, sight feedback, hit test and camera kick.
    if (ammoClip.UsePatron())
    {
      shootCount++;
      StartCoroutine(Reloading());
      targetSight.OnShot();
      if (targetSight.GetCurrentZoneIdx() <= 1)
      {
        targetCar.HitTarget(targetSight.target);
      }

      if (camera != null)
      {
        camera.SetDO(new FixedCamera.AnimValue(camDistanceReaction));
      }
    }
  }

  void OnPressShoot(EventIds id, bool isDown, float pressure)
  {
    if (isDown)
    {
      DoShot();
    }
  }
}
