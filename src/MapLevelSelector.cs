/*
 * Keeps the map's pins in step with the toggle list inherited from ToggleSelector. Each pin's
 * UIToggle becomes one entry in toggles, and the index selected picks the current pin. Awake drops
 * null pins, builds that list, hides unavailable pins and forwards each pin's click to
 * OnMapPinClick. OnEnable refreshes visibility and calls RestoreSelection unless an initial swipe
 * is flagged. On the first launch or an initial swipe, SetInitPin then overrides the selection
 * with a default pin. The class also finds pins by game mode and pushes a progress report when a
 * chapter-complete event arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapLevelSelector : ToggleSelector
{
    public event Action OnMapPinClick;
    public List<MapPin> pins = new List<MapPin>();
    /// <summary>
    /// Static, so it is shared by every selector; SetInitPin clears it, so only the first default
    /// selection in a run happens without an initial swipe.
    /// </summary>
    public static bool firstLaunch = true;
    public MapPin currentPin
    {
        get
        {
            // Reading the pin before Awake has filled toggles builds the list here; with no pins
            // the list stays empty and null is returned.
            if (toggles.Count == 0)
            {
                InitToggleList();
            }
            // selected can be -1 after a FindIndex that matched nothing, which gives null.
            if (selected >= 0 && selected < toggles.Count)
            {
                return toggles[selected].GetComponent<MapPin>();
            }
            return null;
        }
    }

    public bool isAvailable
    {
        get
        {
            for (int i = 0, imax = pins.Count; i < imax; i++)
            {
                if (pins[i] != null && pins[i].isAvailable)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public float width
    {
        get
        {
            return GetComponent<UIWidget>().width;
        }
    }


    public InfoCarData.CarClass carClass
    {
        get
        {
            MapPin storyPin = GetPinByMode(MapPin.GameMode.Story);
            if (storyPin)
            {
                // The class comes from the first level of the story chapter; with no story pin
                // every class is reported as All.
                return storyPin.levels.levelsSequence[0].carClass;
            }
            return InfoCarData.CarClass.All;
        }

    }

    protected override void Awake()
    {
        // Nulls are removed before the toggle list is built so that pins and toggles share
        // indices; SetInitPin stores a pins index in selected, which is then read as a toggles
        // index.
        pins.RemoveAll(p => p == null);
        InitToggleList();
        UpdateToggles();
        foreach (MapPin pin in pins)
        {
            pin.OnClickAction += new Action(Pin_OnClickAction);
        }
    }

    void Pin_OnClickAction()
    {
        if (OnMapPinClick != null)
            OnMapPinClick();
    }

    void InitToggleList()
    {
        toggles = new List<UIToggle>();
        foreach (MapPin pin in pins)
        {
            toggles.Add(pin.GetComponent<UIToggle>());
        }
    }

    public void SetInitPin(bool doit = true)
    {
        if (!doit)
        {
            return;
        }

        // Picks the first story pin that is not completed, else the first slalom pin, else -1.
        // With pins [Story completed, Story open, Slalom] the result is 1; with both stories
        // completed it is 2.
        int idx = pins.FindIndex(p => p.gameMode == MapPin.GameMode.Story && !p.isCompleted);
        // НЕ убирать if
        if (idx < 0)
        {
            idx = pins.FindIndex(p => p.gameMode == MapPin.GameMode.Slalom);
        }
        selected = idx;
        firstLaunch = false;
    }

    protected override void OnEnable()
    {
        UpdateToggles();
        if (!MapScreen.initialSwipe)
            RestoreSelection();

        // Runs with doit false on later enables, so the restored selection is kept.
        SetInitPin(firstLaunch || MapScreen.initialSwipe);
    }

    private void UpdateToggles()
    {
        foreach (var pin in pins)
        {
            // Unavailable pins are deactivated, so they cannot be seen or clicked.
            pin.gameObject.SetActive(pin.isAvailable);
        }
    }

    public MapPin GetPinByMode(MapPin.GameMode mode)
    {
        // Returns the first pin with that mode, or null if none has it.
        return pins.Find(p => p.gameMode == mode);
    }

    public void SelectPinByMode(MapPin.GameMode mode)
    {
        MapPin pin = GetPinByMode(mode);
        if (pin != null && pin.isAvailable)
        {
            UpdateToggles();
            // A completed pin is not selected; the default choice from SetInitPin is used instead.
            // Slalom pins never count as completed.
            if (pin.isCompleted)
            {
                SetInitPin(true);
                return;
            }
            // Matches on the game object because toggles holds UIToggle components rather than
            // pins.
            selected = toggles.FindIndex(toggle => toggle.gameObject == pin.gameObject);
            return;
        }
    }

    /// <summary>
    /// for Analytic
    /// </summary>
    public string MapId()
    {
        MapPin storyPin = GetPinByMode(MapPin.GameMode.Story);
        return storyPin.levels.name;
    }

    public TournamentData GetCurrentTournament()
    {
        MapPin pin = GetPinByMode(MapPin.GameMode.Tournament);
        return (pin as MapPinTournament).tournamentData;
    }

    public bool ProcessEvent(GameEvents.Event evt)
    {
        foreach (var pin in pins)
        {
            // Only the first pin whose chapter-complete event equals evt is handled. The payload
            // starts with "Lvl" and the fame level. It then adds a mode name and a completed-level
            // count for each pin with a listed mode whose chapter is available, e.g.
            // ["Lvl","7","Story","12"].
            if (pin.levels.onComplete == evt)
            {
                var data = new List<string>();
                data.Add("Lvl");
                data.Add(Fame.instance.level.ToString());

                foreach (var mode in pin.levels.reportProgressOnComplete)
                {
                    foreach (var tmpPin in pins)
                    {
                        if (tmpPin.levels && tmpPin.levels.mode == mode && tmpPin.levels.ChapterIsAvailable(false))
                        {
                            data.Add(tmpPin.gameMode.ToString());
                            data.Add(tmpPin.levels.GetCompletedLevels().Count.ToString());
                        }
                    }
                }
                GameEvents.Push(evt, true, data.ToArray());
                return true;
            }
        }
        return false;
    }
}
