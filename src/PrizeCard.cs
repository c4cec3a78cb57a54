/*
 * A selectable prize card: enabling it lists its rewards in the label, one per line, and clicking
 * the cover plays its animation and marks it selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrizeCard : MonoBehaviour
{
	public UIButton cover;

	public UILabel label;

	public List<Reward> rewards;

	[NonSerialized]
	public bool seleted;

	private void Awake()
	{
		cover.onClick.Add(new EventDelegate(this, "OnClick"));
	}

	private void OnEnable()
	{
		label.text = string.Empty;
		foreach (Reward reward in rewards)
		{
			label.text = label.text + reward.ToString() + "\n";
		}
	}

	private void OnClick()
	{
		GetComponent<Animation>().Play();
		seleted = true;
	}
}
