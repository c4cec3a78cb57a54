/*
 * Keeps a UICenterOnChild from resting on the first or last offsetNumChild children. One frame
 * after enabling, and after each centering start, it re-centers onto the nearest allowed child.
 * With no centered object, or too few children, it centers on child offsetNumChild, clamped to the
 * last index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FixCenterOnChildWithOffset : MonoBehaviour
{
	public UICenterOnChild centerOnChild;
	public GameObject holdingChildren;
	public int offsetNumChild;

	void OnEnable()
	{
		centerOnChild.onStart += WaitAndFixCenter;
		WaitAndFixCenter();
	}

	void OnDisable()
	{
		centerOnChild.onStart -= WaitAndFixCenter;
	}

	void WaitAndFixCenter()
	{
		// Stops any pending fix so only the newest one runs.
		StopAllCoroutines();
		StartCoroutine(FixCenter());
	}

	IEnumerator FixCenter()
	{
		// Waits one frame so centeredObject reflects the latest centering.
		yield return null;

		var centerObj = centerOnChild.centeredObject;

		var children = new List<Transform>();
		for (int i = 0; i < holdingChildren.transform.childCount; ++i)
		{
			children.Add(holdingChildren.transform.GetChild(i));
		}

		if (children.Count == 0)
			yield break;

		if (centerObj == null || children.Count <= offsetNumChild)
		{
			// E.g. 3 children with offset 5 centers on index 2, the last child.
			int idx2 = Mathf.Min(children.Count - 1, offsetNumChild);
			centerOnChild.CenterOn(children[idx2]);
		}
		else {
			// A centered object that is not among the children gives -1, which is below min for
			// any non-negative offset, so it moves to min.
			int idx = children.FindIndex(a => a == centerObj.transform);

			int min = offsetNumChild;
			// Upper bound is the last index minus offsetNumChild, never below min; e.g. 10
			// children, offset 2 gives range 2 to 7.
			int max = Mathf.Max(min, children.Count - 1 - offsetNumChild);

			// Indices already within min to max are left alone.
			if (idx < min)
			{
				centerOnChild.CenterOn(children[min]);
			}
			else if (idx > max)
			{
				centerOnChild.CenterOn(children[max]);
			}
		}
	}
}
