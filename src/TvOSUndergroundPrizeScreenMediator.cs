/*
 * Controller focus for the prize box screen. Input stays disabled from init until the screen calls
 * SelectCentralBox. That method focuses the box nearest the average position of all boxes, or the
 * Next button when _prizeCardCount is not positive, and then re-enables input.
 */
using UnityEngine;

public class TvOSUndergroundPrizeScreenMediator : TvOSScreenMediator
{
	protected override void OnInited()
	{
		((UndergroundPrizeScreen)screen).selectCentralBox = SelectCentralBox;
		inputController.enabled = false;
	}

	protected void SelectCentralBox()
	{
		var boxes = ((UndergroundPrizeScreen)screen).boxes;
		TvOSControl.Instance.SetActive(true);
		// minpos starts very far away, so the first box checked always beats it.
		Vector3 minpos = Vector3.one * 100000f;
		var center = Vector3.zero;
		foreach (var box in boxes)
		{
			center += box.transform.position;
		}
		center /= boxes.Count;
		// For boxes at x = 0, 2 and 4, the center is x = 2, and the middle box is chosen.
		UndegroundPrizeBox minbox = boxes[0];
		foreach (var box in boxes)
		{
			if (Vector3.Distance(box.transform.position, center) < Vector3.Distance(center, minpos))
			{
				minbox = box;
				minpos = box.transform.position;
			}
		}

		if (((UndergroundPrizeScreen)screen)._prizeCardCount > 0)
		{
			inputController.Select(minbox.gameObject, false);
		}
		else
		{
			inputController.Select(((UndergroundPrizeScreen)screen).nextButton, false);
		}
		inputController.enabled = true;
	}
}
