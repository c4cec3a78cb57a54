/*
 * Treats each page of the MultiPage as a map, limits navigation and indicators to available maps,
 * and moves the garage camera with the page strip. Awake starts on the first available map that
 * matches the current car class and subscribes to pin clicks on every map. A pin click waits one
 * frame and then locks the camera's polar range to the pin's angle. The camera controller is
 * looked up by tag during Update until one is found, and its position is saved when the selector
 * is disabled.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MapSelector : MultiPage
{
    private GarageFreeViewCameraController cameraController;
    private int workerId; //айдишник последнего обработанного заход в корутину, что бы нам не обламывали ждать несколько раз пока само отработает

    public List<UIWidget> indicatorsOff = new List<UIWidget>();

    /// <summary>
    /// Builds a new list on each access, in page order, so loops over maps[i] and maps.Count
    /// rebuild it every time.
    /// </summary>
    public List<MapLevelSelector> maps
    {
        get
        {
            var ret = new List<MapLevelSelector>();
            foreach (var p in pages)
                ret.Add(p.GetComponent<MapLevelSelector>());
            return ret;
        }
    }

    public override List<UIWidget> availablePages
    {
        get
        {
            var ret = new List<UIWidget>();
            foreach (var p in visiblePages)
                if (p.GetComponent<MapLevelSelector>().isAvailable)
                    ret.Add(p);
            return ret;
        }
    }

    public MapLevelSelector currentMap
    {
        get
        {
            return currentPage.GetComponent<MapLevelSelector>();
        }
    }

    /// <summary>
    /// Index of the last map before the first unavailable one. For example, available, available,
    /// unavailable gives 1, and an unavailable first map gives -1.
    /// </summary>
    public int maxAvailableMap
    {
        get
        {
            for (int i = 0; i < maps.Count; i++)
                if (!maps[i].isAvailable)
                    return i - 1;
            return maps.Count - 1;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        var currentClass = InfoCarData.CurrentCarClass();
        var firstAvailableIdx = maps.FindIndex(map => map.isAvailable && map.carClass == currentClass);
        if (firstAvailableIdx >= 0) currentIdx = firstAvailableIdx;

        foreach (var map in maps)
            map.OnMapPinClick += Item_OnMapPinClick;
    }

    void Item_OnMapPinClick()
    {
        StartCoroutine(WaitAndSelectPin());
    }

    IEnumerator WaitAndSelectPin()
    {
        while(cameraController == null) yield return null;
        // Each run takes a new id once the camera exists and acts only if no later click bumped
        // the id during its one-frame wait, so rapid clicks apply only the last pin.
        int curId = ++workerId;
        yield return null;
        if (curId == workerId)
        {
            if (currentMap.currentPin == null)
            {
                Debug.LogError("currentPin is null!");
                yield break;
            }
            cameraController.polarMin = currentMap.currentPin.Angel;
            cameraController.polarMax = currentMap.currentPin.Angel;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Indicators up to and including the last available map are shown.
        for (int i = 0; i < indicatorsOff.Count; i++)
            indicatorsOff[i].gameObject.SetActive(i <= maxAvailableMap);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (cameraController != null)
            cameraController.SaveCurrentPositionToInitial();
    }

    private Vector3 startPos = Vector3.zero;

    protected override void Update()
    {
        base.Update();
        MoveCamera();
    }

    /// <summary>
    /// The point of interest moves along z by 0.00057 per unit of the first page's local x, so the
    /// camera follows the page strip as it slides.
    /// </summary>
    void MoveCamera()
    {
        if (cameraController == null)
        {
            var controller = GameObject.FindGameObjectWithTag("CameraController");
            if (controller)

            {
                cameraController = controller.GetComponent<GarageFreeViewCameraController>();
                startPos = cameraController.pointOfInterest.position;
                cameraController.pointOfInterest.position = startPos + new Vector3(0, 0,
                    0.00057f * pages[0].cachedTransform.localPosition.x);
                cameraController.Rewind();
            }
        }
        else
            cameraController.pointOfInterest.position = startPos + new Vector3(0, 0,
                    0.00057f * pages[0].cachedTransform.localPosition.x);
    }

    public override void SwipeRight()
    {
        var next = currentIdx + 1;
        var direction = (next >= pages.Count || !maps[next].isAvailable) ? 3 : 1; //запихнул направление свайпа в последние 2 двоичка чтобы не городить флаги
        SwipeMap(direction, false);
    }

    public List<AudioClip> slideMapSounds = new List<AudioClip>();

    protected override void StartAnim (float xFrom, float xTo, float time)
    {
        base.StartAnim (xFrom, xTo, time);
        // A slide sound plays only when the animation targets a different page.
        if (goTo != currentIdx) AudioTools.PlayRandomSound (slideMapSounds);
    }
} 
