/*
 * Shows the outcome of a finished local multiplayer series: which player won, the winning car's
 * name and texture, and both scores. Everything is read from SplitCarsTexturesHolder.Instance,
 * which is destroyed once the screen is shown or removed.
 */
using UnityEngine;

public class LocalMultiplayerFinalResultScreen : IScreen 
{
	[SerializeField] private CarTextureWinScreen 		winnerCarTexture;
	[SerializeField] private GameObject					player1LabelGO;
	[SerializeField] private GameObject					player2LabelGO;
	[SerializeField] private UILabel	 				leftScoreTxt;
	[SerializeField] private UILabel	 				rightScoreTxt;
	
	public override void OnPush()
	{
		base.OnPush();
		// Repaint must run before the holder is destroyed, since it reads every value from it.
		Repaint();
		if (SplitCarsTexturesHolder.Instance)
		{
			SplitCarsTexturesHolder.Instance.Destroy();
		}
	}
	
	public override void OnPop()
	{
		base.OnPop();
		if (SplitCarsTexturesHolder.Instance)
		{
			SplitCarsTexturesHolder.Instance.Destroy();
		}
	}
	
	private void Repaint()
	{
		player1LabelGO.SetActive(SplitCarsTexturesHolder.Instance.isLeftWinner);
		player2LabelGO.SetActive(!player1LabelGO.activeSelf);
		
		winnerCarTexture.SetRaceResult(CarTextureWinScreen.RaceResultType.Win);
		winnerCarTexture.SetCarName(SplitCarsTexturesHolder.Instance.carNameWinner);
		winnerCarTexture.SetTexture(SplitCarsTexturesHolder.Instance.carTextureWinner);
		
		leftScoreTxt.text = SplitCarsTexturesHolder.Instance.wins.ToString();
		// The left label shows the holder's wins value, and the right shows the other player's
		// count: winsRight when the left player won, winsLeft otherwise.
		rightScoreTxt.text = (!SplitCarsTexturesHolder.Instance.isLeftWinner) ? SplitCarsTexturesHolder.Instance.winsLeft.ToString() : SplitCarsTexturesHolder.Instance.winsRight.ToString();
	}
}
