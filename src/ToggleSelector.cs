/*
 * Runs a group of UIToggles as a single choice held in an index, where -1 means none. Each frame
 * Update_Impl reads toggle values into the index. Select writes it back to the toggles, notifies
 * listeners on change and saves it in a static map under a parentName.objectName id. Awake and
 * OnEnable restore that saved choice, and RebuildSelector reloads the toggles from children one
 * frame later, blocking updates until then. SelectNext and SelectPrev step through active toggles
 * with optional looping, and a joystick button can click the current toggle once EnableSendOnClick
 * has been called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class ToggleSelector : UIInputEnable
{
	/// <summary>
	/// Cache for GetId. It is cleared in OnDisable, so ids are rebuilt from the current names after
	/// the object is re-enabled.
	/// </summary>
	private Dictionary<GameObject, string> _gameObjectToId = new Dictionary<GameObject, string>();

	public enum Direction
	{
		Left,
		Right,
	}

	[System.Serializable]
	public class ListenerRef
	{
		public GameObject listener;
		public string message;

		public ListenerRef()
		{
		}

		public ListenerRef(GameObject o, string m)
		{
			listener = o;
			message = m;
		}
	}

	public bool oneAlwaysSelected = false;
	public List<UIToggle> toggles = new List<UIToggle>();
	public List<ListenerRef> listeners = new List<ListenerRef>();
	private List<System.Action> runtimeListeners = new List<System.Action>();
	/// <summary>
	/// Static, so saved choices outlive any single selector. Keyed by the selector's id, with the
	/// selected toggle's id as the value.
	/// </summary>
	public static Dictionary<string, string> savedPositions =
		new Dictionary<string, string>();
	public bool savePosition = true;

	public bool disableCollidersIfSelected = true;
	public bool isLoop = true;
	public  bool restoreSelectionOnStart = true;

	private bool _sendOnClick = false;

	public event System.Action<Direction> OnEndOfToggleLoop;

	private int _selected = 0;

	public int selected
	{
		get { return _selected; }
		set { Select(value); }
	}

	public UIToggle current
	{
		// Null when nothing is selected (-1) or when the list is empty.
		get { return (selected >= 0 && toggles.Count > 0) ? toggles[selected] : null; }
	}

	string id
	{
		get
		{
			return GetId(gameObject);
		}
	}

	private string GetId(GameObject obj)
	{
		string id;
		if (!_gameObjectToId.TryGetValue(obj, out id))
		{
			// The id is "parent.name"; for example, a toggle Tab1 under Tabs gives "Tabs.Tab1".
			// The object must have a parent transform.
			id = string.Format("{0}.{1}", obj.transform.parent.name, obj.name);
			_gameObjectToId.Add(obj, id);
		}

		return id;
	}

	List<UIToggle> toggleActiveList
	{
		get
		{
			// Rebuilt on every read and skips destroyed or inactive toggles.
			return toggles.Where(t => t != null && t.isActiveAndEnabled).ToList();
		}
	}

	virtual protected void Awake()
	{
		if (!restoreSelectionOnStart)
			return;
		// With no toggles assigned, they are collected from children a frame later and restored
		// then. While that rebuild is pending, Select returns early, so the RestoreSelection call
		// below changes nothing.
		if (toggles.Count == 0)
			RebuildSelector(RestoreSelection);
		else
			toggles.RemoveAll(t => t == null);

		RestoreSelection();
	}

	void OnDisable()
	{
		_gameObjectToId.Clear();
	}

	virtual protected void OnEnable()
	{
		if (restoreSelectionOnStart)
		{
			RestoreSelection();
		}
		else
		{
			// Without restoring, every toggle is switched off, but _selected keeps its old value.
			foreach(var t in toggles)
				if(t != null)
				{
					t.value = false;
				}
		}
	}
	protected void RestoreSelection()
	{
		if (savePosition == false)
			return;
		if (savedPositions.ContainsKey(id))
		{
			// Finds the saved toggle id among the current toggles; a saved id that matches none
			// falls back to index 0.
			int t = toggles.FindIndex(a => a != null && GetId(a.gameObject) == savedPositions[id]);
			if (t >= 0)
				selected = t;
			else
				selected = 0;
		}
		else
		{
			// With nothing saved, re-applies the current index to the toggles, which also stores
			// it.
			Select(_selected);
		}
	}

	override protected void Update_Impl()
	{
		if (rebuildSelector)
			return;

		if (_sendOnClick && Joystick.GetKeyUp(KeyCode.JoystickButton0))
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			ClickOnCurrentToggle();
		}

		bool isTogglePressed = false;

		// Only the first toggle that is on but not yet selected is taken per frame; the loop stops
		// there.
		for (int i = 0; i < toggles.Count; i++)
		{
			isTogglePressed |= toggles[i].value;

			if (toggles[i].value && selected != i)
			{
				selected = i;
				break;
			}

		}

		if (!isTogglePressed)
		{
			int setTo = oneAlwaysSelected ? 0 : -1;
			if (selected != setTo)
				selected = oneAlwaysSelected ? 0 : -1;
		}
		if (oneAlwaysSelected)
		{
			// The upper bound is the last index, or 0 when the list is empty.
			int correct = Mathf.Clamp(selected, 0, Mathf.Max(0, toggles.Count - 1));
			if (selected != correct)
				selected = correct;

			if (disableCollidersIfSelected)
				for (int i = 0; i < toggles.Count; i++)
					toggles[i].GetComponent<BoxCollider>().enabled = i != selected;
		}
	}

	/// <summary>
	/// Sets the index and turns on only the toggle at that index; -1 or an out-of-range value turns
	/// all of them off. Listeners fire only when the index actually changed, last-added first, and
	/// the saved position is rewritten on every call.
	/// </summary>
	public void Select(int value)
	{
		if (rebuildSelector) return;
		bool selectionChanged = _selected != value;

		_selected = value;

		for (int i = 0; i < toggles.Count; i++)
		{
			if (_selected == i) toggles[i].value = true;
			else toggles[i].value = false;
		}
		if (selectionChanged)
		{
			for (int i = listeners.Count - 1; i >= 0; --i)
			{
				ListenerRef l = listeners[i];
				l.listener.SendMessage(l.message);
			}

			for (int i = runtimeListeners.Count - 1; i >= 0; --i)
			{
				runtimeListeners[i]();
			}
		}
		if (savePosition)
		{
			string selectValue = _selected < 0 || _selected >= toggles.Count ? string.Empty : GetId(toggles[_selected].gameObject);
			// Removing before adding replaces an earlier entry, so Add never meets a duplicate
			// key.
			savedPositions.Remove(id); 
			savedPositions.Add(id, selectValue);
		}
	}

	public void AddListener(System.Action listener)
	{
		if (!runtimeListeners.Contains(listener))
		{
			runtimeListeners.Add(listener);
		}
	}

	public void RemoveListener(System.Action listener)
	{
		runtimeListeners.Remove(listener);
	}

	public void SelectPrev()
	{
		if(!enabled || !enableInput)
			return;
		Select(GetNextIndex(true));
	}

	public void SelectNext()
	{
		if(!enabled || !enableInput)
			return;
		Select(GetNextIndex(false));
	}

	/// <summary>
	/// Steps one place from the current toggle within the active list and maps the result back to
	/// its index in the full list; returns -1 if no toggle is active. If the current toggle is not
	/// active, FindIndex gives -1, so next lands on the first active toggle and prev on the last
	/// one (or on the first one without looping).
	/// </summary>
	int GetNextIndex(bool prev)
	{
		List<UIToggle> toggleList = toggleActiveList;
		if (toggleList.Count == 0)
			return -1;

		int index = toggleList.FindIndex(t => t == current);
		index = NormalizeIndex(index, toggleList.Count, prev);

		int startIndex = index;

		while (toggleList[index].isActiveAndEnabled == false)
		{
			index = NormalizeIndex(index, toggleList.Count, prev);
			if(index == startIndex)
			{
				index = selected;
				break;
			}
		}

		return toggles.FindIndex(t => t == toggleList[index]);
	}

	/// <summary>
	/// Moves one step, then wraps when isLoop is set or otherwise clamps and raises
	/// OnEndOfToggleLoop for the side reached. For example, with count 3 and index 2, stepping next
	/// gives 0 when looping, or stays at 2 and raises Right when not.
	/// </summary>
	int NormalizeIndex(int index, int count, bool prev)
	{
		if (prev)
		{
			index--;
		}
		else
		{
			index++;
		}

		int lastIndex = count - 1;

		if(index < 0)
		{
			if (isLoop)
			{
				index = lastIndex;
			}
			else
			{
				index = 0;
				if (OnEndOfToggleLoop != null)
					OnEndOfToggleLoop(Direction.Left);
			}
		}
		if(index > lastIndex)
		{
			if (isLoop)
			{
				index = 0;
			}
			else
			{
				index = lastIndex;
				if (OnEndOfToggleLoop != null)
					OnEndOfToggleLoop(Direction.Right);
			}
		}
		return index;
	}

	void ClickOnCurrentToggle()
	{
		if (selected >= 0 && selected < toggles.Count)
		{
			// DontRequireReceiver stops a toggle without an OnClick handler from logging an error.
			toggles[selected].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void EnableSendOnClick()
	{
		_sendOnClick = true;
	}

	/// <summary>
	/// While true, Update_Impl and Select return early until WaitOneFrame reloads the list.
	/// </summary>
	bool rebuildSelector = false;

	public void RebuildSelector(System.Action callback = null)
	{
		rebuildSelector = true;

		// Stops any pending rebuild, along with any other coroutines on this component, so only
		// the latest callback runs.
		StopAllCoroutines();
		StartCoroutine(WaitOneFrame(callback));
	}

	IEnumerator WaitOneFrame(System.Action callback = null)
	{
		yield return null;
		// Only toggles on active objects are collected, because includeInactive is not passed.
		toggles = new List<UIToggle>(transform.GetComponentsInChildren<UIToggle>());

		rebuildSelector = false;

		if (callback != null)
			callback();
	}

	/// <summary>
	/// Selects, in the full list, the index of the last active toggle; does nothing if no toggle is
	/// active.
	/// </summary>
	public void SelectLastActive()
	{
		List<UIToggle> toggleList = toggleActiveList;
        if (toggleList.Count == 0)
            return;

		selected = toggles.FindIndex(t => t == toggleList[toggleList.Count - 1]);
	}

	public void SelectFirstActive()
	{
		List<UIToggle> toggleList = toggleActiveList;
		if (toggleList.Count == 0)
			return;

		selected = toggles.FindIndex(t => t == toggleList[0]);
	}

	/// <summary>
	/// Selects index 0 directly, without firing listeners, saving the position or checking for a
	/// pending rebuild.
	/// </summary>
	public void ResetSelector()
	{
		_selected = 0;
		for(var i = 0; i < toggles.Count; i++)
		{
			toggles[i].value = _selected == i;
		}
	}
}
