/*
 * Builds a pooled, scrollable list of the upgrade cards the player still has available for the
 * current car class, and lets them be picked by dragging (touch build) or by toggle and click (TV
 * build). Awake clones one template item into a fixed pool. Repaint fills a leading run of that
 * pool in grade-then-category order. Each count is the free card count minus the cards already
 * stacked in WorkShopSlots, minus one for a card being dragged. Dragging spawns a temporary copy
 * and raises onDragStart and onDragEnd, and clicks raise onClick, so the slots component can place
 * the card and call back into Repaint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkShopPartSelector : MonoBehaviour
{
	[SerializeField]
	private WorkShopSlots workShopSlots;

	[SerializeField]
	private UIWrapContent wrapContent;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UpgradePart firstPart;

	[SerializeField]
	public ToggleSelector toggleSelector;

	[SerializeField]
	private PlaySound2 playSound;

	/// <summary>
	/// Pool filled once in Awake. Repaint activates only the first entries it needs and hides the
	/// rest.
	/// </summary>
	public List<UpgradePart> partList { get; private set; }

	private bool _enable;

	public bool Enable
	{
		get
		{
			return _enable;
		}
		set
		{
			_enable = value;
			if (toggleSelector)
			{
				toggleSelector.enabled = _enable;
			}
			// Enable also registers or unregisters this object with the screen input system, not
			// just the toggle selector.
			ScreenController.ScreenInput.SetInput(base.gameObject, _enable);
		}
	}

	/// <summary>
	/// Temporary clone that exists only during a drag. While it is set, Repaint shows one fewer
	/// card of its category and grade.
	/// </summary>
	[NonSerialized]
	public UpgradePart dragPart;

	/// <summary>
	/// Scroll wheel factor saved in Awake so EnableScroll(true) can restore it after a drag has set
	/// it to zero.
	/// </summary>
	private float scrollAmount;

	public event Action onDragStart;

	public event Action onDragEnd;

	public event Action<UpgradePart> onClick;

	public Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> freeCards
	{
		get
		{
			// Builds a new dictionary on every read, so callers should read it once per use. Free
			// counts for this car class come first, then any non-zero premium count replaces that
			// grade's entry. For example, free Engine Rare 0 with premium Engine Rare 2 gives 2,
			// while a premium 0 leaves the free value.
			Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> dictionary = new Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>>();
			foreach (KeyValuePair<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> item in Settings.Instance.GetFreeUpgradeCardsByClass(workShopSlots.carClass.ToString()))
			{
				dictionary.Add(item.Key, item.Value);
			}
			Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> premiumCards = Settings.Instance.premiumCards;
			foreach (UpgradeData2.UpgradeCategory key in dictionary.Keys)
			{
				foreach (KeyValuePair<UpgradeData2.UpgradeGrade, int> item2 in premiumCards[key])
				{
					UpgradeData2.UpgradeGrade key2 = item2.Key;
					int value = item2.Value;
					if (value != 0)
					{
						if (!dictionary[key].ContainsKey(key2))
						{
							dictionary[key].Add(key2, 0);
						}
						dictionary[key][key2] = value;
					}
				}
			}
			return dictionary;
		}
	}

	private void Awake()
	{
		if (Settings.TvVersion)
		{
			wrapContent.enabled = false;
			toggleSelector.enabled = true;
		}
		else
		{
			wrapContent.enabled = true;
			toggleSelector.enabled = false;
		}
		scrollAmount = scrollView.scrollWheelFactor;
		// Repaint writes partList[shownCount] without a bounds check, so the number of category
		// and grade pairs with cards left must fit within this pool size.
		int poolSize = 49;
		partList = new List<UpgradePart>(poolSize);
		for (int i = 0; i < poolSize; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate(firstPart.gameObject);
			obj.name += i;
			obj.transform.parent = firstPart.transform.parent;
			obj.transform.localScale = firstPart.transform.localScale;
			partList.Add(obj.GetComponent<UpgradePart>());
		}
		// Clones are laid out while the template is still in place, because ResetSlotsPosition
		// offsets every clone from the template's local position.
		ResetSlotsPosition();
		firstPart.gameObject.SetActive(false);
		UpdatePosition();
		foreach (UpgradePart part in partList)
		{
			part.gameObject.SetActive(false);
		}
		// The TV build moves selection through the toggle selector, and each change centers on and
		// checks the selected card.
		if ((bool)toggleSelector)
		{
			toggleSelector.AddListener(OnToggleSelected);
		}
	}

	private void Start()
	{
		if (!Settings.TvVersion)
		{
			foreach (UpgradePart part in partList)
			{
				// On the touch build, AnimatorState is stripped from every pooled card.
				part.RemoveComponent<AnimatorState>();
			}
		}
	}

	public void ResetSlotsPosition()
	{
		for (int i = 0; i < partList.Count; i++)
		{
			UpgradePart upgradePart = partList[i];
			Vector3 localPosition = firstPart.transform.localPosition;
			// Spaces the cards 350 units apart along x. For example, pool index 2 sits at the
			// template x plus 700.
			localPosition.x += (float)i * 350f;
			upgradePart.transform.localPosition = localPosition;
		}
	}

	private void OnEnable()
	{
		// Re-laying out and repainting on enable picks up car class or stack changes made while
		// the object was hidden.
		ResetSlotsPosition();
		Repaint();
	}

	private void OnToggleSelected()
	{
		if ((bool)toggleSelector && (bool)toggleSelector.current)
		{
			toggleSelector.current.GetComponent<UICenterOnClick>().OnClick();
			workShopSlots.CheckLeftSlotForUpgradable(toggleSelector.current.GetComponent<UpgradePart>());
			UpdateColliders();
		}
	}

	public void ResetSelector()
	{
		StartCoroutine(WaitAndReset());
	}

	private IEnumerator WaitAndReset()
	{
		// Waits three frames before selecting the first toggle. Immediate centering is switched on
		// for just one frame, so the snap to the first card is not animated.
		yield return null;
		yield return null;
		yield return null;
		if ((bool)toggleSelector)
		{
			toggleSelector.selected = 0;
			UICenterOnChild.immediate = true;
			if ((bool)toggleSelector.current)
			{
				OnToggleSelected();
			}
			yield return null;
			UICenterOnChild.immediate = false;
		}
	}

	public void Repaint()
	{
		InfoCarData.CarClass carClass = workShopSlots.carClass;
		int shownCount = 0;
		// Cached because the freeCards getter rebuilds its dictionary on each access.
		Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> freeCards = this.freeCards;
		for (UpgradeData2.UpgradeGrade upgradeGrade = UpgradeData2.UpgradeGrade.Common; upgradeGrade < UpgradeData2.UpgradeGrade.Max; upgradeGrade++)
		{
			for (UpgradeData2.UpgradeCategory upgradeCategory = UpgradeData2.UpgradeCategory.Engine; upgradeCategory < UpgradeData2.UpgradeCategory.Max; upgradeCategory++)
			{
				// Example: 3 free Engine Common cards with 1 already stacked and a matching card
				// being dragged leaves 1, so the card shows a count of 1. At zero or below the
				// pair is skipped.
				int remaining = freeCards[upgradeCategory][upgradeGrade] - workShopSlots.ExistInStackCount(upgradeCategory, upgradeGrade);
				bool isDragged = (bool)dragPart && dragPart.category == upgradeCategory && dragPart.grade == upgradeGrade;
				if (isDragged)
				{
					remaining--;
				}
				if (remaining > 0)
				{
					partList[shownCount].isPremium = UpgradeData2.IsPremiumGrade(upgradeGrade);
					partList[shownCount].carClass = carClass;
					partList[shownCount].category = upgradeCategory;
					partList[shownCount].grade = upgradeGrade;
					partList[shownCount].count = remaining;
					// Copied into a local so each delegate keeps its own pool index rather than
					// the loop's changing counter.
					int index = shownCount;
					if (Settings.TvVersion)
					{
						// On TV the collider starts disabled. After RebuildSelector,
						// UpdateColliders enables the collider of the selected toggle only.
						partList[shownCount].GetComponent<Collider>().enabled = false;
						partList[shownCount].onClick.Clear();
						partList[shownCount].onClick.Add(new EventDelegate(delegate
						{
							PartOnClick(partList[index]);
						}));
					}
					else
					{
						partList[shownCount].onDrag.Clear();
						partList[shownCount].onDrag.Add(new EventDelegate(delegate
						{
							OnStartDrag(partList[index]);
						}));
					}
					partList[shownCount].Repaint();
					partList[shownCount].gameObject.SetActive(true);
					shownCount++;
				}
			}
		}
		// Hides the pool entries beyond the cards that were filled, which clears items left over
		// from an earlier, longer list.
		for (int i = shownCount; i < partList.Count; i++)
		{
			partList[i].gameObject.SetActive(false);
		}
		if ((bool)toggleSelector)
		{
			toggleSelector.RebuildSelector(UpdateColliders);
		}
		UpdatePosition();
	}

	private void UpdateColliders()
	{
		if (Settings.TvVersion)
		{
			for (int i = 0; i < toggleSelector.toggles.Count; i++)
			{
				UIToggle uIToggle = toggleSelector.toggles[i];
				uIToggle.GetComponent<Collider>().enabled = toggleSelector.selected == i;
			}
		}
	}

	private void UpdatePosition()
	{
		if (!Settings.TvVersion)
		{
			if ((bool)wrapContent)
			{
				wrapContent.SortBasedOnScrollMovement();
			}
			if ((bool)scrollView)
			{
				scrollView.ResetPosition();
			}
		}
	}

	private void OnReleaseDragPart()
	{
		if ((bool)dragPart)
		{
			EnableScroll(true);
			if (this.onDragEnd != null)
			{
				this.onDragEnd();
			}
			UnityEngine.Object.Destroy(dragPart.gameObject);
			dragPart = null;
			Repaint();
		}
	}

	private void EnableScroll(bool state)
	{
		if ((bool)scrollView)
		{
			// A factor of 0 with mShouldMove false freezes the list while a card is dragged, and
			// true restores the saved factor.
			scrollView.scrollWheelFactor = ((!state) ? 0f : scrollAmount);
			scrollView.mShouldMove = state;
		}
	}

	private void OnStartDrag(UpgradePart upgradePart)
	{
		Vector2 totalDelta = UICamera.currentTouch.totalDelta;
		// A mostly horizontal gesture is treated as scrolling, not dragging. For example, a delta
		// of (30, 5) returns here because 30 > 15.
		if (Mathf.Abs(totalDelta.x) > Mathf.Abs(totalDelta.y) * 3f)
		{
			return;
		}
		if ((bool)dragPart)
		{
			UnityEngine.Object.Destroy(dragPart.gameObject);
		}
		// Any earlier drag copy is destroyed first, so at most one drag copy exists at a time.
		dragPart = UnityEngine.Object.Instantiate(upgradePart.gameObject).GetComponent<UpgradePart>();
		dragPart.RemoveComponent<UIDragScrollView>();
		dragPart.name = "DragPart";
		dragPart.transform.parent = base.transform.parent;
		dragPart.transform.localPosition = Vector3.zero;
		dragPart.transform.localScale = upgradePart.transform.localScale;
		DragElement component = dragPart.gameObject.AddComponent<DragElement>();
		component.onRelease.Clear();
		component.onRelease.Add(new EventDelegate(OnReleaseDragPart));
		// The separate panel at depth 100 draws the dragged copy above the list.
		component.gameObject.AddComponent<UIPanel>().depth = 100;
		dragPart.count = 1;
		dragPart.Repaint();
		EnableScroll(false);
		// Repainting after dragPart is set lowers the source card's shown count by one.
		Repaint();
		if (this.onDragStart != null)
		{
			this.onDragStart();
		}
	}

	/// <summary>
	/// Performs the same teardown as a drag release, for use by code outside the drag, and does
	/// nothing when no drag is active.
	/// </summary>
	public void ResetDragPart()
	{
		if ((bool)dragPart)
		{
			EnableScroll(true);
			if (this.onDragEnd != null)
			{
				this.onDragEnd();
			}
			UnityEngine.Object.Destroy(dragPart.gameObject);
			dragPart = null;
			Repaint();
		}
	}

	private void PartOnClick(UpgradePart part)
	{
		// Clicks are ignored while the selector is disabled.
		if (Enable)
		{
			if (this.onClick != null)
			{
				this.onClick(part);
			}
			if ((bool)playSound)
			{
				playSound.OnPress(true);
			}
			Repaint();
		}
	}

	private void OnValidate()
	{
		workShopSlots.MustBeNotNull(string.Empty);
		scrollView.MustBeNotNull(string.Empty);
		firstPart.MustBeNotNull(string.Empty);
	}
}
