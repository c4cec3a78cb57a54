/*
 * Anchors this widget onto the current map pin's locator once the map has selected a pin of the
 * configured game mode, polling every 0.1 seconds for both the mode and the locator.
 */
using System.Collections;
using UnityEngine;

public class TipLocator : MonoBehaviour
{
	public MapPin.GameMode gameMode;

	private IEnumerator Start()
	{
		WaitForSeconds waitForSec01 = new WaitForSeconds(0.1f);
		MapLevelSelector selector = ScreenController.instance.GetScreen<MapScreen>().mapSelector.currentMap;
		while (selector.currentPin.gameMode != gameMode)
		{
			yield return waitForSec01;
		}
		MapPin pin = selector.currentPin;
		Transform locator = pin.locator;
		while (locator == null)
		{
			yield return waitForSec01;
			locator = pin.locator;
		}
		UIWidget self = GetComponent<UIWidget>();
		self.SetAnchor(locator);
		self.leftAnchor.SetHorizontal(locator, 0f);
		self.leftAnchor.SetVertical(locator, 0f);
		self.bottomAnchor.SetHorizontal(locator, 0f);
		self.bottomAnchor.SetVertical(locator, 0f);
		// Left and bottom sit on the locator; right and top are offset by half the pin icon's
		// width, so a 60-wide icon gives a 30 offset.
		float displacement = pin.transform.GetFirstChildByName("icon").GetComponent<UIWidget>().width / 2f;
		self.rightAnchor.SetHorizontal(locator, displacement);
		self.rightAnchor.SetVertical(locator, displacement);
		self.topAnchor.SetHorizontal(locator, displacement);
		self.topAnchor.SetVertical(locator, displacement);
		yield break;
	}
}
