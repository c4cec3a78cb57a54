using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Disables, by group, the toggles and colliders listed on the ToDisableComponents parts beneath
/// it, and can give back what one call disabled.
/// </summary>
public class ComponentsDisabler : MonoBehaviour
{
	private List<ToDisableComponents> parts = new List<ToDisableComponents>();

	private int nextRollbackId;

	public void Add(ToDisableComponents part)
	{
		if (!parts.Contains(part))
		{
			parts.Add(part);
		}
	}

	/// <summary>
	/// Disables group eventId on every part; includeInactive also takes parts under inactive
	/// children, which never registered themselves. With rollback the call returns an id that
	/// Rollback accepts, else -1.
	/// </summary>
	public int DisableAll(int eventId, bool includeInactive, bool rollback)
	{
		if (includeInactive)
		{
			foreach (ToDisableComponents part in GetComponentsInChildren<ToDisableComponents>(true))
			{
				Add(part);
			}
		}
		int id = rollback ? nextRollbackId++ : -1;
		parts.RemoveAll(p => !p);
		foreach (ToDisableComponents part in parts)
		{
			part.DisableComponents(eventId, id);
		}
		return id;
	}

	public void Rollback(int id)
	{
		parts.RemoveAll(p => !p);
		foreach (ToDisableComponents part in parts)
		{
			part.Rollback(id);
		}
	}
}
