/*
 * Resets the controller at init and, one second later, focuses the first active control.
 */
using System.Collections;
using UnityEngine;

public class TvOSNewFameLevelMediator : TvOSScreenMediator
{
	protected override void OnInited()
	{
		base.OnInited();
		inputController.ResetController();
		StartCoroutine(WaitAndSelect());
	}

	private IEnumerator WaitAndSelect()
	{
		yield return new WaitForSeconds(1.0f);
		inputController.SetFirstActiveControl();
	}
}
