/*
 * Base map pin: a widget with a UIToggle, bound to one LevelsSequence chapter. Availability,
 * completion and progress come from that chapter, and subclasses override these properties.
 * OnEnable repaints the title, progress bar, animator flag and person icon. It enables the toggle
 * and collider only while the pin is available and not completed. The widget is anchored to a
 * named locator one frame after Start or a re-enable, and OnClickAction fires when the toggle
 * turns on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class MapPin : MonoBehaviour
{
    public enum GameMode
    {
        Story,
        Ladder,
        Slalom,
        Tournament,
        Tutorial,
        UpgradeShop,
        DailyRace,
        StoryBoss,
        Workshop,
        OnlineLadder,
        BlackMarket,
        SplitScreen,
        ATV,
    }

    public string locatorName;
    public Transform locator;

    public GameMode gameMode;

    public event Action OnClickAction;

    public UILabel title;

    public UISprite succeedBar;

    public LevelsSequence levels;

    public Animator animator;

    public UITexture icon;
    public UITexture iconShadow;
    public MapPaintData mapPaintData;
    public bool ignoreHiddenState;
    public virtual bool isAvailable
    {
        get
        {
            return levels.ChapterIsAvailable(ignoreHiddenState);
        }
    }

    public virtual bool isLocked
    {
        get
        {
            return false;
        }
    }

    public virtual bool isCompleted
    {
        get
        {
            // Slalom pins never count as completed; other pins need a completed chapter with
            // enableLastLevel off.
            return gameMode != GameMode.Slalom && levels.ChapterIsCompleted() && !levels.enableLastLevel;
        }
    }

    public string chapterName
    {
        get
        {
            return levels.chapterName;
        }
    }

    public string description
    {
        get
        {
            return levels.description;
        }
    }

    public virtual float progress01
    {
        get
        {
            // The count is cast to float before dividing, so 3 of 12 levels gives 0.25 rather than
            // integer 0.
            return (float)levels.GetCompletedLevels().Count / levels.levelsSequence.Count;
        }
    }


    private float _angel;
    public float Angel
    {
        get
        {
            // If the locator has not been found yet, reading the angle attaches it first, which
            // also sets _angel.
            if (locator == null)
            {
                AttachLocator();
            }
            return _angel;
        }
        set
        {
            _angel = value;
        }
    }


    private UIToggle _toggle;
    private UIWidget _widget;
    protected UIWidget cachedWidget
    {
        get
        {
            if (_widget == null)
            {
                _widget = GetComponent<UIWidget>();
            }
            return _widget;
        }
        set { _widget = value; }
    }


    protected virtual void Awake()
    {
        _toggle = GetComponent<UIToggle>();
        // A toggle that is disabled at Awake is never subscribed, so that pin never reaches
        // OnSelect through onChange.
        if (_toggle && _toggle.enabled)
        {
            _toggle.onChange.Add(new EventDelegate(() =>
                {
                    OnSelect(_toggle.value);
                }));
        }
    }


    void Start()
    {
        StartCoroutine(WaitAndAttachLocator());
    }

    protected virtual void OnEnable()
    {
        if (title)
        {
            title.text = chapterName;
        }
        if (succeedBar)
        {
            succeedBar.fillAmount = progress01;
        }

        if (animator)
        {
            animator.SetBool("complete", isCompleted);
        }

        if (isAvailable && icon != null && mapPaintData != null)
        {
            // The same person texture from the last available level goes on both the icon and its
            // shadow; with no such level both keep their current textures.
            LevelData lastStoryLevel = levels.LastAvailableLevel();
            if (lastStoryLevel != null)
            {
                var person = lastStoryLevel.personOnMap;
                if (iconShadow != null)
                {
                    iconShadow.mainTexture = mapPaintData.GetTexNameForPin(person);
                }
                icon.mainTexture = mapPaintData.GetTexNameForPin(person);
            }
        }
        if (_toggle)
        {
            // Completed or unavailable pins lose their toggle and collider, so they cannot be
            // clicked.
            _toggle.enabled = isAvailable && !isCompleted;
        }

        Collider col = GetComponent<Collider>();
        if (col)
        {
            col.enabled = isAvailable && !isCompleted;
        }

        // Only a locator found earlier is re-attached here, because OnDisable cleared the anchor;
        // the first attach comes from Start.
        if (locator)
        {
            StartCoroutine(WaitAndAttachLocator());
        }
    }
    protected virtual void OnDisable()
    {
        // Clears the anchor while the pin is disabled; OnEnable restores it.
        cachedWidget.SetAnchor((Transform)null);
    }

    private void AttachLocator()
    {
        locator = AttachPoint.GetTransformByName(locatorName);
        cachedWidget.SetAnchor(locator);
        Angel = AttachPoint.GetAngle(locatorName);
    }

    IEnumerator WaitAndAttachLocator()
    {
        // Waits one frame before looking up the locator by name.
        yield return null;

        if (!string.IsNullOrEmpty(locatorName))
        {
            AttachLocator();
        }
    }

    void OnSelect(bool selected)
    {
        if (selected)
        {
            OnClick();
        }
    }

    void OnClick()
    {
        // Forces the toggle on if the click arrives while it is off.
        if (_toggle && !_toggle.value)
        {
            _toggle.value = true;
        }

        if (OnClickAction != null)
            OnClickAction();
    }


}
