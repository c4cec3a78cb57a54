/*
 * A UITweener that counts a label's number from 'from' to 'to', formatting each step with
 * Money.ToStringCommon and format.
 */
using UnityEngine;

public class TextTweener : UITweener
{
	[SerializeField] private UILabel countTxt;

	[HideInInspector] public int from = 0;
	[HideInInspector] public int to = 0;
	[HideInInspector] public string format = "{0:F0}";

	public int value
	{
		get { return int.Parse(countTxt.text); }
		set { countTxt.text = string.Format(format, Money.ToStringCommon(value, false)); }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// Truncates toward zero; for example, from 0 to 10 at factor 0.55 gives 5.5, shown as 5.
		int v = (int)(from * (1f - factor) + to * factor);
		value = v;
	}
}
