/*
 * Screen that, on each enable, shows the championship's top prize car and hands each championship
 * day to a ChampionshipRule row, along with a day type and the shared Settings. All data comes
 * from the Championship singleton's Status. When there is no championship, the repaint stops after
 * an error is logged. Days beyond the number of rows are not shown.
 */
using System;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class ChampionshipRulesScreen : IScreen
{
    private Championship championship { get { return Championship.Instance; } }

    [SerializeField, Space(10)]
    public Settings settings;

    [HeaderAttribute("Fetty")]
    [SerializeField]
    private List<ChampionshipRule> ruleList = new List<ChampionshipRule>();

    [SerializeField, Space(10)]
    private UITexture carTexture;

    [SerializeField]
    private UILabel carNameTxt;
    private string _carIDLoaded;

    [HeaderAttribute("Tricolor")]
    [SerializeField]
    private List<ChampionshipRuleDay> ruleDaysList = new List<ChampionshipRuleDay>();

    /// <summary>
    /// Logs and returns null when there is no championship instance, so callers check the result
    /// before use.
    /// </summary>
    ChampionshipStatus status
    {
        get
        {
            if (championship == null)
            {
                Debug.LogError("championship is null!");
                return null;
            }

            return championship.Status;
        }
    }


    void OnEnable()
    {
        Repaint();
    }


    public void Repaint()
    {
        if (status == null)
            return;
        // The main prize is the one whose RankInPercent is 1; when none matches, SetMainPrize gets
        // null and leaves the prize view unchanged.
        SetMainPrize(status.Prizes.Find(p => p.RankInPercent == 1));
        ShowRules();
    }


    private void ShowRules()
    {
        // A status without an Id maps to day -1, so every day compares as WillBe.
        int currentDay = status.Id == null ? -1 : status.Day;

        for (int i = 0; i < status.Days.Count; ++i)
        {
            if (i < ruleList.Count)
            {
                ruleList[i].ShowRule(status.Days[i], settings, GetDayType(currentDay, i));
            }
        }
    }


    /// <summary>
    /// Compares indexes: with currentDay 2, day 1 is Passed, day 2 is Today and day 3 is WillBe.
    /// </summary>
    private ChampionshipRule.DayType GetDayType(int currentDay, int comparedDay)
    {
        var type = ChampionshipRule.DayType.Today;

        if (currentDay < comparedDay)
        {
            type = ChampionshipRule.DayType.WillBe;
        }

        if (currentDay > comparedDay)
        {
            type = ChampionshipRule.DayType.Passed;
        }

        return type;
    }


    void SetMainPrize(ChampionshipPrize mainPrize)
    {
        if (mainPrize == null)
            return;
        var car = mainPrize.Car;
        var carInfo = InfoCarData.instance.CarInfoByName(car);

        if (carNameTxt != null)
        {
            carNameTxt.text = carInfo.fullName;
        }

        // The texture is requested only when the prize car changes, so repeated enables do not
        // reload it; the name label is still set every time.
        if (car != _carIDLoaded)
        {
            InfoCarData.LoadCarTextureAsync(car, carTexture);
            _carIDLoaded = car;
        }
    }


    /// <summary>
    /// Display settings shared by all rows; the format strings take the car's full name as {0}.
    /// </summary>
    [Serializable]
    public class Settings
    {
        public string ownedFormat = "{0} (OWNED)";
        public string selectedFormat = "{0} (SELECTED)";

        public Color ownedTodayColor = Color.green;
        public Color ownedNeedColor = Color.red;
    }


}
