/*
 * Base for components that receive press events carrying an id, a down state and a pressure.
 */
using UnityEngine;

public abstract class EventsListener : MonoBehaviour
{
    public abstract void OnPress(EventIds id, bool isDown, float pressure);
}
