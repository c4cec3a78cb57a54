/*
 * Fills one row of the championship prize table: the percent, or the caller's label on the last
 * row; the place range; a car or VP boost; crates, cash, silver mods and tickets.
 * ChampionshipPrizesScreen sets both format properties before calling Show.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class ChampionshipPrizeRaw : MonoBehaviour
{
    [SerializeField]
    private UILabel percentTxt;

    [SerializeField]
    private UILabel placeTxt;

    [SerializeField]
    private UILabel vpTxt;

    [SerializeField]
    private UILabel crateTxt;

    [SerializeField]
    private UILabel cashTxt;

    [SerializeField]
    private UILabel silverModsTxt;

    [SerializeField]
    private GameObject yourPlaceGO;

    [SerializeField]
    private GameObject ironGO;

    [SerializeField]
    private GameObject platinumGO;

    [SerializeField]
    private UITexture carTexture;

    [SerializeField]
    private UILabel ticketsCountLabel;

    public string otherTextFormat { get; set; }

    public string vpTextFormat { get; set; }
    /// <summary>
    /// Car id whose texture was last requested, so repeated Show calls for the same car do not load
    /// it again.
    /// </summary>
    private string _carID = null;

    public void Show(ChampionshipPrize prize, int placesFrom, int placesTo, bool myPlace, bool lastRaw)
    {

        if (lastRaw)
        {
            percentTxt.text = string.Format("{0}", otherTextFormat);
        }
        else
        {
            percentTxt.text = string.Format("{0}%", prize.RankInPercent);
        }

        if (placeTxt)
        {
            placeTxt.gameObject.SetActive(Championship.Instance.Started);
            // When placesFrom is above placesTo, the place text is left empty: from 51 and to 50
            // shows nothing.
            if (placesFrom <= placesTo)
            {
                placeTxt.text = string.Format("({0} - {1})", placesFrom, placesTo);
            }
            else
            {
                placeTxt.text = string.Empty;
            }
        }

        // Only a 1 percent row with a car shows the car's name in the VP label instead of the
        // boost.
        if (prize.RankInPercent == 1 && !string.IsNullOrEmpty(prize.Car))
        {
            vpTxt.text = InfoCarData.instance.CarInfoByName(prize.Car).fullName;
            if(carTexture && _carID != prize.Car)
            {
                InfoCarData.LoadCarTextureAsync(prize.Car, carTexture);
                _carID = prize.Car;
            }
        }
        else
        {
            // Falls back to "{0} %" when no format was set; the label is hidden when the boost is
            // zero or less.
            string vpTextFormat = !string.IsNullOrEmpty(this.vpTextFormat) ? this.vpTextFormat : "{0} %";
            vpTxt.text = string.Format(vpTextFormat, prize.NextChampionshipScoreBoostInPercent);
            vpTxt.gameObject.SetActive(prize.NextChampionshipScoreBoostInPercent > 0);
        }

        // One label serves both crate kinds: platinum with its count when there are any, else
        // iron. 0 platinum and 3 iron shows "x3" with the iron icon.
        bool showPlatinum = prize.PlatinumCrates > 0;
        showPlatinumCrate(showPlatinum);
        crateTxt.text = string.Format("x{0}", !showPlatinum ? prize.IronCrates : prize.PlatinumCrates);
        cashTxt.text = Money.ToStringCommon(prize.Cash);
        yourPlaceGO.SetActive(myPlace);
        silverModsTxt.gameObject.SetActive(prize.SilverMods > 0);
        silverModsTxt.text = string.Format("x{0}", prize.SilverMods);

        if (Championship.isFettyChamp && ticketsCountLabel != null)
        {
            ticketsCountLabel.text = prize.Tickets.ToString();
        }
    }

    void showPlatinumCrate(bool state)
    {
        platinumGO.SetActive(state);
        ironGO.SetActive(!state);
    }
}
