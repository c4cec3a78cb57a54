/*
 * Groups toggles, UI box colliders and colliders by id so a whole group can be switched off at
 * once, optionally recording what was enabled so it can be restored later. Each instance registers
 * with the nearest ComponentsDisabler found on itself or an ancestor, in Awake or Start depending
 * on onStart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToDisableComponents : MonoBehaviour
{
	[Serializable]
	public class Container
	{
		public int groupId;

		public List<UIToggle> toggles = new List<UIToggle>();

		public List<BoxCollider> uiColliders = new List<BoxCollider>();

		public List<Collider> colliders = new List<Collider>();
	}

	public List<Container> containers;

	public bool onStart = true;

	private Dictionary<int, Container> rollbacks = new Dictionary<int, Container>();

	private void Awake()
	{
		if (!onStart)
		{
			Register();
		}
	}

	private void Register()
	{
		Transform transform = base.transform;
		while ((bool)transform)
		{
			ComponentsDisabler component = transform.GetComponent<ComponentsDisabler>();
			if ((bool)component)
			{
				component.Add(this);
				break;
			}
			transform = transform.parent;
		}
	}

	private void Start()
	{
		if (onStart)
		{
			Register();
		}
	}

	private void Update()
	{
	}

	public void DisableComponents(int eventId, int rollBackId = -1)
	{
		// A negative rollback id disables without recording; otherwise only components that were
		// enabled are saved, so Rollback won't turn on ones that were already off. Dictionary.Add
		// throws if that id is still pending.
		bool flag = rollBackId >= 0;
		Container container = (!flag) ? null : new Container();
		if (flag)
		{
			rollbacks.Add(rollBackId, container);
		}
		foreach (Container container2 in containers)
		{
			if (container2.groupId != eventId)
			{
				continue;
			}
			foreach (UIToggle toggle in container2.toggles)
			{
				if (flag && toggle.enabled)
				{
					container.toggles.Add(toggle);
				}
				toggle.enabled = false;
			}
			foreach (BoxCollider uiCollider in container2.uiColliders)
			{
				if (flag && uiCollider.enabled)
				{
					container.uiColliders.Add(uiCollider);
				}
				// Any Animator on a UI collider is switched off with it and back on in Rollback.
				Animator component = uiCollider.GetComponent<Animator>();
				if ((bool)component)
				{
					component.enabled = false;
				}
				uiCollider.enabled = false;
			}
			foreach (Collider collider in container2.colliders)
			{
				if (flag && collider.enabled)
				{
					container.colliders.Add(collider);
				}
				collider.enabled = false;
			}
		}
	}

	public void Rollback(int id)
	{
		Container value;
		if (!rollbacks.TryGetValue(id, out value))
		{
			return;
		}
		foreach (UIToggle toggle in value.toggles)
		{
			toggle.enabled = true;
		}
		foreach (BoxCollider uiCollider in value.uiColliders)
		{
			Animator component = uiCollider.GetComponent<Animator>();
			if ((bool)component)
			{
				component.enabled = true;
			}
			uiCollider.enabled = true;
		}
		foreach (Collider collider in value.colliders)
		{
			collider.enabled = true;
		}
		// Removing the entry lets the same id be used again by a later DisableComponents call.
		rollbacks.Remove(id);
	}
}
