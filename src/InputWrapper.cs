/*
 * Turns touch or gamepad input into values that are recomputed on each Update call: a one-finger
 * drag delta (dx, dy), a two-finger pinch change (dz), and start and end flags for each finger
 * slot. Up to two finger ids are tracked. A touch is taken up only if it begins inside the filter
 * rectangle, and its later phases are followed only while its id is tracked. In TV builds, a
 * gamepad whose stick or trigger is past the dead zone replaces touch input. The static helpers
 * read the Joystick class through a dead zone.
 */
using UnityEngine;
using System;

public class InputWrapper
{
    /// <summary>
    /// Scale that turns a stick value into the dx, dy and dz deltas produced in joystick mode.
    /// </summary>
    public const float JOYSTICK_SPEED = 30.0f;

    /// <summary>
    /// Axis magnitudes at or below this value count as a resting stick.
    /// </summary>
    public const float JOYSTICK_DEADZONE = 0.6f;

    private Rect _filterRect;
    private Vector2 _dxy;
    private Vector2 _finger1Position;
    private Vector2 _finger2Position;
    /// <summary>
    /// Unity finger ids for the two slots; -1 marks an empty slot, and slot 1 fills first.
    /// </summary>
    private int _finger1Id;
    private int _finger2Id;
    /// <summary>
    /// Finger distance at the previous Update, used to compute dz.
    /// </summary>
    private float _distance;
    /// <summary>
    /// When true, lifting finger 1 while finger 2 is down leaves finger 2 in its own slot, and the
    /// release produces no drag delta.
    /// </summary>
    private readonly bool _noFingerSwitch = false;

    public InputWrapper(Rect filterRect, bool noFingerSwitch = false)
    {
        _finger1Id = -1;
        _finger2Id = -1;

        _filterRect = filterRect;
        _noFingerSwitch = noFingerSwitch;
    }

    /// <summary>
    /// The getter returns false and the setter discards the value it is given.
    /// </summary>
    public static bool isJoystickConnected
    {
        get { return false; }
        private set { }
    }

    public static bool IsMoveStickers
    {
        get
        {
            return IsMoveLeftSticker || isMoveRightSticker;
        }
    }
    public static bool IsMoveLeftSticker
    {
        get
        {
            // JoysicId.All sums both joysticks, so two sticks pushed in opposite directions can
            // cancel each other out.
            return Mathf.Abs(Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, Joystick.JoysicId.All, Joystick.JoysticType.All)) > JOYSTICK_DEADZONE ||
                   Mathf.Abs(Joystick.GetAxis(UIAxesList.AxesName.LeftStickVertical, Joystick.JoysicId.All, Joystick.JoysticType.All)) > JOYSTICK_DEADZONE;
        }
    }

    public static bool isMoveRightSticker
    {
        get
        {
            return Mathf.Abs(Joystick.GetAxis(UIAxesList.AxesName.TriggerLeftRight, Joystick.JoysicId.All, Joystick.JoysticType.All)) > JOYSTICK_DEADZONE;
        }
    }

    public float dx { get { return _dxy.x; } }
    public float dy { get { return _dxy.y; } }
    public float dz { get; private set; }
    public Vector3 gyro { get; private set; }

    public bool inputEnd1 { get; private set; }
    public bool inputEnd2 { get; private set; }
    public bool inputStart1 { get; private set; }
    public bool inputStart2 { get; private set; }
    public bool inputOccured { get; private set; }

    public Vector2 Finger1 { get { return _finger1Position; } } 
    public Vector2 Finger2 { get { return _finger2Position;} } 

    /// <summary>
    /// Drops both tracked fingers, all flags and all deltas, so only touches that begin after this
    /// call get tracked.
    /// </summary>
    public void ClearInput()
    {
		_distance = 0f;
		_finger1Id = -1;
		_finger2Id = -1;
        
		inputOccured = inputStart1 = inputEnd1 = inputStart2 = inputEnd2 = false;

		_dxy = Vector2.zero;
		_finger1Position = Vector2.zero;
		_finger2Position = Vector2.zero;
	}

	public bool isZoomGesture()
    {
		return _finger1Id != -1 && _finger2Id != -1;
	}

    public void Update()
    {
        // Deltas last for one Update only; they are zeroed first, so they stay 0 unless this
        // call's input sets them.
        _dxy.x = _dxy.y = dz = 0f;
        float distance;
        // dz is the change in finger distance since the last Update. For example, fingers 100 px
        // apart last time and 130 px apart now give dz = 30.
        if (_finger1Id != -1 && _finger2Id != -1)
        {
            distance = Vector2.Distance(_finger1Position, _finger2Position);
            dz = distance - _distance;
            _distance = distance;
        }

        bool palcesStarted = inputStart1 || inputStart2;
        inputEnd1 = false;
        inputEnd2 = false;
        inputStart1 = false;
        inputStart2 = false;

        // Gamepad input takes over while a stick or trigger is moved. In that case touches are not
        // read, inputOccured is not reset, and the tracked fingers are kept.
        if (Settings.TvVersion 
            && Joystick.GetJoysticType(0) == Joystick.JoysticType.Gamepad
            && InputWrapper.IsMoveStickers)
        {
            JoystickInputUpdate();
            return;
        }

        inputOccured = false;
        foreach (Touch touch in Input.touches)
        {
            // Skips a touch unless it is a Began phase inside the filter rectangle or a later
            // phase of a tracked finger.
            if ((touch.phase != TouchPhase.Began || !ApplyFilterRect(touch.position)) &&
             (touch.phase == TouchPhase.Began || (_finger1Id != touch.fingerId && _finger2Id != touch.fingerId)))
                continue;

            inputOccured = true;

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    // A third finger that arrives while both slots are full only sets
                    // inputOccured.
                    if (_finger1Id == -1)
                    {
                        inputStart1 = true;
                        _finger1Id = touch.fingerId;
                        _finger1Position = touch.position;
                    }
                    else if (_finger2Id == -1)
                    {
                        inputStart2 = true;
                        _finger2Id = touch.fingerId;
                        _finger2Position = touch.position;
                        // Seeds the pinch distance, so the first dz measures only movement made
                        // after the second finger lands.
                        _distance = Vector2.Distance(_finger1Position, _finger2Position);
                    }
                    continue;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (_finger1Id == touch.fingerId)
                    {
                        if (_noFingerSwitch)
                        {
                            _finger1Id = -1;
                        }
                        else if (_finger2Id == -1)
                        {
                            // Releasing a lone finger gives its final offset from the position
                            // recorded for it last.
                            _dxy = touch.position - _finger1Position;
                            _finger1Id = -1;
                        }
                        else
                        {
                            // Finger 2 moves into slot 1, so the finger still down goes on driving
                            // the one-finger drag.
                            _finger1Id = _finger2Id;
                            _finger1Position = _finger2Position;
                            _finger2Id = -1;
                        }
                        inputEnd1 = true;
                    }
                    else if (_finger2Id == touch.fingerId)
                    {
                        _finger2Id = -1;
                        inputEnd2 = true;
                    }
                    continue;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    break;
                default:
                    continue;
            }

            // The drag delta is computed only while one finger is tracked, and before its stored
            // position is overwritten. For example, a move from (200,300) to (210,295) gives dx 10
            // and dy -5.
            if (_finger2Id == -1 && _finger1Id == touch.fingerId)
            {
                _dxy = touch.position - _finger1Position;
            }
            if (_finger1Id == touch.fingerId)
            {
                _finger1Position = touch.position;
            }
            if (_finger2Id == touch.fingerId)
            {
                _finger2Position = touch.position;
            }
        }
        // With no touches at all, both slots are cleared even when no Ended phase was seen, and no
        // end flags are raised.
        if (Input.touches.Length == 0)
        {
            _finger1Id = -1;
            _finger2Id = -1;
        }
    }

    void JoystickInputUpdate()
    {
        inputOccured = true;
        // Axis values are negated and scaled, so 1.0 on the horizontal axis gives dx = -30.
        _dxy = new Vector2(-Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, Joystick.JoysicId.All, Joystick.JoysticType.All),
                                   -Joystick.GetAxis(UIAxesList.AxesName.LeftStickVertical, Joystick.JoysicId.All, Joystick.JoysticType.All)) * JOYSTICK_SPEED;

        // dz comes from the triggers only past the dead zone; otherwise it keeps the zero set at
        // the top of Update.
        if (InputWrapper.isMoveRightSticker)
        {
            dz = Joystick.GetAxis(UIAxesList.AxesName.TriggerLeftRight, Joystick.JoysicId.All, Joystick.JoysticType.All) * JOYSTICK_SPEED;
        }
    }

    public static void CheckJoystickConnection()
    {
        string[] joystickNames = Input.GetJoystickNames();
        if (!InputWrapper.isJoystickConnected && joystickNames.Length > 0)
        {
            InputWrapper.isJoystickConnected = true;
        }
        else if (InputWrapper.isJoystickConnected && joystickNames.Length == 0)
        {
            InputWrapper.isJoystickConnected = false;
        }       
    }

    static Vector3 GyroscopeOrHeadTracking()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Unity's Rect.Contains counts the minimum edges as inside and the maximum edges as outside.
    /// </summary>
    bool ApplyFilterRect(Vector2 pos)
    {
        return _filterRect.Contains(pos);
    }

    static Vector2 ProjectXy(Vector3 src)
    {
        return new Vector2(src.x, src.y);
    }
}
