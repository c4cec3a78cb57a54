/*
 * Shows a steering wheel tilted by a steering value and hides it again after time seconds without
 * new input.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour {
  public Transform geom;
  public float baseValue = 270;
  public float rotationAngleFrom = 20;
  public float rotationAngleTo = 45;

  public float time = 2;
  private float timer;

  // Use this for initialization
  void Start () {
    if (geom == null) {
      geom = gameObject.GetComponent<Transform>();
    }
  }

  public void OnRotate (float value) {
    // |value| picks an angle between rotationAngleFrom and rotationAngleTo, and the sign picks the
    // direction. For example, -0.5 gives 32.5, so x = 302.5.
    float angle = Mathf.Lerp(rotationAngleFrom, rotationAngleTo, Mathf.Abs(value));
    var rot = geom.localEulerAngles;
    rot.x = baseValue + angle * (value < 0 ? 1 : -1);
    rot.y = -90;
    rot.z = 90;
    gameObject.SetActive(true);
    geom.localEulerAngles = rot;
    // Every call restarts the countdown, so the wheel stays visible while input keeps coming.
    timer = time;
  }
	
	// Update is called once per frame
  void Update () {
    if (timer > 0) {
      timer -= Time.deltaTime;
      if (timer < 0) {
        gameObject.SetActive(false);
      }
    }
  }
}
