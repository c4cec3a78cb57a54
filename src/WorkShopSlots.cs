/*
 * Shows the upgrade workshop as three slots. The left slot holds the card being upgraded, the
 * middle slot shows the top of the stack of added cards, and the right slot previews the next
 * grade. Cards arrive from WorkShopPartSelector through a click or a drag dropped inside
 * slotCollider. SetupUpgrade pushes them onto stackCards, raises onUpgradeListChanged and redraws.
 * The selector's Repaint reads ExistInStackCount, so both components share this stack as the
 * record of which cards are in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkShopSlots : MonoBehaviour
{
	[SerializeField]
	private Collider slotCollider;

	[SerializeField]
	private GameObject decorMiddleGO;

	[SerializeField]
	private WorkShopPartSelector partSelector;

	[SerializeField]
	private UpgradePartPaintData paintData;

	[Header("Slots")]
	[SerializeField]
	private UpgradeSlot leftSlot;

	[SerializeField]
	private UpgradeSlot middleSlot;

	[SerializeField]
	private UpgradeSlot rightSlot;

	[SerializeField]
	[Header("Sounds")]
	private List<AudioClip> putSounds = new List<AudioClip>();

	public InfoCarData.CarClass carClass { get; set; }

	/// <summary>
	/// The upgrading card itself is also pushed here, so the stack holds one card more than the
	/// middle slot implies.
	/// </summary>
	public Stack<NetworkModel.UpgradeCard> stackCards = new Stack<NetworkModel.UpgradeCard>();

	public NetworkModel.WorkshopInfo workShopElement { get; set; }

	/// <summary>
	/// The left slot while no upgrading card is set, otherwise the middle slot.
	/// </summary>
	public UpgradeSlot freeSlot
	{
		get
		{
			UpgradeSlot result = leftSlot;
			if (isSetLeftSlot)
			{
				result = middleSlot;
			}
			return result;
		}
	}

	public bool isSetLeftSlot
	{
		get
		{
			return workShopElement != null && workShopElement.UpgradingElement != null;
		}
	}

	public bool fixedForTimer { get; set; }

	public int ExistInStackCount(UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
	{
		int num = 0;
		foreach (NetworkModel.UpgradeCard stackCard in stackCards)
		{
			// Compares the stored integer codes against the enum values cast to int.
			if (stackCard.Category == (int)category && stackCard.Grade == (int)grade)
			{
				num++;
			}
		}
		return num;
	}

	public event Action onUpgradeListChanged;

	private void Awake()
	{
		partSelector.onClick += PartSelector_onClick;
		partSelector.onDragStart += DragStart;
		partSelector.onDragEnd += DragEnd;
		leftSlot.delete.onClick.Add(new EventDelegate(delegate
		{
			ReleaseUpgrade(leftSlot);
		}));
		middleSlot.delete.onClick.Add(new EventDelegate(delegate
		{
			ReleaseUpgrade(middleSlot);
		}));
		rightSlot.delete.onClick.Add(new EventDelegate(delegate
		{
			ReleaseUpgrade(leftSlot);
		}));
	}

	private void PartSelector_onClick(UpgradePart part)
	{
		AudioTools.PlayRandomSound(putSounds);
		HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.UpgradePut);
		SetupUpgrade(part.category, part.grade);
	}

	private void OnEnable()
	{
		Repaint();
	}

	private void DragStart()
	{
		if (partSelector.Enable)
		{
			UpgradePart dragPart = partSelector.dragPart;
			// Highlights the free slot when no card is being dragged, when the left slot is
			// already set, or when the dragged grade can be upgraded.
			if (!dragPart || isSetLeftSlot || UpgradeData2.isUpgradable(dragPart.grade))
			{
				ShowFreeSlots(true);
			}
		}
	}

	private void DragEnd()
	{
		if (partSelector.Enable)
		{
			UpgradePart dragPart = partSelector.dragPart;
			if ((bool)dragPart)
			{
				ShowFreeSlots(false);
				Vector3 position = dragPart.transform.position;
				// The drop only counts if the dragged copy's world position lies inside the slot
				// collider's bounds.
				if (slotCollider.bounds.Contains(position))
				{
					AudioTools.PlayRandomSound(putSounds);
					HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.UpgradePut);
					SetupUpgrade(dragPart.category, dragPart.grade);
				}
			}
		}
	}

	public void CheckLeftSlotForUpgradable(UpgradePart part)
	{
		// Only while the left slot is empty, its animator blocks grades that cannot be upgraded.
		if (!isSetLeftSlot)
		{
			bool state = UpgradeData2.isUpgradable(part.grade);
			leftSlot.animator.SetBool("block", !state);
		}
	}

	private void ReleaseUpgrade(UpgradeSlot slot)
	{
		// Releasing the left slot clears the whole upgrade and stack. Any other slot pops one
		// card, which is a no-op on an empty stack. Both sides then redraw so released cards
		// reappear in the selector.
		if (slot == leftSlot)
		{
			workShopElement = null;
			stackCards.Clear();
		}
		else
		{
			if (stackCards.Count == 0)
			{
				return;
			}
			stackCards.Pop();
			DeactivateSlot(middleSlot);
		}
		Repaint();
		partSelector.ResetSlotsPosition();
		partSelector.Repaint();
		if (this.onUpgradeListChanged != null)
		{
			this.onUpgradeListChanged();
		}
	}

	public void ShowFreeSlots(bool visibility)
	{
		freeSlot.animator.gameObject.SetActive(true);
		freeSlot.animator.SetBool("showFree", visibility);
	}

	private void SetupUpgrade(UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
	{
		NetworkModel.UpgradeCard upgradeCard = new NetworkModel.UpgradeCard((int)category, (int)grade);
		// With the left slot empty, only upgradable grades are accepted. The card becomes the
		// upgrading element, and the right slot previews the same category one grade higher.
		if (!isSetLeftSlot)
		{
			if (!UpgradeData2.isUpgradable(grade))
			{
				return;
			}
			if (workShopElement == null)
			{
				workShopElement = new NetworkModel.WorkshopInfo();
			}
			if (workShopElement.UpgradingElement == null)
			{
				workShopElement.UpgradingElement = upgradeCard;
			}
			ActivateSlot(new NetworkModel.UpgradeCard((int)category, (int)(grade + 1)), rightSlot);
		}
		stackCards.Push(upgradeCard);
		if (this.onUpgradeListChanged != null)
		{
			this.onUpgradeListChanged();
		}
		Repaint();
	}

	public void Repaint()
	{
		bool flag = workShopElement == null || workShopElement.UpgradingElement == null;
		if (flag)
		{
			DeactivateAllSlots();
		}
		else
		{
			NetworkModel.UpgradeCard upgradingElement = workShopElement.UpgradingElement;
			ActivateSlot(upgradingElement, leftSlot);
			leftSlot.animator.SetBool("fixed", false);
			leftSlot.animator.SetBool("install", false);
			leftSlot.animator.SetBool("showFree", false);
			// With fixedForTimer set, the middle slot stays hidden and the right slot shows the
			// next-grade result.
			if (fixedForTimer)
			{
				DeactivateSlot(middleSlot);
				ActivateSlot(new NetworkModel.UpgradeCard(workShopElement.UpgradingElement.Category, workShopElement.UpgradingElement.Grade + 1), rightSlot);
			}
			else if (stackCards.Count > 1)
			{
				NetworkModel.UpgradeCard upgradeCard = stackCards.Peek();
				ActivateSlot(upgradeCard, middleSlot);
			}
		}
		// With a joystick connected, the free slot highlight stays on after every redraw.
		if (InputWrapper.isJoystickConnected)
		{
			ShowFreeSlots(true);
		}
	}

	public void ResetSlots()
	{
		// Clears state without repainting the selector, so callers refresh it themselves.
		workShopElement = null;
		DeactivateAllSlots();
		fixedForTimer = false;
		stackCards.Clear();
	}

	public void ShowMiddleSlot(bool state)
	{
		StartCoroutine(WaitAndShowMiddleSlot(state));
	}

	private IEnumerator WaitAndShowMiddleSlot(bool state)
	{
		// Waits one frame. The middle slot and decorMiddleGO are always shown opposite each other.
		yield return null;
		middleSlot.animator.gameObject.SetActive(state);
		decorMiddleGO.SetActive(!state);
	}

	private void ActivateSlot(NetworkModel.UpgradeCard upgradeCard, UpgradeSlot slot)
	{
		// The title shows the car class name and is hidden for premium grades.
		string text = InfoCarData.CarClassToClassName(carClass);
		UpgradePartPaintData.Style style = paintData.GetStyle((UpgradeData2.UpgradeCategory)upgradeCard.Category, (UpgradeData2.UpgradeGrade)upgradeCard.Grade);
		bool flag = UpgradeData2.IsPremiumGrade((UpgradeData2.UpgradeGrade)upgradeCard.Grade);
		slot.gradeIcon.spriteName = style.iconGrade;
		slot.bkg.color = style.color;
		slot.bkg.spriteName = style.bkg;
		if ((bool)slot.mainbkg)
		{
			slot.mainbkg.color = style.mainColor;
		}
		slot.icon.spriteName = style.icon;
		slot.title.text = text;
		slot.title.gameObject.SetActive(!flag);
		slot.SetActive(true);
		slot.animator.SetBool("fixed", true);
		slot.animator.SetBool("fixed", false);
		slot.animator.SetBool("install", true);
	}

	private void DeactivateAllSlots()
	{
		DeactivateSlot(leftSlot);
		DeactivateSlot(middleSlot);
		DeactivateSlot(rightSlot);
	}

	private void DeactivateSlot(UpgradeSlot slot)
	{
		if (!(slot == null))
		{
			slot.animator.SetBool("fixed", false);
			slot.animator.SetBool("install", false);
			slot.animator.SetBool("showFree", false);
			slot.SetActive(false);
		}
	}

	private void OnValidate()
	{
		partSelector.MustBeNotNull(string.Empty);
		paintData.MustBeNotNull(string.Empty);
		slotCollider.MustBeNotNull(string.Empty);
		decorMiddleGO.MustBeNotNull(string.Empty);
	}
}
