// Stand-in for NGUI's UITweener: moves a factor from 0 to 1 (or back) over duration seconds in Update, hands it to OnUpdate, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool started;
    float startTime;
    float factor;
    float direction = 1f;

    protected abstract void OnUpdate(float factor, bool isFinished);

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!started)
        {
            started = true;
            startTime = time + delay;
        }
        if (time < startTime)
            return;
        factor += (duration > 0f ? delta / duration : 1f) * direction;
        if (duration <= 0f || factor >= 1f || factor <= 0f)
        {
            factor = Mathf.Clamp01(factor);
            OnUpdate(factor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
            OnUpdate(factor, false);
    }

    // The tween of type T on the object, added if missing, set to play forward from the start.
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.started = false;
        comp.duration = duration;
        comp.factor = 0f;
        comp.direction = 1f;
        comp.enabled = true;
        return comp;
    }

    // Ends a tween begun with no duration at once, at its end value.
    protected void FinishIfInstant()
    {
        if (duration > 0f)
            return;
        factor = 1f;
        OnUpdate(1f, true);
        enabled = false;
    }
}
