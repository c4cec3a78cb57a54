/*
 * Turns joystick-driven selection on or off to match whether a joystick is connected. It rechecks
 * the connection at Awake, in edit mode as well, and sets every UIToggleSelectorJoystick and the
 * ToggleSelector on this object to that state. With disableAllToggles set, each listed toggle, and
 * the selected parameter of its AnimatorState, follow the same state.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ToggleSelectorJoystickOnly : MonoBehaviour
{
    public bool disableAllToggles = false;

    protected void Awake()
    {
        UpdateJoystickInfo();
    }

    public void UpdateJoystickInfo()
    {
        InputWrapper.CheckJoystickConnection();

        EnableSelector(InputWrapper.isJoystickConnected);
    }

    public void EnableSelector(bool state)
    {
        UIToggleSelectorJoystick[] selectors = GetComponents<UIToggleSelectorJoystick>();
        if (selectors != null)
        {
            foreach (UIToggleSelectorJoystick selector in selectors)
                selector.enabled = state;
        }

        ToggleSelector toggleSelector = gameObject.GetComponent<ToggleSelector>();
        if (toggleSelector)
        {
            if(disableAllToggles)
            {
                foreach(UIToggle toggle in toggleSelector.toggles)
                {
                    if (toggle == null)
                        continue;
                    AnimatorState animatorState = toggle.GetComponent<AnimatorState>();
                    if (animatorState)
                        animatorState.hasSelectedParam = state;
                    toggle.enabled = state;
                }
            }
            toggleSelector.enabled = state;
        }
    }
}
