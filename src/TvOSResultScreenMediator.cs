/*
 * Manages controller input on the race result screen. On each stack change it enables the result
 * buttons only while this screen is on top. If the screen is not yet activated, it also resets and
 * disables input until the activation event. Activation re-enables input after 0.3 s and picks a
 * default focus: a restart button when raceResult is false, or the first active control otherwise.
 * A click on the buy button moves focus to Next one frame later.
 */
using System.Collections;
using UnityEngine;

public class TvOSResultScreenMediator : TvOSScreenMediator
{
	private ResultScreen resultScreen { get { return screen as ResultScreen; } }
	private TvOSControl border { get { return TvOSControl.Instance; } }

	protected override void onScreenChanged_Impl ()
	{
		base.onScreenChanged_Impl ();
		StartCoroutine (SetResultScreenInput ());
	}

	private IEnumerator SetResultScreenInput()
	{
		var isResultScreen = ScreenController.instance.IsTop<ResultScreen>();
		resultScreen.EnableButtons(isResultScreen);
		if (!isResultScreen)
		{
			yield break;
		}

		// Input stays off until ResultScreen_OnActivated turns it back on in WaitAndSelect.
		if (!resultScreen.activated)
		{
			inputController.ResetController();
			inputController.enableInput = false;
			inputController.enabled = false;
		}
		yield return null;
	}

	protected override void OnInited()
	{
		base.OnInited();
		// buyButton can be absent, so it is null-checked before its click handler is added.
		if (resultScreen.buyButton != null)
		{
			resultScreen.buyButton.onClick.Add(new EventDelegate (SelectNextButton));
		}
		resultScreen.OnActivated += ResultScreen_OnActivated;
	}

	private void SelectNextButton()
	{
		StartCoroutine (SelectNextButtonCoroutine ());
	}

	private IEnumerator SelectNextButtonCoroutine()
	{
		// Waits a frame so the stack reflects the effects of the click before checking it.
		yield return null;
		var isResultScreen = ScreenController.instance.IsTop<ResultScreen>();
		if (isResultScreen)
		{
			inputController.Select(resultScreen.buttonNext);
		}
	}

	private void ResultScreen_OnActivated()
	{
		StartCoroutine(WaitAndSelect());
	}

	private IEnumerator WaitAndSelect()
	{
		yield return new WaitForSeconds(0.3f);

		// Input is re-enabled on both paths; leaving early only skips the focus choice.
		var isResultScreen = ScreenController.instance.IsTop<ResultScreen>();
		if (!isResultScreen)
		{
			inputController.enableInput = true;
			inputController.enabled = true;
			yield break;
		}

		inputController.enabled = true;
		inputController.enableInput = true;

		// With raceResult false and a current tournament that lacks the Restart booster, each
		// visible restart variant is selected in turn, with the free underground restart last.
		if (!resultScreen.raceResult)
		{
			if (Tournament.current != null)
			{
				if (!Tournament.current.boosters.Contains(BoosterData.Type.Restart))
				{
					if (resultScreen.undegroundRestart.isActiveAndEnabled)
					{
						inputController.Select(resultScreen.undegroundRestart, false);
					}
					if (resultScreen.restartButton.isActiveAndEnabled)
					{
						inputController.Select(resultScreen.restartButton, false);
					}
					if (resultScreen.undegroundRestartFree.isActiveAndEnabled)
					{
						inputController.Select(resultScreen.undegroundRestartFree, false);
					}
				}
			}
		}

		if (!resultScreen.raceResult)
		{
			if (resultScreen.restartButton.isActiveAndEnabled || resultScreen.undegroundRestart.isActiveAndEnabled)
			{
				// Waits five physics steps, then checks again that the screen is still on top
				// before re-enabling input and selecting restart. The regular button is preferred
				// over the underground one.
				yield return new WaitForFixedUpdate();
				yield return new WaitForFixedUpdate();
				yield return new WaitForFixedUpdate();
				yield return new WaitForFixedUpdate();
				yield return new WaitForFixedUpdate();

				isResultScreen = ScreenController.instance.IsTop<ResultScreen>();
				if (!isResultScreen)
				{
					inputController.enableInput = true;
					inputController.enabled = true;
					yield break;
				}

				inputController.enabled = true;
				inputController.enableInput = true;
	            TvOSControl.Instance.SetActive(true);

				if (resultScreen.restartButton.isActiveAndEnabled)
				{
					inputController.Select(resultScreen.restartButton, false);
				}
				else
				{
					inputController.Select(resultScreen.undegroundRestart, false);
				}
				isResultScreen = ScreenController.instance.IsTop<ResultScreen>();
				if (!isResultScreen)
				{
					inputController.enableInput = true;
					inputController.enabled = true;
					yield break;
				}
				yield return new WaitForSeconds(1f);
			}

		}
		else
		{
			if (isResultScreen)
			{
				inputController.SetFirstActiveControl();
			}
			else if (resultScreen.buttonNext.isActiveAndEnabled)
			{
				inputController.Select(resultScreen.buttonNext);
			}
			else if (resultScreen.undegroundLeave.isActiveAndEnabled)
			{
				inputController.Select(resultScreen.undegroundLeave);
			}

		}
		// Ends every coroutine on this mediator, including this one.
		StopAllCoroutines();
	}
}
