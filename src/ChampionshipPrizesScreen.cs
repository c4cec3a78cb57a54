/*
 * Shows the championship prize table: the player's place and percentile, one ChampionshipPrizeRaw
 * per entry in status.Prizes, the place icon, the places-till-next text, and a ticket count when
 * Championship.isFettyChamp. Repaint runs on each OnEnable and returns early unless the
 * championship instance exists and is connected.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ChampionshipPrizesScreen : IScreen
{
    [SerializeField]
    private UILabel placeTillTxt;

    [Space(5), SerializeField]
    private UILabel yourPlaceTxt;

    [SerializeField]
    private UILabel yourPlaceNotRatedTxt;

    [SerializeField]
    private ChampionshipPlaceIcon placeIcons;

    [Space(5), SerializeField]
    private List<ChampionshipPrizeRaw> rawList;

    [Header("Fetty Tickets")]
    [SerializeField]
    GameObject ticketsRoot;

    [SerializeField]
    private UILabel ticketsCountLabel;

    [Space(5)]
    public string yourPlaceText = "YOUR PLACE {0} ({1}%)";
    public string vpText = "+{0} % VP boost";
    public string otherText = "OTHER";
    public string placeTillText = "{0} places till {1}%";

    private com.cyrevex.dragracing.protocol.championship.ChampionshipStatus status
    {
        get { return championship.Status; }
    }

    private Championship championship
    {
        get { return Championship.Instance; }
    }

    private void OnEnable()
    {
        Repaint();
    }

    private void Repaint()
    {
        if (championship == null || !championship.Connected)
        {
            return;
        }

        yourPlaceTxt.text = string.Format(LocaleContainer.Process(yourPlaceText), status.Rank, championship.currentRankInPercent);

        // The place line needs a championship day, a rated player and a started championship;
        // unrated players in a started championship see the other label.
        yourPlaceTxt.gameObject.SetActive(Championship.IsChampionshipDay() && championship.isRated && championship.Started);
        yourPlaceNotRatedTxt.gameObject.SetActive(!championship.isRated && championship.Started);
        // Prizes beyond the number of rows are skipped, and rows beyond the number of prizes are
        // hidden by the next loop.
        for (int i = 0; i < status.Prizes.Count; i++)
        {
            if (i < rawList.Count)
            {
                enableRaw(i, true);
                bool lastRaw = i == status.Prizes.Count - 1;
                // A row is marked as the player's only when it equals currentPrizeIndex, under the
                // same day and rating checks as the place line.
                bool myPlace = championship.currentPrizeIndex == i && Championship.IsChampionshipDay() && championship.isRated;
                // The last row's label is formatted with the second-to-last prize's percent, the
                // band that row follows.
                string otherFormat = string.Format(LocaleContainer.Process(otherText),
                                                    status.Prizes[status.Prizes.Count - 2].RankInPercent);
                rawList[i].otherTextFormat = otherFormat;
                rawList[i].vpTextFormat = LocaleContainer.Process(vpText);
                // Row i covers the places after row i-1's upper bound through its own: bounds 10
                // and 50 make row 1 show "(11 - 50)".
                rawList[i].Show(status.Prizes[i],
                                championship.ParticipantsUpperBound(i - 1) + 1,
                                championship.ParticipantsUpperBound(i), myPlace, lastRaw);
            }
        }

        for (int i = status.Prizes.Count; i < rawList.Count; i++)
        {
            enableRaw(i, false);
        }

        placeIcons.ShowChampionshipCurrentPlace();

        if (placeTillTxt)
        {
            placeTillTxt.text = Championship.GetTillNextPlaceTxt(LocaleContainer.Process(placeTillText));
        }

        if (ticketsRoot != null)
        {
            ticketsRoot.SetActive(Championship.isFettyChamp);
            ticketsCountLabel.text = Championship.ticketsCount.ToString();
        }
    }

    void enableRaw(int i, bool state)
    {
        rawList[i].gameObject.SetActive(state);
    }
}
