/*
 * Forwards UI press and scroll messages from this object to a named EventsListener as events
 * tagged with id. Unless a listener is assigned, it is resolved by name at Start: listenerName, or
 * listenerName plus playerId when playerId is above zero, e.g. "player2".
 */
using UnityEngine;
using dependency;

public class EventProxy : MonoBehaviour
{
    public EventsListener listener;

    public bool sendZeroOnScroll;

    public EventIds id;
    public int playerId;

    public string listenerName = "player";

    public void Start()
    {
        if (listener == null) {
            DependencyInjectionExt.ResolveObject(this, out listener, playerId > 0 ? listenerName + playerId.ToString() : listenerName);
        }
    }

    void OnPress(bool isDown)
    {
        if (enabled)
            listener.OnPress(id, isDown, 1f);
    }

    void OnScroll(float val)
    {
        if (!enabled)
            return;

        // Any nonzero scroll counts as pressed, with val as the pressure; a zero is forwarded only
        // when sendZeroOnScroll is set.
        var isPressed = Mathf.Abs(val) > float.Epsilon;
        if (sendZeroOnScroll || isPressed)
            listener.OnPress(id, isPressed, val);
    }

    void OnDisable()
    {
        // Sends a release on disable so the listener does not keep the event held.
        if (listener)
            listener.OnPress(id, false, 0);
    }
}
