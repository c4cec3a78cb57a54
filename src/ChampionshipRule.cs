/*
 * Fills one championship day's row on the rules screen: the bonus car class, one label per bonus
 * car, a background for past, current or coming days, a countdown, and buy or select buttons.
 * ShowRule is the entry point. It stores the day's first bonus car in carID, and the two button
 * handlers wired in Awake read that value. Button visibility and the buy handler both branch on
 * whether an underground tournament is current. Inside a tournament, buying opens the car popup
 * instead of the shop.
 */
using System;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class ChampionshipRule : MonoBehaviour
{
    /// <summary>
    /// Where a day stands relative to the championship's current day;
    /// ChampionshipRulesScreen.GetDayType chooses the value.
    /// </summary>
    public enum DayType : int
    {
        Today = 0,
        Passed = 1,
        WillBe = 2,
    }

    [SerializeField]
    private CarClassLabel carClassLabel;

    [SerializeField]
    private GameObject bkgWillBe;

    [SerializeField]
    private GameObject todayBkg;

    [SerializeField]
    private GameObject passedGameObject;

    [SerializeField]
    private List<UILabel> rowList;

    [SerializeField]
    private TimerContainer timer;

    [SerializeField]
    private UIButton buyBtn;

    [SerializeField]
    private UIButton selectBtn;

    private string carID;

    /// <summary>
    /// Reads Tournament.current on every use, so buttons and clicks follow tournament changes
    /// between paints.
    /// </summary>
    private bool isUndergroundScreen { get { return Tournament.current != null; } }


    void Awake()
    {
        buyBtn.AddOnClick(new EventDelegate(buyBtn_click));
        selectBtn.AddOnClick(new EventDelegate(ShowCarPopUp));

        // The buy button's parent is forced active so the button can actually appear whenever
        // ShowButtons enables it.
        if (!buyBtn.transform.parent.gameObject.activeSelf)
            buyBtn.transform.parent.gameObject.SetActive(true);
    }


    private void buyBtn_click()
    {
        // Inside a tournament there is no shop step: the popup for carID opens directly.
        if (isUndergroundScreen)
        {
            ShowCarPopUp();
        }
        else
        {
            // ShopMenu.CarToSelect is a static, so it is set before the push and carries carID
            // over to the shop.
            ShopMenu.CarToSelect = carID;
            ScreenController.instance.PushScreen<ShopMenu>();
        }
    }


    private void ShowCarPopUp()
    {
        var popup = ScreenController.instance.PushScreen<ChampionshipCarPopUP>(false);
        // The popup is painted after it is pushed, for the car stored by the last ShowRule.
        popup.Repaint(carID);
    }


    /// <summary>
    /// Needs at least one bonus car, because index 0 is read unconditionally. Extra cars are
    /// dropped and extra rows are hidden. With 3 cars and 5 rows, rows 0 to 2 are filled and rows 3
    /// and 4 switch off; with 6 cars, the sixth is not shown. Each row label needs an AnimatedColor
    /// component.
    /// </summary>
    public void ShowRule(ChampionshipDay day, ChampionshipRulesScreen.Settings settings, DayType daytype)
    {
        carID = day.BonusCars[0];
        carClassLabel.carClass = Championship.GetCarClass(day.BonusCarClass);

        for (int i = 0; i < day.BonusCars.Count; ++i)
        {
            if (i < rowList.Count)
            {
                if (!rowList[i].gameObject.activeSelf) rowList[i].gameObject.SetActive(true);
                rowList[i].text = GetCarText(day.BonusCars[i], settings);
                rowList[i].GetComponent<AnimatedColor>().color = GetTextColor(day.BonusCars[i], daytype, settings);
            }
        }

        for (int i = day.BonusCars.Count; i < rowList.Count; ++i)
        {
            rowList[i].gameObject.SetActive(false);
        }

        ShowToday(daytype);
        SetTimer(daytype);
        ShowButtons(day, daytype);
    }


    private void ShowButtons(ChampionshipDay day, DayType daytype)
    {
        // Only the first bonus car drives the buttons, matching the carID used by the click
        // handlers.
        var carName = day.BonusCars[0];
        var hasCar = Settings.Instance.HasCar(carName);

        if (isUndergroundScreen)
        {
            // In a tournament, only today's row offers actions: buy when the car is neither owned
            // nor locked, select when it is owned but not already the current car.
            if (daytype == DayType.Today)
            {
                buyBtn.gameObject.SetActive(!hasCar && !InfoCarData.IsLocked(carName));
                selectBtn.gameObject.SetActive(hasCar && carName != Settings.Instance.profile.CurrentCar);
            }
            else
            {
                buyBtn.gameObject.SetActive(false);
                selectBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            // Outside tournaments select never shows, and buy shows for today and coming days
            // while the car is not owned.
            buyBtn.gameObject.SetActive(!hasCar && daytype != DayType.Passed);
            selectBtn.gameObject.SetActive(false);
        }
    }


    private static int DayEndsInSeconds()
    {
        return (int)Championship.Instance.DayEndsInSeconds;
    }


    private void SetTimer(DayType daytype)
    {
        if (timer == null)
            return;

        // Only today's row counts down; the method itself is passed to the timer, not its current
        // value.
        if (daytype != DayType.Today)
            timer.gameObject.SetActive(false);
        else
        {
            timer.gameObject.SetActive(true);
            timer.StartTimer(DayEndsInSeconds);
        }
    }

    private bool IsSelectedCurrentCar(string carName)
    {
        return Settings.Instance.profile.CurrentCar == carName;
    }


    /// <summary>
    /// Owned cars get a localized format, using selectedFormat when the car is the profile's
    /// current car and ownedFormat otherwise. Cars that are not owned show the plain full name.
    /// With the default formats, an owned car reads like "name (OWNED)" or "name (SELECTED)".
    /// </summary>
    private string GetCarText(string carName, ChampionshipRulesScreen.Settings settings)
    {
        string carFullName = string.Empty;

        var carNameText = InfoCarData.instance.CarInfoByName(carName).fullName;

        if (Settings.Instance.HasCar(carName))
        {
            var format = IsSelectedCurrentCar(carName) ? settings.selectedFormat : settings.ownedFormat;
            carFullName = string.Format(LocaleContainer.Process(format), carNameText);
        }
        else
        {
            carFullName = carNameText;
        }

        return carFullName;
    }


    /// <summary>
    /// White unless the day is today and the car is owned: the current car gets ownedTodayColor,
    /// any other owned car gets ownedNeedColor.
    /// </summary>
    private Color GetTextColor(string carName, DayType daytype, ChampionshipRulesScreen.Settings settings)
    {
        Color color = Color.white;

        if (daytype == DayType.Today && Settings.Instance.HasCar(carName))
        {
            color = IsSelectedCurrentCar(carName) ? settings.ownedTodayColor : settings.ownedNeedColor;
        }

        return color;
    }


    /// <summary>
    /// Turns on only the background matching daytype; unassigned backgrounds are skipped through
    /// Unity's object truth check.
    /// </summary>
    private void ShowToday(DayType daytype)
    {
        if (bkgWillBe)
        {
            bkgWillBe.SetActive(daytype == DayType.WillBe);
        }

        if (todayBkg)
        {
            todayBkg.SetActive(daytype == DayType.Today);
        }

        if (passedGameObject)
        {
            passedGameObject.SetActive(daytype == DayType.Passed);
        }
    }

}
