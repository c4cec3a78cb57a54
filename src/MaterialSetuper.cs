/*
 * Pushes reflection, specular-cubemap, color and main-texture settings held in a
 * MaterialSetuperAsset onto one target material. SetTargetMaterial checks which shader properties
 * the material exposes and turns on the matching setup flags. ApplyAll then runs each Apply
 * method, and each returns early unless its flag is set and a target exists. The public setting
 * properties read and write through the asset, so an asset must be assigned before they are used.
 * Because of ExecuteInEditMode, OnEnable reapplies everything in the editor as well as at runtime.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Graphics/MaterialSetuper")]
public class MaterialSetuper : MonoBehaviour, ICopyConstructible<MaterialSetuper>
{
    /// <summary>
    /// Components that hold the same asset share every setting, since the setting properties below
    /// forward to it.
    /// </summary>
    public MaterialSetuperAsset Asset
    {
        get { return asset; }
        set { asset = value; }
    }

    /// <summary>
    /// The Material which settings will be applied to.
    /// </summary>
    public Material TargetMaterial => _targetMaterial;
    [SerializeField]
    private Material _targetMaterial;
    [SerializeField]
    private Material[] _targetMaterials;

    /// <summary>
    /// Should setup reflection map?
    /// </summary>
    [SerializeField]
    private bool setupReflection;

    /// <summary>
    /// Should setup specular cubemap?
    /// </summary>
    [SerializeField]
    private bool setupSpecularCubemap;

    /// <summary>
    /// Should setup the main color?
    /// </summary>
    [SerializeField]
    private bool setupColor;

    /// <summary>
    /// Should setup the main texture?
    /// </summary>
    [SerializeField]
    private bool setupTexture;

    /// <summary>
    /// Reflection settings for reflection map.
    /// </summary>
    public ReflectionSettings reflectionSettings
    {
        // Reads through asset, so asset must be non-null; ApplyAll checks this, but the individual
        // Apply methods do not.
        get { return asset.reflectionSettings; }
        set { asset.reflectionSettings = value; }
    }

    /// <summary>
    /// Reflection settings for specular cubemap
    /// </summary>
    public SpecularSettings specularSettings
    {
        get { return asset.specularSettings; }
        set { asset.specularSettings = value; }
    }

    /// <summary>
    /// Main color.
    /// </summary>
    public Color color
    {
        get { return asset.color; }
        set { asset.color = value; }
    }

    /// <summary>
    /// Main texture
    /// </summary>
    public Texture texture
    {
        get { return asset.texture; }
        set { asset.texture = value; }
    }

    [SerializeField]
    private MaterialSetuperAsset asset;

    [SerializeField]
    private bool _showInspector = true;

    /// <summary>
    /// -1 means not looked up yet: the first read calls Shader.PropertyToID once and caches the int
    /// for later reads, as do the emap and specular-cubemap IDs below.
    /// </summary>
    private static int _fresnelConstantsID = -1;
    private static int fresnelConstantsID
    {
        get
        {
            if (_fresnelConstantsID < 0)
            {
                _fresnelConstantsID = Shader.PropertyToID("_FresnelConstants");
            }
            return _fresnelConstantsID;
        }
    }

    private static int _emapID = -1;
    private static int emapID
    {
        get
        {
            if (_emapID < 0)
            {
                _emapID = Shader.PropertyToID("_Emap");
            }
            return _emapID;
        }
    }

    private static int _specularCubemapID = -1;
    private static int specularCubemapID
    {
        get
        {
            if (_specularCubemapID < 0)
            {
                _specularCubemapID = Shader.PropertyToID("_SpecularCubemap");
            }
            return _specularCubemapID;
        }
    }

    void OnEnable()
    {
        ApplyAll();
    }

    private void OnDestroy()
    {
        // The cubemap leaves the generator's cache only when this component manages one; the 'as
        // Cubemap' cast gives null for an empty slot or a non-cubemap texture.
        if (_targetMaterial != null && setupSpecularCubemap)
        {
            var cubemap = _targetMaterial.GetTexture(specularCubemapID) as Cubemap;
            SpecularCubemapGenerator.RemoveFromCache(cubemap);
        }
    }

    public void SetTargetMaterial(Material material)
    {
        _targetMaterial = material;
        // The flags below are only switched on here and never cleared, so earlier flags stay set
        // after retargeting.
        if (_targetMaterial == null) return;
        // detect which setup should be involved
        if (_targetMaterial.HasProperty(emapID) && _targetMaterial.HasProperty(fresnelConstantsID))
        {
            // has reflection settings
            setupReflection = true;
        }
        if (_targetMaterial.HasProperty(specularCubemapID))
        {
            // specular cubemap
            setupSpecularCubemap = true;
        }
        if (_targetMaterial.HasProperty("_Color"))
        {
            // initialize asset color
            if (asset != null && color == Color.white)
            {
                // The material's color is copied only while the asset still holds white, its
                // default, so a color already chosen in the asset is kept.
                color = _targetMaterial.color;
            }
            setupColor = true;
        }
        if (_targetMaterial.HasProperty("_MainTex"))
        {
            // initialize asset texture
            if (asset != null && texture == null)
            {
                // The 'as Texture2D' cast stores null when the main texture is not a 2D texture,
                // such as a cubemap; the asset is filled only while its texture is still null.
                texture = _targetMaterial.mainTexture as Texture2D;
            }
            setupTexture = true;
        }
    }

    /// <summary>
    /// Apply all setting.
    /// </summary>
    public void ApplyAll()
    {
        if (asset != null)
        {
            ApplyReflectionMap();
            ApplySpecularCubemap();
            ApplyColor();
            ApplyTexture();
        }
    }

    /// <summary>
    /// Apply reflection map settings.
    /// </summary>
    public void ApplyReflectionMap()
    {
        if (!setupReflection || _targetMaterial == null)
        {
            return;
        }
        _targetMaterial.SetTexture(emapID, reflectionSettings.emap);
        _targetMaterial.SetVector(fresnelConstantsID, reflectionSettings.fresnelConstants);
    }

    /// <summary>
    /// Apply specular cubemap settings.
    /// </summary>
    public void ApplySpecularCubemap()
    {
        if (!setupSpecularCubemap || _targetMaterial == null)
        {
            return;
        }
        specularSettings.SetSpecularCubemap(_targetMaterial, specularCubemapID);
    }

    /// <summary>
    /// Unlike the other Apply methods, this ignores the setup flags and the target material and
    /// writes the specular cubemap and emap onto every material of this GameObject's Renderer; it
    /// does nothing without a Renderer.
    /// </summary>
    public void ApplyCubemapsForAllMaterials()
    {
        var renderer = GetComponent<Renderer>();
        if (renderer == null) return;

        if (renderer.materials != null)
        {
            foreach (var material in renderer.materials)
            {
                specularSettings.SetSpecularCubemap(material, specularCubemapID);
                material.SetTexture(emapID, reflectionSettings.emap);
            }
        }
    }

    /// <summary>
    /// Apply main color.
    /// </summary>
    public void ApplyColor()
    {
        if (!setupColor || _targetMaterial == null)
        {
            return;
        }
        // Material.color writes the _Color property that SetTargetMaterial checks for, as
        // mainTexture writes _MainTex.
        _targetMaterial.color = color;
    }

    /// <summary>
    /// Apply main texture.
    /// </summary>
    public void ApplyTexture()
    {
        if (!setupTexture || _targetMaterial == null)
        {
            return;
        }
        _targetMaterial.mainTexture = texture;
    }

    public void HideInspector()
    {
        _showInspector = false;
    }

    /// <summary>
    /// A target material missing from the remap, or a null one, stays as it is.
    /// </summary>
    public void PatchMaterialRef(Dictionary<Material, Material> remap)
    {
        // remap must be non-null whenever a target is set, because ContainsKey is called on it.
        _targetMaterial = _targetMaterial == null || !remap.ContainsKey(_targetMaterial)
            ? _targetMaterial
            : remap[_targetMaterial];
    }

    public void CopyFrom(MaterialSetuper source)
    {
        _targetMaterial = source._targetMaterial;
        // The asset is shared, not duplicated, and is taken from source only when this component
        // has none.
        if (asset == null)
        {
            asset = source.asset;
        }
        setupReflection = source.setupReflection;
        setupSpecularCubemap = source.setupSpecularCubemap;
        setupColor = source.setupColor;
        setupTexture = source.setupTexture;
        _showInspector = source._showInspector;
        // These properties go through this component's asset after the step above; when that asset
        // came from source, the assignment sets a field to its own value.
        if (reflectionSettings == null)
        {
            reflectionSettings = source.reflectionSettings;
        }
        if (specularSettings == null)
        {
            specularSettings = source.specularSettings;
        }
    }
}
