using UnityEngine;

/// <summary>
/// Very simple script that sets the active state of the specified game object based on the state of the collider button.
/// If the collider button doesn't have a collider, this script will do nothing.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;
		
	/// <summary>
	/// NGUI sends OnClick to this object. When state is false, a click hides target instead of
	/// showing it.
	/// </summary>
	void OnClick ()
	{
		if (target != null)
		{
			NGUITools.SetActive(target, state);
		}
	}
}
