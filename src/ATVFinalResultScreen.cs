/*
 * Final screen of a split-mode series: on push it shows which side won and the scores from the
 * shared ATVRaceInfoHolder, then destroys the holder so the next series creates a new one.
 */
using UnityEngine;



public class ATVFinalResultScreen : IScreen 
{
	[SerializeField]
	GameObject player1LabelGO;

	[SerializeField]
	GameObject player2LabelGO;

	[SerializeField]
	UILabel leftScoreTxt;

	[SerializeField]
	UILabel rightScoreTxt;

	private ATVRaceInfoHolder holder {get {return ATVRaceInfoHolder.Instance;}}

	public override void OnPush()
	{
		base.OnPush();
		// Repaint reads the holder, so it has to run before the destroy below.
		Repaint();
		if(holder)
		{
			holder.Destroy();
		}
	}

	public override void OnPop()
	{
		base.OnPop();
		if(holder)
		{
			holder.Destroy();
		}
	}

	void Repaint()
	{
		player1LabelGO.SetActive(holder.isLeftWinner);
		player2LabelGO.SetActive(!player1LabelGO.activeSelf);
		leftScoreTxt.text = holder.wins.ToString();
		rightScoreTxt.text = (holder.isLeftWinner ? holder.winsRight : holder.winsLeft).ToString();
	}			
}
