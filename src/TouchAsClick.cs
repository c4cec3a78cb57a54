/*
 * Turns the presence of any pressed touch into OnPress notifications on this object through
 * UICamera.Notify. It sends a notification only when the touched state flips. Unless tvOnly is
 * cleared, it disables itself on platforms other than tvOS.
 */
using UnityEngine;

public class TouchAsClick : MonoBehaviour {
    public Joystick.JoysicId joystic = Joystick.JoysicId.All;
    private bool previousState;
    public bool skipInitial = false;
    public bool tvOnly = true;
    private int finger;

    void Awake()
    {
        if (tvOnly && Application.platform != RuntimePlatform.tvOS)
        {
            enabled = false;
        }
        if (skipInitial)
        {
            // Seeding previousState keeps a touch that is already held at Awake from producing a
            // press.
            previousState = State();
        }
    }
	
    bool ValidJoystic()
    {
        switch (joystic)
        {
            case Joystick.JoysicId.Joysic1:
                // Joysic1 and Joysic2 pass only when controller 0 or 1, respectively, is a Remote.
                return Joystick.GetJoysticType(0) == Joystick.JoysticType.Remote;
            case Joystick.JoysicId.Joysic2:
                return Joystick.GetJoysticType(1) == Joystick.JoysticType.Remote;
            case Joystick.JoysicId.All:
                return true;
            default:
                return false;
        }
    }

    bool State()
    {
        for (int i = 0, max = Input.touchCount; i < max; ++i)
        {
            // The first touch with pressure above epsilon counts, and its finger id is recorded.
            if (Input.touches[i].pressure > Mathf.Epsilon)
            {
                finger = Input.touches[i].fingerId;
                return true;
            }
        }
        return false;
    }

	// Update is called once per frame
	void Update () {
        bool state = State();
        if (previousState != state)
        {
            if (ValidJoystic())
                UICamera.Notify(gameObject, "OnPress", state);
            // previousState advances even when the joystick check fails, so that change is dropped
            // rather than sent later.
            previousState = state;
        }
	}
}
