/*
 * Runs the assigned action, if any, when this component is destroyed.
 */
using UnityEngine;

public class OnLateDestroy : MonoBehaviour
{
	public OnDestroyAction action;

	public delegate void OnDestroyAction();

	void OnDestroy()
	{
		if ( action != null )
		{
			action();
		}
	}
}
