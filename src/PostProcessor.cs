/*
 * Runs a post-processing chain for one camera, or for two cameras in split screen. Each frame,
 * LateUpdate renders the scene through a hidden copy of the active camera into an offscreen scene
 * texture. PostProcess then downsamples that image, applies an optional radial or motion blur,
 * builds bloom through bright-pass and separable blur passes, and writes a quarter-size
 * precomposed texture. FinalCompose later draws the scene texture with the compose material into
 * whatever render target is active. Per-camera settings and textures live in a CameraContext
 * reached through _context, which SelectActiveContext switches. Graphics resources are built in
 * OnEnable and on camera mode changes, and get their fixed shader constants once in
 * SetPersistentMaterialData.
 */
using UnityEngine;
using System;
 

/// <summary>
/// Lifecycle methods also run in edit mode, which is why many branches test Application.isPlaying
/// and use editor-only values such as speedForEditor.
/// </summary>
[ExecuteInEditMode]
public class PostProcessor : MonoBehaviour, ISerializationCallbackReceiver
{
    private static readonly string CommonDataPath = "Assets/PostProcessor/PostProcessorCommonData.asset";
    /// <summary>
    /// PostProcess treats a blur whose strength falls below this value as invisible and skips it.
    /// The strength is the motion blur alpha, or the radial mask value at the farthest screen
    /// corner.
    /// </summary>
    private const float AlphaThreshold = 0.00784313725f;

    /// <summary>
    /// Both layers are removed from every scene camera's culling mask in ValidateContextArray. The
    /// velocity layer is the only layer the velocity camera renders.
    /// </summary>
    private const int FlareLayerMask = 1 << 17;    // SFX
    private const int VelocityLayerMask = 1 << 19; // BlurInput

    /// <summary>
    /// Logical bloom resolution, used for texel sizes. The real bloom textures are larger (144
    /// rows, and BloomVirtualWidth + 4 columns), so SetPersistentMaterialData passes ratios such as
    /// 128/144 = 0.889 to fit the virtual area inside them.
    /// </summary>
    public const int BloomVirtualWidth = 32;
    public const int BloomVirtualHeight = 128;

    /// <summary>
    /// SingleCamera uses only context 0. SplitScreen uses both contexts, each with a half-size
    /// scene texture.
    /// </summary>
    public enum CameraMode
    {
        SingleCamera,
        SplitScreen,
    }
    /// <summary>
    /// The integer value of the adjusted technique is used directly as a shader pass index for the
    /// bright-pass downsample and precompose materials. Reordering these values changes which pass
    /// runs. Pass 3 of the precompose material is used separately for simplified rendering.
    /// </summary>
    public enum BlurTechnique
    {
        Radial,
        Motion,
        None,
    }

    /// <summary>
    /// In edit mode, FinalCompose applies the nitro distortion wave at this fixed time instead of
    /// advancing it.
    /// </summary>
    [RangeAttribute(0.0f, 1.0f)]
    [SerializeField]
    private float distortionWaveTimeForEditor = 1.0f;

    [SerializeField]
    private PostProcessorCommonData commonData; // points to the AssetDatabase asset containing common settings

    /// <summary>
    /// This and the following serialized values are only defaults. CopyDefaultSettingsToContext
    /// copies them into the contexts, and the public properties read and write the active context,
    /// so runtime changes never reach these fields.
    /// </summary>
    [RangeAttribute(0.0f, 1.0f)]
    [SerializeField]
    private float hdrGamma;

    [RangeAttribute(0.0f, 8.0f)]
    [SerializeField]
    private float hdrMaxIntensity = 4.0f;

    [RangeAttribute(0.0f, 1.0f)]
    [SerializeField]
    private float bloomThreshold;

    [SerializeField]
    [RangeAttribute(0.0f, 16.0f)]
    private float bloomIntensity = 1.0f;

    /// <summary>
    /// Alpha weights the tint. FinalCompose premultiplies rgb by alpha and passes 1 - alpha as the
    /// remaining weight.
    /// </summary>
    [SerializeField]
    private Color colorize = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    [RangeAttribute(0.0f, 2.0f)]
    [SerializeField]
    private float vignetteBeginRadius = 1.0f;

    [RangeAttribute(0.0f, 1.0f)]
    [SerializeField]
    private float vignetteExpandRadius = 1.0f;

    /// <summary>
    /// PostProcess premultiplies rgb by alpha before sending it, so alpha 0 gives no vignette
    /// color.
    /// </summary>
    [SerializeField]
    private Color vignetteColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

    [SerializeField]
    private Texture2D lensTexture;

    /// <summary>
    /// UpdateCameraConstants sends 1 or 0 from this flag. PostProcess always forces the scale to 1
    /// before rendering the velocity camera.
    /// </summary>
    [SerializeField]
    private bool showVelocityGeometry = true;

    /// <summary>
    /// One technique is shared by all contexts. It is not stored per camera.
    /// </summary>
    public BlurTechnique blurTechnique;
    [SerializeField]
    private float beginRadiusFactor = 1.0f;
    [SerializeField]
    private float expandRadiusFactor = 1.0f;
    [SerializeField]
    private float distanceFactor = 1.0f;
    /// <summary>
    /// Weight from no blur (0) to the full curve values (1). The radial begin radius is lerped from
    /// 2, and the radial distance and motion alpha are lerped from 0.
    /// </summary>
    [System.NonSerialized]
    public float BlurFactor = 1.0f;
    /// <summary>
    /// Used as the speed for the blur curves when not playing, and to offset the velocity camera
    /// for a simulated motion.
    /// </summary>
    [RangeAttribute(0.0f, 300.0f)]
    [SerializeField]
    private float speedForEditor;


    /// <summary>
    /// Serializable so Unity can store the three animation curves and the duration inline.
    /// </summary>
    [Serializable]
    public class DistortionWaveEffectParams
    {
        public float EffectTime = 1.0f;
        public AnimationCurve Distance = new AnimationCurve();
        public AnimationCurve Width = new AnimationCurve();
        public AnimationCurve Amp = new AnimationCurve();
    }

    /// <summary>
    /// Read only by GetDesiredSceneTextureDimensions when resources are created, so a change
    /// affects sizes only after resources are rebuilt. FinalCompose also reads it every frame to
    /// pick bilinear filtering.
    /// </summary>
    public static bool ReducedResolutionRendering { get; set; } // for using a smaller render target for image effects

    /// <summary>
    /// Read every frame by PostProcess. When set, it forces the blur technique to None, skips the
    /// downsample, blur and bloom passes, and uses precompose pass 3.
    /// </summary>
    public static bool SimplifiedRendering { get; set; } // for disabling postprocessor elements (like bloom) that might be performance hogs 

    /// <summary>
    /// Falls back to Screen.width when there is no instance or scene texture yet. In split screen
    /// it reports the halved texture, e.g. a 1920x1080 main camera gives 1920 here and 540 for
    /// ScreenHeight.
    /// </summary>
    public static int ScreenWidth
    {
        get
        {
            if (instance && instance._context.sceneTexture)
                return instance._context.sceneTexture.width;
            else
                return Screen.width;
        }
    }

    public static int ScreenHeight
    {
        get
        {
            if (instance && instance._context.sceneTexture)
                return instance._context.sceneTexture.height;
            else
                return Screen.height;
        }
    }

    public PostProcessorCommonData CommonData { get { return commonData; } }

    /// <summary>
    /// All these properties act on whichever context is currently selected. In split screen,
    /// callers must select the context first with SelectActiveContext.
    /// </summary>
    public float HdrGamma { get { return _context.hdrGamma; } set { _context.hdrGamma = value; } }
    public float HdrMaxIntensity { get { return _context.hdrMaxIntensity; } set { _context.hdrMaxIntensity = value; } }

    public float BloomThreshold { get { return _context.bloomThreshold; } set { _context.bloomThreshold = value; } }

    public float BloomIntensity { get { return _context.bloomIntensity; } set { _context.bloomIntensity = value; } }

    /// <summary>
    /// Added to the measured or editor speed before the blur curves are evaluated. It is not among
    /// the defaults copied into contexts.
    /// </summary>
    public float SpeedOffset { get { return _context.speedOffset; } set { _context.speedOffset = value; } }

    public Color Colorize { get { return _context.colorize; } set { _context.colorize = value; } }

    public float VignetteBeginRadius { get { return _context.vignetteBeginRadius; } set { _context.vignetteBeginRadius = value; } }
    public float VignetteExpandRadius { get { return _context.vignetteExpandRadius; } set { _context.vignetteExpandRadius = value; } }
    public Color VignetteColor { get { return _context.vignetteColor; } set { _context.vignetteColor = value; } }

    public float BeginRadiusFactor { get { return _context.beginRadiusFactor; } set { _context.beginRadiusFactor = value; } }
    public float ExpandRadiusFactor { get { return _context.expandRadiusFactor; } set { _context.expandRadiusFactor = value; } }
    public float DistanceFactor { get { return _context.distanceFactor; } set { _context.distanceFactor = value; } }

    /// <summary>
    /// Neither value has a serialized default. A FadeBlackFactor of 1 scales the colorize constant
    /// in FinalCompose to all zeros.
    /// </summary>
    public Color AdditiveLayerColor { get { return _context.additiveLayerColor; } set { _context.additiveLayerColor = value; } }
    public float FadeBlackFactor { get { return _context.fadeBlackFactor; } set { _context.fadeBlackFactor = value; } }


    /// <summary>
    /// Set by Awake, so the last awakened component wins. OnDestroy clears it only if it still
    /// points to the component being destroyed.
    /// </summary>
    public static PostProcessor instance { get { return _instance; } }

    /// <summary>
    /// Creates the checker lazily for the active context. LateUpdate and PostProcess read
    /// _context.gpuVisibilityChecker directly, not through this getter, so they rely on it having
    /// been created for every context first.
    /// </summary>
    public GpuVisibilityChecker gpuVisibilityChecker
    {
        get
        {
            if (_context.gpuVisibilityChecker == null)
                _context.gpuVisibilityChecker = new GpuVisibilityChecker();

			return _context.gpuVisibilityChecker;
        }
    }

    /// <summary>
    /// Assigning a different camera while playing logs an error but still replaces it. The previous
    /// position is reset to the new camera's position and the filtered velocity to zero, so the
    /// next blur velocity does not include the jump between cameras.
    /// </summary>
    public Camera activeCamera
    { 
        set
        {
            if (_context.camera != null && value != null && _context.camera != value && Application.isPlaying)
                Debug.LogError("PostProcessor cannot have more than 1 active camera");
            _context.camera = value;
            if (_context.camera != null)
                _context.cameraPrevPosition = _context.camera.transform.position;
            _context.cameraPrevVelocity = Vector3.zero;
        }
        get { return _context.camera; }
    }

    /// <summary>
    /// Rebuilds the hidden scene camera at most once per rendered frame per context, comparing
    /// cameraFrameId with Time.renderedFrameCount. It copies the active camera, clears to a solid
    /// color, and renders into the context's scene texture.
    /// </summary>
    public Camera SceneCamera
    {
        get
        {
            if (_context.cameraFrameId != Time.renderedFrameCount && _context.camera != null)
            {
                _context.sceneCamera.CopyFrom(_context.camera);
                _context.sceneCamera.clearFlags = CameraClearFlags.SolidColor;
                _context.sceneCamera.targetTexture = _context.sceneTexture;

                if (_cameraMode == CameraMode.SplitScreen)
                {
                    float tanScale = 0.5f;

                    if (_rotatedSplit)
						tanScale = 2.0f * Mathf.Pow(_context.sceneTexture.height * 1.0f / _context.sceneTexture.width, 2); 
                    // The field of view is rescaled through its tangent. For a 60° camera in plain
                    // split screen: tan 60° = 1.732, times 0.5 is 0.866, and atan gives about
                    // 40.9°.
                    _context.sceneCamera.fieldOfView = Mathf.Rad2Deg * Mathf.Atan(tanScale * Mathf.Tan(_context.camera.fieldOfView * Mathf.Deg2Rad));
                }
                _context.sceneCamera.aspect = (1.0f * _context.sceneTexture.width) / _context.sceneTexture.height;
                // Intersecting with the context mask removes the flare and velocity layers, plus
                // the layers that context excludes.
                _context.sceneCamera.cullingMask &= _context.cullingMask;
                _context.cameraFrameId = Time.renderedFrameCount;
            }
            return _context.sceneCamera;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Releases the visibility checkers of both contexts, because each context may have created its
    /// own.
    /// </summary>
    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;

        for (int i = 0; i < _contextArray.Length; ++i)
        {
            if (_contextArray[i].gpuVisibilityChecker != null)
            {
                _contextArray[i].gpuVisibilityChecker.Destroy();
                _contextArray[i].gpuVisibilityChecker = null;
            }
        }
    }

    void OnEnable()
    {
        CreateGfxResources();
    }

    void OnDisable()
    {
        ReleaseGfxResources();
    }

    /// <summary>
    /// Sets the center only on the active context's compose material, so in split screen the effect
    /// plays for the context selected at call time.
    /// </summary>
    public void PlayDistortionWaveEffect(Vector2 effectCenter)
    {
        _context.finalComposeMaterial.SetVector("DistortionWaveCenter", effectCenter);
        _context.distortionWaveEffect.Play(commonData.DistortionWaveOnNitro);
    }

    public void PlayCrashEffect(Vector2 effectCenter)
    {
        _context.finalComposeMaterial.SetVector("DistortionWaveCenter", effectCenter);
        _context.distortionWaveEffect.Play(commonData.DistortionWaveOnCrash);
    }

    /// <summary>
    /// The first caller wins. Later calls are ignored until UnsetParamsForPreview is called with
    /// that same object.
    /// </summary>
    public void SetParamsForPreview(PostProcessorParams previewParams)
    {
        if (_paramsForPreview == null)
            _paramsForPreview = previewParams;
    }

    public void UnsetParamsForPreview(PostProcessorParams previewParams)
    {
        if (_paramsForPreview == previewParams)
            _paramsForPreview = null;
    }

    /// <summary>
    /// Runs only when both a flare camera and material are set. Metal gets a negative y scale in
    /// the clip-to-texcoord mapping. This method needs _context.sceneTexture to exist, because it
    /// copies its aspect ratio to the flare camera.
    /// </summary>
    private void ValidateFlareMaterial()
    {
        if (_flareCamera != null && _flareMaterial != null)
        {
            if (GpuInfo.isMetalApi)
                _flareMaterial.SetVector(ShaderPropertyIds.inst.ClipSpaceToTexcoord, new Vector4(0.5f, -0.5f, 0.5f, 0.5f));
            else
                _flareMaterial.SetVector(ShaderPropertyIds.inst.ClipSpaceToTexcoord, new Vector4(0.5f, 0.5f, 0.5f, 0.5f));

            _flareCamera.aspect = (1.0f * _context.sceneTexture.width) / _context.sceneTexture.height;
            _flareMaterial.SetMatrix("ViewProj", getViewProjection(_flareCamera, true));
            _flareMaterial.SetTexture(ShaderPropertyIds.inst.LensTex, lensTexture);
        }
    }

    public void SetFlareData(Camera flareCamera, Material flareMaterial)
    {
        _flareCamera = flareCamera;
        _flareMaterial = flareMaterial;
        ValidateFlareMaterial();
    }

    public void SetFlareMesh(Mesh flareMesh)
    {
        _context.flareMesh = flareMesh;
    }


    /// <summary>
    /// The revertY flip of row 1 applies only in the Windows editor or on Metal. Everywhere else,
    /// the only change is the depth remap below.
    /// </summary>
    private static Matrix4x4 getViewProjection(Camera camera, bool revertY)
    {
        var viewProjection = camera.projectionMatrix * camera.worldToCameraMatrix;

        if (Application.platform == RuntimePlatform.WindowsEditor || GpuInfo.isMetalApi)
        {
            if (revertY)
                viewProjection.SetRow(1, -viewProjection.GetRow(1));
        }

        // Transform from clip space with -1..1 depth range to 0...1
        viewProjection.SetRow(2, (viewProjection.GetRow(2) + viewProjection.GetRow(3)) * 0.5f);
        return viewProjection;
    }

    /// <summary>
    /// Both the previous and the current matrix get the same value, so no camera movement between
    /// them is supplied. The geometry scale is 1 when there is no instance.
    /// </summary>
    public static void UpdateCameraConstants(Camera camera)
    {
        Shader.SetGlobalMatrix(ShaderPropertyIds.inst.ViewProjPrev, getViewProjection(camera, false));
        Shader.SetGlobalMatrix(ShaderPropertyIds.inst.ViewProjCurr, getViewProjection(camera, false));

        if (instance != null)
            Shader.SetGlobalFloat(ShaderPropertyIds.inst.VelocityGeometryScale, instance.showVelocityGeometry ? 1 : 0);
        else
            Shader.SetGlobalFloat(ShaderPropertyIds.inst.VelocityGeometryScale, 1.0f);
    }

    /// <summary>
    /// Acts only when the id matches the active context's scene camera, and only on tiled GPUs. It
    /// discards depth (second argument) but keeps color (first argument false).
    /// </summary>
    public void TryDiscardContents(int cameraInstanceId)
    {
        if (cameraInstanceId == _context.sceneCameraInstanceId)
        {
            if (GpuInfo.instance.tiled)
            {
                _context.sceneTexture.DiscardContents(false, true);
            }
        }
    }

    /// <summary>
    /// Returns early, before pushing preview params, when there is no camera. For each context it
    /// renders visibility meshes into the scene texture, discards the texture on tiled GPUs,
    /// renders the scene, then post-processes. After the loop, _context stays on the last context.
    /// </summary>
    void LateUpdate()
    {
        if (_context.camera == null)
        {
            return;
        }

        if (_paramsForPreview != null)
        {
            _paramsForPreview.PushParams(this);
        }

        for (int i = 0; i < ContextCount; ++i)
        {
            SelectActiveContext(i);
            _context.gpuVisibilityChecker.RenderVisibilityMeshes(_context.sceneTexture, SceneCamera);

            if (GpuInfo.instance.tiled)
            {
                _context.sceneTexture.DiscardContents();
            }

            SceneCamera.Render();

            PostProcess();
        }
        
        if (_paramsForPreview != null)
            _paramsForPreview.PopParams(this);
    }

    /// <summary>
    /// Builds the intermediate textures for the active context: blur parameters from camera speed,
    /// then velocity, downsample, blur, bright pass, bloom, precompose and flare. Several textures
    /// are shared between contexts, which works because LateUpdate finishes one context's chain
    /// before starting the next.
    /// </summary>
    private void PostProcess()
    {
        Vector4 motionBlurScreenPoint = Vector4.zero;  // x,y,-,-
        Vector4 radialBlurMaskIntensityExpand = Vector4.zero;
        float blurDistance = 0.0f;

        float blurAlpha = 0.0f;

        // Guards the velocity division below against a zero frame time.
        float deltaTime = Time.deltaTime != 0.0f ? Time.deltaTime : 0.000001f;

        if ((blurTechnique == BlurTechnique.Radial || blurTechnique == BlurTechnique.Motion) && !SimplifiedRendering)
        {
            Vector3 cameraVelocity;
            float speed;
            if (Application.isPlaying)
            {
                cameraVelocity = (_context.camera.transform.position - _context.cameraPrevPosition) / deltaTime;
                _context.cameraPrevPosition = _context.camera.transform.position;
                // Low-pass filter on camera velocity. With cameraFilterTime 0.1 and deltaTime
                // 0.02, the filtered velocity moves 20% of the way toward the new measurement each
                // frame.
                _context.cameraPrevVelocity += deltaTime * (cameraVelocity - _context.cameraPrevVelocity) / commonData.cameraFilterTime;

                speed = _context.cameraPrevVelocity.magnitude * 3.6f;

                cameraVelocity = _context.cameraPrevVelocity;

                // The blur center is the screen projection of a point one unit ahead of the
                // camera, shifted by the filtered velocity. It is normalized to 0..1 and clamped.
                // A still camera gives the screen center (0.5, 0.5).
                Vector3 screenPoint = _context.camera.WorldToScreenPoint(_context.camera.transform.position + cameraVelocity + _context.camera.transform.forward);
                motionBlurScreenPoint.x = Mathf.Clamp01(screenPoint.x / _context.camera.pixelWidth);
                motionBlurScreenPoint.y = Mathf.Clamp01(screenPoint.y / _context.camera.pixelHeight);
            }
            else
            {
                motionBlurScreenPoint = new Vector4(0.5f, 0.5f, 0.0f, 0.0f);
                speed = speedForEditor;
            }
            speed += SpeedOffset;

            if (blurTechnique == BlurTechnique.Radial)
            {
                // The radial mask is 2/expand × distance - begin/expand. The z value stores the
                // mask at the farthest corner, scaled by the blurred texture aspect. With center
                // (0.5, 0.5), aspect 16/9, begin 1 and expand 1: dx = 0.889, dy = 0.5, distance ≈
                // 1.02, mask = 2.04 - 1 = 1.04, clamped to 1.
                float beginRadius = Mathf.Lerp(2.0f, BeginRadiusFactor * commonData.blurBeginRadiusCurve.Evaluate(speed), BlurFactor);
                float expandRadius = ExpandRadiusFactor * commonData.blurExpandRadiusCurve.Evaluate(speed);
                blurDistance = Mathf.Lerp(0, DistanceFactor * commonData.blurDistanceCurve.Evaluate(speed), BlurFactor);

                radialBlurMaskIntensityExpand = new Vector4(2.0f / expandRadius, -beginRadius / expandRadius);
                float dx = Mathf.Max(motionBlurScreenPoint.x, Mathf.Abs(1.0f - motionBlurScreenPoint.x)) * _blurredTexture.width / _blurredTexture.height;
                float dy = Mathf.Max(motionBlurScreenPoint.y, Mathf.Abs(1.0f - motionBlurScreenPoint.y));
                radialBlurMaskIntensityExpand.z = Mathf.Clamp01(Mathf.Sqrt(dx * dx + dy * dy) * radialBlurMaskIntensityExpand.x + radialBlurMaskIntensityExpand.y);
            }
            else if (blurTechnique == BlurTechnique.Motion)
            {
                blurAlpha = Mathf.Lerp(0.0f, commonData.motionBlurAlphaCurve.Evaluate(speed), BlurFactor);
            }
        }
        else
        {
            // With blur off, position and velocity keep tracking the camera, so turning blur on
            // later does not measure a stale jump.
            _context.cameraPrevPosition = _context.camera.transform.position;
            _context.cameraPrevVelocity = Vector3.zero;
        }

        // Skip blur if it's plain disabled in the sense of blur falloff. There's no point of blurring if blur isn't visible.
        var blurTechniqueAdjusted = ((blurTechnique == BlurTechnique.Motion && blurAlpha < AlphaThreshold) || (blurTechnique == BlurTechnique.Radial && radialBlurMaskIntensityExpand.z < AlphaThreshold) || SimplifiedRendering) ? BlurTechnique.None : blurTechnique;

        // Renders only the velocity layer into the quarter-size velocity texture. While playing,
        // the previous matrix comes from the last motion-blur frame, and the current one is stored
        // for the next.
        if (blurTechniqueAdjusted == BlurTechnique.Motion)
        {
            // Render scene velocity into velocity texture
            _velocityCamera.CopyFrom(_context.camera);
            _velocityCamera.targetTexture = _velocityTexture;
            _velocityCamera.aspect = _velocityTexture.width * 1.0f / _velocityTexture.height;
            _velocityCamera.cullingMask = VelocityLayerMask;
            if (Application.isPlaying)
            {
                Matrix4x4 viewProjection = getViewProjection(_velocityCamera, true);
                Shader.SetGlobalMatrix(ShaderPropertyIds.inst.ViewProjPrev, _context.cameraPrevViewProj);
                Shader.SetGlobalMatrix(ShaderPropertyIds.inst.ViewProjCurr, viewProjection);

                _context.cameraPrevViewProj = viewProjection;
            }
            else
            {
                // In edit mode, a previous matrix is made by moving the velocity camera back along
                // world z by speedForEditor × 0.033 and then restoring it.
                Vector3 offset = new Vector3(0.0f, 0.0f, speedForEditor * 0.033f);
                Shader.SetGlobalMatrix(ShaderPropertyIds.inst.ViewProjCurr, getViewProjection(_velocityCamera, true));
                _velocityCamera.transform.position -= offset;
                Shader.SetGlobalMatrix(ShaderPropertyIds.inst.ViewProjPrev, getViewProjection(_velocityCamera, true));
                _velocityCamera.transform.position += offset;
            }
            Shader.SetGlobalFloat(ShaderPropertyIds.inst.VelocityGeometryScale, 1.0f);
            // z and w map velocity in [-limit, limit] to [0, 1] as v × 0.5/limit + 0.5. The unpack
            // constant below reverses this as p × 2·limit - limit. With limit 10, v = 5 packs to
            // 0.75 and unpacks to 15 - 10 = 5.
            Shader.SetGlobalVector(ShaderPropertyIds.inst.VelocityScalePackConst, new Vector4(-1.0f / commonData.motionBlurUcsLimit, 1.0f / commonData.motionBlurUcsLimit, 0.5f / commonData.motionBlurUcsLimit, 0.5f));
            _velocityCamera.Render();
        }

        // Compute constant for preserving colors in luminance and converting it to grayscale through the dot product with source color
        float bloomThresholdAdjust = 1.0f / (1.0f - BloomThreshold);
        Vector4 luminanceConst = new Vector4(0.2989f * bloomThresholdAdjust, 0.587f * bloomThresholdAdjust, 0.114f * bloomThresholdAdjust, -BloomThreshold * bloomThresholdAdjust);

        // Downsample4
        if (!SimplifiedRendering)
        {
            // The 4x downsample samples with bilinear filtering. FinalCompose may set point
            // filtering, so the mode is set here on every frame.
            _context.sceneTexture.filterMode = FilterMode.Bilinear;

            _downsampeMaterial.SetVector(ShaderPropertyIds.inst.LuminanceConst, luminanceConst);
            Blit(_context.sceneTexture, _downsampledSceneTextureWithPreciseLuminance, _downsampeMaterial, 0);
        }

        Vector4 velocityUnpackConst = new Vector4(2.0f * commonData.motionBlurUcsLimit, -commonData.motionBlurUcsLimit);

        // Radial/Motion blur
        if (!SimplifiedRendering)
        {
            if (blurTechniqueAdjusted == BlurTechnique.Radial)
            {
                _radialBlurMaterial.SetVector(ShaderPropertyIds.inst.RadialBlurCenter, motionBlurScreenPoint);
                _radialBlurMaterial.SetVector(ShaderPropertyIds.inst.RadialBlurMaskIntensityConst, radialBlurMaskIntensityExpand);
                _radialBlurMaterial.SetFloat(ShaderPropertyIds.inst.RadialBlurDistance, blurDistance);

                Blit(_downsampledSceneTextureWithPreciseLuminance, _blurredTexture, _radialBlurMaterial, 0);
            }
            else if (blurTechniqueAdjusted == BlurTechnique.Motion)
            {
               _motionBlurMaterial.SetVector(ShaderPropertyIds.inst.VelocityUnpackConst, velocityUnpackConst);

                Blit(_downsampledSceneTextureWithPreciseLuminance, _blurredTexture, _motionBlurMaterial, 0);
            }
        }

        // Downsample4x4 Bright pass
        if (!SimplifiedRendering)
        {
            _downsampeMaterial2.SetVector(ShaderPropertyIds.inst.LuminanceConst, luminanceConst);
            // The pass index follows the adjusted blur technique, so the bright-pass variant
            // differs for radial, motion and none.
            Blit(_downsampledSceneTextureWithPreciseLuminance, _downsampledSceneTextureWithBrightPass, _downsampeMaterial2, (int)blurTechniqueAdjusted);
        }

        // Two bloom textures per context are used in turn. With index 0 this frame writes [0] and
        // reads the previous bright pass from [1]. The next frame writes [1] and reads [0].
        RenderTexture bloomTextureInput = _context.bloomTexture1[_context.bloomTexture1_index];
        RenderTexture prevBrightPass = _context.bloomTexture1[1 - _context.bloomTexture1_index];
        _context.bloomTexture1_index = 1 - _context.bloomTexture1_index;

        // Brightpass materials functions both as bright pass downsample and as occlusion visibility frame update!!!
        if (!SimplifiedRendering)
        {
            _brightPassMaterial.SetFloat(ShaderPropertyIds.inst.Threshold, BloomThreshold);
            _brightPassMaterial.SetTexture(ShaderPropertyIds.inst.PrevBrightPass, prevBrightPass);

            Blit(_downsampledSceneTextureWithBrightPass, bloomTextureInput, _brightPassMaterial, 0);
        }
        else
        {
            // Simplified mode only binds and clears the bloom input, leaving it filled with
            // SetRT's clear color.
            SetRT(bloomTextureInput);
        }

        _context.sceneTexture.filterMode = FilterMode.Bilinear;

        // Update Visibility Texture BEFORE BlurH so as to not overwrite the texture we're sampling from
        _context.gpuVisibilityChecker.UpdateVisibilityTexture(_context.sceneTexture, prevBrightPass);

        // Blur Horizontal
        if (!SimplifiedRendering)
        {
            Blit(bloomTextureInput, _context.bloomTexture2, _blurHorzMaterial, 0);
        }
        else
        {
            SetRT(_context.bloomTexture2);
        }

        // Update Color Texture after BlurH because result of BlurH is always centered and isn't the same as prevBrightPass
        _context.gpuVisibilityChecker.UpdateColorTexture(bloomTextureInput);

        // If simplified, there won't be any bloom because BlurV's out
        if (!SimplifiedRendering)
        {
            // Blur Vertical
            Blit(_context.bloomTexture2, _bloomTexture3, _blurVertMaterial, 0);
        }

        // Pre-compose

        if (blurTechniqueAdjusted == BlurTechnique.Radial)
        {
            _preComposeMaterial.SetVector(ShaderPropertyIds.inst.RadialBlurCenter, motionBlurScreenPoint);
            _preComposeMaterial.SetVector(ShaderPropertyIds.inst.RadialBlurMaskIntensityConst, radialBlurMaskIntensityExpand);
            // There's an empiric input to the output distance resulting difference in blurring at full-screen scale = 4.0f/7.0f
            _preComposeMaterial.SetFloat(ShaderPropertyIds.inst.RadialBlurDistance, blurDistance * 4.0f / 7.0f);
        }
        else if (blurTechniqueAdjusted == BlurTechnique.Motion)
        {
            _preComposeMaterial.SetVector(ShaderPropertyIds.inst.VelocityUnpackConst, velocityUnpackConst);
            _preComposeMaterial.SetFloat(ShaderPropertyIds.inst.MotionBlurAlpha, blurAlpha);
        }

        // Bloom strength is scaled by 1 - threshold, e.g. intensity 1 with threshold 0.5 gives
        // 0.5. The compression factor is maxIntensity^-gamma: max 4 with gamma 0.5 gives 0.5, and
        // gamma 0 gives 1.
        _preComposeMaterial.SetFloat(ShaderPropertyIds.inst.BloomIntensity, BloomIntensity * (1 - BloomThreshold));
        _preComposeMaterial.SetFloat(ShaderPropertyIds.inst.GammaCompressionPower, HdrGamma);
        _preComposeMaterial.SetFloat(ShaderPropertyIds.inst.GammaCompressionFactor, Mathf.Pow(HdrMaxIntensity, -HdrGamma));

        // Computes 1/((begin+expand)² - begin²). For begin 1 and expand 1 this is 1/3, giving
        // constants 1.333 and -0.333. An expand radius of 0 makes the denominator zero.
        float vignetteRadiusSquareAdjust = VignetteBeginRadius + VignetteExpandRadius;
        vignetteRadiusSquareAdjust = 1.0f / (vignetteRadiusSquareAdjust * vignetteRadiusSquareAdjust - VignetteBeginRadius * VignetteBeginRadius);
        _preComposeMaterial.SetVector(ShaderPropertyIds.inst.VignetteIntensityConst, new Vector4(4.0f * vignetteRadiusSquareAdjust, -vignetteRadiusSquareAdjust * VignetteBeginRadius * VignetteBeginRadius));
        _preComposeMaterial.SetColor(ShaderPropertyIds.inst.VignetteColor, new Color(VignetteColor.r * VignetteColor.a, VignetteColor.g * VignetteColor.a, VignetteColor.b * VignetteColor.a, VignetteColor.a));
        _preComposeMaterial.SetColor(ShaderPropertyIds.inst.AdditiveLayerColor, AdditiveLayerColor);

        if (!SimplifiedRendering)
        {
            Blit(_downsampledSceneTextureWithPreciseLuminance, _context.preComposedTexture, _preComposeMaterial, (int)blurTechniqueAdjusted);
        }
        else
        {
            Blit(_downsampledSceneTextureWithPreciseLuminance, _context.preComposedTexture, _preComposeMaterial, 3); // pass 3 is SIMPLIFIED_RENDERING
        }

        // Flare
        if (_flareCamera != null)
        {
            if (!Application.isPlaying)
                ValidateFlareMaterial(); // Handle runtime changes in Editor

            if (_flareMaterial != null)
            {
                // The flare samples the horizontally blurred bloom of this context.
                _flareMaterial.SetTexture(ShaderPropertyIds.inst.ColorTex, _context.bloomTexture2);
                _flareMaterial.SetPass(0);
                Graphics.DrawMeshNow(_context.flareMesh, Matrix4x4.identity);
            }
        }
    }

    /// <summary>
    /// Called from outside, and does nothing while the component is disabled. It draws each
    /// context's scene texture with its own compose material into the render target already active,
    /// without binding one, then reselects context 0.
    /// </summary>
    public void FinalCompose()
    {
        if (enabled)
        {
            if (_paramsForPreview != null)
                _paramsForPreview.PushParams(this);

            for (int i = 0; i < ContextCount; ++i)
            {
                SelectActiveContext(i);

                if (Application.isPlaying)
                {
                    _context.distortionWaveEffect.Update(Time.deltaTime);
                }
                else
                {
                    _context.distortionWaveEffect.Apply(commonData.DistortionWaveOnNitro, distortionWaveTimeForEditor);
                }

                // Setup sampling filters
                if (_context.distortionWaveEffect.IsActive || ReducedResolutionRendering || (Application.isEditor && commonData.highQualityForPromo))
                    _context.sceneTexture.filterMode = FilterMode.Bilinear;
                else
                    _context.sceneTexture.filterMode = FilterMode.Point;

                float colorizeMultiplier = 1 - FadeBlackFactor;
                // Colorize (1, 0, 0, 0.5) with fade 0 gives (0.5, 0, 0, 0.5). A fade of 1 gives
                // all zeros.
                Vector4 colorizeConst = new Vector4(Colorize.r * Colorize.a * colorizeMultiplier, Colorize.g * Colorize.a * colorizeMultiplier, Colorize.b * Colorize.a * colorizeMultiplier, (1 - Colorize.a) * colorizeMultiplier);
                _context.finalComposeMaterial.SetVector(ShaderPropertyIds.inst.ColorizeConst, colorizeConst);

                // The finer grid is used only while the distortion wave is active.
                bool wantsHighlyTesselated = _context.distortionWaveEffect.IsActive;

                DrawFullscreenQuad(_context.sceneTexture, null, _context.finalComposeMaterial, 0, wantsHighlyTesselated);
            }
            SelectActiveContext(0);

            if (_paramsForPreview != null)
                _paramsForPreview.PopParams(this);
        }
    }

    /// <summary>
    /// Despite the name, allocates a persistent ARGB32 texture with no depth buffer.
    /// ReleaseGfxResources destroys it.
    /// </summary>
    RenderTexture CreateTemporaryRT(string name, int width, int height)
    {
        RenderTexture result = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
        result.name = name;
        result.filterMode = FilterMode.Bilinear;
        result.wrapMode = TextureWrapMode.Clamp;
        return result;
    }

    /// <summary>
    /// Starts from the main camera's pixel size, or the screen size when there is none. Plain split
    /// screen halves the height; rotated split swaps the axes and halves the new height. Reduced
    /// resolution scales by 0.8 and clears the low four bits, rounding down to a multiple of 16:
    /// 1334x750 becomes 1056x592.
    /// </summary>
    private void GetDesiredSceneTextureDimensions(out int width, out int height)
    {
        width = Screen.width;
        height = Screen.height;

        var mainCamera = Camera.main;
        if(mainCamera)
        {
            width = Camera.main.pixelWidth;
            height = Camera.main.pixelHeight;
        }

        if (_cameraMode == CameraMode.SplitScreen)
        {
            if (_rotatedSplit)
            {
                int temp = width;
                width = height;
                height = temp / 2;
            }
            else
            {
                height = height / 2;
            }
        }

        if (ReducedResolutionRendering)
        {
            width = (int)(((float)width * 0.8f)) & ~0xf;
            height = (int)(((float)height * 0.8f)) & ~0xf;
        }
    }

    private RenderTexture CreateSceneTexture(int width, int height)
    {
        // RGB565 is used only outside the editor on non-Tegra, non-Metal GPUs; everything else
        // gets ARGB32. Both have a 16-bit depth buffer.
        RenderTextureFormat fmt = !Application.isEditor && GpuInfo.instance.family != GpuFamily.TEGRA && !GpuInfo.isMetalApi ? RenderTextureFormat.RGB565 : RenderTextureFormat.ARGB32;

        var renderTexture = new RenderTexture(width, height, 16, fmt);
        renderTexture.name = "PostProcessor.SceneTexture";

        return renderTexture;
    }

	/// <summary>
	/// Allocates per-context textures, shared textures, hidden cameras, materials and meshes, then
	/// sets the fixed constants. SetPersistentMaterialData reads these sizes and _context, so it
	/// must run last, with _context already set by ValidateContextArray. Integer division
	/// truncates, e.g. 1334/16 = 83.
	/// </summary>
	private void CreateGfxResources()
    {
        int width, height;
        GetDesiredSceneTextureDimensions(out width, out height);

        for (int i = 0; i < ContextCount; ++i)
        {
            _contextArray[i].sceneTexture = CreateSceneTexture(width, height);
            _contextArray[i].preComposedTexture = CreateTemporaryRT("PostProcessor.PrecomposedTexture", width / 4, height / 4);

            _contextArray[i].finalComposeMaterial = new Material(Shader.Find("Postprocess/Compose"));
            _contextArray[i].distortionWaveEffect = new DistortionWaveEffect(_contextArray[i].finalComposeMaterial);

            // Two textures per context for the frame-to-frame bright-pass exchange.
            _contextArray[i].bloomTexture1[0] = CreateTemporaryRT("PostProcessor.BloomTexture10", BloomVirtualWidth, 144);
            _contextArray[i].bloomTexture1[1] = CreateTemporaryRT("PostProcessor.BloomTexture11", BloomVirtualWidth, 144);
            _contextArray[i].bloomTexture2 = CreateTemporaryRT("PostProcessor.BloomTexture2", BloomVirtualWidth + 4, BloomVirtualHeight);
        }
        // These textures exist once and are reused by each context in turn.
        _downsampledSceneTextureWithPreciseLuminance = CreateTemporaryRT("PostProcessor.DownsampledSceneWithLuminance", width / 4, height / 4);
        _downsampledSceneTextureWithBrightPass = CreateTemporaryRT("PostProcessor.DownsampledSceneWithBrightPass", width / 16, height / 16);

        _velocityTexture = new RenderTexture(width / 4, height / 4, 16, RenderTextureFormat.ARGB32);
        _velocityTexture.name = "PostProcessor.VelocityTexture";

        _blurredTexture = CreateTemporaryRT("PostProcessor.BlurredTexture", width / 4, height / 4);
        _bloomTexture3 = CreateTemporaryRT("PostProcessor.BloomTexture3", BloomVirtualWidth, BloomVirtualHeight);

        // Create scene cameras
        for (int i = 0; i < ContextCount; ++i)
        {
            // Hidden and not saved with the scene. It is disabled so it renders only when
            // LateUpdate calls Render.
            GameObject sceneCamera = new GameObject("SceneCamera", typeof(Camera));
            sceneCamera.hideFlags = HideFlags.HideAndDontSave;
            _contextArray[i].sceneCamera = sceneCamera.GetComponent<Camera>();
            _contextArray[i].sceneCameraInstanceId = _contextArray[i].sceneCamera.GetInstanceID();
            _contextArray[i].sceneCamera.enabled = false;
            // Camera.main may be absent when resources are created, e.g. in edit mode.
            if (Camera.main != null && Camera.main.GetComponent<StaticSceneHelper>() != null)
            {
                var staticSceneHelper = sceneCamera.AddComponent<StaticSceneHelper>();
                staticSceneHelper.ManualRendarable = true;
            }
        }

        GameObject velocityCamera = new GameObject("VelocityCamera", typeof(Camera));
        velocityCamera.hideFlags = HideFlags.HideAndDontSave;
        _velocityCamera = velocityCamera.GetComponent<Camera>();
        _velocityCamera.enabled = false;

        _preComposeMaterial = new Material(Shader.Find("Postprocess/Precompose"));
        _downsampeMaterial = new Material(Shader.Find("Postprocess/Downsample_4x4_aaluminance"));
        _downsampeMaterial2 = new Material(Shader.Find("Postprocess/Downsample_4x4_bright_pass"));
        _brightPassMaterial = new Material(Shader.Find("Postprocess/Downsample_8x1_bloom"));
        _blurHorzMaterial = new Material(Shader.Find("Postprocess/BlurHorz"));
        _blurVertMaterial = new Material(Shader.Find("Postprocess/BlurVert"));
        _radialBlurMaterial = new Material(Shader.Find("Postprocess/RadialBlur"));
        _motionBlurMaterial = new Material(Shader.Find("Postprocess/MotionBlur"));

        SetPersistentMaterialData();

        // The plain quad is one 0..1 cell with UVs. The distortion grid is 40 columns by 25 rows,
        // or 13 rows in split screen, with no UVs.
        _fullscreenQuad = CreateTesselatedMesh("FullscreenQuad", 1, 1, true);
        _fullscreenQuadTesselated = CreateTesselatedMesh("FullscreenQuadTesselated", 40, _cameraMode == CameraMode.SingleCamera ? 25 : 13, false);
    }

    /// <summary>
    /// Uses DestroyImmediate because the component also runs in edit mode, where deferred Destroy
    /// is not allowed. Only the objects listed here are destroyed.
    /// </summary>
    private void ReleaseGfxResources()
    {
        DestroyImmediate(_fullscreenQuad);
        DestroyImmediate(_fullscreenQuadTesselated);

        DestroyImmediate(_velocityCamera.gameObject);

        for (int i = 0; i < ContextCount; ++i)
        {
            DestroyImmediate(_contextArray[i].sceneCamera.gameObject);

            DestroyImmediate(_contextArray[i].preComposedTexture);
            DestroyImmediate(_contextArray[i].sceneTexture);

            DestroyImmediate(_contextArray[i].bloomTexture1[0]);
            DestroyImmediate(_contextArray[i].bloomTexture1[1]);
            DestroyImmediate(_contextArray[i].bloomTexture2);
        }

        DestroyImmediate(_downsampledSceneTextureWithBrightPass);
        DestroyImmediate(_downsampledSceneTextureWithPreciseLuminance);
        DestroyImmediate(_velocityTexture);
        DestroyImmediate(_blurredTexture);
        DestroyImmediate(_bloomTexture3);
    }

    /// <summary>
    /// Places each context's quad on screen. In plain split screen, mul (1, 0, 0, 0.5) halves one
    /// axis for both contexts, and only context 0 adds a 0.5 shift, so the two halves do not
    /// overlap.
    /// </summary>
    private void SetPersistentMaterialData()
    {
        if (_cameraMode == CameraMode.SingleCamera)
        {
            _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(1, 0, 0, 1));
            _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(0, 0, 0, 0));
        }
        else if (_cameraMode == CameraMode.SplitScreen)
        {
            if (!_rotatedSplit)
            {
                _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(1, 0, 0, 0.5f));
                _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(0, 0.5f, 0, 0));

                _contextArray[1].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(1, 0, 0, 0.5f));
                _contextArray[1].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(0, 0, 0, 0));
            }
            else
            {
                _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(0, 0.5f, -1, 0));
                _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(0, 1, 0, 0));

                _contextArray[1].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(0, -0.5f, 1, 0));
                _contextArray[1].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(1, 0, 0, 0));
            }
        }

        for (int i = 0; i < ContextCount; ++i)
        {
            _contextArray[i].finalComposeMaterial.SetTexture("_PreComposeTex", _contextArray[i].preComposedTexture);
            // Reads the scene texture size through the static instance, which Awake sets before
            // OnEnable runs.
            _contextArray[i].finalComposeMaterial.SetFloat("AspectRatio", (1.0f * ScreenWidth) / ScreenHeight);

            _contextArray[i].finalComposeMaterial.SetVector("DistortionWaveCenter", new Vector2(0,0));
        }

        _motionBlurMaterial.SetVector("_TexelSize", new Vector4(1.0f / _blurredTexture.width, 1.0f / _blurredTexture.height));
        _motionBlurMaterial.SetTexture("_VelocityTex", _velocityTexture);

        _preComposeMaterial.SetTexture("_VelocityTex", _velocityTexture);
        _preComposeMaterial.SetTexture("_BloomTex", _bloomTexture3);
        _preComposeMaterial.SetTexture("_LensTex", lensTexture);
        _preComposeMaterial.SetTexture("_BlurredTex", _blurredTexture);
        // Uses the active context's precomposed size, which matches every context because all are
        // created with the same dimensions.
        _preComposeMaterial.SetVector("_TexelSize", new Vector4(1.0f / _context.preComposedTexture.width, 1.0f / _context.preComposedTexture.height));
        _preComposeMaterial.SetVector("aspectCorrection", new Vector4(1.0f * _blurredTexture.width / _blurredTexture.height, 1.0f));

        _downsampeMaterial.SetVector("_TexelSize", new Vector4(1.0f / _context.sceneTexture.width, 1.0f / _context.sceneTexture.height));

        _downsampeMaterial2.SetTexture("_BlurredTex", _blurredTexture);
        _downsampeMaterial2.SetVector("_TexelSize", new Vector4(1.0f / _downsampledSceneTextureWithPreciseLuminance.width, 1.0f / _downsampledSceneTextureWithPreciseLuminance.height));

        _radialBlurMaterial.SetVector("aspectCorrection", new Vector4(1.0f * _blurredTexture.width / _blurredTexture.height, 1.0f));

        _brightPassMaterial.SetVector("_TexelSize", new Vector4(1.0f / BloomVirtualWidth, 1.0f / BloomVirtualHeight));
        // Ratios such as 128/144 = 0.889 and 32/36 = 0.889 fit the virtual bloom area into the
        // larger allocated textures.
        _brightPassMaterial.SetVector("vtxPreTransform", new Vector4(1.0f, 1.0f * BloomVirtualHeight / _contextArray[0].bloomTexture1[0].height, 0, 0));
        _blurHorzMaterial.SetVector("_TexelSize", new Vector4(1.0f / BloomVirtualWidth, 1.0f / BloomVirtualHeight));
        _blurHorzMaterial.SetVector("uvTransform", new Vector4(1.0f, 1.0f * BloomVirtualHeight / _contextArray[0].bloomTexture1[0].height, 0, 0));
        _blurHorzMaterial.SetVector("vtxPreTransform", new Vector4(1.0f * BloomVirtualWidth / _contextArray[0].bloomTexture2.width, 1, 0, 0));

        _blurVertMaterial.SetVector("_TexelSize", new Vector4(1.0f / BloomVirtualWidth, 1.0f / BloomVirtualHeight));
        _blurVertMaterial.SetVector("uvTransform", new Vector4(1.0f * BloomVirtualWidth / _contextArray[0].bloomTexture2.width, 1, 0, 0));
        {
            // All chain materials get the vertex transform reported by GpuInfo for a unit texture.
            Material[] m = { _motionBlurMaterial, _preComposeMaterial, _downsampeMaterial, _downsampeMaterial2, _radialBlurMaterial, _brightPassMaterial, _blurHorzMaterial, _blurVertMaterial };
            foreach (var mm in m)
            {
                if (mm != null)
                    mm.SetVector("vtxTransform", GpuInfo.instance.GetTexScaleOffset(1, 1));
            }
        }

        // Compose materials map the 0..1 quad to clip space as x × 2 - 1, so 0 becomes -1 and 1
        // becomes 1. In single-camera mode the second material may never have been created, hence
        // the null check.
        Material[] m2 = { _contextArray[0].finalComposeMaterial, _contextArray[1].finalComposeMaterial };
        foreach (var mm in m2)
        {
            if (mm != null)
            mm.SetVector("vtxTransform", new Vector4(2, 2, -1, -1));
        }
    }

    // Set RenderTarget without ScreenTexture copying
    public void SetRT(RenderTexture destination)
    {
        RenderTexture.active = destination;
        GL.Clear(true, true, new Color(1, 0, 0, 1));
    }

    // Draw a fullscreen quad with the specified material
    public void Blit(Texture source, RenderTexture destination, Material material, int materialPass = 0)
    {
        SetRT(destination);
        DrawFullscreenQuad(source, destination, material, materialPass);
    }

    /// <summary>
    /// Assigns the source as the main texture and activates the pass. The destination must already
    /// be active, because this method does not bind it.
    /// </summary>
    private void DrawFullscreenQuad(Texture source, RenderTexture destination, Material material, int materialPass = 0, bool useHighlyTesselatedMesh = false)
    {
        material.SetTexture(ShaderPropertyIds.inst.MainTex, source);
        material.SetPass(materialPass);

        if (useHighlyTesselatedMesh)
        {
            Graphics.DrawMeshNow(_fullscreenQuadTesselated, Matrix4x4.identity);
        }
        else
        {
            Graphics.DrawMeshNow(_fullscreenQuad, Matrix4x4.identity);
        }
    }

    /// <summary>
    /// Builds a grid of (CountX+1)×(CountY+1) vertices over the 0..1 square, with two triangles per
    /// cell. A 1x1 grid has 4 vertices and indices 0, 2, 3 and 0, 3, 1. A 40x25 grid has 1066
    /// vertices and 6000 indices.
    /// </summary>
    private static Mesh CreateTesselatedMesh(string name, int CountX, int CountY, bool createUvSet)
    {
        Mesh mesh = new Mesh();

        mesh.name = name;

        float stepX = 1.0f / CountX;
        float stepY = 1.0f / CountY;

        Vector3[] vertices = new Vector3[(CountX + 1) * (CountY + 1)];
        for (int y = 0; y < CountY + 1; ++y)
        {
            for (int x = 0; x < CountX + 1; ++x)
            {
                ref Vector3 v = ref vertices[y * (CountX + 1) + x];
                v = new Vector3(x * stepX, y * stepY);
            }
        }
        mesh.vertices = vertices;

        if (createUvSet)
        {
            Vector2[] uvs = new Vector2[(CountX + 1) * (CountY + 1)];
            for (int y = 0; y < CountY + 1; ++y)
            {
                for (int x = 0; x < CountX + 1; ++x)
                {
                    ref Vector2 uv = ref uvs[y * (CountX + 1) + x];
                    uv = new Vector2(x * stepX, y * stepY);
                }
            }
            mesh.uv = uvs;
        }

        int[] indices = new int[CountX * CountY * 6];
        for (int y = 0; y < CountY; ++y)
        {
            for (int x = 0; x < CountX; ++x)
            {
                int indStart = (y * CountX + x) * 6;
                indices[indStart + 0] = (y + 0) * (CountX + 1) + x;
                indices[indStart + 1] = (y + 1) * (CountX + 1) + x;
                indices[indStart + 2] = (y + 1) * (CountX + 1) + x + 1;

                indices[indStart + 3] = (y + 0) * (CountX + 1) + x;
                indices[indStart + 4] = (y + 1) * (CountX + 1) + x + 1;
                indices[indStart + 5] = (y + 0) * (CountX + 1) + x + 1;
            }
        }
        mesh.triangles = indices;

        // Passing true frees the CPU copy, so the mesh can no longer be read from script.
        mesh.UploadMeshData(true);
        return mesh;
    }

    /// <summary>
    /// Copies only these eleven values. SpeedOffset, AdditiveLayerColor and FadeBlackFactor keep
    /// whatever the context already held.
    /// </summary>
    private void CopyDefaultSettingsToContext(CameraContext context)
    {
        context.hdrGamma = hdrGamma;
        context.hdrMaxIntensity = hdrMaxIntensity;
        context.bloomThreshold = bloomThreshold;
        context.bloomIntensity = bloomIntensity;
        context.colorize = colorize;
        context.vignetteBeginRadius = vignetteBeginRadius;
        context.vignetteExpandRadius = vignetteExpandRadius;
        context.vignetteColor = vignetteColor;
        context.beginRadiusFactor = beginRadiusFactor;
        context.expandRadiusFactor = expandRadiusFactor;
        context.distanceFactor = distanceFactor;
    }
    /// <summary>
    /// Reapplies defaults and resets _context to context 0. Culling masks are set for both contexts
    /// in every mode.
    /// </summary>
    void ValidateContextArray(CameraMode mode)
    {
        if (mode == CameraMode.SingleCamera)
        {
            CopyDefaultSettingsToContext(_contextArray[0]);
            _context = _contextArray[0];
        }
        else if (mode == CameraMode.SplitScreen)
        {
            CopyDefaultSettingsToContext(_contextArray[0]);
            CopyDefaultSettingsToContext(_contextArray[1]);
            _context = _contextArray[0];
        }
        // NOTE: cullinMask injection should go after copy to ensure it's not overwritten
        _contextArray[0].cullingMask = ~(FlareLayerMask | VelocityLayerMask | (1 << 22) | (1 << 24));
        _contextArray[1].cullingMask = ~(FlareLayerMask | VelocityLayerMask | (1 << 21) | (1 << 24));
    }

    /// <summary>
    /// Acts only when the mode changes, so changing only rotatedSplit within the same mode does
    /// nothing. Resources are released before the mode changes because ContextCount depends on
    /// _cameraMode. Recreating also copies the defaults again, replacing values set through
    /// properties.
    /// </summary>
    public void SetCameraMode(CameraMode mode, bool rotatedSplit = false)
    {
        if (_cameraMode != mode)
        {
            ReleaseGfxResources();

            _cameraMode = mode;
            _rotatedSplit = rotatedSplit;
            ValidateContextArray(mode);

            CreateGfxResources();
			if (ProFlareBatch.Instance)
            {
				ProFlareBatch.Instance.SetupMeshes(true);
            }

            ValidateFlareMaterial();
			if (ImpostorManager.Instance)
            {
				ImpostorManager.Instance.NotifyCameraModeChanged();
            }
        }
    }

    /// <summary>
    /// Returns the previous index so callers can restore it. Index 1 outside split screen only logs
    /// an error and leaves the context unchanged.
    /// </summary>
    public int SelectActiveContext(int index)
    {
        var result = (_context == _contextArray[0]) ? 0 : 1;
        if (index == 0)
            _context = _contextArray[0];
        else if (index == 1)
        {
            if (_cameraMode == CameraMode.SplitScreen)
                _context = _contextArray[1];
            else
                Debug.LogError("Index '1' only available for split screen mode");
        }
        else
        {
            Debug.LogError("Invalid context indext: " + index + ", should be '0' or '1'");
        }
        return result;
    }

    public int ContextCount { get { return _cameraMode == CameraMode.SplitScreen ? 2 : 1; } }


    /// <summary>
    /// Preview parameters pushed around each LateUpdate and FinalCompose pass.
    /// </summary>
    private PostProcessorParams _paramsForPreview;
    private RenderTexture _downsampledSceneTextureWithPreciseLuminance; // Note is 4x downsized texture
    private RenderTexture _downsampledSceneTextureWithBrightPass; // Note is 1/16 downsized texture
    private RenderTexture _blurredTexture;
    private RenderTexture _bloomTexture3;
    private RenderTexture _velocityTexture;

    private Mesh _fullscreenQuad;
    private Mesh _fullscreenQuadTesselated;

    private Camera _velocityCamera;
    private Camera _flareCamera;
    private Material _flareMaterial;
    private Material _preComposeMaterial;
    private Material _downsampeMaterial;
    private Material _downsampeMaterial2;
    private Material _brightPassMaterial;
    private Material _blurHorzMaterial;
    private Material _blurVertMaterial;
    private Material _radialBlurMaterial;
    private Material _motionBlurMaterial;

    CameraMode _cameraMode = CameraMode.SingleCamera;
    bool _rotatedSplit;

    /// <summary>
    /// Always holds two contexts, even in single-camera mode. _context points to one of them.
    /// </summary>
    CameraContext[] _contextArray = { new CameraContext(), new CameraContext() };
    CameraContext _context;

    static PostProcessor _instance;

    void ISerializationCallbackReceiver.OnBeforeSerialize(){}
    /// <summary>
    /// Runs whenever Unity deserializes the component, so the serialized defaults are copied into
    /// the contexts again and _context returns to context 0.
    /// </summary>
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        ValidateContextArray(_cameraMode);
    }
}
