/*
 * One stage result panel: SetActive shows or hides its root, and the setters write counts into
 * labels or pass a place to ChampionshipPlaceResult.
 */
using UnityEngine;

public class UndergroundTTVStageItem : MonoBehaviour
{
	[SerializeField] private GameObject winRoot;
	[SerializeField] private ChampionshipPlaceResult placeResult;

	[SerializeField] private UILabel vpCountTxt;
	[SerializeField] private UILabel moneyRewardTxt;
	[SerializeField] private UILabel ironCratesRewardTxt;

	[SerializeField] private string moneyFormat = "${0:#,#}";

	public void SetActive(bool active)
	{
		winRoot.SetActive(active);
	}

	public void SetVp(int vp)
	{
		SetCountLabel(vpCountTxt, vp);
	}

	public void SetEarnedPosition(int earned)
	{
		placeResult.UpdatePlaceGroup(earned);
	}

	public void SetMoney(int count)
	{
		SetCountLabel(moneyRewardTxt, count, moneyFormat);
	}

	public void SetCrates(int count)
	{
		SetCountLabel(ironCratesRewardTxt, count);
	}

	/// <summary>
	/// Skips a missing label. A count of zero or less hides the label but still writes its text.
	/// For example, money 1500 with the default format gives $1,500 where the culture groups digits
	/// with commas.
	/// </summary>
	private void SetCountLabel(UILabel label, int count, string format = "")
	{
		if (label == null) return;

		label.gameObject.SetActive(count > 0);
		if (string.IsNullOrEmpty(format))
		{
			label.text = count.ToString();
		}
		else
		{
			label.text = string.Format(format, count);
		}
	}
}
