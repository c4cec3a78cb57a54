using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A menu tutorial under Career: Activate runs each time it is enabled, and waits for the screens
/// the player must reach.
/// </summary>
public abstract class TutorialBase : MonoBehaviour
{
	static Dictionary<Type, IScreen> _screens = new Dictionary<Type, IScreen>();

	protected abstract IEnumerator Activate();

	void OnEnable()
	{
		StartCoroutine(Activate());
	}

	protected static bool TipWasShowed(MenuTips.TipType tip)
	{
		return Career.TipWasShowed(tip);
	}

	/// <summary>
	/// True when the loaded screen of type T is the current one; no screen is created for this.
	/// </summary>
	public static bool IsScreen<T>() where T : IScreen
	{
		ScreenController controller = ScreenController.instance;
		if (!controller)
			return false;
		IScreen screen;
		if (!_screens.TryGetValue(typeof(T), out screen) || !screen)
		{
			screen = controller.GetScreen<T>(false);
			if (!screen)
				return false;
			_screens[typeof(T)] = screen;
		}
		return controller.current == screen;
	}

	/// <summary>
	/// The screens belong to the ScreenController being destroyed.
	/// </summary>
	public static void ClearScreensCache()
	{
		_screens.Clear();
	}

	protected static IEnumerator WaitForScreen<T>() where T : IScreen
	{
		while (!IsScreen<T>())
			yield return null;
	}

	public static IEnumerator WaitForAnotherScreen<T>() where T : IScreen
	{
		while (IsScreen<T>())
			yield return null;
	}

	/// <summary>
	/// Once the screen is the current one, selects the control for the TV remote.
	/// </summary>
	protected static IEnumerator SelectControlOnScreenTVOS(IScreen screen, GameObject control)
	{
		while (ScreenController.instance && ScreenController.instance.current != screen)
			yield return null;
		UIKeyNavigation.SelectKeyNavigation(control.GetComponent<UIKeyNavigation>());
	}

	protected static IEnumerator SelectControlOnScreenTVOS(IScreen screen, Component control)
	{
		return SelectControlOnScreenTVOS(screen, control.gameObject);
	}
}
