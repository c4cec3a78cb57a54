/*
 * Result screen holding in-final and not-in-final groups, place labels and leaderboard rows;
 * pushing it calls the base push and then Repaint.
 */
using UnityEngine;

public class UndergroundTTVQualificationResultScreen : IScreen
{
	[Header("In Final")] [SerializeField] private GameObject inFinalRoot;
	[SerializeField] private UILabel inFinalPlaceLabel;
	
	[Header("Not In Final")] [SerializeField] private GameObject notInFinalRoot;
	[SerializeField] private UILabel notInFinalPlaceLabel;
	

	[Space(10)] [SerializeField] private UILabel currentPlaceBottomLabel;
	

	[SerializeField] private System.Collections.Generic.List<UndergroundTTVLeaderboardRaw> leaderboardList;
	

	/// <summary>
	/// Placeholders take the name and then the rank, matching the order
	/// UndergroundTTVLeaderboardRaw.Show fills them.
	/// </summary>
	[SerializeField] private string rawFormat = "{0} ( ранг {1} )";

	public override void OnPush()
	{
		base.OnPush();
		Repaint();
	}

	private void Repaint()
	{
		
	}
	
	public override void OnPop()
	{
		base.OnPop();
	}
	
	
}
