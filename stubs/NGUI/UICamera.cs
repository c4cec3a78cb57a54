// Stand-in for NGUI's UICamera: the event state the game reads (current camera, touch, selection, control scheme) and Notify by message.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme
    {
        Mouse,
        Touch,
        Controller
    }

    // A pointer's state during an event.
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 totalDelta;
    }

    static GameObject selected;

    public static ControlScheme currentScheme = ControlScheme.Touch;
    // The camera of the UICamera that handled the latest event.
    public static Camera currentCamera;
    // The pointer of the event being handled; null outside events.
    public static MouseOrTouch currentTouch;
    // Receives the events that hit no object.
    public static GameObject fallThrough;
    public static RaycastHit lastHit;

    // Changing the selection tells the old object OnSelect(false) and the new one OnSelect(true).
    public static GameObject selectedObject
    {
        get { return selected; }
        set
        {
            if (selected == value)
                return;
            GameObject old = selected;
            selected = value;
            if (old != null)
                Notify(old, "OnSelect", false);
            if (value != null)
                Notify(value, "OnSelect", true);
        }
    }

    // Sends an event message to an active object.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null)
            currentCamera = cam;
    }
}
