using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Listeners of a quick-time action's start and finish. With resultAtEventEnd the finish is told
/// only when the action's window is over, even if the action was decided earlier.
/// </summary>
public class QteCallbacks : MonoBehaviour
{
    public Action<QteAction> onStart;
    public Action<QteAction, bool, float> onFinish;
    public bool resultAtEventEnd;

    public void OnStart(QteAction action)
    {
        if (onStart != null)
            onStart(action);
    }

    public void OnFinish(QteAction action, QteAction.State state, float progress)
    {
        if (resultAtEventEnd && action.TimeLeft > 0f && isActiveAndEnabled)
            StartCoroutine(FinishAfter(action.TimeLeft, action, state, progress));
        else if (onFinish != null)
            onFinish(action, state == QteAction.State.Success, progress);
    }

    IEnumerator FinishAfter(float delay, QteAction action, QteAction.State state, float progress)
    {
        yield return new WaitForSeconds(delay);
        if (onFinish != null)
            onFinish(action, state == QteAction.State.Success, progress);
    }
}
