/*
 * A toggle selector over upgrade categories that also draws, for each section, one point per slot
 * colored by the grade the current car holds, plus a "new" icon when GetAvailableUpgrade reports a
 * grade. currentCategory maps the selected toggle index to an entry of categories and back.
 * Repaint runs on enable, reads the car's upgrades from Settings, and switches each section
 * between its regular point set and its six-point set according to raceMod.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static UpgradeData2;

public class UpgradeCategorySelector : ToggleSelector
{
    [Serializable]
    public class Section
    {
        public UpgradeData2.UpgradeCategory category;
        public UIWidget pointsBkg;
        public UIWidget points6Bkg;
        public UISprite iconNew;
        public List<UISprite> points = new List<UISprite>();
        public List<UISprite> points6 = new List<UISprite>();
    }


    public List<UpgradeData2.UpgradeCategory> categories = new List<UpgradeData2.UpgradeCategory>();
    public List<Color> colors = new List<Color>();
    public List<Section> sections = new List<Section>();
    /// <summary>
    /// Shared scratch flag: the list overload of SetActive stores the value here before the
    /// single-item overload reads it, so the single-item overload gives the right result only when
    /// called after it.
    /// </summary>
    private static bool state;

    public UpgradeData2.UpgradeCategory currentCategory
    {
        get
        {
            return categories[selected];
        }
        set
        {
            // Setting a category that is absent from categories gives selected -1.
            selected = categories.FindIndex(a => a == value);
        }
    }

    /// <summary>
    /// Kept across repaints and refilled with Update on each one, instead of being built anew like
    /// carUpgrades.
    /// </summary>
    private UpgradeData2.UpgradeList carUpgrades_forRepaint = new UpgradeData2.UpgradeList(false);
    protected override void OnEnable()
    {
        Repaint();
    }

    private static void SetActive<T>(T comp) where T : MonoBehaviour
    {
        comp.gameObject.SetActive(state);
    }

    private static void SetActive<T>(List<T> comp, bool _state) where T : MonoBehaviour
    {
        state = _state;
        for (int i = 0, cnt = comp.Count; i < cnt; i++)
        {
            SetActive<T>(comp[i]);
        }
    }

    public void Repaint()
    {
        UpgradeData2.UpgradeList carUpgrades  = new UpgradeData2.UpgradeList( Settings.Instance.currentCar.Upgrades );
        
        carUpgrades_forRepaint.Update( Settings.Instance.currentCar.Upgrades );
        var fixedUpgrades = carUpgrades_forRepaint;
        for (int i = 0, cnt = sections.Count; i < cnt; i++)
        {
            Section sect = sections[i];

            sect.pointsBkg.gameObject.SetActive(!carUpgrades.raceMod);
            SetActive<UISprite>(sect.points, !carUpgrades.raceMod);
            sect.points6Bkg.gameObject.SetActive(carUpgrades.raceMod);
            SetActive<UISprite>(sect.points6, carUpgrades.raceMod);

            // Reads the point set that was just made visible; each point needs a matching entry in
            // the category's upgrade values.
            var points = carUpgrades.raceMod ? sect.points6 : sect.points;
            for (int j = 0; j < points.Count; j++)
            {
                int _grade = carUpgrades.values(sect.category)[j].Grade;
                bool _active = _grade != (int)UpgradeData2.UpgradeGrade.Nothing;
                
                points[j].gameObject.SetActive(_active);
                if (_active)
                {
                    // A grade maps to color index grade-1, clamped to the colors list; for
                    // example, with four colors grade 3 uses colors[2] and grade 9 uses colors[3].
                    int colorIdx = Mathf.Clamp(_grade - 1, 0, colors.Count - 1);
                    points[j].color = colors[colorIdx];
                }

                int gradeOfUpgrade = Int32.MaxValue;
                foreach (var upgradeCard_unmutated in fixedUpgrades.values(sect.category))
                {
                    gradeOfUpgrade = Mathf.Min(gradeOfUpgrade, upgradeCard_unmutated.Grade);
                }

                var availableUpgrade = UpgradeData2.GetAvailableUpgrade(sect.category);
                // The new icon shows when GetAvailableUpgrade returns a grade other than Nothing,
                // and it takes its color with the same clamped grade-1 index.
                bool activeNew = availableUpgrade != UpgradeData2.UpgradeGrade.Nothing;
                sect.iconNew.gameObject.SetActive(activeNew);
                if (activeNew)
                {
                    int colorIdx = Mathf.Clamp((int)availableUpgrade - 1, 0, colors.Count - 1);
                    sect.iconNew.GetComponent<AnimatedColor>().color = colors[colorIdx];
                }
            }
        }
    }
}
