/*
 * Lazily created singleton that owns every decal pack, resolves pack and decal ids, and loads or
 * unloads decal textures from Resources. Each load stores textures on the Decal and adds one
 * reference. A decal that is already loaded only gains a reference. Short numeric decal ids map
 * back to string ids through each pack's short id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DecalLibrary : MonoBehaviour
{
	
	[SerializeField]
	private DecalPack[] _packs;

	private Dictionary<string, DecalPack> _packIdToPack;

	private static GameObject _libraryPrefab = null;
	private static DecalLibrary _instance;

	public DecalPack[] packs
	{
		get { return _packs; }
	}

	public static DecalLibrary instance
	{
		get
		{
			// In play mode the prefab is cloned, so Unity runs Awake itself. In edit mode the
			// prefab's own component is used, and Awake is called by hand to build the lookup
			// tables.
			if (_instance == null)
			{
				if (_libraryPrefab == null)
				{
					_libraryPrefab = ResourcesLoader.Load<GameObject>("Decals/DecalLibrary");
				}

				if (Application.isPlaying)
				{
					GameObject go = GameObject.Instantiate(_libraryPrefab);
					_instance = go.GetComponent<DecalLibrary>();
				}
				else
				{
					_instance = _libraryPrefab.GetComponent<DecalLibrary>();
					_instance.Awake();
				}
			}

			return _instance;
		}
	}

	public void Init(DecalPack[] packs)
	{
		_packs = packs;
	}

	private void Awake()
	{
		_packIdToPack = new Dictionary<string, DecalPack>();
		foreach (DecalPack pack in _packs)
		{
			// Dictionary.Add throws on a repeated pack id. OnAwake builds each pack's own decal
			// lookup.
			_packIdToPack.Add(pack.packId, pack);
			pack.OnAwake();
		}
	}

	private void OnDestroy()
	{
		UnloadAll();
	}

	public DecalPack FindDecalPack(string packId)
	{
		DecalPack pack = null;
		_packIdToPack.TryGetValue(packId, out pack);
		return pack;
	}

	public Decal FindDecal(string packId, string decalId)
	{
		DecalPack pack;
		if (_packIdToPack.TryGetValue(packId, out pack))
		{
			return pack.FindDecal(decalId);
		}

		return null;
	}

	public IEnumerator LoadContentAsync(Decal decal)
	{
		if (decal.IsLoaded())
		{
			decal.AddRef();
			yield break;
		}

		// Image decals load the color texture, then the alpha texture, in sequence. Types other
		// than Image and Shape load nothing and add no reference.
		if (decal.decalType == DecalDesc.DecalType.Image)
		{
			ResourcesLoaderRequest bitmapRequest = ResourcesLoader.LoadAsync(GetBitmapPath(decal));
			yield return bitmapRequest.request;
			ResourcesLoaderRequest alphaRequest = ResourcesLoader.LoadAsync(GetAlphaPath(decal));
			yield return alphaRequest.request;
			decal.SetContent(bitmapRequest.asset as Texture2D, alphaRequest.asset as Texture2D);
			decal.AddRef();
		}
		else if (decal.decalType == DecalDesc.DecalType.Shape)
		{
			ResourcesLoaderRequest shapeRequest = ResourcesLoader.LoadAsync(GetShapePath(decal));
			yield return shapeRequest.request;
			decal.SetContent(shapeRequest.asset as Texture2D);
			decal.AddRef();
		}
	}

	public string GetPackIdByShortDecalId(short shortId)
	{
		// The hundreds and higher digits of a short decal id are the pack's short id, so 107 gives
		// pack 1. The id must belong to an existing pack.
		short shortPackId = (short)(shortId / 100);

		return System.Array.Find(packs, p => p.shortPackId == shortPackId).packId;
	}

	public string GetDecalIdByShortId(short shortId)
	{
		DecalPack pack;
		_packIdToPack.TryGetValue(GetPackIdByShortDecalId(shortId), out pack);
		return System.Array.Find(pack.decals, p => p.GetShortDecalId() == shortId).decalId;
	}

	public void LoadContent(Decal decal)
	{
		if (decal.IsLoaded())
		{
			decal.AddRef();
			return;
		}

		if (decal.decalType == DecalDesc.DecalType.Image)
		{
			Texture2D tex1 = ResourcesLoader.Load<Texture2D>(GetBitmapPath(decal));
			Texture2D tex2 = ResourcesLoader.Load<Texture2D>(GetAlphaPath(decal));
			decal.SetContent(tex1, tex2);
			decal.AddRef();
		}
		else if (decal.decalType == DecalDesc.DecalType.Shape)
		{
			Texture2D tex = ResourcesLoader.Load<Texture2D>(GetShapePath(decal));
			decal.SetContent(tex);
			decal.AddRef();
		}
	}

	public void UnloadAll()
	{
		// Frees every loaded decal regardless of its reference count and resets those counts to
		// zero.
		for (int i = 0; i < _packs.Length; i++)
		{
			DecalPack pack = _packs[i];
			for (int j = 0; j < pack.decals.Length; j++)
			{
				Decal decal = pack.decals[j];
				if (decal.IsLoaded())
				{
					decal.UnloadContent();
				}
			}
		}
	}

	private string GetBitmapPath(Decal decal)
	{
		// Resource paths take the form Decals/<packId>/<decalId> with a .color, .alpha or .shape
		// suffix.
		return "Decals/" + decal.decalPack.packId + "/" + decal.decalId + ".color";
	}

	private string GetAlphaPath(Decal decal)
	{
		return "Decals/" + decal.decalPack.packId + "/" + decal.decalId + ".alpha";
	}

	private string GetShapePath(Decal decal)
	{
		return "Decals/" + decal.decalPack.packId + "/" + decal.decalId + ".shape";
	}
}
