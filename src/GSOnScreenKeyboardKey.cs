/*
 * Represents one key of the on-screen keyboard: a serialized code says what it does, and FromLabel
 * keys copy their text from a child UILabel in Awake. Clicks go to
 * GSOnScreenKeyboard.OnButtonPressed, and Select moves tvOS focus to the key's TvOSNavigation
 * child.
 */
using UnityEngine;

public class GSOnScreenKeyboardKey : MonoBehaviour
{
	public enum Code
	{
		FromLabel,
		Shift,
		Backspace,
		Space,
		SwitchToAlphabet,
		SwitchToSymbols,
		ArrowLeft,
		ArrowRight,
		Enter
	}

	[SerializeField]
	private Code _code;

	private string _text = string.Empty;

	private void Awake()
	{
		if (_code == Code.FromLabel)
		{
			var label = GetComponentInChildren<UILabel>(true);
			if (label != null)
			{
				_text = label.text;
			}
		}
	}

	public void OnClick()
	{
		GSOnScreenKeyboard.OnButtonPressed(this);
	}

	public void Select(TvOSInputController inputController)
	{
		var navigation = GetComponentInChildren<TvOSNavigation>(true);
		if (navigation != null)
		{
			inputController.Select(navigation, false);
		}
	}

	public Code code
	{
		get
		{
			return _code;
		}
	}

	public string text
	{
		get
		{
			return _text;
		}
	}
}
