/*
 * Fills one prize widget on the collect screen from a ChampionshipPrize: car render and name,
 * crate label and icons, VP boost, cash, tickets and silver upgrade icons. The label and texture
 * references are checked before use, while the crate and silver lists are used directly.
 * ChampionshipCollectPrizesScreen activates one widget and calls Show, then ShowSilverMods.
 */
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class ChampionshipCollectReward : MonoBehaviour
{
    /// <summary>
    /// Format strings filled through string.Format; VP_BOOST_TXT takes the boost percent.
    /// </summary>
    public const string VP_BOOST_TXT = "+{0}% VP Boost (next championship)";
    public const string IRON_SPRITE = "GUI_black_market_iron_icon";
    public const string PLATINUM_SPRITE = "GUI_black_market_platinum_icon";
    public const string IRON_TXT = "IRON CRATE";
    public const string PLATINUM_TXT = "PLATINUM CRATE";

    [SerializeField]
    private UITexture carRender;

    [SerializeField]
    private UILabel carTxt;

    [SerializeField]
    private UILabel cashTxt;

    [SerializeField]
    private UILabel vpTxt;

    [SerializeField]
    private UILabel crateTxt;

    [SerializeField]
    private List<GameObject> crateList;

    [SerializeField]
    private List<UpgradePart> silverModeList;

    [SerializeField]
    private UILabel ticketCountLabel;

    /// <summary>
    /// The collect screen picks the widget with a car render when the prize is a car.
    /// </summary>
    public bool isCarRender
    {
        get { return carRender != null; }
    }

    public void Show(ChampionshipPrize prize, bool iswinCar)
    {
        // The car appears only when the prize is a car and this widget can render it.
        if (iswinCar && isCarRender)
        {
            ShowCar(prize.Car);
        }
        // When both crate counts are positive, the platinum call runs second, so its label and
        // sprites replace the iron ones.
        ShowIron(prize.IronCrates);
        ShowPlatinum(prize.PlatinumCrates);
        ShowVP(prize.NextChampionshipScoreBoostInPercent);
        ShowCash(prize.Cash);
        showTickets(prize.Tickets);
    }

    public void ShowCar(string carID)
    {
        if (carRender)
        {
            carRender.gameObject.SetActive(true);
            InfoCarData.LoadCarTextureAsync(carID, carRender);
        }
        if (carTxt)
        {
            carTxt.gameObject.SetActive(true);
            carTxt.text = InfoCarData.instance.CarInfoByName(carID).fullName;
        }
    }

    public void ShowCash(int count)
    {
        if (cashTxt)
        {
            // showCash toggles the label's parent object, so the whole cash group appears with the
            // amount.
            showCash(true);
            cashTxt.text = Money.ToStringCommon(count);
        }
    }

    public void ShowIron(int count)
    {
        // Zero or negative counts leave the crate UI untouched.
        if (count <= 0) return;
        ShowCrate(count, true);
    }

    public void ShowPlatinum(int count)
    {
        if (count <= 0) return;
        ShowCrate(count, false);
    }

    void ShowCrate(int count, bool isIron)
    {
        if (crateTxt)
        {
            crateTxt.gameObject.SetActive(true);
            crateTxt.text = isIron ? IRON_TXT : PLATINUM_TXT;
        }
        // Enables the first count icons, limited to crateList.Count: count 2 with four icons shows
        // two, and the loop below hides the other two.
        for (int i = 0; i < count; i++)
        {
            if(i < crateList.Count)
            {
                GameObject icon = crateList[i];
                icon.SetActive(true);
                icon.GetComponent<UISprite>().spriteName = isIron ? IRON_SPRITE : PLATINUM_SPRITE;
            }
            
        }
        for (int i = count; i < crateList.Count; i++)
        {
            GameObject icon = crateList[i];
            icon.SetActive(false);
        }
    }

    public void ShowVP(int percent)
    {
        if (vpTxt)
        {
            vpTxt.gameObject.SetActive(true);
            vpTxt.text = string.Format(VP_BOOST_TXT, percent);
        }
    }

    void showCash(bool state)
    {
        if (cashTxt)
        {
            cashTxt.transform.parent.gameObject.SetActive(state);
        }
    }

    void showTickets(int count)
    {
        if(ticketCountLabel)
        {
            ticketCountLabel.text = count.ToString();
        }
    }

    public void ShowSilverMods(List<int> categoryList)
    {
        // Categories beyond the number of slots are not shown; unused slots are hidden by the
        // second loop.
        for (int i = 0; i < categoryList.Count; i++)
        {
            if (i < silverModeList.Count)
            {
                UpgradePart upgrade = silverModeList[i];
                upgrade.gameObject.SetActive(true);
                upgrade.category = (UpgradeData2.UpgradeCategory)categoryList[i];
                upgrade.grade = UpgradeData2.UpgradeGrade.Silver;
                upgrade.Repaint();
            }

        }
        for (int i = categoryList.Count; i < silverModeList.Count; i++)
        {
            UpgradePart icon = silverModeList[i];
            icon.gameObject.SetActive(false);
        }
    }
}
