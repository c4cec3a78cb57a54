/*
 * Holds one ClearCoatDesc per ClearCoatType and turns them into ClearCoatSetupData. The singleton
 * comes from a custom factory if one is set, otherwise from resources in play mode. OnEnable fills
 * in blank defaults when nothing was serialized.
 */
using UnityEngine;

public class ClearCoatLibrary : ScriptableObject {
	public interface InstanceFactory {
		ClearCoatLibrary Create();
	};
	
	/// <summary>
	/// Indexed by ClearCoatType value, so it must hold an entry for every type.
	/// </summary>
	[SerializeField]
	private ClearCoatDesc[] _data;

	private static InstanceFactory _instanceFactory;

	private static ClearCoatLibrary _instance;

	public static void SetCustomInstanceFactory(InstanceFactory factory) {
		_instanceFactory = factory;
	}

	public static ClearCoatLibrary instance {
		get	{
			// Cached after the first non-null result. In edit mode without a factory this returns
			// null.
			if (_instance == null) {
				if (_instanceFactory != null) {
					_instance = _instanceFactory.Create();
				} else if (Application.isPlaying) {
					_instance = ResourcesLoader.Load<ClearCoatLibrary>("ClearCoatLibrary");
				}
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Uses a description directly, with no color derivation. The Fresnel constants are (A*R*F,
	/// A*R*(1-F)) for amplifier A, factor R and fresnel F, so 1, 1 and 0.25 give (0.25, 0.75, 0,
	/// 0).
	/// </summary>
	public static ClearCoatSetupData CreateSetupData(ClearCoatDesc descData) {
		ClearCoatSetupData setupData  = new ClearCoatSetupData {
			fresnelConstants = new Vector4(descData.reflectionAmplifier * descData.reflectionFactor * descData.fresnelFactor, descData.reflectionAmplifier * descData.reflectionFactor * (1f - descData.fresnelFactor)),
			reflectionType = descData.reflectionType,
			shininess1 = descData.shininess1,
			specularColor1 = descData.specularColor1,
			shininess2 = descData.shininess2,
			specularColor2 = new Color[]{descData.specularColor2},
			diffuseColor = new Color[]{descData.diffuseColor},
			diffuseMap = descData.diffuseMap,
			specularMap = descData.specularMap,
			diffSpecTileCount = descData.diffSpecMapTileCount
		};

		return setupData;
	}

	/// <summary>
	/// Produces one specular and one diffuse color per primary color, derived by coat type. An
	/// empty array yields empty color arrays.
	/// </summary>
	public ClearCoatSetupData CreateSetupData(ClearCoatType clearCoatType, Color[] primaryColor) {
		ClearCoatSetupData setupData = default(ClearCoatSetupData);
		ClearCoatDesc descData = _data[(int)clearCoatType];
		setupData.fresnelConstants = new Vector4(descData.reflectionAmplifier * descData.reflectionFactor * descData.fresnelFactor, descData.reflectionAmplifier * descData.reflectionFactor * (1f - descData.fresnelFactor));
		setupData.reflectionType = descData.reflectionType;
		setupData.shininess1 = descData.shininess1;
		setupData.specularColor1 = descData.specularColor1;
		setupData.shininess2 = descData.shininess2;
		setupData.specularColor2 = new Color[primaryColor.Length];
		setupData.diffuseColor = new Color[primaryColor.Length];
		for(int i = 0; i < primaryColor.Length; ++i) {
			setupData.specularColor2[i] = GetSpecularColor2(clearCoatType, primaryColor[i]);
			setupData.diffuseColor[i] = GetDiffuseColor(clearCoatType, primaryColor[i]);
		}
		setupData.diffuseMap = descData.diffuseMap;
		setupData.specularMap = descData.specularMap;
		setupData.diffSpecTileCount = descData.diffSpecMapTileCount;
		
		return setupData;
	}

	private Color GetSpecularColor2(ClearCoatType clearCoatType, Color primaryColor)
	{
		ClearCoatDesc descData = _data[(int)clearCoatType];
		switch(clearCoatType)
		{
			case ClearCoatType.NORMAL:
			case ClearCoatType.MATTE:
				return descData.specularColor2;
			case ClearCoatType.METALLIC:
			{
				HSBColor hsbColor = new HSBColor(primaryColor);
				// Metallic shifts the hue by a sixth of a turn and wraps past 1, so a hue of 0.9
				// becomes about 0.067.
				hsbColor.h = hsbColor.h + 1f/6f;
				if(hsbColor.h >= 1f)
				{
					hsbColor.h = hsbColor.h - 1f;
				}
				return hsbColor.ToColor();
			}
			// Other types use the primary color as the second specular color.
			default:
				return primaryColor;
		}
	}

	private Color GetDiffuseColor(ClearCoatType clearCoatType, Color primaryColor)
	{
		switch(clearCoatType)
		{
			case ClearCoatType.PEARL:
				// Pearl darkens the diffuse color to a tenth of the primary; all other types keep
				// the primary.
				return primaryColor * 0.1f;
		}
		return primaryColor;
	}

	private void OnEnable() {
		// Creates blank descriptions for every type when no data was serialized.
		if (_data == null) {
			var count = ClearCoatTypeHelper.Count;
			_data = new ClearCoatDesc[count];
			for (int i = 0; i < _data.Length; i++) {
				_data[i] = ScriptableObject.CreateInstance<ClearCoatDesc>();
			}
		}
	}
}
