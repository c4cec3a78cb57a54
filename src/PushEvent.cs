/*
 * Pushes a configured GameEvents event on Awake, on Start, or when Push is called, depending on
 * the flags. Event.Last is the default and means that no event is pushed.
 */
using UnityEngine;

public class PushEvent : MonoBehaviour
{
    public bool onStart = false;
    public bool onAwake = false;

    public GameEvents.Event tutorEvent = GameEvents.Event.Last;

    void Awake()
    {
        if (onAwake)
        {
            Push();
        }
    }

    void Start()
    {
        if (onStart)
        {
            Push();
        }
    }

    void Update()
    {
    }

    public void Push()
    {
        if (tutorEvent != GameEvents.Event.Last)
        {
            GameEvents.Push(tutorEvent, false);
        }
    }
}
