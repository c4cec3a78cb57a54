/*
 * Holds one decal's serialized settings and, at runtime, its loaded textures. DecalLibrary fills
 * the textures through SetContent and counts each load with AddRef. ReleaseRef unloads the
 * textures once every load has been released. SetMaterial then binds those textures to a projector
 * material and picks the shader pass by decal type.
 */
using UnityEngine;
using CarVisual;

[System.Serializable]
public class Decal
{
	[SerializeField]
	private string _decalId;
	[SerializeField]
	private DecalDesc.DecalType _decalType;
	[SerializeField]
	private int _decalPackIndex;
	[SerializeField]
	private float _fieldSmooth;
	[SerializeField]
	private float _aspect;
	[SerializeField]
	private Money _price;
	[SerializeField]
	private string _iconPath;

	/// <summary>
	/// Color texture for Image decals and shape texture for Shape decals; IsLoaded checks only this
	/// field.
	/// </summary>
	private Texture2D _tex1;
	private Texture2D _tex2;

	private int _refCount;

	public void Init(int decalPackIndex, string decalId, DecalDesc.DecalType decalType, string iconPath, float fieldSmooth, float aspect, Money price)
	{
		_decalId = decalId;
		_decalType = decalType;
		_decalPackIndex = decalPackIndex;
		_fieldSmooth = fieldSmooth;
		_aspect = aspect;

		_iconPath = iconPath;

		_price = price;
	}

	public string decalId
	{
		get { return _decalId; }
	}

	public DecalDesc.DecalType decalType
	{
		get { return _decalType; }
	}

	public DecalPack decalPack
	{
		get { return DecalLibrary.instance.packs[_decalPackIndex]; }
	}

	public float aspect
	{
		get { return _aspect; }
	}

	public Texture2D icon
	{
		get { return ResourcesLoader.Load(_iconPath) as Texture2D; }
	}

	public Texture2D bitmap
	{
		get { return _tex1; }
	}

	public Texture2D alpha
	{
		get { return _tex2; }
	}

	public Texture2D shape
	{
		get { return _tex1; }
	}

	public Money price
	{
		get { return _price; }
		set { _price = value; }
	}

	public Coroutine LoadContentAsync()
	{
		return CoroutineStarter.StartCoroutine(DecalLibrary.instance.LoadContentAsync(this));
	}

	public void LoadContent()
	{
		DecalLibrary.instance.LoadContent(this);
	}

	public bool IsLoaded()
	{
		return _tex1 != null;
	}

	public void SetContent(Texture2D tex1, Texture2D tex2 = null)
	{
		_tex1 = tex1;
		_tex2 = tex2;
	}

	public void AddRef()
	{
		++_refCount;
	}

	public void ReleaseRef()
	{
		// Each load must be matched by one release. Reaching zero frees both textures; going below
		// zero only logs an error.
		--_refCount;

		if (_refCount == 0)
		{
			UnloadContent();
		}
		else if (_refCount < 0)
		{
			Debug.LogError("Ref count logic is broken: " + _refCount);
		}
	}

	public short GetShortDecalId()
	{
		return GetShortDecalId(decalId);
	}

	public static short GetShortDecalId(string decalId)
	{
		// Concatenates the decimal digits found among the last six characters, so the id needs six
		// or more characters. For example, "flame_0107" scans "e_0107" and yields 107.
		short id = 0;
		for (int i = decalId.Length - 6; i < decalId.Length; i++)
		{
			if (decalId[i] >= '0' && decalId[i] <= '9')
			{
				id *= 10;
				id += (short)(decalId[i] - '0');
			}
		}

		return id;
	}

	private void UnloadTexture(ref Texture2D tex)
	{
		if (tex)
		{
			Resources.UnloadAsset(tex);
			tex = null;
		}
	}

	public void UnloadContent()
	{
		UnloadTexture(ref _tex1);
		UnloadTexture(ref _tex2);
		// Resetting the count lets UnloadAll free the textures regardless of how many references
		// are still outstanding.
		_refCount = 0;
	}

	public float getFieldDelta(float scale)
	{
		// With smooth 0.5 the field size is 10^-1 = 0.1. At scale 0.5 that gives 0.2, so
		// SetMaterial uses the alpha range 0.3 to 0.7. The result is capped at 0.5.
		float fieldSize = Mathf.Pow(10.0f, Mathf.Lerp(-3.0f, 1.0f, _fieldSmooth));
		float fieldDelta = Mathf.Clamp(fieldSize / scale, 0.0f, 0.5f);
		return fieldDelta;
	}

	public void SetMaterial(Material material, CarDecalDesc decalInfo, Matrix4x4 mtx)
	{
		// SetPass comes last because it activates the pass with the property values set before it.
		material.SetMatrix(ShaderPropertyIds.inst.ObjectToProjector, mtx);
		material.SetTexture(ShaderPropertyIds.inst.CurLayerTexture, _tex1);

		if (decalType == DecalDesc.DecalType.Shape)
		{
			material.color = decalInfo.color;
			float fieldDelta = getFieldDelta(decalInfo.scale);
			material.SetFloat(ShaderPropertyIds.inst.AlphaMin, 0.5f - fieldDelta);
			material.SetFloat(ShaderPropertyIds.inst.AlphaMax, 0.5f + fieldDelta);
			material.SetPass(1);
		}
		else
		{
			material.SetTexture(ShaderPropertyIds.inst.CurLayerTextureAlpha, _tex2);
			material.SetPass(0);
		}
	}
}
