/*
 * Counts delay down by frame time, and once it reaches zero sets every listed object to state,
 * then deactivates its own GameObject so the switch happens once.
 */
using System.Collections.Generic;

using UnityEngine;

public class GameObjectActivator : MonoBehaviour
{
	public List<GameObject> objects;
	public float delay;
	public bool state = true;

	private void Update()
	{
		delay -= Time.deltaTime;
		if (delay <= 0)
		{
			foreach (var obj in objects)
			{
				obj.SetActive(state);
			}
			gameObject.SetActive(false);
		}
	}
}
