/*
 * Shows a single on-screen keyboard screen whose keys report presses through the static
 * OnButtonPressed, which forwards them to the one live instance held in a static field. Show
 * pushes the screen, sets password or standard mode and the initial text and stores the callback;
 * OnPush registers the instance and focuses a starting key, and OnPop clears it. Enter passes the
 * typed text to the callback and Hide passes null; both pop the screen first.
 */
using UnityEngine;
using System;

public class GSOnScreenKeyboard : IScreen
{
	[SerializeField]
	private UIInput input;

	[Header("Keyboards")]
	[SerializeField] private GameObject keyboardAlphabetLowerCase;
	[SerializeField] private GameObject keyboardAlphabetUpperCase;
	[SerializeField] private GameObject keyboardSymbols;

	private static GSOnScreenKeyboard instance;

	private PlaySound2 playSoundInstance;

	private Action<string> OnInputFinished;

	/// <summary>
	/// A second Show while a keyboard is open only logs a warning, so its callback is never called.
	/// </summary>
	public static void Show(Action<string> onInputFinished, bool passwordMode = false, string initialText = "")
	{
		if (instance != null)
		{
			Debug.LogWarning("Only one on-screen keyboard is allowed");
			return;
		}

		var screen = ScreenController.instance.PushScreen<GSOnScreenKeyboard>(false, true);
		if (screen == null)
		{
			Debug.LogError("On screen keyboard screen is not created");
			return;
		}

		screen.input.inputType = (passwordMode ? UIInput.InputType.Password : UIInput.InputType.Standard);
		screen.input.value = initialText;
		screen.OnInputFinished = onInputFinished;
	}

	public static void Hide()
	{
		if (instance != null)
		{
			instance.HideImpl(null);
		}
	}

	public override void OnPush()
	{
		instance = this;

		playSoundInstance = GetComponent<PlaySound2>();

		// For tvOS focus, the lowercase layout starts with its FromLabel key labelled "1"
		// selected.
		SetActiveKeyboard(keyboardAlphabetLowerCase, GSOnScreenKeyboardKey.Code.FromLabel, "1");

		input.gameObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
	}

	public override void OnPop()
	{
		input.gameObject.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);

		instance = null;
	}

	/// <summary>
	/// Activates only the given layout. If a TvOSKeyboardMediator with an input controller exists,
	/// it focuses the first key with the wanted code and, when desiredText is given, that exact
	/// label.
	/// </summary>
	private void SetActiveKeyboard(GameObject keyboard, GSOnScreenKeyboardKey.Code desiredCode, string desiredText = null)
	{
		foreach(var item in new [] { keyboardAlphabetLowerCase, keyboardAlphabetUpperCase, keyboardSymbols })
		{
			item.SetActive(item == keyboard);
		}

		var mediator = GetComponent<TvOSKeyboardMediator>();
		if (mediator != null)
		{
			var inputController = mediator.GetInputController();
			if (inputController != null)
			{
				var keys = keyboard.GetComponentsInChildren<GSOnScreenKeyboardKey>();
				foreach(var key in keys)
				{
					if (key.code == desiredCode)
					{
						if (desiredText == null ||  key.text == desiredText)
						{
							key.Select(inputController);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Pops the screen before calling the callback and then clears it, so the callback fires at
	/// most once per Show.
	/// </summary>
	private void HideImpl(string result)
	{
		input.Cleanup();

		ScreenController.instance.PopScreen(1);

		if (OnInputFinished != null)
		{
			OnInputFinished(result);
			OnInputFinished = null;
		}
	}

	private void OnButtonPressedImpl(GSOnScreenKeyboardKey key)
	{
		if (playSoundInstance != null)
		{
			playSoundInstance.OnClick();
		}

		if (key.code == GSOnScreenKeyboardKey.Code.FromLabel)
		{
			input.Insert(key.text);
		}
		else if (key.code == GSOnScreenKeyboardKey.Code.Shift)
		{
			// Shift switches between the two alphabet layouts and keeps focus on the Shift key of
			// the new one.
			if (keyboardAlphabetLowerCase.activeSelf)
			{
				SetActiveKeyboard(keyboardAlphabetUpperCase, GSOnScreenKeyboardKey.Code.Shift);
			}
			else
			{
				SetActiveKeyboard(keyboardAlphabetLowerCase, GSOnScreenKeyboardKey.Code.Shift);
			}
		}
		else if (key.code == GSOnScreenKeyboardKey.Code.SwitchToSymbols)
		{
			// Switching layouts focuses the key that switches back.
			SetActiveKeyboard(keyboardSymbols, GSOnScreenKeyboardKey.Code.SwitchToAlphabet);
		}
		else if (key.code == GSOnScreenKeyboardKey.Code.SwitchToAlphabet)
		{
			SetActiveKeyboard(keyboardAlphabetLowerCase, GSOnScreenKeyboardKey.Code.SwitchToSymbols);
		}
		else if (key.code == GSOnScreenKeyboardKey.Code.ArrowLeft)
		{
			input.ProcessLeftArrow(false);
		}
		else if (key.code == GSOnScreenKeyboardKey.Code.ArrowRight)
		{
			input.ProcessRightArrow(false);
		}
		else if (key.code == GSOnScreenKeyboardKey.Code.Backspace)
		{
			input.ProcessBackspace();
		}
		else if (key.code == GSOnScreenKeyboardKey.Code.Space)
		{
			input.Insert(" ");
		}
		else if (key.code == GSOnScreenKeyboardKey.Code.Enter)
		{
			HideImpl(input.value);
		}
	}

	public static void OnButtonPressed(GSOnScreenKeyboardKey key)
	{
		if (instance != null)
		{
			instance.OnButtonPressedImpl(key);
		}
	}
}
