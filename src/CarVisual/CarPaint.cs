/*
 * Builds and maintains the paint map texture and paint material parameters for a car body and its
 * CarCustomPaint children. Validate is the entry point. It ensures the material, paint map and
 * shader ids exist, then builds one setup record for the body and one per custom paint. Depending
 * on the flag bits, it redraws the paint map and sets clear coat, reflection, specular cubemap and
 * specular color values on every material. A mode chooses how the map is redrawn.
 * BeginColorEdit/EndColorEdit and BeginDecalsEdit/EndDecalsEdit must be paired, since they create
 * and destroy cached textures.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CarVisual
{
    [AddComponentMenu("CarVisual/CarPaint")]
    [ExecuteInEditMode, RequireComponent(typeof(CarStaticPaintMap))]
    public class CarPaint : MonoBehaviour, ICopyConstructible<CarPaint>
    {
        /// <summary>
        /// These are bit flags for Validate and can be combined; ValidateAll is
        /// 0x1|0x2|0x4|0x8|0x10 = 0x1F.
        /// </summary>
        public const uint ValidateColors = 0x0001;
        public const uint ValidateStaticDecals = 0x0002;
        public const uint ValidateClearCoat = 0x0004;
        public const uint ValidateDynamicDecals = 0x0008;
        public const uint ValidateLightingEnv = 0x0010; 
        public const uint ValidateAll = 0x001F;

        [SerializeField] private bool[] _isDetailPresent;

        [SerializeField] private CarVisualSettings _settings;
        [SerializeField] private CarStaticPaintMap _staticPaintMap;
        /// <summary>
        /// Set after the settings are cloned in play mode, so the clone happens only on the first
        /// Settings read.
        /// </summary>
        private bool _settingsCopied = false;

        [SerializeField] private Mesh _carPaintFillMesh;
        [SerializeField] private CarCompactMesh _carPaintFillMeshCompact;
        [SerializeField] private Mesh _decalFillMesh;
        [SerializeField] private CarCompactMesh _decalFillMeshCompact;

        /// <summary>
        /// Holds one shader property id per paint detail for the _SpecularColor2 colors; the array
        /// is static so all instances share it, and ValidateGfxResources fills it lazily.
        /// </summary>
        private static int[] _specularColorPropertyID = null;

        private RenderTexture _paintMap = null;
        private Material _material = null;
        /// <summary>
        /// Filled from the child hierarchy on first use and then cached, so children added later
        /// are not included.
        /// </summary>
        private CarCustomPaint[] _customPaint = null;

        private enum Mode
        {
            FullValidate,
            EditColor,
            EditDecals
        };

        private Mode _mode = Mode.FullValidate;

        #region precalculated values

        /// <summary>
        /// Created by BeginColorEdit and destroyed by EndColorEdit, so color edits can reuse it
        /// instead of rebuilding it on every redraw.
        /// </summary>
        private RenderTexture _precomputedAerographyLayer = null;
        /// <summary>
        /// Body and custom paint map rendered with no aerography layer at BeginDecalsEdit; the
        /// decal builder uses it as its base.
        /// </summary>
        private RenderTexture _precomputedStaticPaintMap = null;

        #endregion

        #region edit decals
        private DecalView _decalViewToEdit;
        private int _decalLayerToEdit;
        #endregion
        
        /// <summary>
        /// Decodes both compact meshes ahead of time so that later paint calls don't trigger the
        /// decode.
        /// </summary>
        public void WarmupGeometry()
        {
            if (_carPaintFillMeshCompact != null) _carPaintFillMeshCompact.Decode();
            if (_decalFillMeshCompact != null) _decalFillMeshCompact.Decode();
        }

        #region decal maps
        DecalMapBuilder _decalMapBuilder = null;
        /// <summary>
        /// Builds a temporary DecalMapBuilder only to read one view's plane; _decalFillMeshCompact
        /// must be set.
        /// </summary>
        public ProjectionPlane GetProjectionPlane(DecalView view)
        {
            DecalMapBuilder mapBuilder = new DecalMapBuilder(transform, _decalFillMeshCompact.mesh);
            ProjectionPlane plane = mapBuilder.getProjectionPlane(view);

            mapBuilder = null;

            return plane;
        }

        #endregion

        #region properties

        public CarVisualSettings Settings
        {
            get
            {
                // In play mode the first read replaces the shared asset with a private copy and
                // passes that copy to CarStaticPaintMap, so runtime edits stay on this car;
                // SettingsShared skips the copy.
                if (Application.isPlaying && !_settingsCopied)
                {
                    _settingsCopied = true;
                    _settings = Instantiate(_settings) as CarVisualSettings;
                    _staticPaintMap.Settings = _settings;
                }
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        public CarVisualSettings SettingsShared
        {
            get
            {
                return _settings;
            }
        }

        public ClearCoatType clearCoatType
        {
            get
            {
                return _settings.Paint.clearCoatType;
            }
            set
            {
                _settings.Paint.clearCoatType = value;
            }
        }

        public bool[] isDetailPresent
        {
            get
            {
                return _isDetailPresent;
            }
            set
            {
                _isDetailPresent = value;
            }
        }

        #endregion

        private CarCustomPaint[] customPaints
        {
            get
            {
                if (_customPaint == null)
                {
                    _customPaint = GetComponentsInChildren<CarCustomPaint>();
                }
                return _customPaint;
            }
        }

        public void Update()
        {
            // A render texture can lose its contents, which IsCreated reports, and this flag
            // redraws only the paint map.
            if (_paintMap != null && !_paintMap.IsCreated())
            {
                Validate(CarPaint.ValidateDynamicDecals);
            }
        }

        /// <summary>
        /// The body material and every custom paint material sample the same paint map.
        /// </summary>
        private void SetPaintMapToMaterials()
        {
            _material.SetTexture("_PaintMap", _paintMap);
            foreach (CarCustomPaint cp in customPaints)
            {
                cp.material.SetTexture("_PaintMap", _paintMap);
            }
        }

        private void ValidateGfxResources()
        {
            if (_material == null)
            {
                var mr = gameObject.GetComponent<MeshRenderer>();
                _material = mr.sharedMaterial;
            }

            // The size is read only at creation, so a later change to paintMapSize doesn't resize
            // an existing map.
            if (_paintMap == null)
            {
                _paintMap = new RenderTexture(QualityManager.paintMapSize, QualityManager.paintMapSize, 0, RenderTextureFormat.ARGB32 );
                _paintMap.name = "PaintMap." + _settings.name;

                SetPaintMapToMaterials();
            }

            // Outside play mode the texture is bound on every call, not only when the map is
            // created.
            if (!Application.isPlaying)
            {
                SetPaintMapToMaterials();
            }

            if (_specularColorPropertyID == null)
            {
                // For example, with DetailCount 3 the ids are for _SpecularColor20,
                // _SpecularColor21 and _SpecularColor22.
                _specularColorPropertyID = new int[CarPaintDetailHelper.DetailCount];
                for (int ix = 0; ix < _specularColorPropertyID.Length; ix++)
                {
                    _specularColorPropertyID[ix] = Shader.PropertyToID("_SpecularColor2" + ix);
                }
            }
        }

        /// <summary>
        /// For the body, the palette color of each detail goes with the clear coat type into the
        /// library, paired with the body fill mesh and material.
        /// </summary>
        private CarStaticPaintMap.SetupData CreateSetupData()
        {
            ClearCoatLibrary library = ClearCoatLibrary.instance;
            CarStaticPaintMap.SetupData result = new CarStaticPaintMap.SetupData();

            Color[] detailPresetColors = new Color[CarPaintDetailHelper.DetailCount];
            for (int i = 0; i < CarPaintDetailHelper.DetailCount; ++i)
                detailPresetColors[i] = _settings.Paint[(CarPaintDetail)i];

            result.data = library.CreateSetupData(clearCoatType, detailPresetColors);

            result.fillMesh = _carPaintFillMeshCompact.mesh;
            result.material = _material;

            return result;
        }

        void OnDestroy()
        {
            _carPaintFillMeshCompact.CleanUp();

            if (_decalFillMeshCompact != null)
            {
                _decalFillMeshCompact.CleanUp();
            }

            if (_paintMap != null)
            {
                // Release frees the texture's GPU memory before the object is destroyed.
                _paintMap.Release();
                GameObject.DestroyImmediate(_paintMap);
                _paintMap = null;
            }

			// Logs an error if BeginColorEdit was not matched by EndColorEdit before destruction.
			if (_precomputedAerographyLayer != null)
			{
				Debug.LogError("EndColorEdit should be called in pair with BeginColorEdit");
			}
        }

        private CarStaticPaintMap.SetupData CreateCustomSetupData(CarCustomPaint customPaint)
        {
            CarStaticPaintMap.SetupData result = new CarStaticPaintMap.SetupData();
            
            result.data = ClearCoatLibrary.CreateSetupData(customPaint.clearCoatDesc);
            result.fillMesh = customPaint.carPaintFillMesh;
            result.material = customPaint.material;

            return result;
        }

        /// <summary>
        /// The body always sits at index 0, followed by the custom paints in the order
        /// GetComponentsInChildren returns them.
        /// </summary>
        private CarStaticPaintMap.SetupData[] CreateSetupDataArray()
        {
            List<CarStaticPaintMap.SetupData> result = new List<CarStaticPaintMap.SetupData>();

            result.Add(CreateSetupData());
            foreach (var cp in customPaints)
            {
                result.Add(CreateCustomSetupData(cp));
            }
            return result.ToArray();
        }

        private RenderTexture CreateRenderTarget()
        {
            RenderTexture temp = new RenderTexture(QualityManager.paintMapSize, QualityManager.paintMapSize, 0, RenderTextureFormat.ARGB32);
            // Point filtering and clamping keep samples from blending across texels or edges.
            temp.filterMode = FilterMode.Point;
            temp.wrapMode = TextureWrapMode.Clamp;
            return temp;
        }

        #region color edit
        public RenderTexture PrecomputeAerographyLayer()
        {
            RenderTexture aerographyLayer = null;
            // Returns null when there is no decal mesh, and callers pass that null on to
            // applyForAllParts.
            if (_decalFillMeshCompact == null) return aerographyLayer;

            DecalMapBuilder mapBuilder = new DecalMapBuilder(transform, _decalFillMeshCompact.mesh);
            // The caller owns the returned texture and must destroy it.
            aerographyLayer = mapBuilder.precomputeForAllViews(_settings.DecalSet);
            
            return aerographyLayer;
        }

        public void BeginColorEdit()
        {
            _mode = Mode.EditColor;
            _precomputedAerographyLayer = PrecomputeAerographyLayer();
        }

        public void EndColorEdit()
        { 
            GameObject.DestroyImmediate(_precomputedAerographyLayer);
            _mode = Mode.FullValidate;
            _settings.UnloadResources();
        }
        #endregion

        #region decal edit
        public void BeginDecalsEdit()
        {
            _mode = Mode.EditDecals;

            if (_staticPaintMap != null)
            {
                _precomputedStaticPaintMap = CreateRenderTarget();
                _staticPaintMap.applyForAllParts(_precomputedStaticPaintMap, CreateSetupDataArray(), null);
            }

            if (_decalFillMeshCompact != null)
            {
                _decalMapBuilder = new DecalMapBuilder(transform, _decalFillMeshCompact.mesh);
                _decalMapBuilder.beginEdit(_precomputedStaticPaintMap);
            }
        }

        /// <summary>
        /// Maps 0, 1 and 2 to LEFT, TOP and RIGHT, the same order CarDecalLayers uses; any other
        /// value does nothing.
        /// </summary>
        public void SelectDecalToEdit(int view, int layerIndex)
        {
            switch (view)
            {
                case 0:
                    SelectDecalToEdit(DecalView.LEFT, layerIndex);
                    break;
                case 2:
                    SelectDecalToEdit(DecalView.RIGHT, layerIndex);
                    break;
                case 1:
                    SelectDecalToEdit(DecalView.TOP, layerIndex);
                    break;
            }
        }

        public void SelectDecalToEdit(DecalView view, int layerIndex)
        {
            _decalViewToEdit = view;
            _decalLayerToEdit = layerIndex;

            // Without an active decal edit, only the selection is recorded; otherwise the builder
            // caches that view's layers and the map is redrawn in EditDecals mode.
            if (_decalFillMeshCompact != null && _decalMapBuilder != null)
            {
                _decalMapBuilder.cacheLayers(_settings.DecalSet, _decalViewToEdit, _decalLayerToEdit);
                Validate(ValidateDynamicDecals);
            }
        }

        public void EndDecalsEdit()
        {
            if (_decalFillMeshCompact != null && _decalMapBuilder != null)
            {
                _decalMapBuilder.endEdit();
                _decalMapBuilder = null;
            }
            // Destroys the base texture created in BeginDecalsEdit.
            Object.DestroyImmediate(_precomputedStaticPaintMap);

            _mode = Mode.FullValidate;
            _settings.UnloadResources();
        }
        #endregion

        /// <summary>
        /// FullValidate builds and discards an aerography layer on each call. EditColor reuses the
        /// layer from BeginColorEdit. EditDecals redraws only the selected layer, which needs the
        /// builder created in BeginDecalsEdit.
        /// </summary>
        private void ValidatePaintMap(CarStaticPaintMap.SetupData[] setupDataArray)
        {
            if (_mode == Mode.FullValidate)
            {
                RenderTexture aerographyLayer = PrecomputeAerographyLayer();
                if (_staticPaintMap != null)
                {
                    _staticPaintMap.applyForAllParts(_paintMap, setupDataArray, aerographyLayer);
                }
                GameObject.DestroyImmediate(aerographyLayer);
                _settings.UnloadResources();
            }
            else if (_mode == Mode.EditColor)
            {
                if (_staticPaintMap != null)
                {
                    _staticPaintMap.applyForAllParts(_paintMap, setupDataArray, _precomputedAerographyLayer);
                }
            }
            else if (_mode == Mode.EditDecals && _decalFillMeshCompact != null)
            {
                _decalMapBuilder.validateLayer(_paintMap, _settings.DecalSet, _decalViewToEdit, _decalLayerToEdit, _settings.ambientOcclusion);
            }
        }

        #region main validation procedure

        public void Validate(uint flags)
        {
            // If there are no location settings, the checks below skip the reflection cubemap and
            // use white light.
            LocationRenderSettings settings = LocationRenderSettings.instance;

            ValidateGfxResources();
            CarStaticPaintMap.SetupData[] setupDataArray = CreateSetupDataArray();

            // Any of the four paint bits redraws the map once; for example, flags 0x5 (colors and
            // clear coat) redraw it and then run all three material blocks below.
            if ((flags & (ValidateColors | ValidateStaticDecals | ValidateClearCoat | ValidateDynamicDecals)) != 0)
            {
                ValidatePaintMap(setupDataArray);
            }

            if ((flags & ValidateClearCoat) != 0)
            {
                foreach (var data in setupDataArray)
                {
                    data.material.SetVector("_FresnelConstants", data.data.fresnelConstants);
                    if (settings)
                    {
                        Cubemap cubemap = settings.ReflectionMapCube[(int)data.data.reflectionType];
                        if (cubemap != null)
                        {
                            data.material.SetTexture("_Emap", cubemap);
                        }
                    }
                }
            }

            if ((flags & ValidateLightingEnv) != 0 || (flags & ValidateClearCoat) != 0)
            {
                foreach (var data in setupDataArray)
                {
                    // The cubemap in use is read first so that its cache entry can be released
                    // once the new one is set; black is passed as the second specular color.
                    Cubemap used1 = data.material.GetTexture("_SpecularCubemap") as Cubemap;
                    Cubemap specularCubemap1 = SpecularCubemapGenerator.GenerateWithCache(
                        data.data.specularColor1,
                        data.data.shininess1,
                        Color.black,
                        data.data.shininess2,
                        true);

                    data.material.SetTexture("_SpecularCubemap", specularCubemap1);

                    SpecularCubemapGenerator.RemoveFromCache(used1);
                }
            }

            if ((flags & ValidateColors) != 0 || (flags & ValidateClearCoat) != 0 || (flags & ValidateLightingEnv) != 0)
            {
                // Specular colors are tinted by the first light source's color, or left as they
                // are when multiplied by white.
                Color colorTemp = settings ? LocationRenderSettings.GetLightColor(settings.LightSource1) : Color.white;

                foreach (var data in setupDataArray)
                {
                    for (int i = 0; i < data.data.specularColor2.Length; ++i)
                    {
                        // The ids are indexed per detail, so specularColor2 must not hold more
                        // than DetailCount entries.
                        data.material.SetColor(_specularColorPropertyID[i], data.data.specularColor2[i] * colorTemp);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Replaces both source meshes with compact copies quantized to the same bounds and clears
        /// the originals, so only the compact form stays referenced.
        /// </summary>
        public void Compress(Bounds bounds)
        {
            _carPaintFillMeshCompact = new CarCompactMesh(_carPaintFillMesh, bounds);
            _carPaintFillMesh = null;

            _decalFillMeshCompact = new CarCompactMesh(_decalFillMesh, bounds);
            _decalFillMesh = null;
        }

        /// <summary>
        /// Shares the compact meshes and detail flags by reference, keeps its own settings if they
        /// are already set, and binds to its own CarStaticPaintMap.
        /// </summary>
        public void CopyFrom(CarPaint source)
        {
            if (_settings == null)
            {
                _settings = source._settings;
            }
            _carPaintFillMeshCompact = source._carPaintFillMeshCompact;
            _decalFillMeshCompact = source._decalFillMeshCompact;
            _staticPaintMap = GetComponent<CarStaticPaintMap>();
            _isDetailPresent = source._isDetailPresent;
        }
    }
} // namespace CarVisual
