/*
 * Holds a car name string on a component whose Start does nothing.
 */
using UnityEngine;

public class CarUI : MonoBehaviour {
  public string carName = string.Empty;
  void Start () {
  }
}
