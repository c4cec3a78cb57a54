// Stand-in for the CarX physics engine: the wheel, surface, drive and gearbox enums.
namespace CarX
{
    // Wheels in the order front left, front right, rear left, rear right; the other names are aliases.
    public enum WheelIndex
    {
        FrontLeft = 0,
        FrontRight = 1,
        RearLeft = 2,
        RearRight = 3,
        FL = FrontLeft,
        FR = FrontRight,
        RL = RearLeft,
        RR = RearRight,
        BackLeft = RearLeft,
        BackRight = RearRight,
        REAR_LEFT = RearLeft,
        R1 = RearLeft,
        R2 = RearRight
    }

    public enum SurfaceType
    {
        Asphalt,
        Grass,
        Sand,
        Snow,
        Ice,
        Earth
    }

    // Which wheels drive: Rear (alias RWD, R2WD) or Front; every other value drives all four.
    public enum GearType
    {
        NONE = 0,
        Rear = 1,
        RWD = Rear,
        R2WD = Rear,
        Front = 2,
        PARKER = 3,
        Manual = 4,
        MANUAL = Manual,
        Automatic = 5
    }

    // Manual: only GearUp/GearDown change gear; Automatic: the car also shifts on its own.
    public enum GearShiftType
    {
        Manual,
        Automatic
    }
}
