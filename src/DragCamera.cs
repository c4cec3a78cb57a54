/*
 * Blends vignette and speed-offset post-processing between default and nitro settings each frame,
 * driven by the player car's turbo. toNitroSettingsParam ramps from 0 to 1 while turbo is active
 * and back to 0 when it stops. While it is above zero, the nitro values are applied with it as the
 * blend weight. At zero, the values ease toward the defaults by smoothCoef per frame. The player
 * car is resolved in Start and read every Update.
 */
using System;
using UnityEngine;

public class DragCamera : MonoBehaviour
{
    [Serializable]
    public class CameraSettings
    {
        /// <summary>
        /// Applied as a fixed value whatever the speed.
        /// </summary>
        public float speedOffsetForNitro;
        /// <summary>
        /// Both curves are keyed by speed in mph.
        /// </summary>
        public AnimationCurve vignetteBeginBySpeed = new AnimationCurve();
        public AnimationCurve vignetteExpandBySpeed = new AnimationCurve();
        public Color vignetteColor = new Color(0, 0, 0, 0);
    }

    public CameraSettings defaultSettings = new CameraSettings();
    public CameraSettings nitroSettings = new CameraSettings();

    /// <summary>
    /// The share of the remaining gap closed each frame when easing to defaults, so the rate
    /// depends on frame rate.
    /// </summary>
    public float smoothCoef = 0.05f;
    [Range(0.01f,10f)]
    public float toNitroSettingsDuration = 2.0f;
    [Range(0.01f, 10f)]
    public float fromNitroSettingsDuration = 0.5f;

    private CarDragRace car;
    private float toNitroSettingsParam;

    /// <summary>
    /// 0 uses scaled time, which slow motion slows down; 1 uses unscaled time; values between mix
    /// the two.
    /// </summary>
    public float unscaledTimeCoeff = 0.0f;

    void Start()
    {
        car = CarDragRace.holder.Resolve("player");
    }

    float SpeedOffsetForNitroBySpeed(CameraSettings s, float speed)
    {
        return s.speedOffsetForNitro;
    }

    float VignetteBeginBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteBeginBySpeed.Evaluate(speed);
    }

    float VignetteExpandBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteExpandBySpeed.Evaluate(speed);
    }

    Color VignetteColorBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteColor;
    }

    void Update()
    {
        float localTimeDelta = Mathf.Lerp(Time.deltaTime, Time.unscaledDeltaTime, unscaledTimeCoeff);
        // With toNitroSettingsDuration 2 at 60 fps, the step is about +0.0083 per frame, reaching
        // 1 in 2 s; with fromNitroSettingsDuration 0.5 it falls back in 0.5 s.
        toNitroSettingsParam += car.IsTurboChargeActive ? localTimeDelta / toNitroSettingsDuration : -localTimeDelta / fromNitroSettingsDuration;
        toNitroSettingsParam = Mathf.Clamp(toNitroSettingsParam, 0.0f, 1.0f);

        float speed = car.carX.speedMPH;

        // Each frame lerps from the current value by the weight, so the approach is faster than
        // linear: at 0.5 half the remaining gap closes per frame, and at 1 the nitro value is set
        // outright.
        if (Mathf.Epsilon < toNitroSettingsParam)
        {
            //effect
            PostProcessor.instance.VignetteBeginRadius = Mathf.Lerp(PostProcessor.instance.VignetteBeginRadius, VignetteBeginBySpeed(nitroSettings, speed),
                                                            toNitroSettingsParam);

            PostProcessor.instance.VignetteExpandRadius = Mathf.Lerp(PostProcessor.instance.VignetteExpandRadius, VignetteExpandBySpeed(nitroSettings, speed),
                                                            toNitroSettingsParam);

            PostProcessor.instance.VignetteColor = Color.Lerp(PostProcessor.instance.VignetteColor, VignetteColorBySpeed(nitroSettings, speed),
                                                            toNitroSettingsParam);

            PostProcessor.instance.SpeedOffset = Mathf.Lerp(PostProcessor.instance.SpeedOffset, SpeedOffsetForNitroBySpeed(nitroSettings, speed),
                                                            toNitroSettingsParam);
        }
        else
        {
            //non-effect
            PostProcessor.instance.VignetteBeginRadius = Mathf.Lerp(PostProcessor.instance.VignetteBeginRadius, VignetteBeginBySpeed(defaultSettings, speed),
                                                                    smoothCoef);

            PostProcessor.instance.VignetteExpandRadius = Mathf.Lerp(PostProcessor.instance.VignetteExpandRadius, VignetteExpandBySpeed(defaultSettings, speed),
                                                                    smoothCoef);

            PostProcessor.instance.VignetteColor = Color.Lerp(PostProcessor.instance.VignetteColor, VignetteColorBySpeed(defaultSettings, speed),
                                                                    smoothCoef);

            PostProcessor.instance.SpeedOffset = Mathf.Lerp(PostProcessor.instance.SpeedOffset, SpeedOffsetForNitroBySpeed(defaultSettings, speed),
                                                            smoothCoef);
        }
    }
}
