/*
 * Caches integer ids for shader property names, so materials and global shader state can be set
 * without string lookups. A single instance is created lazily through inst and computes every id
 * once in its field initializers. The ids are readonly and can be passed to any Material or Shader
 * setter that takes an int.
 */
using UnityEngine;

public class ShaderPropertyIds {
    private static ShaderPropertyIds _instance;
    public static ShaderPropertyIds inst {
        // The first call constructs the instance and resolves all ids at once; later calls return
        // the same object.
        get {
            if (_instance == null) {
                _instance = new ShaderPropertyIds();
            }
            return _instance;
        }
    }


    /// <summary>
    /// Names are case-sensitive and must match the shader property exactly, including any leading
    /// underscore; a misspelled name still returns a valid id that matches nothing.
    /// </summary>
    public readonly int DistortionWaveParams = Shader.PropertyToID("DistortionWaveParams");
    
    public readonly int ViewProjPrev = Shader.PropertyToID("ViewProjPrev");
    public readonly int ViewProjCurr = Shader.PropertyToID("ViewProjCurr");
    public readonly int VelocityScalePackConst = Shader.PropertyToID("VelocityScalePackConst");

    /// <summary>
    /// Ids stay stable only within one run of the application, so they must not be saved or
    /// serialized.
    /// </summary>
    public readonly int LuminanceConst = Shader.PropertyToID("_LuminanceConst");
    public readonly int RadialBlurCenter = Shader.PropertyToID("radialBlurCenter");
    public readonly int RadialBlurMaskIntensityConst = Shader.PropertyToID("radialBlurMaskIntensityConst");
    public readonly int RadialBlurDistance = Shader.PropertyToID("radialBlurDistance");

    public readonly int VelocityUnpackConst = Shader.PropertyToID("VelocityUnpackConst");
    /// <summary>
    /// Some names use lower camel case without an underscore; the string alone, not the field name,
    /// decides which property is set.
    /// </summary>
    public readonly int Threshold = Shader.PropertyToID("threshold");
    public readonly int PrevBrightPass = Shader.PropertyToID("prevBrightPass");
    public readonly int BloomIntensity = Shader.PropertyToID("bloomIntensity");
    public readonly int GammaCompressionPower = Shader.PropertyToID("gammaCompressionPower");
    public readonly int GammaCompressionFactor = Shader.PropertyToID("gammaCompressionFactor");
    public readonly int ColorizeConst = Shader.PropertyToID("colorizeConst");
    public readonly int MotionBlurAlpha = Shader.PropertyToID("motionBlurAlpha");
    public readonly int VelocityGeometryScale = Shader.PropertyToID("VelocityGeometryScale");
    public readonly int VignetteIntensityConst = Shader.PropertyToID("vignetteIntensityConst");
    public readonly int VignetteColor = Shader.PropertyToID("vignetteColor");
    public readonly int LensTex = Shader.PropertyToID("_LensTex");
    public readonly int ClipSpaceToTexcoord = Shader.PropertyToID("ClipSpaceToTexcoord");
    /// <summary>
    /// _MainTex is Unity's conventional main texture name, so this id also addresses the texture
    /// that Graphics.Blit binds.
    /// </summary>
    public readonly int MainTex = Shader.PropertyToID("_MainTex");
    public readonly int FilterTex = Shader.PropertyToID("_FilterTex");
    public readonly int ShadowOffset = Shader.PropertyToID("_ShadowOffset");
    public readonly int Mask = Shader.PropertyToID("_Mask");
    public readonly int AdditiveLayerColor = Shader.PropertyToID("additiveLayerColor");
    /// <summary>
    /// The g prefix on these fields mirrors the global_ prefix in the property names.
    /// </summary>
    public readonly int gPlanarReflectionTex = Shader.PropertyToID("global_PlanarReflectionTex");
    public readonly int gPlanarReflectionMatrix = Shader.PropertyToID("global_PlanarReflectionMatrix");
    public readonly int gPlanarReflectionTexUnblurred = Shader.PropertyToID("global_PlanarReflectionTexUnblurred");
    public readonly int gPlanarReflectionMatrixUnblurred = 
        Shader.PropertyToID("global_PlanarReflectionMatrixUnblurred");
    public readonly int MarkerAmp = Shader.PropertyToID("_MarkerAmp");
    public readonly int VisibilityPassConst = Shader.PropertyToID("_VisibilityPassConst");
    public readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");
    public readonly int BlurColor = Shader.PropertyToID("_BlurColor");
    public readonly int BlurFilter = Shader.PropertyToID("blurFilter");
    public readonly int BlurParams = Shader.PropertyToID("blurParams");
    public readonly int SdfFilter = Shader.PropertyToID("sdfFilter");
    public readonly int TexcoordScaleOffset = Shader.PropertyToID("_TexcoordScaleOffset");
    public readonly int PrevLayerTexture = Shader.PropertyToID("_prevLayerTexture");
    public readonly int NextLayerTexture = Shader.PropertyToID("_nextLayerTexture");
    public readonly int AmbientOcclusion = Shader.PropertyToID("_ambientOcclusion");
    public readonly int ObjectToProjector = Shader.PropertyToID("_ObjectToProjector");
    public readonly int AlphaMin = Shader.PropertyToID("_alphaMin");
    public readonly int AlphaMax = Shader.PropertyToID("_alphaMax");
    public readonly int CurLayerTexture = Shader.PropertyToID("_curLayerTexture");
    public readonly int CurLayerTextureAlpha = Shader.PropertyToID("_curLayerTextureAlpha");
    public readonly int AAOffset = Shader.PropertyToID("_AAOffset");
    public readonly int global_FogColor = Shader.PropertyToID("global_FogColor");
    public readonly int global_FogParams = Shader.PropertyToID("global_FogParams");
    public readonly int vtxTransform = Shader.PropertyToID("vtxTransform");
    public readonly int ColorTex = Shader.PropertyToID("_ColorTex");
}
