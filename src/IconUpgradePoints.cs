/*
 * Shows one point per upgrade slot of a single category, each point lighting the child object that
 * matches the grade the current car holds in that slot. Repaint runs at Start and reads the car's
 * upgrades from Settings each time; nothing in this class refreshes the points after that.
 */
#pragma warning disable 0649
using System;
using System.Collections.Generic;
using UnityEngine;
using static UpgradeData2;

public class IconUpgradePoints : MonoBehaviour
{
    [SerializeField]
    public UpgradeData2.UpgradeCategory upgradeCategory;
    [Serializable]
    public class Point
    {
        public GameObject white;
        public GameObject green;
        public GameObject blue;
        public GameObject purple;
        public GameObject orange;

        /// <summary>
        /// Activates at most one of the five objects; any other grade, such as Nothing, hides all
        /// five.
        /// </summary>
        public void Repaint(UpgradeData2.UpgradeGrade grade)
        {
            white.SetActive(grade == UpgradeData2.UpgradeGrade.Common);
            green.SetActive(grade == UpgradeData2.UpgradeGrade.Uncommon);
            blue.SetActive(grade == UpgradeData2.UpgradeGrade.Street);
            purple.SetActive(grade == UpgradeData2.UpgradeGrade.Race);
            orange.SetActive(grade == UpgradeData2.UpgradeGrade.Pro);
        }
    }

    public List<Point> points = new List<Point>();

    void Start()
    {
        Repaint();
    }

    public void Repaint()
    {
        UpgradeList list = new UpgradeList(Settings.Instance.currentCar.Upgrades);
        var upgrades = list.values(upgradeCategory);
        // The category's upgrade list needs at least points.Count entries.
        for (int i = 0; i < points.Count; i++)
        {
            points[i].Repaint((UpgradeData2.UpgradeGrade)upgrades[i].Grade);
        }
    }

}
