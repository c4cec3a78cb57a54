/*
 * A draggable upgrade card. Repaint fills its optional widgets from the style paintData gives for
 * its category and grade, adds the car class name and count, and runs on every enable; after
 * category, grade, carClass, count or isPremium change, Repaint must be called again. Press, click
 * and drag-start callbacks are relayed to the onPress, onRelease, onClick and onDrag delegate
 * lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static UpgradeData2;

public class UpgradePart : MonoBehaviour
{
    [SerializeField]
    private UpgradePartPaintData paintData;

    [Space(10f)]

    [SerializeField]
    private UISprite bkgMain;
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private UISprite icon;

    [SerializeField]
    private UISprite gradeIcon;

    [SerializeField]
    private UISprite bkg;
    [SerializeField]
    private UISprite bkgSilver;

    [SerializeField]
    private UILabel countLabel;

    [Space(10f)]

    public UpgradeData2.UpgradeCategory category;
    public UpgradeData2.UpgradeGrade grade;
    /// <summary>
    /// Premium parts hide the class label and the grade icon.
    /// </summary>
    public bool isPremium { get; set; }
    public InfoCarData.CarClass carClass;
    public int count;

    [NonSerialized]
    public List<EventDelegate> onPress = new List<EventDelegate>();
    [NonSerialized]
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    [NonSerialized]
    public List<EventDelegate> onDrag = new List<EventDelegate>();
    [NonSerialized]
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnEnable()
    {
        Repaint();
    }

    public void Repaint()
    {
        var style = paintData.GetStyle(category, grade);

        // Each widget is optional and is skipped when it is not assigned.
        if (bkgMain) {
            bkgMain.color = style.mainColor;
        }

        if (label) {
            label.text = InfoCarData.CarClassToClassName(carClass);
            label.gameObject.SetActive(!isPremium);
        }

        if (icon) {
            icon.spriteName = style.icon;
        }

        if (gradeIcon)
        {
            gradeIcon.spriteName = style.iconGrade;
            gradeIcon.gameObject.SetActive(!isPremium);
        }

        if (bkg) {
            // A Silver part with bkgSilver assigned hides the regular background, which still
            // receives its color and sprite; bkgSilver then shows exactly when bkg is hidden.
            if (bkgSilver != null && grade == UpgradeData2.UpgradeGrade.Silver) {
                bkg.gameObject.SetActive(false);
            } else {
                bkg.gameObject.SetActive(true);
            }
            bkg.color = style.color;
            bkg.spriteName = style.bkg;
        }

        if (bkgSilver) {
            // Reads bkg directly, so assigning bkgSilver requires bkg to be assigned as well.
            bkgSilver.gameObject.SetActive(!bkg.gameObject.activeSelf);
        }

        if (countLabel) {
            countLabel.text = count.ToString();
        }
    }

    void OnPress(bool isPressed)
    {
        // A press raises onPress and the matching release raises onRelease.
        if (isPressed && onPress != null) EventDelegate.Execute(onPress);
        if (!isPressed && onRelease != null) EventDelegate.Execute(onRelease);
    }

    void OnClick() {
        EventDelegate.Execute(onClick);
    }

    void OnDragStart()
    {
        if (onDrag != null) EventDelegate.Execute(onDrag);
    }
}
