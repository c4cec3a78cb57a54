/*
 * Moves focus in the workshop as it changes state. The Up, SetTimer and CompleteTimer states each
 * cancel pending selections and focus their own button. An upgrade list change focuses the
 * selected part after 0.3 s if that part is active. A complete click cancels pending work and
 * focuses the first active control.
 */
using UnityEngine;
using System.Collections;

public class TvOSWorkshopMediator : TvOSScreenMediator
{
	private WorkshopScreen workshopScreen { get { return screen as WorkshopScreen; } }
	private CarInfoDesk carInfoDesk { get { return CarInfoDesk.Instance; } }

	protected override void OnInited()
	{
		base.OnInited();
		workshopScreen.onStateChanged += onStateChanged;
		workshopScreen.workShopSlots.onUpgradeListChanged += WorkShopSlots_onUpgradeListChanged;
		workshopScreen.OnCompleteClick += OnCompleteClick;
	}

	private void OnCompleteClick()
	{
		StopAllCoroutines();
		inputController.SetFirstActiveControl();
	}

	void WorkShopSlots_onUpgradeListChanged()
	{
		StartCoroutine(WaitAndPartSelect());
	}

	IEnumerator WaitAndPartSelect()
	{
		yield return new WaitForSeconds(0.3f);
		// The toggle selector's selected index is used directly as an index into partList.
		int index = workshopScreen.partSelector.toggleSelector.selected;
		UpgradePart part = workshopScreen.partSelector.partList[index];
		if (part.isActiveAndEnabled)
		{
			inputController.Select(part.gameObject);
		}
	}

	void onStateChanged(WorkshopScreen.State state)
	{
		switch (state)
		{
		case WorkshopScreen.State.Up:
			// Stopping coroutines keeps a pending part selection from overriding this focus. Other
			// states leave focus unchanged.
			StopAllCoroutines();
			inputController.Select(workshopScreen.menuUpButton);
			break;
		case WorkshopScreen.State.SetTimer:
			StopAllCoroutines();
			inputController.Select(workshopScreen.timeGoldButton);
			break;
		case WorkshopScreen.State.CompleteTimer:
			StopAllCoroutines();
			inputController.Select(workshopScreen.completeBtn);
			break;
		}
	}
}
