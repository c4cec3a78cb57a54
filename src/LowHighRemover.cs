/*
 * Component that sets the active state of its GameObject and of every descendant whose name
 * contains a given substring.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class LowHighRemover : MonoBehaviour
{
	void Start()
	{
		if (!Application.isPlaying)
		{
			return;
		}
	}
	
	public void setAllObjectsWithSuffix(string suffix, bool enabled)
	{
		_setAllObjectsWithSuffix(gameObject, suffix, enabled);
	}
	
	/// <summary>
	/// Depth-first, the node before its children. Inactive children are still visited, since
	/// transform enumeration includes them. Matching is by substring, so "_low" also hits
	/// "rock_lowpoly", and an empty suffix matches every object.
	/// </summary>
	private static void _setAllObjectsWithSuffix(GameObject parent, string suffix, bool enabled)
	{
		if (parent.name.Contains(suffix))
			parent.SetActive(enabled);

		foreach (Transform child in parent.transform)
			_setAllObjectsWithSuffix(child.gameObject, suffix, enabled);
	}
}
