/*
 * A base for camera controllers that holds the controlled transform and the car name. On enable it
 * applies its own post-processing params, either at once or through a blur transition. The
 * transition blurs out over half the duration, switches the params, then blurs back in.
 */
using System.Collections;
using UnityEngine;

public class FollowerBase : MonoBehaviour {
  public string carName = "player";
  public Transform controlled;
  public PostProcessorParams folowerPPParams = null;
  public float ppParamsSwitchDuration = 0f;

  protected bool insideSwitch = false;
  protected CarDragRace car;

  public virtual bool IsReady () {
    return true;
  }

  void OnEnable () {
    if (folowerPPParams != null) {
      if (ppParamsSwitchDuration <= Mathf.Epsilon) {
        folowerPPParams.Activate(false, 0f, false, 0);
      } else {
        StartCoroutine(PostParamsSwitch(ppParamsSwitchDuration, folowerPPParams));
      }
    }
  }

  /// <summary>
  /// A new transition clears insideSwitch and waits two frames so a transition already running can
  /// see the flag and exit. In the first half, arg goes from -1 to 0, so arg² falls from 1 to 0.
  /// Min keeps the blur from rising above its starting value. In the second half, arg² rises from 0
  /// back to 1.
  /// </summary>
  protected IEnumerator PostParamsSwitch (float duration, PostProcessorParams ppParams) {
    if (insideSwitch) {
      insideSwitch = false;
      yield return null;
      yield return null;
    }
    var switchDuration = duration / 2f;
    var timer = 0f;
    var pp = PostProcessor.instance;
    insideSwitch = true;
    var factorBefore = pp.BlurFactor;
    while (timer < switchDuration && insideSwitch) {
      var arg = timer / switchDuration - 1f;
      pp.BlurFactor = Mathf.Min(factorBefore, arg * arg);
      timer += Time.deltaTime;
      yield return null;
    }
    ppParams.Activate(false, 0f, false, 0);
    while (timer < switchDuration * 2f && insideSwitch) {
      var arg = timer / switchDuration - 1f;
      pp.BlurFactor = arg * arg;
      timer += Time.deltaTime;
      yield return null;
    }
    // If the transition was cancelled, BlurFactor is left for the newer transition to set.
    if (insideSwitch) {
      pp.BlurFactor = 1f;
    }
    insideSwitch = false;
  }

  /// <summary>
  /// Returns the Camera of the previously controlled transform and points the follower at the new
  /// camera.
  /// </summary>
  public virtual Camera SubstituteCamera (Camera cam) {
    var oldCam = controlled.GetComponent<Camera>();
    controlled = cam.transform;
    return oldCam;
  }
}
