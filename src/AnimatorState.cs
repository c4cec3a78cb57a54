/*
 * Drives the Animator parameters enabled, pressed, locked, toggleOn and selected from UI events on
 * a button, toggle or selector. The static constructor hashes the parameter names once.
 * paramStates, indexed by ParamName, records whether each parameter exists and its type, and every
 * getter and setter checks it before touching the animator. Awake fills in missing paramStates,
 * hooks toggle and selector events and runs Update once. After that, Update polls the enabled
 * state of the toggle or button and writes it only when it changes.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AnimatorState : MonoBehaviourCached
{
	[Serializable]
	public class ParamInfo
	{
		public ParamName name;
		public bool hasParam;
		public ParamType type = ParamType.None;
	}

	/// <summary>
	/// The order must match ParamName, because Hashes is indexed by the enum value.
	/// </summary>
	static readonly string[] Names = new[] { "enabled", "pressed", "locked", "toggleOn", "selected" };
	static readonly int[] Hashes;
	public enum ParamName
	{
		enabled,
		pressed,
		locked,
		toggleOn,
		selected,
		/// <summary>
		/// LastParam is the parameter count and sizes paramStates.
		/// </summary>
		LastParam
	}

	public enum ParamType
	{
		/// <summary>
		/// None (-1) means the type is unknown, and IsCorrectParam accepts it for every type.
		/// </summary>
		None = -1,
		Float = AnimatorControllerParameterType.Float,
		Int = AnimatorControllerParameterType.Int,
		Bool = AnimatorControllerParameterType.Bool,
		Trigger = AnimatorControllerParameterType.Trigger
	}


	static AnimatorState()
	{
		Hashes = new int[Names.Length];
		for (int i = 0; i < Names.Length; i++)
			Hashes[i] = Animator.StringToHash(Names[i]);
	}

	public Animator animator;
	public UIButton button;
	public ToggleSelector selector;
	public UIToggle toggle;
	/// <summary>
	/// When true, enabled is read from the toggle; when false, from the button.
	/// </summary>
	[SerializeField]
	bool toggleState;

	[SerializeField]
	ParamInfo[] paramStates;

	public bool locked { get { return GetBool(ParamName.locked); } set { SetBool(ParamName.locked, value);} }

	State enabledState;
	
	public bool hasSelectedParam = true;
	
	#region API

	/// <summary>
	/// A parameter passes when it exists and its stored type matches or is negative. For example,
	/// selected stored as Int fails IsBool, so OnSelect sets nothing while OnChangeSelected sets
	/// it.
	/// </summary>
	bool IsCorrectParam(ParamName name, ParamType type)
	{
		int nameId = (int)name;
		if (!paramStates[nameId].hasParam)
			return false;
		return paramStates[nameId].type == type
		       || (int)paramStates[(int)name].type < 0;
	}

	bool IsBool(ParamName name)
	{
		return IsCorrectParam(name, ParamType.Bool);
	}

	bool IsInteger(ParamName name)
	{
		return IsCorrectParam(name, ParamType.Int);
	}

	bool IsFloat(ParamName name)
	{
		return IsCorrectParam(name, ParamType.Float);
	}

	bool IsTrigger(ParamName name)
	{
		return IsCorrectParam(name, ParamType.Trigger);
	}

	bool GetBool(ParamName name)
	{
		if (!IsBool(name))
			return false;

		return animator.GetBool(Hashes[(int) name]);
	}

	void SetBool(ParamName name, bool value)
	{
		if (!IsBool(name))
			return;

		// Setters go through AnimatorExecute, so they do nothing while the object is inactive.
		AnimatorExecute(() => animator.SetBool(Hashes[(int)name], value));
	}

	int GetInteger(ParamName name)
	{
		if (!IsInteger(name))
			return 0;

		return animator.GetInteger(Hashes[(int)name]);
	}

	void SetInteger(ParamName name, int value)
	{
		if (!IsInteger(name))
			return;

		AnimatorExecute(() => animator.SetInteger(Hashes[(int)name], value));
	}

	float GetFloat(ParamName name)
	{
		if (!IsFloat(name))
			return 0;

		return animator.GetFloat(Hashes[(int)name]);
	}

	void SetFloat(ParamName name, float value)
	{
		if (!IsFloat(name))
			return;

		AnimatorExecute(() => animator.SetFloat(Hashes[(int)name], value));
	}

	void SetTrigger(ParamName name)
	{
		if (!IsTrigger(name))
			return;

		AnimatorExecute(() => animator.SetTrigger(Hashes[(int)name]));
	}

	#endregion

	void Start()
	{
	}

	void AnimatorExecute(Action action)
	{
		// activeInHierarchy also fails when a parent is inactive.
		if (cachedGameObject.activeSelf && cachedGameObject.activeInHierarchy && action != null)
			action();
	}

	string LongName()
	{
		string res = name;
		for (var parent = transform.parent; parent != null; parent = parent.parent)
			res += " from " + parent.name;
		return res;
	}

	void Awake()
	{
		if (!animator)
			animator = GetComponent<Animator>();
		if (animator)
			animator.logWarnings = false;
		// When paramStates is missing or too short, every parameter is assumed present with type
		// None, which every setter accepts.
		if (paramStates == null || paramStates.Length < (int) ParamName.LastParam)
		{
			Debug.Log("Animator state " + LongName() + " has no cached values for " + (animator ? animator.name : "null"));
			paramStates = new ParamInfo[(int) ParamName.LastParam];
			for (int i = 0; i < (int) ParamName.LastParam; i++)
			{
				paramStates[i] = new ParamInfo { name = (ParamName)i, hasParam = true };
			}
		}
		if (!toggle)
			toggle = GetComponent<UIToggle>();
		if (toggle)
		{
			EventDelegate eventDelegate = new EventDelegate(OnToggle);
			toggle.onChange.Add(eventDelegate);
			// Runs once so the animator matches the toggle's current value.
			OnToggle();
		}
		if (selector)
		{
			selector.AddListener(OnChangeSelected);
			OnChangeSelected();
		}
		// Gives the enabled parameter its first value.
		Update();
	}
	void OnEnable()
	{
		if (animator)
		{
			animator.logWarnings = false;
			SetBool(ParamName.enabled, true);
			OnToggle();
			OnChangeSelected();
		}
		// Forces Update to write enabled on its next run, whatever the previous value was.
		enabledState = State.NotSettuped;
	}

	void OnDisable()
	{
		if (animator)
			SetBool(ParamName.enabled, false);
	}

	void OnPress(bool pressed)
	{
		SetBool(ParamName.pressed, pressed);
	}

	private void OnToggle()
	{
		if (toggle && toggle.enabled)
			SetBool(ParamName.toggleOn, toggle.value);
	}

	private void OnSelect(bool selected)
	{
		if (!hasSelectedParam)
			return;

		SetBool(ParamName.selected, selected);
	}

	private void OnChangeSelected()
	{
		if (!hasSelectedParam)
			return;

		if (selector)
			SetInteger(ParamName.selected, selector.selected);
	}

	private enum State
	{
		NotSettuped,
		True,
		False
	}

	bool isEnabled
	{
		get
		{
			return toggleState ? toggle.enabled : button.isEnabled;
		}
	}

	void Update()
	{
		// Writes enabled only when it differs from the last frame, or after a reset to
		// NotSettuped.
		if(toggleState? toggle != null : button != null)
		{
			switch (enabledState)
			{
				case State.NotSettuped:
					SetBool(ParamName.enabled, isEnabled);
					break;
				case State.True:
					if (!isEnabled)
						SetBool(ParamName.enabled, false);
					break;
				case State.False:
					if (isEnabled)
						SetBool(ParamName.enabled, true);
					break;
			}
			enabledState = isEnabled ? State.True : State.False;
		}
	}
}
