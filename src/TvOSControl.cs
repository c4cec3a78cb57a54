/*
 * Moves and resizes a border widget to frame the selected TvOSNavigation element, optionally
 * tweening over MOVE_TIME seconds. The first instance with isSingleton set becomes Instance; later
 * ones log an error and stay unregistered. On enable, the border is shrunk to 1x1 and parked off
 * to the side.
 */
using UnityEngine;

public class TvOSControl : MonoBehaviour
{
    public static TvOSControl Instance { get; private set; }

    public const float MOVE_TIME = 0.12f;

    [SerializeField] private bool isSingleton = true;

    private UIWidget borderWidget;
    
    private GameObject _cachedGameObject;
    protected GameObject cachedGameObject
    {
        get
        {
            if (_cachedGameObject == null) _cachedGameObject = gameObject;
            return _cachedGameObject;
        }
    }


    private void Awake()
    {
        if(isSingleton)
        {
            if (Instance != null)
            {
                Debug.LogError("Multiple instances of TvOSControl! ", this);
            }
            else
            {
                Instance = this;
            }
        }
        // Passing true finds the border even on an inactive object. The search includes this
        // object itself, and the first UIWidget found is used.
        borderWidget = GetComponentInChildren<UIWidget>(true);
    }

    public void SetPosition(int width, int height, Vector3 position, bool withTween)
    {
        if (withTween)
        {
            TweenHeight.Begin(borderWidget, MOVE_TIME, height);

            TweenWidth.Begin(borderWidget, MOVE_TIME, width);

            TweenPosition.Begin(borderWidget.cachedGameObject, MOVE_TIME, position, false);
        }
        else
        {
            borderWidget.width = width;
            borderWidget.height = height;
            borderWidget.cachedTransform.position = position;
        }
    }

    public void SetPosition(TvOSNavigation selectedNavigation, bool withTween = true)
    {
        if (selectedNavigation == null) return;
        Vector3 worldScale = GetWorldScale(selectedNavigation);

        // Size is the navigation element's size times its accumulated scale, truncated to int; for
        // example, width 200 at scale x 0.5 gives 100.
        float targetWidth = selectedNavigation.width * worldScale.x;
        float targetHeight = selectedNavigation.height * worldScale.y;
        SetPosition((int) targetWidth, (int) targetHeight, selectedNavigation.transform.position, withTween);
    }

    public void ResetPosition()
    {
        SetPosition(1, 1, new Vector3(-10000, 0, 0), false);
    }

    /// <summary>
    /// Multiplies local scales up the parent chain and stops at the first ancestor with a Camera or
    /// IScreen, leaving that ancestor's own scale out. For example, local scale 2 under a parent at
    /// 0.5 directly under a screen gives 1.
    /// </summary>
    public static Vector3 GetWorldScale(TvOSNavigation navigation)
    {
        Vector3 scale = navigation.transform.localScale;
        for (Transform t = navigation.transform.parent; t != null; t = t.parent)
        {
            var camera = t.GetComponent<Camera>();
            if (camera != null) break;
            IScreen screen = t.GetComponent<IScreen>();
            if (screen != null) break;
            scale = Vector3.Scale(scale, t.localScale);
        }

        return scale;
    }

    public void SetActive(bool state)
    {
        cachedGameObject.SetActive(state);
    }

    private void OnEnable()
    {
        ResetPosition();
    }

    public void SetShow(bool isShow)
    {
        // Only turns the border's rendering on or off, whereas SetActive switches the whole
        // object.
        borderWidget.enabled = isShow;
    }
}
