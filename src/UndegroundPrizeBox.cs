/*
 * Drives one prize box's Animator from its reward and lock state. Repaint sets the reward-kind and
 * state bools and fills the money, premium or upgrade part display. Open, OpenIt, CloseBox,
 * HidePrize and Deactivate move the box between states. Blueprint rewards use separate silver or
 * gold animator bools and are skipped by Repaint. Clicks forward to the onClick delegates only for
 * closed, unlocked boxes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UndegroundPrizeBox : MonoBehaviourCached
{
	public Animator animator;

	public UpgradePart upgradePart;

	public UILabel moneyLabel;

	public UILabel premiumLabel;

	public GameObject buttonSelect;

	public bool opened;

	private Reward _reward;

	private bool _locked;

	[NonSerialized]
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public Reward reward
	{
		get
		{
			return _reward;
		}
		set
		{
			// Assigning a new reward snaps the animator to idle and closes the box before
			// repainting; assigning the same reward does nothing.
			if (_reward != value)
			{
				_reward = value;
				animator.CrossFade("idle", 0f);
				opened = false;
				Repaint();
			}
		}
	}

	public bool locked
	{
		get
		{
			return _locked;
		}
		set
		{
			_locked = value;
			Repaint();
		}
	}

	public void CloseBox()
	{
		opened = false;
		CloseBluePrint();
		animator.SetBool("showBox", true);
		animator.SetBool("pressed", false);
		animator.SetBool("opened", false);
		animator.SetTrigger("hide");
	}

	public void CloseBluePrint()
	{
		// Animator changes are applied only while the box is active in the hierarchy, but opened
		// is cleared either way.
		if (cachedGameObject.activeSelf && cachedGameObject.activeInHierarchy)
		{
			// Both the gold and the silver flag are cleared.
			ShowBluePrint(false, true);
			ShowBluePrint(false, false);
			animator.SetBool("pressed", false);
			animator.SetBool("opened", false);
			animator.CrossFade("idle", 0f);
		}
		opened = false;
	}

	public void HidePrize()
	{
		animator.SetBool("showBox", false);
		animator.SetTrigger("hide");
	}

	private void Awake()
	{
		animator.logWarnings = false;
	}

	private void OnEnable()
	{
		Repaint();
	}

	private void Repaint()
	{
		// Blueprint boxes keep whatever animator state Open and CloseBluePrint set.
		if (_reward != null && _reward.type == Reward.Type.Blueprint)
		{
			return;
		}
		// A box shows as locked only while it is not opened.
		animator.SetBool("locked", _locked && !opened);
		animator.SetBool("money", _reward != null && _reward.type == Reward.Type.Money);
		animator.SetBool("premium", _reward != null && _reward.type == Reward.Type.Premium);
		// All five upgrade reward types share the part bool and the upgradePart display.
		animator.SetBool("part", _reward != null && (_reward.type == Reward.Type.UpgradeCard || _reward.type == Reward.Type.UpgradeCardRandom || _reward.type == Reward.Type.UpgradeCardRandomCategory || _reward.type == Reward.Type.UpgradeCardRandomGrade || _reward.type == Reward.Type.UpgradePart));
		animator.SetBool("opened", opened);
		if (_reward != null)
		{
			switch (_reward.type)
			{
			case Reward.Type.Money:
				moneyLabel.text = new Money(_reward.money, 0.0).ToString(" ", true);
				break;
			case Reward.Type.Premium:
				premiumLabel.text = new Money(0.0, (float)_reward.premium).ToString(" ", true);
				break;
			case Reward.Type.UpgradeCard:
			case Reward.Type.UpgradePart:
				upgradePart.carClass = _reward.carClass;
				upgradePart.category = _reward.upgradeCategory;
				upgradePart.grade = _reward.upgradeGrade;
				upgradePart.Repaint();
				break;
			case Reward.Type.UpgradeCardRandom:
			// Random card rewards take category and grade from randomUpgradeCard rather than from
			// the reward's own fields.
			case Reward.Type.UpgradeCardRandomCategory:
			case Reward.Type.UpgradeCardRandomGrade:
				upgradePart.carClass = _reward.carClass;
				upgradePart.category = _reward.randomUpgradeCard.upgradeCategory;
				upgradePart.grade = _reward.randomUpgradeCard.upgradeGrade;
				upgradePart.Repaint();
				break;
			}
		}
	}

	public void Open()
	{
		animator.logWarnings = false;
		opened = true;
		if (_reward != null && _reward.type == Reward.Type.Blueprint)
		{
			ShowBluePrint(true, _reward.isGoldBluePrint);
		}
		else
		{
			animator.SetBool("locked", false);
			animator.SetBool("pressed", true);
			animator.SetBool("opened", true);
		}
	}

	private void ShowBluePrint(bool state, bool gold)
	{
		if (cachedGameObject.activeSelf && cachedGameObject.activeInHierarchy)
		{
			string parameter = ((!gold) ? "blueprint_silver" : "blueprint_gold");
			animator.SetBool(parameter, state);
		}
	}

	private void OnPress(bool state)
	{
	}

	private void OnClick()
	{
		if (!opened && !_locked)
		{
			EventDelegate.Execute(onClick);
		}
	}

	public void OpenIt()
	{
		animator.SetBool("hide", false);
		animator.SetBool("opened", true);
		opened = true;
	}

	public void Deactivate()
	{
		animator.SetBool("opened", false);
		animator.SetBool("pressed", false);
		animator.SetBool("locked", true);
		// Three 0.1 second steps advance the animator by 0.3 seconds at once, so it moves toward
		// the locked state without waiting for frames.
		animator.Update(0.1f);
		animator.Update(0.1f);
		animator.Update(0.1f);
		opened = false;
	}
}
