using UnityEngine;

/// <summary>
/// Settings the PostProcessor shares across scenes: camera speed filtering, the blur curves by
/// speed (km/h), the distortion waves on nitro and crash, and the visibility marker thresholds.
/// </summary>
public class PostProcessorCommonData : ScriptableObject
{
    public float cameraFilterTime = 0.2f;
    public AnimationCurve blurBeginRadiusCurve = new AnimationCurve();
    public AnimationCurve blurExpandRadiusCurve = new AnimationCurve();
    public AnimationCurve blurDistanceCurve = new AnimationCurve();
    public AnimationCurve motionBlurAlphaCurve = new AnimationCurve();
    public float motionBlurUcsLimit = 1f;
    public bool highQualityForPromo;
    public PostProcessor.DistortionWaveEffectParams DistortionWaveOnNitro = new PostProcessor.DistortionWaveEffectParams();
    public PostProcessor.DistortionWaveEffectParams DistortionWaveOnCrash = new PostProcessor.DistortionWaveEffectParams();
    public float visibilityMarkerAmp = 1f;
    public float visibilityMarkerBeginThreshold = 1f;
    public float visibilityMarkerEndThreshold;
    public float visibilityCheckerFilterTime = 0.1f;
}
