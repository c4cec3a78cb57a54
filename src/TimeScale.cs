/*
 * Drives slow motion from a curve over unscaled elapsed time and raises Elapsed once the curve's
 * last key has passed.
 */
using UnityEngine;
using System;

public class TimeScale : MonoBehaviour {
  public AnimationCurve timeScale = new AnimationCurve();
  public EventHandler Elapsed;

  float elapsed;

  void Start () {
    elapsed = 0f;
    SloMoManager.Set(this, timeScale.Evaluate(elapsed), false);
  }

  void OnDisable () {
    SloMoManager.Reset(this, false);
  }

  void Update () {
    // Skipped while time is stopped, which also avoids dividing by a zero time scale below.
    if (Time.timeScale <= Mathf.Epsilon) {
      return;
    }
    // Fires on every frame after the last key time, not just once.
    if (elapsed > timeScale.keys[timeScale.length - 1].time && Elapsed != null) {
      Elapsed(this, null);
    }
    // Dividing by timeScale gives real time, so the curve plays at the same speed whatever slow
    // motion it sets.
    elapsed += Time.deltaTime / Time.timeScale;
    SloMoManager.Set(this, timeScale.Evaluate(elapsed), false);
  }
}
