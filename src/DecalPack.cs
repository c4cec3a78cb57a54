/*
 * Serializable pack of decals with an icon and a display name. OnAwake builds the id lookup that
 * FindDecal relies on, so it must run first.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DecalPack
{
	[SerializeField]
	private Texture2D _icon;
	[SerializeField]
	private string _packId;
	[SerializeField]
	private string _displayedName;
	[SerializeField]
	private Decal[] _decals;

	private Dictionary<string, Decal> _decalIdToDecal;

	public void Init(Texture2D icon, string packId, string displayedName, Decal[] decals)
	{
		_icon = icon;
		_packId = packId;
		_displayedName = displayedName;
		_decals = decals;
	}

	public void OnAwake()
	{
		_decalIdToDecal = new Dictionary<string, Decal>();
		foreach (Decal decal in _decals)
		{
			// A repeated decal id makes Dictionary.Add throw.
			_decalIdToDecal.Add(decal.decalId, decal);
		}
	}

	public Decal FindDecal(string decalId)
	{
		Decal decal;
		// An unknown id gives null.
		if (_decalIdToDecal.TryGetValue(decalId, out decal)) return decal;
		return null;
	}

	public Texture2D icon
	{
		get { return _icon; }
	}

	public string packId
	{
		get { return _packId; }
	}

	public string displayedName
	{
		get { return _displayedName; }
	}

	public Decal[] decals
	{
		get { return _decals; }
	}

	public short shortPackId
	{
		get
		{
			// Concatenates every digit in packId and is recomputed on each read, so "pack_12"
			// gives 12. A pack with no decals reports -1.
			short id = 0;
			for (int i = 0; i < packId.Length; i++)
			{
				if (packId[i] >= '0' && packId[i] <= '9')
				{
					id *= 10;
					id += (short)(packId[i] - '0');
				}
			}

			if (decals.Length == 0)
				return -1;

			return id;
		}
	}
}
