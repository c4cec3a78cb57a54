using System;
using System.Collections.Generic;

/// <summary>
/// Passes the car's turbo button on to its listeners: the press strength while held, 0 when let
/// go.
/// </summary>
public class TurboJump : CarController
{
    List<Action<float>> listeners = new List<Action<float>>();

    public void Add(Action<float> listener)
    {
        listeners.Add(listener);
    }

    public override void SetActive(bool state)
    {
        bool wasActive = isActive;
        base.SetActive(state);
        if (wasActive == state)
            return;
        if (state)
            proxy.Add(EventIds.TURBO, OnTurbo);
        else
            proxy.Remove(EventIds.TURBO, OnTurbo);
    }

    void OnTurbo(EventIds id, bool isPressed, float pressure)
    {
        foreach (var listener in listeners)
            listener(isPressed ? pressure : 0f);
    }
}
