/*
 * Base for per-screen controller mediators. Init stores the screen and controller, focuses the
 * first active control, runs the subclass's OnInited and only then sets inited. The enable and
 * disable overrides run only after that. While enabled, it listens for screen-stack changes and,
 * when its own screen is current, refocuses and calls onScreenChanged_Impl.
 */
using UnityEngine;

public class TvOSScreenMediator : MonoBehaviour
{
	protected TvOSInputController inputController;
	protected IScreen screen;
	private EventDelegate onScreenChangedDelegate;
	protected ScreenController screenController { get { return ScreenController.instance; } }
	protected bool inited { get; private set; }

	public void Init(IScreen screen, TvOSInputController input)
	{
		this.screen = screen;
		inputController = input;
		inputController.SetFirstActiveControl();
		OnInited();
		inited = true;
		FixNGUI();
	}

	void Awake()
	{
		// One delegate object is created here, so the same instance can be added on enable and
		// removed on disable or destroy.
		onScreenChangedDelegate = new EventDelegate(() =>
		{
			onScreenChanged();
		});
	}

	void OnEnable()
	{
		// Skipped if no ScreenController instance exists yet.
		if (screenController)
		{
			screenController.onScreenStackChanged.Add(onScreenChangedDelegate);
		}
		if (inited)
		{
			OnEnable_Impl();
		}
		FixNGUI();
	}

	void OnDisable()
	{
		if (screenController)
		{
			screenController.onScreenStackChanged.Remove(onScreenChangedDelegate);
		}
		if (inited)
		{
			OnDisable_Impl();
		}
	}

	void OnDestroy()
	{
		if (screenController)
		{
			screenController.onScreenStackChanged.Remove(onScreenChangedDelegate);
		}
	}

	void onScreenChanged()
	{
		if (gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			// Reacts only when this mediator's own screen is the current one.
			if (screenController.current == this.screen)
			{
				inputController.SetFirstActiveControl();
				onScreenChanged_Impl();
			}
		}
	}

	protected virtual void OnInited() { }

	protected virtual void OnDisable_Impl() { }
	protected virtual void OnEnable_Impl() { }
	protected virtual void onScreenChanged_Impl() { }

	void FixNGUI()
	{
		// Turning TvOSControl off and on again refreshes it after init and after each enable.
		TvOSControl.Instance.SetActive(false);
		TvOSControl.Instance.SetActive(true);
	}
}
