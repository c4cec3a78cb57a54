/*
 * Records pressed state from press events and reports enabled only when the object has an enabled
 * collider.
 */
using UnityEngine;

public class ButtonState : MonoBehaviour
{
	public bool pressed { get; private set; }

	public bool enabled { get { return GetComponent<Collider>() && GetComponent<Collider>().enabled; } }

	void OnPress(bool val) { pressed = val; }
}
