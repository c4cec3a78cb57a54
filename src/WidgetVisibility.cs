/*
 * Shows or hides a widget by wrapping it, at Awake, in a new transparent parent widget. That
 * parent's scale is then set to zero or one, and both alphas to 0 or 1. Update applies each change
 * of the public visible field once.
 */
using UnityEngine;

public class WidgetVisibility : MonoBehaviour
{
    public bool visible = true;
    /// <summary>
    /// Starts false, so Start first hides the widget; the first Update then shows it if visible is
    /// true.
    /// </summary>
    private bool _visible;

    private UIWidget target;
    private UIWidget hidder;

    private void Awake()
    {
        target = GetComponent<UIWidget>();

        Vector3 initialScale = target.transform.localScale;
        hidder = new GameObject(target.name + "visibility").AddComponent<UIWidget>();

        hidder.alpha = 0f;
        hidder.transform.parent = target.transform.parent;
        hidder.transform.position = target.transform.position;

        // Reparenting keeps the world transform and so can change the local scale, which is why
        // the saved scale is put back.
        target.transform.parent = hidder.transform;
        target.transform.localScale = initialScale;
    }

    private void Start()
    {
        UpdateVisibility();
    }

    private void Update()
    {
        if(_visible != visible)
        {
            _visible = visible;
            UpdateVisibility();
        }
    }

    private void UpdateVisibility()
    {
        hidder.transform.localScale = !_visible ? Vector3.zero : Vector3.one;
        target.alpha = !_visible ? 0f : 1f;
        hidder.alpha = !_visible ? 0f : 1f;
    }

    public void SetVisibility(bool val)
    {
        // Sets both the public field and the private flag, so the next Update keeps this state.
        visible = val;
        _visible = val;
        UpdateVisibility();
    }
}
