/*
 * Winner screen that shows the Fetty winner prize's championship code on each push.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class FettyChampWinnerScreen : IScreen
{
    [SerializeField]
    private UILabel ticketLabel;

    public override void OnPush()
    {
        base.OnPush();

        Repaint();
    }

    private void Repaint()
    {
        // With no winner prize, the error is logged and the label keeps its previous text.
        if (Championship.ChampionshipResult.FettyChampWinerPrize == null)
        {
            Debug.LogError("Fetty winer prize is NULL!!!");
            return;
        }

        ticketLabel.text = Championship.ChampionshipResult.FettyChampWinerPrize.ChampionshipCode;
    }
}
