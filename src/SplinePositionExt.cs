/// <summary>
/// Helpers for CachedSpline.SplinePosition.
/// </summary>
public static class SplinePositionExt
{
    /// <summary>
    /// Fills position when there is one, so a caller's container is reused; else makes a new one.
    /// </summary>
    public static CachedSpline.SplinePosition SetOrCreate(CachedSpline.SplinePosition position, int segment, float localPosition, float globalPosition)
    {
        return position != null ? position.Set(segment, localPosition, globalPosition) : new CachedSpline.SplinePosition(segment, localPosition, globalPosition);
    }
}
