/// <summary>
/// Grades a launch or a gear shift by the rpm at that moment against the optimal rpm: the green
/// zone is the width below the optimal point that the tachometers show; its upper half is PERFECT,
/// its lower half GOOD, below it is not graded yet (NA), and past the optimal point is BAD.
/// </summary>
public static class StatisticsUtils
{
    public static Grade LaunchGrade(float rpm, float optimal)
    {
        return GradeInZone(rpm, optimal, CarRpmInterpolator.GREEN_ZONE_START);
    }

    /// <summary>
    /// points[0] is the launch point and points[gear] the shift point out of that gear; a gear with
    /// no shift point is not graded.
    /// </summary>
    public static Grade ShiftGrade(float rpm, int gear, float[] points)
    {
        if (gear <= 0 || gear >= points.Length)
            return Grade.NA;
        return GradeInZone(rpm, points[gear], CarRpmInterpolator.GREEN_ZONE);
    }

    static Grade GradeInZone(float rpm, float optimal, float width)
    {
        if (rpm > optimal)
            return Grade.BAD;
        if (rpm <= optimal - width)
            return Grade.NA;
        return rpm > optimal - width * 0.5f ? Grade.PERFECT : Grade.GOOD;
    }
}
