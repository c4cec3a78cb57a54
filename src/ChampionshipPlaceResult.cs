/*
 * Fills the player's current championship place group: rank with percentile, the size of the
 * latest rank change, and the places left to the next band.
 */
using UnityEngine;

public class ChampionshipPlaceResult : MonoBehaviour
{
    [SerializeField]
    private GameObject PlaceGroup;

    [SerializeField]
    private UILabel placeTextLabel;

    [SerializeField]
    private UILabel placeUP;

    [SerializeField]
    private UILabel placeTillLabel;

    [SerializeField]
    private string placeText = "{0}({1}%)";

    [SerializeField]
    private string placeTillText = "{0} places till {1}%";

    public void SetActive(bool active)
    {
        PlaceGroup.SetActive(active);
    }

    public void UpdatePlaceGroup(int rankEarned)
    {
        var chStat = Championship.Instance.Status;
        // placeText takes the rank, then the percent: rank 120 at 5 percent shows "120(5%)".
        placeTextLabel.text = string.Format(placeText, chStat.Rank, Championship.Instance.currentRankInPercent);
        // The change is shown as a positive number, and only when rankEarned is negative: -3 shows
        // "3".
        placeUP.text = Mathf.Abs(rankEarned).ToString();
        placeUP.gameObject.SetActive(rankEarned < 0);

        if(placeTillLabel)
        {
            placeTillLabel.text = Championship.GetTillNextPlaceTxt(LocaleContainer.Process(placeTillText));
            // An empty text from GetTillNextPlaceTxt hides the label.
            if(string.IsNullOrEmpty(placeTillLabel.text))
          placeTillLabel.gameObject.SetActive(false);
        }
    }
}
