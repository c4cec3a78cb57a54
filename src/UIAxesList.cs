/*
 * Converts between the gamepad axis enum and the axis name strings held in the constants, in both
 * directions, with no state of its own. GetAxisName and GetAxesByName hold the same nine pairs, so
 * a stick, cross or trigger value comes back unchanged after a round trip. None, the gyro and
 * accelerometer members, and any unmatched input fall through to an empty string or None.
 */
#region Using Directives


#endregion


/// <summary>
/// 手柄摇杆轴相关信息
/// </summary>
public class UIAxesList
{
    #region Enums

    /// <summary>
    /// The gyro and accelerometer members have no case in either method. GetAxisName therefore
    /// gives them an empty string, and no string converts back to them.
    /// </summary>
    public enum AxesName : int
    {
        None,
        LeftStickHorizontal,     //左摇杆水平
        LeftStickVertical,       //左摇杆垂直
        RightStickHorizontal,    //右摇杆水平
        RightStickVertical,      //右摇杆垂直
        CrossHorizontal,         //十字键水平
        CrossVertical,           //十字键垂直
        TriggerLeftRight,        //扳机左右键(IOS)
        TriggerLeftOnly,         //扳机左键(Moga/XBox/Ps3/Ouya/Logitech/Android/NVidia)
        TriggerRightOnly,        //扳机右键(Moga/XBox/Ps3/Ouya/Logitech/Android/NVidia)

        GyroForward,             //陀螺仪垂直
        GyroSide,                //陀螺仪水平
        AccelForward,            //加速计垂直
        AccelSide,               //加速计水平
    }

    #endregion


    #region Constants

    /// <summary>
    /// Both switches use these constants as case labels, so changing one value changes both
    /// directions at once. Each value must stay distinct, because a duplicate would be a duplicate
    /// case label and would not compile.
    /// </summary>
    public const string VERTICAL = "Vertical";           //垂直
    public const string HORIZONTAL = "Horizontal";       //水平
    public const string AXIS3 = "Axis 3";                //3号轴
    public const string AXIS4 = "Axis 4";                //4号轴
    public const string AXIS5 = "Axis 5";                //5号轴
    public const string AXIS6 = "Axis 6";                //6号轴
    public const string AXIS7 = "Axis 7";                //7号轴
    public const string AXIS9 = "Axis 9";                //9号轴
    public const string AXIS10 = "Axis 10";              //10号轴

    #endregion


    #region Static Methods

    /// <summary>
    /// 返回轴的名称(对应Unity项目Edit/Project Setting/Input的轴名称)
    /// </summary>
    public static string GetAxisName(AxesName type)
    {
        // The default stays empty for None, the four sensor members and any integer cast to the
        // enum that has no case.
        string axesName = string.Empty;

        switch (type)
        {
            case AxesName.LeftStickHorizontal:
                axesName = HORIZONTAL;
                break;

            case AxesName.LeftStickVertical:
                axesName = VERTICAL;
                break;

            case AxesName.RightStickHorizontal:
                axesName = AXIS4;
                break;

            case AxesName.RightStickVertical:
                axesName = AXIS5;
                break;

            case AxesName.CrossHorizontal:
                axesName = AXIS6;
                break;

            case AxesName.CrossVertical:
                axesName = AXIS7;
                break;

            case AxesName.TriggerLeftRight:
                axesName = AXIS3;
                break;

            case AxesName.TriggerLeftOnly:
                axesName = AXIS9;
                break;

            case AxesName.TriggerRightOnly:
                axesName = AXIS10;
                break;
        }

        return axesName;
    }

    /// <summary>
    /// 返回轴类型
    /// </summary>
    public static AxesName GetAxesByName(string axesName)
    {
        AxesName axesType = AxesName.None;
        // A null name skips the switch and returns None.
        if (null != axesName)
        {
            // Matching is exact and case-sensitive. "Axis 4" gives RightStickHorizontal, but "axis
            // 4" or "Axis4" gives None.
            switch (axesName)
            {
                case HORIZONTAL:
                    axesType = AxesName.LeftStickHorizontal;
                    break;

                case VERTICAL:
                    axesType = AxesName.LeftStickVertical;
                    break;

                case AXIS4:
                    axesType = AxesName.RightStickHorizontal;
                    break;

                case AXIS5:
                    axesType = AxesName.RightStickVertical;
                    break;

                case AXIS6:
                    axesType = AxesName.CrossHorizontal;
                    break;

                case AXIS7:
                    axesType = AxesName.CrossVertical;
                    break;

                case AXIS3:
                    axesType = AxesName.TriggerLeftRight;
                    break;

                case AXIS9:
                    axesType = AxesName.TriggerLeftOnly;
                    break;

                case AXIS10:
                    axesType = AxesName.TriggerRightOnly;
                    break;
            }
        }

        // For example, GetAxesByName(GetAxisName(AxesName.CrossVertical)) goes through "Axis 7"
        // and returns CrossVertical.
        return axesType;
    }

    #endregion

}
