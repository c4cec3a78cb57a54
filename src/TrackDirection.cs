/// <summary>
/// Way of travel along a spline: FORWARD (also SAME, Direct) runs from position 0 to 1, REVERSE
/// from 1 to 0.
/// </summary>
public enum TrackDirection
{
    FORWARD,
    REVERSE,
    SAME = FORWARD,
    Direct = FORWARD,
}
