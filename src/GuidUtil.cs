/*
 * Returns a new random GUID as a string in the default hyphenated format.
 */
using System;

public static class GuidUtil
{
    public static string GetNewGuidString()
    {
        return Guid.NewGuid().ToString();
    }
}
