/*
 * Moves controller focus on the map screen. After a map change, a pin click or a re-enable, focus
 * goes to the active action buttons. Clicking a different pin focuses that pin's navigation node
 * and keeps re-selecting it for up to two seconds, unless focus moves elsewhere. Clicking the
 * already chosen pin again jumps to the action buttons instead.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class TvOSMapScreenMediator : TvOSScreenMediator
{
	private MapPin _selectedPin;

	private MapScreen mapScreen { get { return screen as MapScreen; } }

	protected override void OnInited()
	{
		foreach (var map in mapScreen.mapSelector.maps)
		{
			// Every map's pin clicks come here; a map change triggers the button selection.
			map.OnMapPinClick += OnMapPinClick;
		}
		mapScreen.mapSelector.OnMapChaged += OnSelectPin;
		inputController.ResetController();
		OnSelectPin();
	}

	private void OnMapPinClick()
	{
		// Cancels an earlier pin-holding loop and any pending button selection, so the two do not
		// fight over focus.
		StopAllCoroutines();
		StartCoroutine(OnMapPinClick_impl());
	}

	private IEnumerator OnMapPinClick_impl()
	{
		// Waits one frame so currentPin reflects the click.
		yield return null;
		var isSamePin = _selectedPin == mapScreen.mapSelector.currentMap.currentPin;
		_selectedPin = mapScreen.mapSelector.currentMap.currentPin;

		if (isSamePin)
		{
			OnSelectPin();
		}
		else
		{
			var pinNavigation = _selectedPin.GetComponentInChildren<TvOSNavigation>(true);
			inputController.Select(pinNavigation, false);
			var t = 2.0f;
			while (t > 0)
			{
				yield return null;
				t -= Time.unscaledDeltaTime;
				// Gives up holding the pin once something else has taken focus.
				if (inputController.selected != pinNavigation)
				{
					yield break;
				}
				inputController.Select(pinNavigation, false);
			}
		}
	}

	protected override void OnEnable_Impl()
	{
		if (_selectedPin != null)
		{
			SelectActiveButton();
		}
	}

	void OnSelectPin()
	{
		StartCoroutine(WaitAndSelectButton());
	}

	private IEnumerator WaitAndSelectButton()
	{
		yield return null;
		// Selects after one frame plus 0.3 s, then records the current pin so the next click on it
		// counts as a repeat.
		yield return new WaitForSeconds(0.3f);
		SelectActiveButton();
		_selectedPin = mapScreen.mapSelector.currentMap.currentPin;
	}

	private void SelectActiveButton()
	{
		// Select is called for every active button in this order, so when several are active the
		// later ones in the list are selected last.
		SelectIfActiveButton(mapScreen.garageButton);
		SelectIfActiveButton(mapScreen.getPrizeButton);
		SelectIfActiveButton(mapScreen.raceButton);
		SelectIfActiveButton(mapScreen.shopButton);
		SelectIfActiveButton(mapScreen.upgradeShopButton);
		SelectIfActiveButton(mapScreen.tournamentBar.raceBuyButton);
	}

	private bool SelectIfActiveButton(UIButton btn)
	{
		var isActive = btn.isEnabled && btn.gameObject.activeSelf && btn.gameObject.activeInHierarchy;
		if (isActive) {
			inputController.Select(btn, true);
		}
		return isActive;
	}
}
