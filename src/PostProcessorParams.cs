/*
 * Each look keeps the state it needs to undo itself. found holds the PostProcessor values seen at
 * push time, and factor holds the blend weight. A single static overlay tracks which look sits on
 * top. Activate decides between pushing and redirecting, PushParams and PopParams save and
 * restore, and Apply, called on push and on each factor change, writes the blend.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A look for the PostProcessor: bloom, colorize and vignette values. Pushed onto the
/// PostProcessor it blends from the values it found there to its own by factor (1 unless set or
/// faded in); popping it puts the found values back. An overlay activation stays on top: while
/// it plays, activations of a lower priority only change what it will return to.
/// </summary>
public class PostProcessorParams : MonoBehaviour
{
    public float bloomThreshold;
    public float bloomIntensity = 1f;
    public Color colorize = new Color(1f, 1f, 1f, 0f);
    public float vignetteBeginRadius = 1f;
    public float vignetteExpandRadius = 1f;
    public Color vignetteColor = new Color(0f, 0f, 0f, 0f);

    struct Values
    {
        public float bloomThreshold, bloomIntensity, vignetteBeginRadius, vignetteExpandRadius;
        public Color colorize, vignetteColor;
    }

    /// <summary>
    /// Shared by every instance; there is at most one overlay at a time, and it is cleared when it
    /// pops.
    /// </summary>
    static PostProcessorParams overlay;

    Values found;
    float factor = 1f;
    int priority;

    public bool IsPlaying { get; private set; }

    /// <summary>
    /// A playing overlay with a strictly higher priority blocks the call. Its found values become
    /// this look's own, so when the overlay pops it restores this look instead of the old state,
    /// and this look never plays itself. An overlay of equal or lower priority lets this look push
    /// on top.
    /// </summary>
    public void Activate(bool asOverlay = false, float fadeTime = 0f, bool unscaledTime = false, int priority = 0)
    {
        var pp = PostProcessor.instance;
        if (!pp)
            return;
        if (overlay && overlay != this && overlay.IsPlaying && overlay.priority > priority)
        {
            overlay.found = Own();
            overlay.Apply(pp);
            return;
        }
        // Popping first restores the values found earlier; re-reading without it would save this
        // look's own blended output as found.
        if (IsPlaying)
            PopParams(pp);
        this.priority = priority;
        if (asOverlay)
            overlay = this;
        // A fade starts from factor 0, so the first Apply writes exactly the found values.
        factor = fadeTime > 0f ? 0f : 1f;
        PushParams(pp);
        if (fadeTime > 0f)
            StartCoroutine(FadeIn(fadeTime, unscaledTime));
    }

    public void SetFactor(float value)
    {
        factor = Mathf.Clamp01(value);
        var pp = PostProcessor.instance;
        if (IsPlaying && pp)
            Apply(pp);
    }

    public void PushParams(PostProcessor pp)
    {
        found = Read(pp);
        IsPlaying = true;
        Apply(pp);
    }

    public void PopParams(PostProcessor pp)
    {
        if (!IsPlaying)
            return;
        IsPlaying = false;
        if (overlay == this)
            overlay = null;
        Write(pp, found);
    }

    /// <summary>
    /// Each frame adds dt / fadeTime: fadeTime 0.5 with 0.1 s frames gives 0.2, 0.4, and so on,
    /// reaching 1 after five frames. SetFactor clamps any overshoot, and a pop stops the loop.
    /// </summary>
    IEnumerator FadeIn(float fadeTime, bool unscaledTime)
    {
        while (IsPlaying && factor < 1f)
        {
            yield return null;
            SetFactor(factor + (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) / fadeTime);
        }
    }

    /// <summary>
    /// Blends each value from found to own by factor; factor 0.25 with found bloomIntensity 1 and
    /// own 3 writes 1.5.
    /// </summary>
    void Apply(PostProcessor pp)
    {
        var own = Own();
        Write(pp, new Values
        {
            bloomThreshold = Mathf.Lerp(found.bloomThreshold, own.bloomThreshold, factor),
            bloomIntensity = Mathf.Lerp(found.bloomIntensity, own.bloomIntensity, factor),
            vignetteBeginRadius = Mathf.Lerp(found.vignetteBeginRadius, own.vignetteBeginRadius, factor),
            vignetteExpandRadius = Mathf.Lerp(found.vignetteExpandRadius, own.vignetteExpandRadius, factor),
            colorize = Color.Lerp(found.colorize, own.colorize, factor),
            vignetteColor = Color.Lerp(found.vignetteColor, own.vignetteColor, factor),
        });
    }

    Values Own()
    {
        return new Values
        {
            bloomThreshold = bloomThreshold,
            bloomIntensity = bloomIntensity,
            vignetteBeginRadius = vignetteBeginRadius,
            vignetteExpandRadius = vignetteExpandRadius,
            colorize = colorize,
            vignetteColor = vignetteColor,
        };
    }

    static Values Read(PostProcessor pp)
    {
        return new Values
        {
            bloomThreshold = pp.BloomThreshold,
            bloomIntensity = pp.BloomIntensity,
            vignetteBeginRadius = pp.VignetteBeginRadius,
            vignetteExpandRadius = pp.VignetteExpandRadius,
            colorize = pp.Colorize,
            vignetteColor = pp.VignetteColor,
        };
    }

    static void Write(PostProcessor pp, Values v)
    {
        pp.BloomThreshold = v.bloomThreshold;
        pp.BloomIntensity = v.bloomIntensity;
        pp.VignetteBeginRadius = v.vignetteBeginRadius;
        pp.VignetteExpandRadius = v.vignetteExpandRadius;
        pp.Colorize = v.colorize;
        pp.VignetteColor = v.vignetteColor;
    }
}
