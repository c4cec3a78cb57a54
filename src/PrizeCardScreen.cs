/*
 * Screen where the player picks needCards prize cards. Every frame it counts the selected cards
 * and updates the prompt. Once enough are chosen, it shows the next button and disables the card
 * colliders so no more can be picked. The next button applies every selected card's rewards and
 * pops two screens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrizeCardScreen : IScreen
{
	public UILabel title;

	public UIButton nextBtn;

	public List<PrizeCard> prizeCards = new List<PrizeCard>();

	[NonSerialized]
	public int needCards = 2;

	private string allLabel;

	private string leftLabel1;

	private string leftLabelN;

	public List<PrizeCard> selectedCards
	{
		get
		{
			List<PrizeCard> list = new List<PrizeCard>();
			using (List<PrizeCard>.Enumerator enumerator = prizeCards.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PrizeCard current = enumerator.Current;
					if (current.seleted)
					{
						list.Add(current);
					}
				}
			}
			return list;
		}
	}

	private void OnEnable()
	{
		// The click list is cleared first so re-enabling the screen doesn't stack GetRewards
		// handlers.
		nextBtn.onClick.Clear();
		nextBtn.onClick.Add(new EventDelegate(this, "GetRewards"));
		allLabel = LocaleContainer.Process("Please, push OK button");
		leftLabel1 = "Please, select {0} card...";
		leftLabelN = "Please, select {0} cards...";
		Update();
	}

	private void Update()
	{
		int selectedCount = selectedCards.Count;
		int cardsLeft = needCards - selectedCount;
		bool allSelected = cardsLeft <= 0;
		// With needCards 2 and one card selected, cardsLeft is 1 and the singular prompt reads
		// select 1 card; at zero or below the OK prompt is used.
		title.text = ((!allSelected) ? string.Format((cardsLeft > 1) ? leftLabelN : leftLabel1, cardsLeft) : allLabel);
		nextBtn.gameObject.SetActive(allSelected);
		using (List<PrizeCard>.Enumerator enumerator = prizeCards.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.cover.GetComponent<Collider>().enabled = !allSelected;
			}
		}
	}

	private void GetRewards()
	{
		using (List<PrizeCard>.Enumerator enumerator = selectedCards.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PrizeCard current = enumerator.Current;
				LevelData.ApplyRewards(current.rewards);
			}
		}
		ScreenController.instance.PopScreen(2);
	}
}
