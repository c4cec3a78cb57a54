using UnityEngine;

/// <summary>
/// Component that triggers the attached UICenterOnClick whenever the attached UIToggle is switched on.
/// </summary>

[RequireComponent(typeof(UIToggle))]
[RequireComponent(typeof(UICenterOnClick))]
public class UICenterOnToggle : MonoBehaviour
{
    #region Fields

    private UICenterOnClick centerOnClick;
    private UIToggle toggle;

    #endregion

    #region Unity Methods
    

    private void Awake()
    {
        toggle = GetComponent<UIToggle>();
        toggle.onChange.Add(new EventDelegate(OnToggle));
        centerOnClick = GetComponent<UICenterOnClick>();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// onChange fires on both switching on and off, so centering runs only on switch-on. The bool
    /// test also skips a destroyed UICenterOnClick.
    /// </summary>
    private void OnToggle()
    {
        if (toggle.value && centerOnClick)
            centerOnClick.OnClick();
    }

    #endregion
}
