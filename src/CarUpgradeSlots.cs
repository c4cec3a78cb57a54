/*
 * Lets the player place upgrade parts into the slots of the selected category, keeping placements
 * in a pending upgradeList that is separate from the car's own upgrades read through
 * fixedUpgrades. Parts arrive by click or by drag, where DragEnd finds the slot whose collider
 * holds the dropped part; both routes go through InstallUpgradePart, which picks a slot and passes
 * it to SetupUpgrade. SetupUpgrade writes the pending list, fires onUpgradeListChanged and calls
 * Repaint, which draws each slot from the car's grade overlaid by any pending grade. Delete
 * buttons shift pending entries down through ReleaseUpgrade, and each enable discards the pending
 * list two frames later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static UpgradeData2;

public class CarUpgradeSlots : ToggleSelector
{
    public UpgradeCategorySelector upgradeCategorySelector;
    public UpgradePartSelector upgradePartSelector;

    public UpgradePartPaintData paintData;

    [SerializeField]
    private List<UpgradeSlot> slots = new List<UpgradeSlot>();
    [SerializeField]
    private UIWidget unlockSlotGroup;

    [SerializeField]
    private List<AudioClip> putSounds = new List<AudioClip>();

    /// <summary>
    /// Pending placements that are not yet part of the car; ResetSlots replaces it with a fresh
    /// list, and Repaint lays it over fixedUpgrades.
    /// </summary>
    [NonSerialized]
    public UpgradeList upgradeList = new UpgradeList(false);
    /// <summary>
    /// Builds a new UpgradeList from the current car's upgrades on every access, so loops that read
    /// it repeatedly rebuild it each time.
    /// </summary>
    public UpgradeList fixedUpgrades
    {
        get
        {
            return new UpgradeList(Settings.Instance.currentCar.Upgrades);
        }
    }
    public UpgradeCategory category
    {
        get
        {
            return upgradeCategorySelector.currentCategory;
        }
    }
    public List<NetworkModel.UpgradeCard> upgrades
    {
        get
        {
            return upgradeList.values(category);
        }
    }

    public InfoCarData.CarClass carClass
    {
        get
        {
            return InfoCarData.CurrentCarClass();
        }
    }

    [NonSerialized]
    public List<EventDelegate> onUpgradeListChanged = new List<EventDelegate>();
    /// <summary>
    /// Index of the slot most recently written by SetupUpgrade, or -1 after a rejected index or a
    /// release; ReleaseUpgradeIfPlaced compares against it.
    /// </summary>
    public int lastInstalled = -1;
    public Action OnRepaintCost;
    public Action onPlace;

    /// <summary>
    /// Counts pending cards in the current category whose grade is Nothing; numToInstall counts the
    /// rest, so the two always add up to upgrades.Count.
    /// </summary>
    public int freeSlotNum
    {
        get
        {
            int count = 0;
            foreach (var upgrade in upgrades)
            {
                if (upgrade.Grade != (int)UpgradeData2.UpgradeGrade.Nothing)
                    continue;
                count++;
            }
            return count;
        }
    }

    public int numToInstall
    {
        get
        {
            int count = 0;
            foreach (var upgrade in upgrades)
            {
                if (upgrade.Grade == (int)UpgradeData2.UpgradeGrade.Nothing)
                    continue;
                count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Counts the car's own upgrades in the current category whose grade is not Nothing.
    /// </summary>
    public int fixedNum
    {
        get
        {
            return fixedUpgrades.CountNot(category, UpgradeData2.UpgradeGrade.Nothing);
        }

    }

    protected override void Awake()
    {
        upgradePartSelector.onDragStart.Add(new EventDelegate(() =>
        {
            ShowFreeSlots(true);
        }));
        upgradePartSelector.onDragEnd.Add(new EventDelegate(DragEnd));

        upgradePartSelector.OnPartClick += UpgradePartSelector_OnPartClick;

        upgradeCategorySelector.AddListener(Repaint);
        // idx is copied on each iteration because the lambdas run later; capturing the shared loop
        // variable i would make every button use its final value, slots.Count.
        for (int i = 0; i < slots.Count; i++) {
            int idx = i;
            slots[i].delete.onClick.Add(new EventDelegate(() => {
                ReleaseUpgrade(idx);
            }));
            // On TV builds the parent button of each delete icon also gets a handler, which first
            // consumes a just-placed slot instead of releasing it.
            if (Settings.TvVersion) {
                slots[i].delete.transform.parent.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {
                    ReleaseUpgradeIfPlaced(idx);
                }));
            }
        }
    }

    private void ReleaseUpgradeIfPlaced(int idx)
    {
        // A click on the slot that was just filled clears lastInstalled and raises onPlace rather
        // than removing the part; any other slot is released.
        if (lastInstalled == idx) {
            lastInstalled = -1;
            if (onPlace != null)
                onPlace();
        } else
        {
            ReleaseUpgrade(idx);
        }
    }

    private void UpgradePartSelector_OnPartClick(UpgradePart part)
    {
        InstallUpgradePart(part);
    }

    /// <summary>
    /// Overrides the base OnEnable without calling it, and clears the pending list two frames after
    /// each enable.
    /// </summary>
    protected override void OnEnable()
    {
        StartCoroutine(WaitAndReset());
    }

    IEnumerator WaitAndReset()
    {
        yield return null;
        yield return null;
        ResetSlots();
    }

    /// <summary>
    /// Sets the showFree animator flag on the first upgrades.Count slots, so slots needs at least
    /// that many entries.
    /// </summary>
    void ShowFreeSlots(bool visibility) {
        for (int i = 0; i < upgrades.Count; i++)
            slots[i].animator.SetBool("showFree", visibility);
    }

    public void ShowSlot(int slotId)
    {
        // Unlike ShowFreeSlots, this skips slots whose toggle is inactive and highlights only
        // slotId, clearing the flag on the others.
        for (int i = 0; i < upgrades.Count; i++)
            if (toggles[i].gameObject.activeInHierarchy) {               
                slots[i].animator.SetBool("showFree", i == slotId);
            }
                
    }

    void DragEnd() {
        var upgradePart = upgradePartSelector.dragPart;
        if (upgradePart) {
            ShowFreeSlots(false);
            var pos = upgradePart.transform.position;
            // The drop target is the first toggle whose collider bounds contain the part's world
            // position; a drop outside every slot installs nothing.
            var slotIdx = toggles.FindIndex(a => a.GetComponent<Collider>().bounds.Contains(pos));
            if (slotIdx >= 0)
                InstallUpgradePart(upgradePart, slotIdx);
        }
    }

    private void InstallUpgradePart(UpgradePart part, int slotIdx = -1)
    {
        if (part == null) {
            Debug.LogError("UpgradePart is null!");
            return;
        }
        var fu = fixedUpgrades.values(category);
        var grade = part.grade;
        // A slot with grade 0 in both the car's list and the pending list overrides slotIdx, and
        // the first such slot wins, so a dropped slot index is used only when no such slot exists.
        for (int i = 0; i < fixedUpgrades.maxUpgradeCount; i++)
        {
            if (fu[i].Grade == 0 && upgrades[i].Grade == 0)
            {
                slotIdx = i;
                break;
            }
        }
        // On TV, when no slot is free, this picks the slot in this category with pending grade 0
        // and the lowest car grade, keeping the earlier index on ties; for example, car grades
        // 3,1,2 with all pending slots empty give slot 1. If no slot qualifies, -1 reaches
        // SetupUpgrade, which logs it and rejects it.
        if (Settings.TvVersion) {
            int slotToSwap = -1;
            if (slotIdx == -1)
            {
                for (int i = 0; i < fixedUpgrades.maxUpgradeCount; i++)
                {
                    var u = upgradeList.values(category)[i];
                    if (slotToSwap == -1 || fu[i].Grade < fu[slotToSwap].Grade)
                    {
                        if (u.Grade == 0 && u.Category == (int)category)
                            slotToSwap = i;
                    }
                }
                slotIdx = slotToSwap;
            }
        }
        SetupUpgrade(slotIdx, grade);
        AudioTools.PlayRandomSound(putSounds);
        HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.UpgradePut);
    }

    /// <summary>
    /// Returns the car's slot with the lowest grade in the current category by scanning grades
    /// upward from Nothing and indexes from 0, so the earliest index wins ties; for example, if no
    /// slot holds Nothing and slots 1 and 3 share the lowest grade, it returns 1. Slot 5 is skipped
    /// unless raceMod is set, and 0 is returned when no grade below 5 matches.
    /// </summary>
    public int GetWorstSlotId()
    {
        for (UpgradeData2.UpgradeGrade wg = UpgradeData2.UpgradeGrade.Nothing;
            (int)wg < 5; wg++)
        {
            for(int idx = 0; idx < fixedUpgrades.values(category).Count; idx++)
            {
                var tt = fixedUpgrades.values(category)[idx];
                if (!fixedUpgrades.raceMod && idx == 5)
                    continue;
                if (tt.Grade == (int)wg)
                    return idx;
            }
        }
        return 0;
    }

    void SetupUpgrade(int slotIdx, UpgradeData2.UpgradeGrade grade)
    {
        if (slotIdx < 0) {
            Debug.LogError("bad slot index = " + slotIdx);
            lastInstalled = -1;
            return;
        }
        // Off TV, placing the grade the car already has in that slot clears the pending entry
        // instead, so it does not count as an install.
        if (Settings.TvVersion)
            upgradeList.SetUpgrade(category, grade, slotIdx);
        else
        {
            if (fixedUpgrades.values(category)[slotIdx].Grade == (int)grade)
                upgradeList.SetUpgrade(category, UpgradeData2.UpgradeGrade.Nothing, slotIdx);
            else
                upgradeList.SetUpgrade(category, grade, slotIdx);
        }
        // Listeners and the repaint run on every write, including each step of ReleaseUpgrade.
        EventDelegate.Execute(onUpgradeListChanged);
        Repaint();
        lastInstalled = slotIdx;
    }

    void ReleaseUpgrade(int slotIdx) {
        // Shifts the pending entries after slotIdx down by one and empties the last slot; for
        // example, with 5 slots holding A,B,C,D,E, releasing 1 gives A,C,D,E,Nothing. A negative
        // slotIdx skips the shift but still empties the last slot.
        for (int i = slotIdx; i >= 0 && i < slots.Count - 1; i++)
        {
            SetupUpgrade(i, (UpgradeData2.UpgradeGrade)(upgradeList.values(category)[i + 1].Grade));
        }
        SetupUpgrade(slots.Count - 1, UpgradeData2.UpgradeGrade.Nothing);
        // Reset after the calls because each SetupUpgrade sets it to the slot it wrote.
        lastInstalled = -1;
    }

    public void Repaint()
    {
        // Skips painting while no Settings instance exists.
        if (!Settings.Instance) {
            return;
        }
        var fu = fixedUpgrades;
        for (int i = 0; i < upgrades.Count; i++)
        {
            if (!toggles[i].gameObject.activeInHierarchy) continue;
            var grade = fu.values(category)[i].Grade;
            // The car's own grade shows as fixed; a pending grade replaces it and turns fixed off,
            // so a slot shows one state or the other.
            slots[i].animator.SetBool("fixed", grade != (int)UpgradeData2.UpgradeGrade.Nothing);

            bool isInstalled = false;
            if (upgrades[i].Grade != (int)UpgradeData2.UpgradeGrade.Nothing)
            {
                grade = upgrades[i].Grade;
                isInstalled = true;
                slots[i].animator.SetBool("fixed", false);
            }
            slots[i].animator.SetBool("install", isInstalled);

            bool active = grade != (int)UpgradeData2.UpgradeGrade.Nothing;
            // A slot with neither a car grade nor a pending grade hides its contents; otherwise
            // its look comes from paintData for the category and grade, and the class-name title
            // is hidden for premium grades.
            slots[i].root.gameObject.SetActive(active);
            if (active) {
                var premium = UpgradeData2.IsPremiumGrade((UpgradeData2.UpgradeGrade)grade);
                var classname = InfoCarData.CarClassToClassName(carClass);
                var style = paintData.GetStyle(category, (UpgradeData2.UpgradeGrade)grade);
                slots[i].gradeIcon.spriteName = style.iconGrade;
                slots[i].bkg.color = style.color;
                slots[i].bkg.spriteName = style.bkg;
                slots[i].icon.spriteName = style.icon;
                slots[i].title.text = classname;
                slots[i].title.gameObject.SetActive(!premium);
                if (slots[i].mainbkg)
                    slots[i].mainbkg.color = style.mainColor;
            }

            // TV builds enable input and the bkg_button children only for slots that hold a
            // pending part.
            if (Settings.TvVersion) {
                ScreenController.ScreenInput.SetInput(slots[i].animator.gameObject, isInstalled);
                toggles[i].transform.GetFirstChildByName("bkg_button").gameObject.SetActive(isInstalled);
                toggles[i].transform.GetFirstChildByName("part_bkg").GetFirstChildByName("bkg_button").gameObject.SetActive(isInstalled);
            }
        }
        // The last toggle is shown only with raceMod; without it, unlockSlotGroup is shown
        // instead.
        toggles.Last().gameObject.SetActive(fu.raceMod);
        unlockSlotGroup.gameObject.SetActive(!fu.raceMod);
        if (OnRepaintCost != null)
            OnRepaintCost();
    }

    public void ResetSlots()
    {
        upgradeList = new UpgradeData2.UpgradeList(false);
        Repaint();
    }
}
