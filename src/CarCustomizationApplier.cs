/*
 * Builds a car's visual customization by swapping its materials for per-instance copies, then
 * writing paint, window tint, rim and shading values into those copies. Init walks the hierarchy
 * once and stores the results in serialized fields: the wheel locators, an empty rim slot under
 * each, the paint-shader materials and renderers for each paint detail, and every renderer's
 * materials. Awake runs only when restored is set; it creates the copies, fills the
 * shared-to-copied maps and points every renderer at the copies. The apply methods then edit only
 * the copies, recompute derived shader values and cubemaps, and rebuild the paint map through
 * StaticPaintMapBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dr3d.model;
using dependency;

public class CarCustomizationApplier : MonoBehaviour
{
	/// <summary>
	/// Gathers everything Awake and the apply methods read later. All four wheel locators must
	/// exist somewhere under this object, because findRecursively returns null on a miss and the
	/// Find calls below would then throw. Running it again does not duplicate rim slots, since each
	/// slot is created only when it is absent.
	/// </summary>
	public void Init()
	{
		// find wheel locators
		_locatorWheelFL = findRecursively(gameObject.transform, "wheel_fl");
		_locatorWheelFR = findRecursively(gameObject.transform, "wheel_fr");
		_locatorWheelRL = findRecursively(gameObject.transform, "wheel_rl");
		_locatorWheelRR = findRecursively(gameObject.transform, "wheel_rr");
		
		// create empty object for rims. it is used for future rim replacing
		if (_locatorWheelFL.Find("rimfl") == null)
		{
			MakeChild("rimfl", _locatorWheelFL);
		}
		if (_locatorWheelFR.Find("rimfr") == null)
		{
			MakeChild("rimfr", _locatorWheelFR);
		}
		if (_locatorWheelRL.Find("rimrl") == null)
		{
			MakeChild("rimrl", _locatorWheelRL);
		}
		if (_locatorWheelRR.Find("rimrr") == null)
		{
			MakeChild("rimrr", _locatorWheelRR);
		}
		
		// collect information about car parts
		List<Material>[] paintMaterials = new List<Material>[_paintData.Length];
		List<MeshRenderer>[] paintMeshRenderers = new List<MeshRenderer>[_paintData.Length];
		
		for (int i = 0; i < CarCustomizationData.PaintDetailCount; i++)
		{
			paintMaterials[i] = new List<Material>();
			paintMeshRenderers[i] = new List<MeshRenderer>();
		}
		
		collectDataRecursively(paintMaterials, paintMeshRenderers, gameObject, PaintDetail.ALL, false);
		
		// Moves each detail's lists into arrays on a fresh PaintData, so the data lives in the
		// serialized _paintData field rather than in these temporary lists.
		for (int i = 0; i < CarCustomizationData.PaintDetailCount; i++)
		{
			int len = paintMaterials[i].Count;
			_paintData[i] = new PaintData();
			_paintData[i].sharedMaterials = new Material[len];
			for (int j = 0; j < len; j++)
			{
				_paintData[i].sharedMaterials[j] = paintMaterials[i][j];
			}
			
			_paintData[i].meshRenderers = new MeshRenderer[paintMeshRenderers[i].Count];
			for (int j = 0; j < paintMeshRenderers[i].Count; j++)
			{
				_paintData[i].meshRenderers[j] = paintMeshRenderers[i][j];
			}
		}

		// Unlike the paint lists, this takes every MeshRenderer, skip-paint parts included, so
		// Awake can point all of them at copies. The set drops repeats, so each material gets
		// exactly one copy. An empty material slot also enters the set as null, which is why Awake
		// checks for null.
		MeshRenderer[] meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		_meshRendererWrappers = new MeshRendererWrapper[meshRenderers.Length];
		HashSet<Material> sharedMaterialsSet = new HashSet<Material>();
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			_meshRendererWrappers[i] = new MeshRendererWrapper();
			_meshRendererWrappers[i].meshRenderer   = meshRenderers[i];
			_meshRendererWrappers[i].sharedMaterials = meshRenderers[i].sharedMaterials;
			foreach (Material material in _meshRendererWrappers[i].sharedMaterials)
			{
				sharedMaterialsSet.Add(material);
			}
		}
		_uniqueSharedMaterials = new Material[sharedMaterialsSet.Count];
		sharedMaterialsSet.CopyTo(_uniqueSharedMaterials);
	}

	// Use this for initialization
	void Awake()
	{
		// Until restored is true, nothing is copied and the maps, the copied arrays and
		// _copiedWindowMaterial that the apply methods read stay unfilled.
		if (!restored)
			return;
		
		this.ResolveDependencies();
		
		// Replacing shared materials to copied materials and fill mappings (shared <-> copied)
		foreach (Material sharedMaterial in _uniqueSharedMaterials)
		{
			if (sharedMaterial != null)
			{
				Material copiedMaterial;
				// Paint-shader materials and the window material get their own instance because
				// they are edited per car, and in the editor every material is copied. Any other
				// material maps to itself, so its "copy" is the shared asset, and a change to it
				// reaches every renderer that uses it.
				if (sharedMaterial.shader.name.Contains("CarPaintExtended") ||
					Application.isEditor ||
					(sharedMaterial == _sharedWindowMaterial))
				{
					copiedMaterial = new Material(sharedMaterial);
				}
				else
				{
					copiedMaterial = sharedMaterial;
				}
				
				// Add throws on a repeated key. Keys stay unique here because
				// _uniqueSharedMaterials came from a set and each copy is either new or equal to
				// its own distinct source.
				_sharedToCopied.Add(sharedMaterial, copiedMaterial);
				_copiedToShared.Add(copiedMaterial, sharedMaterial);
				
				if (sharedMaterial == _sharedWindowMaterial)
				{
					_copiedWindowMaterial = copiedMaterial;
				}
			}
		}

		// Fills copiedMaterials in the same order as sharedMaterials, so index i in one array
		// pairs with index i in the other. ApplyPaintAll and applyPaint rely on this pairing to
		// reset a copy from its source. A material that repeats in a list yields the same copy
		// twice.
		foreach (PaintData paintData in _paintData)
		{
			paintData.copiedMaterials = new Material[paintData.sharedMaterials.Length];
			for (int i = 0; i < paintData.sharedMaterials.Length; i++)
			{
				Material sharedMaterial = paintData.sharedMaterials[i];
				if (sharedMaterial != null)
				{
					_sharedToCopied.TryGetValue(sharedMaterial, out paintData.copiedMaterials[i]);
				}
				else
				{
					paintData.copiedMaterials[i] = null;
				}
			}
		}
		
		// replacing shared materials to copied in mesh renderers
		foreach (MeshRendererWrapper meshRendererWrapper in _meshRendererWrappers)
		{
			Material[] copied = new Material[meshRendererWrapper.sharedMaterials.Length];
			for (int i = 0; i < copied.Length; i++)
			{
				Material shared = meshRendererWrapper.sharedMaterials[i];
				if (shared != null)
				{
					_sharedToCopied.TryGetValue(shared, out copied[i]);
				}
				else
				{
					copied[i] = null;
				}
			}
			
			// Assigning a whole new array is what changes the renderer; Unity's sharedMaterials
			// getter returns a copy, so editing that array in place would have no effect.
			meshRendererWrapper.meshRenderer.sharedMaterials = copied;
		}
	}

    /// <summary>
    /// Takes effect only for later calls. Race mode picks the drag-race rim, premultiplies the
    /// tint, adds WheelSpin and skips the fixed front-wheel pose, so it must be set before
    /// applyAll.
    /// </summary>
    public void setRaceMode()
    {
        _isRaceMode = true;
    }

	private void ApplyPaintAll(CarCustomizationData customizationData)
	{
		// Stock paint is chosen only when the ALL paint is disabled and a stock id and an enabled
		// stock info both exist. Example: ALL disabled, stock id set, stock enabled gives the
		// stock paint. ALL disabled with no stock id reaches the else branch, where every copied
		// ALL material is reset to its shared values.
		CarCustomizationData.PaintInfo paintInfo = 
				(customizationData.paint[(int)PaintDetail.ALL].IsDisabled() &&
				 customizationData.stockPaintId != null && customizationData.stockPaintInfo != null && !customizationData.stockPaintInfo.IsDisabled()) ?
				customizationData.stockPaintInfo :
				customizationData.paint[(int)PaintDetail.ALL];
		
		if (paintInfo != null && !paintInfo.IsDisabled())
		{
			ApplyPaint(PaintDetail.ALL, paintInfo);
		}
		else
		{
			Material[] materialsCopied = _paintData[(int)PaintDetail.ALL].copiedMaterials;
			Material[] materialsShared = _paintData[(int)PaintDetail.ALL].sharedMaterials;
			for (int i = 0; i < materialsCopied.Length; i++)
			{
				copyCarPaintExtended(materialsShared[i], materialsCopied[i]);
			}
		}
	}

	private void ApplyPaint(PaintDetail detail, CarCustomizationData.PaintInfo paintInfo)
	{
		if (paintInfo != null && !paintInfo.IsDisabled())
		{
			Material paintMaterial = carAssetManager.CreateMaterial(paintInfo.FinishType, paintInfo.Color);
			Material[] materialsCopied = _paintData[(int)detail].copiedMaterials;
			foreach (Material materialCopied in materialsCopied)
			{
				copyCarPaintExtended(paintMaterial, materialCopied);
			}
		}
	}
	
	/// <summary>
	/// ALL runs first, then each other detail overwrites the materials in its own list. Since the
	/// ALL list holds every paint material, a detail whose paint is disabled keeps the ALL colour.
	/// </summary>
	public void ApplyAllPaint(CarCustomizationData customizationData)
	{
		ApplyPaintAll(customizationData);
		for (int i = 0; i < customizationData.paint.Length; i++)
		{
			if (i == (int)PaintDetail.ALL)
			{
				continue;
			}
			
			ApplyPaint((PaintDetail)i, customizationData.paint[i]);
		}
	}

	// Workaround for certain graphics chip bugs (Adreno-3xx)
	private void applyAdreno3xxWorkaround()
	{
		RenderTexture rt = new RenderTexture(1, 1, 0, RenderTextureFormat.ARGB32);
		FullScreenRenderer.setRT(rt);
		GL.Clear(false, true, Color.white);
		rt.DiscardContents();
		FullScreenRenderer.setRT(null);
		GameObject.Destroy(rt);
	}

	public void applyAll(CarCustomizationData carCustomizationData)
	{
		// Applying paint
		ApplyAllPaint(carCustomizationData);

		// Apply static paint map
		_dynamicPaintMap = new RenderTexture(QualityManager.paintMapSize, QualityManager.paintMapSize, 0, RenderTextureFormat.ARGB32);
		
		_dynamicPaintMap.filterMode = FilterMode.Bilinear;
		_dynamicPaintMap.wrapMode = TextureWrapMode.Clamp;
		_dynamicPaintMap.anisoLevel = 2;
		
		staticPaintMapBuilder.applyForAllParts(_dynamicPaintMap, gameObject);

		// Update parameters of materials
		Material[] copiedMaterials = new Material[_copiedToShared.Keys.Count];
		_copiedToShared.Keys.CopyTo(copiedMaterials, 0);
		updateMaterialParameters(copiedMaterials, _dynamicPaintMap);
		
		// Apply tint
		applyTint(carCustomizationData.tint);

		// Apply rims
		applyRims(carCustomizationData);
		
		// Outside race mode the front wheels are set to fixed local angles; in race mode they are
		// left untouched.
		if (!_isRaceMode)
		{
			_locatorWheelFL.transform.localEulerAngles = new Vector3(0f, 160f, 357f);
			_locatorWheelFR.transform.localEulerAngles = new Vector3(0f, 340f, 3f);
		}
	}

	public void applyRims(CarCustomizationData carCustomizationData)
	{
		// Iterating a Transform yields its children, so the rim slots themselves remain and only
		// their contents are destroyed. Destroy takes effect at the end of the frame, so the old
		// rims still exist while the new ones are created.
		RemoveRimFrom("rimfr", _locatorWheelFR);
		RemoveRimFrom("rimfl", _locatorWheelFL);
		RemoveRimFrom("rimrr", _locatorWheelRR);
		RemoveRimFrom("rimrl", _locatorWheelRL);

		// White is only a default; it reaches the rim copies only when a rim colour is set.
		Color rimColor = Color.white;
		
		if ((carCustomizationData.rims != null) && (carCustomizationData.rims.__isset.color))
		{
			rimColor = CarCustomizationData.ToColor(carCustomizationData.rims.Color);
		}
		
		// A missing rims info or an empty asset name means stock rims: no geometry is loaded and
		// the stock rim objects are shown instead.
		bool isRimStock = (carCustomizationData.GetRimsInfo() == null) || string.IsNullOrEmpty(carCustomizationData.GetRimsInfo().AssetName);
		if (!isRimStock)
		{
			RimStaticData rimsStaticData = carAssetManager.LoadRim(carCustomizationData.GetRimsInfo().AssetName);
			CarRim carRim = _isRaceMode ? rimsStaticData.rimDragRace : rimsStaticData.rimGarage;

			// The geometry is instantiated and destroyed here only to list its materials, so each
			// distinct material is copied once and the copy is shared by all four wheels.
			HashSet<Material> materialsSet = new HashSet<Material>();
			GameObject createdObject = Instantiate(carRim.geometry) as GameObject;
			MeshRenderer[] meshRenderers = createdObject.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer meshRenderer in meshRenderers)
			{
				Material[] materials = meshRenderer.sharedMaterials;
				foreach (Material material in materials)
				{
					materialsSet.Add(material);
				}
			}
			GameObject.Destroy(createdObject);
			
			_sharedToCopiedRimsMaterials = new Dictionary<Material, Material>();
			_sharedRimsMaterials = new Material[materialsSet.Count];
			materialsSet.CopyTo(_sharedRimsMaterials);
			
			_copiedRimsMaterials = new Material[materialsSet.Count];
			for (int i = 0; i < _copiedRimsMaterials.Length; i++)
			{
				_copiedRimsMaterials[i] = new Material(_sharedRimsMaterials[i]);
				_sharedToCopiedRimsMaterials.Add(_sharedRimsMaterials[i], _copiedRimsMaterials[i]);
				
				// Sets each copy's _Color to the rim colour when one is set, for example making
				// every rim material red; otherwise the copies keep their source colour.
				if ((carCustomizationData.rims != null) && (carCustomizationData.rims.__isset.color))
				{
					_copiedRimsMaterials[i].SetColor("_Color", rimColor);
				}
			}
			
			// createRim swaps each renderer's materials through the map. Every material it meets
			// comes from the same geometry listed above, so each lookup finds a copy.
			createRim(carRim, _locatorWheelFR.FindChild("rimfr"));
			createRim(carRim, _locatorWheelRL.FindChild("rimrl"));
			createRim(carRim, _locatorWheelFL.FindChild("rimfl"));
			createRim(carRim, _locatorWheelRR.FindChild("rimrr"));
	
			updateMaterialParameters(_copiedRimsMaterials, null);
		}
		else
		{
			_copiedRimsMaterials = null;
			_sharedRimsMaterials = null;
			_sharedToCopiedRimsMaterials = null;
		}

		// Stock rim objects are optional. When present, they are shown only with stock rims and
		// hidden when a custom rim is loaded.
		if (_locatorWheelFL.FindChild("rimfl_stock") != null)
		{
			_locatorWheelFL.FindChild("rimfl_stock").gameObject.SetActive(isRimStock);
		}
		
		if (_locatorWheelFR.FindChild("rimfr_stock") != null)
		{
			_locatorWheelFR.FindChild("rimfr_stock").gameObject.SetActive(isRimStock);
		}
		
		if (_locatorWheelRL.FindChild("rimrl_stock") != null)
		{
			_locatorWheelRL.FindChild("rimrl_stock").gameObject.SetActive(isRimStock);
		}

		if (_locatorWheelRR.FindChild("rimrr_stock") != null)
		{
			_locatorWheelRR.FindChild("rimrr_stock").gameObject.SetActive(isRimStock);
		}

		if (_isRaceMode)
		{
			_locatorWheelFL.gameObject.AddComponent<WheelSpin>();
			_locatorWheelFR.gameObject.AddComponent<WheelSpin>();
			_locatorWheelRL.gameObject.AddComponent<WheelSpin>();
			_locatorWheelRR.gameObject.AddComponent<WheelSpin>();
		}
	}

	// Apply tint color to window material
	public void applyTint(CarCustomizationData.Tint tintInfo)
	{
		// A null tint leaves the window material as it is, and no parameters are refreshed.
		if (tintInfo == null)
		{
			return;
		}

		if (tintInfo.Stock)
		{
			// Stock copies the shared colour back onto the copy, which undoes any earlier custom
			// tint.
			_copiedWindowMaterial.color = _sharedWindowMaterial.color;
		}
		else
		{
			Color color = tintInfo.Color;		
			// A custom tint keeps the model's window opacity. In race mode, Color times float
			// scales all four channels, so with a shared alpha of 0.4 a tint of (1, 0.5, 0)
			// becomes (0.4, 0.2, 0) with alpha 0.16.
			color.a = _sharedWindowMaterial.color.a;
			
			if (_isRaceMode)
			{
				color *= color.a;
			}
			
			_copiedWindowMaterial.color = color;
		}
		
		// Regenerates the window's cubemaps, because the diffuse cubemap of a non-paint material
		// is built from its _Color.
		updateMaterialParameters(new Material[] { _copiedWindowMaterial }, null);
	}

	public void beginPaint(CarCustomizationData customizationData)
	{
	}
	
	/// <summary>
	/// Paints one detail and rebuilds the paint map only for that detail's renderers; it reads
	/// _dynamicPaintMap, which applyAll creates. detail must have a value, because .Value throws
	/// otherwise. A null or disabled paintInfo resets the detail's copies to their source values,
	/// whereas ApplyPaint would leave them unchanged.
	/// </summary>
	public void applyPaint(PaintDetail? detail, CarCustomizationData.PaintInfo paintInfo)
	{
		Material[] materialsCopied = _paintData[(int)detail.Value].copiedMaterials;
		Material[] materialsShared = _paintData[(int)detail.Value].sharedMaterials;
		
		if ((paintInfo != null) && !paintInfo.IsDisabled())
		{
			Material paintMaterial = carAssetManager.CreateMaterial(paintInfo.FinishType, paintInfo.Color);
			
			for (int i = 0; i < materialsCopied.Length; i++)
			{
				copyCarPaintExtended(paintMaterial, materialsCopied[i]);
			}
		}
		else
		{
			for (int i = 0; i < materialsCopied.Length; i++)
			{
				copyCarPaintExtended(materialsShared[i], materialsCopied[i]);
			}
		}

		updateMaterialParameters(materialsCopied, _dynamicPaintMap);
		staticPaintMapBuilder.applyForMeshRenderers(_dynamicPaintMap, _paintData[(int)detail.Value].meshRenderers);
	}

	public bool CheckParts(PaintDetail detail)
	{
		// True when the model has at least one paint-shader material for this detail outside the
		// skip-paint parts.
		return _paintData[(int)detail].sharedMaterials.Length > 0;
	}

	public void endPaint()
	{
		staticPaintMapBuilder.endPaint();
	}

	/// <summary>
	/// Uses point filtering and no aniso setting, unlike applyAll's bilinear map; the texture is
	/// kept only in a local variable.
	/// </summary>
	public void beginDecalEdit()
	{
		// Apply static paint map
		RenderTexture paintMap = new RenderTexture(QualityManager.paintMapSize, QualityManager.paintMapSize, 0, RenderTextureFormat.ARGB32);
		
		paintMap.filterMode = FilterMode.Point;
		paintMap.wrapMode = TextureWrapMode.Clamp;
		
		staticPaintMapBuilder.applyForAllParts(paintMap, gameObject);
	}

	public void cacheDecalLayers(CarCustomizationData carCustomizationData, DecalView decalView, int layerIndexToSkip)
	{
	}

	public void applyDecalLayer(CarCustomizationData carCustomizationData, DecalView decalView, int layerIndexToSkip)
	{
	}

	public void applyAllDecals(CarCustomizationData carCustomizationData)
	{
	}

	public ProjectionPlane getProjectionPlane(DecalView decalView)
	{
		return _decalMapBuilder.getProjectionPlane(decalView);
	}
	
	public void endDecalEdit()
	{
		_decalMapBuilder.endEdit();
	}

	/// <summary>
	/// parent must be a rim slot created by Init, and the rim maps must already be built, which
	/// applyRims does before calling this.
	/// </summary>
	private GameObject createRim(CarRim carRim, Transform parent)
	{
		GameObject createdObject = ObjectExtensions.Instantiate(carRim.geometry, parent);

		MeshRenderer[] meshRenderers = createdObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			Material[] materials = meshRenderer.sharedMaterials;
			
			for (int i = 0; i < materials.Length; i++)
			{
				// Writes into the copied array and assigns it back afterwards, because
				// sharedMaterials returns a copy.
				_sharedToCopiedRimsMaterials.TryGetValue(materials[i], out materials[i]);
			}
			
			meshRenderer.sharedMaterials = materials;
		}
		return createdObject;
	}

	private static void MakeChild(string childName, Transform locator)
	{
		GameObject child = new GameObject(childName);
		ObjectExtensions.ResetTransform(child, locator);
	}

	private static void RemoveRimFrom(string childName, Transform locator)
	{
		foreach (Transform tr in locator.FindChild(childName))
		{
			Destroy(tr.gameObject);
		}
	}

	/// <summary>
	/// Only paint-shader materials receive paintMap, and passing null clears it. Each old cubemap
	/// is dropped from its generator's cache only after the material has its replacement.
	/// </summary>
	private void updateMaterialParameters(Material[] materials, Texture paintMap)
	{
		foreach (Material material in materials)
		{
			bool isCarPaintExtended = material.shader.name.Contains("CarPaintExtended");

			if (isCarPaintExtended)
			{
				material.SetTexture("_PaintMap", paintMap);
			}

			if (material.HasProperty("_DiffuseCubeMap"))
			{
				var oldDiffuse = material.GetTexture("_DiffuseCubeMap") as Cubemap;
				material.SetTexture("_DiffuseCubeMap", generateDiffuseCubemap(material, isCarPaintExtended));
				DiffuseCubemapGenerator.removeFromCache(oldDiffuse);
			}

			if (material.HasProperty("_SpecularCubeMap"))
			{
				var oldSpecular = material.GetTexture("_SpecularCubeMap") as Cubemap;
				material.SetTexture("_SpecularCubeMap", generateSpecularCubemap(material));
				SpecularCubemapGenerator.RemoveFromCache(oldSpecular);
			}
			
			if (material.HasProperty("_FresnelFactorAdd"))
			{
				// Splits the reflection into a part that does not depend on Fresnel and a part
				// that is scaled by it. With amplifier 2, reflection 0.5 and fresnel 0.25, add is
				// 2·0.5·0.75 = 0.75 and mul is 2·0.5·0.25 = 0.25, and the two sum to
				// amplifier·reflection = 1.
				float addFactor = material.GetFloat("_ReflectionAmplifier") * material.GetFloat("_ReflectionFactor") * (1 - material.GetFloat("_FresnelFactor"));
				material.SetFloat("_FresnelFactorAdd", addFactor);
			}
			
			if (material.HasProperty("_FresnelFactorMul"))
			{
				float mulFactor = material.GetFloat("_ReflectionAmplifier") * material.GetFloat("_ReflectionFactor") * material.GetFloat("_FresnelFactor");
				material.SetFloat("_FresnelFactorMul", mulFactor);
			}
		}
		
		// Runs once per call, after all the materials have been updated.
		applyAdreno3xxWorkaround();
	}
	
	/// <summary>
	/// Copies exactly eleven paint properties. Other properties on the destination, such as
	/// _PaintMap and _AoMap, are kept, so a copy reset from its source stays bound to this car's
	/// paint map.
	/// </summary>
	private void copyCarPaintExtended(Material srcMaterial, Material dstMaterial)
	{
		dstMaterial.SetFloat ( "_DiffSpecTileCount"   , srcMaterial.GetFloat ( "_DiffSpecTileCount" ) );
		dstMaterial.SetTexture ( "_DiffuseMap"        , srcMaterial.GetTexture ( "_DiffuseMap" ) );
		dstMaterial.SetColor ( "_Color"               , srcMaterial.GetColor ( "_Color" ) );
		dstMaterial.SetTexture ( "_SpecularMap"       , srcMaterial.GetTexture ( "_SpecularMap" ) );
		dstMaterial.SetColor ( "_SpecularColor"       , srcMaterial.GetColor ( "_SpecularColor" ) );
		dstMaterial.SetColor ( "_SpecularColor2"      , srcMaterial.GetColor ( "_SpecularColor2" ) );
		dstMaterial.SetFloat ( "_SpecularPower"       , srcMaterial.GetFloat ( "_SpecularPower" ) );
		dstMaterial.SetFloat ( "_SpecularPower2"      , srcMaterial.GetFloat ( "_SpecularPower2" ) );
		dstMaterial.SetFloat ( "_FresnelFactor"       , srcMaterial.GetFloat ( "_FresnelFactor" ) );
		dstMaterial.SetFloat ( "_ReflectionFactor"    , srcMaterial.GetFloat ( "_ReflectionFactor" ) );
		dstMaterial.SetFloat ( "_ReflectionAmplifier" , srcMaterial.GetFloat ( "_ReflectionAmplifier" ) );
	}

	/// <summary>
	/// Checks substrings in a fixed order and returns the first match, so "doors_top" maps to
	/// DOORS. With no match it returns defaultValue, which collectDataRecursively passes as the
	/// parent's detail, so children inherit their parent's detail.
	/// </summary>
	private PaintDetail carDetailFromString(string name, PaintDetail defaultValue)
	{
		if (name.Contains("doors"))
		{
			return PaintDetail.DOORS;
		}
		if (name.Contains("fbumper"))
		{
			return PaintDetail.FRONT_BUMPER;
		}
		if (name.Contains("rbumper"))
		{
			return PaintDetail.REAR_BUMPER;
		}
		if (name.Contains("hood"))
		{
			return PaintDetail.HOOD;
		}
		if (name.Contains("main"))
		{
			return PaintDetail.MAIN;
		}
		if (name.Contains("mirrors"))
		{
			return PaintDetail.MIRRORS;
		}
		if (name.Contains("spoiler"))
		{
			return PaintDetail.SPOILER;
		}
		if (name.Contains("top"))
		{
			return PaintDetail.TOP;
		}
		if (name.Contains("trunk"))
		{
			return PaintDetail.TRUNK;
		}
		return defaultValue;
	}

	// Recursively collect materials and meshRenderers from all car parts
	private void collectDataRecursively(List<Material>[] paintMaterials, List<MeshRenderer>[] paintMeshRenderers, GameObject parent, PaintDetail detail, bool skipPaintFlag)
	{
		// Once set, the skip flag is passed down and stays set for every descendant. Skipped parts
		// still report the window material and the AO map, but add nothing to the paint lists.
		string name = parent.name.ToLower();
		if (checkSkipPaint(name))
		{
			skipPaintFlag = true;
		}
		
		detail = carDetailFromString(name, detail);
		
		MeshRenderer meshRenderer = parent.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			Material[] materials = meshRenderer.sharedMaterials;

			bool found = false;
			int index = 0;
			foreach (Material material in materials)
			{
				if (material != null)
				{
					    // Any material whose name contains "Window" qualifies; the last one found
					    // in traversal order wins.
					    if (material.name.Contains("Window"))
					    {
						    _sharedWindowMaterial = material;
					    }
					
					    if (material.shader.name.Contains("CarPaintExtended"))
					    {
						    found = true;
	
						    // Every paint-shader material must share one AO map. The first one
						    // seen is kept; a different one logs an error and pauses the editor
						    // through Debug.Break.
						    if (_ambientOcclusionMap == null)
						    {
							    _ambientOcclusionMap = material.GetTexture("_AoMap");
						    }
						    else if (_ambientOcclusionMap != material.GetTexture("_AoMap"))
						    {
							    Debug.LogError("Different ambient occlusion maps not allowed for single car");
							    Debug.Break();
						    }

						    // A material whose detail is ALL is added once; any other is added
						    // both to its own detail and to ALL, so the ALL list holds every paint
						    // material.
						    if ((material != null) && !skipPaintFlag)
						    {
							    paintMaterials[(int)detail].Add(material);
						    }
						
						    if ((detail != PaintDetail.ALL) && !skipPaintFlag)
						    {
							    paintMaterials[(int)PaintDetail.ALL].Add(material);
						    }
					    }						
				}
				index++;
			}

			if (!skipPaintFlag)
			{
				// A renderer is recorded only when at least one of its materials uses the paint
				// shader.
				if (found)
				{
					paintMeshRenderers[(int)PaintDetail.ALL].Add(meshRenderer);
					if (detail != PaintDetail.ALL)
					{
						paintMeshRenderers[(int)detail].Add(meshRenderer);
					}
				}
			}
		}

		foreach (Transform child in parent.transform)
		{
			collectDataRecursively(paintMaterials, paintMeshRenderers, child.gameObject, detail, skipPaintFlag);
		}
	}

	private Cubemap generateDiffuseCubemap(Material material, bool isCarPaintExtended)
	{
		// Paint-shader materials always use white scaled by 0.5, alpha included. Other materials
		// use their _Color, so tint changes reach their diffuse cubemap.
		Color diffuseColor = isCarPaintExtended ? (Color.white * 0.5f) : material.GetColor("_Color");
		return DiffuseCubemapGenerator.generateWithCache(diffuseColor);
	}

	private Cubemap generateSpecularCubemap(Material material)
	{
		// A property the shader lacks defaults to black for colours and 1 for powers.
		Color specularColor = !material.HasProperty("_SpecularColor") ? Color.black : material.GetColor("_SpecularColor");
		float specularPower = !material.HasProperty("_SpecularPower") ? 1.0f : material.GetFloat("_SpecularPower");
		Color specularColor2 = !material.HasProperty("_SpecularColor2") ? Color.black : material.GetColor("_SpecularColor2");
		float specularPower2 = !material.HasProperty("_SpecularPower2") ? 1.0f : material.GetFloat("_SpecularPower2");
		
		return SpecularCubemapGenerator.GenerateWithCache(specularColor, specularPower, specularColor2, specularPower2, false);
	}

	/// <summary>
	/// Searches depth-first and matches by substring, so the first object in hierarchy order whose
	/// name merely contains the text is returned. Returns null when nothing matches.
	/// </summary>
	private Transform findRecursively(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name.Contains(name))
				return child;
			Transform result = findRecursively(child, name);
			if (result != null)
				return result;
		}
		return null;
	}
	
	[Serializable]
	private class PaintData
	{
		public Material[]    copiedMaterials;
		public Material[]    sharedMaterials;
		public MeshRenderer[] meshRenderers;
	}
	
	[Serializable]
	private class MeshRendererWrapper
	{
		public MeshRenderer meshRenderer;
		public Material[] sharedMaterials;
	}
	
	public static bool checkSkipPaint(string name)
	{
		// Compares case-insensitively; true for any name containing "skippaint" or "support".
		name = name.ToLower();
		return (name.Contains("skippaint") || name.Contains("support"));
	}

	// Wheel locators
	[SerializeField]
	private Transform _locatorWheelFL;
	[SerializeField]
	private Transform _locatorWheelFR;
	[SerializeField]
	private Transform _locatorWheelRL;
	[SerializeField]
	private Transform _locatorWheelRR;

	// For fixing shared materials after bundle unload, now they aren't serializable, so we save it manually
	[SerializeField]
	[HideInInspector]
	private Material[] _uniqueSharedMaterials;
	
	// Copied materials -> shared materials and vice versa mapping
	private Dictionary<Material, Material> _sharedToCopied = new Dictionary<Material, Material>();
	private Dictionary<Material, Material> _copiedToShared = new Dictionary<Material, Material>();
	
	// Materials and mesh renderers information for different parts of car (reflection)
	[SerializeField]
	private PaintData[] _paintData = new PaintData[CarCustomizationData.PaintDetailCount];
	
	// Mesh renderers information for different parts of car (non-reflection)
	[SerializeField]
	[HideInInspector]
	private MeshRendererWrapper[] _meshRendererWrappers;
	
	// Window shared material
	[SerializeField]
	private Material _sharedWindowMaterial;
	
	// Window copied material
	[SerializeField]
	private Material _copiedWindowMaterial;
	
	// Rims copied and shared materials
	private Material[] _copiedRimsMaterials;
	private Material[] _sharedRimsMaterials;
	private Dictionary<Material, Material> _sharedToCopiedRimsMaterials;
	
	// AO map texture
	[SerializeField]
	[HideInInspector]
	private Texture _ambientOcclusionMap;

	[Dependency]
	private CarAssetManager carAssetManager;
	[Dependency]
	private StaticPaintMapBuilder staticPaintMapBuilder;
	
	private DecalMapBuilder _decalMapBuilder;
	
	/// <summary>
	/// Created by applyAll and read by applyPaint for per-detail rebuilds.
	/// </summary>
	private RenderTexture _dynamicPaintMap;
	private bool _isRaceMode;
	public bool restored = false;
}
