/*
 * Reads gamepad axes and keys for up to two joysticks through Unity's Input manager. On the first
 * GetAxis call in a frame, Input.GetJoystickNames is used to refresh which slots hold a gamepad.
 * GetAxis then applies the type filter and maps the abstract axis to a named input axis; the
 * second joystick uses a separate set of names ending in "_1". The type queries read jtypes, so
 * they reflect the last frame in which GetAxis ran. The key methods pass codes through unchanged.
 */
using System;
using UnityEngine;

public class Joystick
{
    /// <summary>
    /// Number of axis names; the cache holds one block of this size for each joystick.
    /// </summary>
    static int axesNum = Enum.GetValues(typeof(UIAxesList.AxesName)).Length;
    private struct CacheEntry
    {
        public int frameCount;
        public float value;
    };
    /// <summary>
    /// Indexed by axis + axesNum * joystick, so axis index 2 on joystick 1 sits at axesNum + 2.
    /// </summary>
    static CacheEntry[] _cache = new CacheEntry[axesNum*2];
    /// <summary>
    /// Type of each of the two joystick slots, refreshed at most once per frame inside GetAxis.
    /// </summary>
    static JoysticType[] jtypes = new JoysticType[2]; 
    
    public enum JoysicId
    {
        Joysic1, Joysic2, All
    }

    public enum JoysticType
    {
        None = 0,
        /// <summary>
        /// Bit flags, so All (3) matches both Gamepad and Remote in GetAxis's bitwise filter.
        /// </summary>
        Gamepad = 0x01,
        Remote = 0x02,
        All = 0x03
    }

    public static bool GetKey(KeyCode keyCode)
    {
        keyCode = RemapKeyCode(keyCode);
        return Input.GetKey(keyCode);
    }

    public static bool GetKeyDown(KeyCode keyCode)
    {
        keyCode = RemapKeyCode(keyCode);
        return Input.GetKeyDown(keyCode);
    }

    public static bool GetKeyUp(KeyCode keyCode)
    {
        keyCode = RemapKeyCode(keyCode);
        return Input.GetKeyUp(keyCode);
    }

    private static KeyCode RemapKeyCode(KeyCode keyCode)
    {
        return keyCode;
    }

    /// <summary>
    /// Frame in which jtypes was last refreshed; the starting value of -1 forces a refresh on the
    /// first call.
    /// </summary>
    static int frameCheck = -1; 
    public static JoysticType GetJoysticType(int joystic)
    {
        if(joystic < jtypes.Length)
        {
            return jtypes[joystic];
        }

        // Slot numbers beyond the table report All.
        return JoysticType.All;
    }

    //returns true if some of the joysticks is of specified type
    public static bool IsJoystickConnected_AtLeastOne(JoysticType type)
    {
        for(int i = 0; i < jtypes.Length; ++i)
        {
            var jType = jtypes[i];
            if (jType == type)
                return true;
        }

        return false;
    }

    //returns true if all joysticks are of specified type or are not connected
    public static bool IsJoystickConnected_AllOfType(JoysticType type)
    {
        for (int i = 0; i < jtypes.Length; ++i)
        {
            var jType = jtypes[i];
            if (jType != type && jType != JoysticType.None)
                return false;
        }
        return true;
    }

    public static float GetAxis(UIAxesList.AxesName axis, JoysicId jid, JoysticType type = JoysticType.All)
    {
        if(jid == JoysicId.All)
        {
            // Sums both slots; a slot that is unconnected or filtered out adds 0.
            return GetAxis(axis, 0, type) + GetAxis(axis, 1, type);
        }

        return GetAxis(axis, (int)jid, type);
    }

    public static float GetAxis(UIAxesList.AxesName axis, int joysticNum, JoysticType typeFilter)
    {
        int curFrame = Time.frameCount; 
        CacheEntry entry = _cache[(int)axis + axesNum*joysticNum];
        if (curFrame != frameCheck)
        {
            frameCheck = curFrame;
            string[] joystickNames = Input.GetJoystickNames();
            for (int i = 0; i < jtypes.Length; ++i)
            {
                // A slot is marked Gamepad when Unity lists at least that many joystick names, so
                // slot 1 needs two names. Remote is never assigned here.
                jtypes[i] = i < joystickNames.Length ? JoysticType.Gamepad : JoysticType.None;
            }
        }

        JoysticType jtype = jtypes[joysticNum];
        // Returns 0 whenever the slot's type is outside the filter. This covers every call for an
        // unconnected slot, because None is 0.
        if ((typeFilter & jtype) == 0)
        {
            return 0.0f;
        }

        if (entry.frameCount != curFrame)
        {
            entry.value = GetAxisInternal(axis, joysticNum, jtype);
            entry.frameCount = curFrame;
        }


        return entry.value;
    }

    static float GetAxisInternal(UIAxesList.AxesName axis, int joysticNum, JoysticType jtype)
    {
        // Joystick 0 uses the plain axis names; any other number uses the "_1" names.
        if (joysticNum == 0)
        {

            switch (axis)
            {
                case UIAxesList.AxesName.LeftStickHorizontal:
                    return Input.GetAxis("Horizontal");
                case UIAxesList.AxesName.LeftStickVertical:
                    return Input.GetAxis("Vertical");
                case UIAxesList.AxesName.RightStickHorizontal:
                    return Input.GetAxis("Axis 3");
                case UIAxesList.AxesName.RightStickVertical:
                    // The vertical right stick and both cross axes are negated relative to the raw
                    // input axis.
                    return -Input.GetAxis("Axis 4");
                case UIAxesList.AxesName.CrossHorizontal:
                    return -Input.GetAxis("Axis 5");
                case UIAxesList.AxesName.CrossVertical:
                    return -Input.GetAxis("Axis 6");
                case UIAxesList.AxesName.TriggerLeftRight:
                    // Both triggers are added together; for example, 0.5 and 0.3 give 0.8.
                    return Input.GetAxis("Axis 7") + Input.GetAxis("Axis 8");
                case UIAxesList.AxesName.TriggerLeftOnly:
                    return Input.GetAxis("Axis 7");
                case UIAxesList.AxesName.TriggerRightOnly:
                    return Input.GetAxis("Axis 8");

                default:
                    return 0.0f;
            }

        }
        
        switch (axis)
        {
            case UIAxesList.AxesName.LeftStickHorizontal:
                return Input.GetAxis("Horizontal_1");
            case UIAxesList.AxesName.LeftStickVertical:
                return Input.GetAxis("Vertical_1");
            case UIAxesList.AxesName.RightStickHorizontal:
                return Input.GetAxis("Axis 3_1");
            case UIAxesList.AxesName.RightStickVertical:
                return -Input.GetAxis("Axis 4_1");
            case UIAxesList.AxesName.CrossHorizontal:
                return -Input.GetAxis("Axis 5_1");
            case UIAxesList.AxesName.CrossVertical:
                return -Input.GetAxis("Axis 6_1");
            case UIAxesList.AxesName.TriggerLeftRight:
                return Input.GetAxis("Axis 7_1") + Input.GetAxis("Axis 8_1");
            case UIAxesList.AxesName.TriggerLeftOnly:
                return Input.GetAxis("Axis 7_1");
            case UIAxesList.AxesName.TriggerRightOnly:
                return Input.GetAxis("Axis 8_1");

            default:
                break;
        }

        return 0.0f;
    }

}
