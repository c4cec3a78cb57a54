/*
 * Execute runs at Start and from the inspector context menu, setting each non-null listed object
 * to the current joystick state or its inverse; this class does not re-run it when that state
 * changes later.
 */
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// Show or hide buttons when joystick connect/disconnect.
/// </summary>
public class JoystickButton : MonoBehaviour 
{
	[SerializeField]
	List<GameObject> whenJoystickActive;
	[SerializeField]
	List<GameObject> whenJoystickNotActive;

	void Start()
	{
		Execute();
	}

	[ContextMenu("Execute")]
	public void Execute()
	{
		if(whenJoystickActive != null)
		{
			foreach (var go in whenJoystickActive) 
			{
				if(go != null)
					go.SetActive(InputWrapper.isJoystickConnected);
			}
		}
		
		if(whenJoystickNotActive != null)
		{
			foreach (var go in whenJoystickNotActive) 
			{
				if(go != null)
					go.SetActive(!InputWrapper.isJoystickConnected);
			}
		}
	}

}
