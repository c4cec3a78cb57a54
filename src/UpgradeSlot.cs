/*
 * Holds the widgets of one upgrade slot; SetActive toggles the root's GameObject and does nothing
 * when no root is assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeSlot
{
	public Animator animator;

	public UIWidget root;

	public UILabel title;

	public UISprite icon;

	public UISprite gradeIcon;

	public UISprite bkg;

	public UIButton delete;

	public UISprite mainbkg;

	public void SetActive(bool state)
	{
		if ((bool)root)
		{
			root.gameObject.SetActive(state);
		}
	}
}
