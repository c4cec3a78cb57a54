/*
 * Holds the list of race controls the player may use and keeps the gear HUD and messages in step
 * with whether GEAR is in that list. The first instance to start becomes Race.enabledControls. Any
 * later instance copies its list into that one and disables itself, so scene components
 * reconfigure one shared holder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnabledControls : MonoBehaviour
{
    Race race;
    ScreenController screenController;

    public List<Race.Controls> controls = new List<Race.Controls>();

    public bool dashboardShow = true;
    // display dashboard

    void Start() {
        race = Race.Instance;
        screenController = ScreenController.instance;

        {
            var dashboard = screenController.gameObject.GetFirstChildByName("Dashboard");
            if (dashboard) {
                dashboard.gameObject.SetActive(dashboardShow);
            }
        }

        if (race.enabledControls) {
            race.enabledControls.Set(controls);
            this.enabled = false;
        } else {
            race.enabledControls = this;

            UpdateGearCase();
        }
    }

    void UpdateGearCase() {
        var isShow = controls.Contains(Race.Controls.GEAR);

        PlayerAdviserHud.GearState(isShow);
        Messages.GearState(isShow);
    }

    public void Add(Race.Controls c)
    {
        if (!controls.Contains(c))
        {
            controls.Add(c);
            UpdateGearCase();
        }
    }

    public void Remove(Race.Controls c)
    {
        // Refreshes the gear state even when c was not in the list.
        controls.Remove(c);
        UpdateGearCase();
    }

    public void Clear()
    {
        controls.Clear();
        UpdateGearCase();
    }

    public void Set(List<Race.Controls> newControls)
    {
        // Copies newControls, so later changes to the caller's list do not affect this holder.
        controls = new List<Race.Controls>(newControls);
        UpdateGearCase();
    }

    public bool Contains(Race.Controls ctrl)
    {
        return controls.Contains(ctrl);
    }

    public List<Race.Controls> GetList()
    {
        // Returns the live list, so edits made through it skip UpdateGearCase.
        return controls;
    }
}
