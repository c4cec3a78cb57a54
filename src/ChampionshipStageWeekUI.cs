/*
 * Shows one week's car in a championship stage strip. A caller can push the car through ShowInfo,
 * or, on the object flagged as current week, the car is pulled from the Fetty settings on each
 * enable. That second path repaints only when the week index has changed since it last painted.
 */
using UnityEngine;

public class ChampionshipStageWeekUI : MonoBehaviour
{
    /// <summary>
    /// None and WillBe both leave the current and past markers off.
    /// </summary>
    public enum WeekType : int
    {
        None = 0,
        Current = 1, 
        Past = 2,
        WillBe = 3,
    }
    [SerializeField]
    private bool isCurrentWeek;

    [SerializeField]
    private CarTexture carTexture;

    [SerializeField]
    private UILabel weekNumberTxt;

    [SerializeField]
    private GameObject currentWeek;

    [SerializeField]
    private GameObject pastWeek;

    /// <summary>
    /// Starts at -1 so the first enable paints for any week index of 0 or more.
    /// </summary>
    private int weekIndexCached = -1;

    public void ShowInfo(string carID, WeekType type)
    {
        ShowFX(type);
        SetCarInfo(carID);
    }

    private void ShowFX(WeekType type)
    {
        currentWeek.SetActive(type == WeekType.Current);
        pastWeek.SetActive(type == WeekType.Past);
    }


    private void SetCarInfo(string carID)
    {
        if (carTexture)
        {
            carTexture.FillAllCarInfoById(carID, InfoCarData.CarModification.Race);
        }
    }

    void OnEnable()
    {
        if (isCurrentWeek)
        {
            SetCurrentWeekInfo();
        }
    }

    void SetCurrentWeekInfo()
    {
        if ( !Championship.isFettyChamp)
            return;

        if (weekIndexCached != Championship.fettyChampSettings.weekIndex)
        {
            weekIndexCached = Championship.fettyChampSettings.weekIndex;
            SetCarInfo(Championship.fettyChampSettings.currentWeekCar.id);

            if (weekNumberTxt)
            {
                // Shown 1-based: week index 0 reads as 1.
                weekNumberTxt.text = (weekIndexCached + 1).ToString();
            }
        }
    }
}
