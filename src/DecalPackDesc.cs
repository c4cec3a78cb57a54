/*
 * Scene component that lists a decal pack's title, icon and per-decal entries, with lookups over
 * those entries.
 */
using UnityEngine;


public class DecalPackDesc : MonoBehaviour{
	public string[] getDecalIdArray()
	{
		// Each id is the GameObject name, a slash and the entry name; an object named Flames with
		// entry f01 gives Flames/f01.
		string str = gameObject.name + "/";
        string[] decalIds = new string[_info.Length];
		for (int i = 0; i < _info.Length; ++i)
		{
			decalIds[i] = str + _info[i].name;
		}
		return decalIds;
    }

	public DecalInfo getDecalInfo(string decalName)
	{
		// Returns the first entry with a matching name, or null.
		foreach (DecalInfo info in _info)
		{
			if (info.name == decalName) return info;
		}
		return null;
	}

	public Texture2D icon { get { return _icon; } }

	public DecalInfo[] info { get { return _info; } }

	public string title { get { return _title; } }

	[SerializeField]
	private Texture2D _icon;

	[SerializeField]
	private DecalInfo[] _info;

	[SerializeField]
	private string _title;

	[System.Serializable]
	public class DecalInfo
	{
		public string name;
		public int sizeInMemory;
	}
}
