/*
 * On click while enabled, opens the on-screen keyboard with the input's current text, in password
 * mode for password inputs, then writes the result back and runs the input's change handlers.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class GSInputGamepad : MonoBehaviour
{
	private UIInput _uiInput;

	private void Start()
    {
		enabled = false;
		if (!enabled)
		{
			return;
		}

        _uiInput = GetComponent<UIInput>();
	}

	private void OnClick()
    {
		if (!enabled)
		{
			return;
        }

		var current = _uiInput.value;

		GSOnScreenKeyboard.Show(value =>
		{
			_uiInput.value = value;
			EventDelegate.Execute(_uiInput.onChange);
		}, _uiInput.inputType == UIInput.InputType.Password, current);
	}
}
