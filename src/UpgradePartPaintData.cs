/*
 * Holds inspector tables of icons and titles per category, and of backgrounds, grade icons and
 * colors per grade. GetStyle pairs the first matching entry from each table into a Style, whose
 * properties read through to those entries. List.Find returns null when nothing matches, so
 * reading a Style property from the missing side then throws a NullReferenceException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static UpgradeData2;

public class UpgradePartPaintData : MonoBehaviour {

    [Serializable]
    public class CategoryData
    {
        public UpgradeData2.UpgradeCategory category;
        public string icon;
        public string title;
    }

    public List<CategoryData> categoryData = new List<CategoryData>();

    [Serializable]
    public class GradeData
    {
        public UpgradeData2.UpgradeGrade grade;
        public string bkg;
        public string gradeIcon;
        public Color color;
        /// <summary>
        /// Read through Style.mainColor, while color is read through Style.color.
        /// </summary>
        public Color bkgColor;
    }

    public List<GradeData> gradeData = new List<GradeData>();

    public Style GetStyle(UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        return new Style(categoryData.Find(a => a.category == category), gradeData.Find(a => a.grade == grade));
    }

    /// <summary>
    /// Holds references to the table entries rather than their values, so later edits to an entry
    /// show up in styles already made.
    /// </summary>
    public class Style
    {
        public CategoryData categoryData;
        public GradeData gradeData;

        public Style(CategoryData _categoryData, GradeData _gradeData)
        {
            categoryData = _categoryData;
            gradeData = _gradeData;
        }

        public string icon
        {
            get
            {
                return categoryData.icon;
            }
        }

        public string title
        {
            get
            {
                return categoryData.title;
            }
        }

        public string bkg
        {
            get
            {
                return gradeData.bkg;
            }
        }

        public string iconGrade
        {
            get
            {
                return gradeData.gradeIcon;
            }
        }

        public Color color
        {
            get
            {
                return gradeData.color;
            }
        }

        public Color mainColor
        {
            get
            {
                return gradeData.bkgColor;
            }
        }
    }
}
