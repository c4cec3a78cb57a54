/*
 * Counts the ReflectionType enum members once, in the static constructor.
 */
using System;

public static class ReflectionTypeHelper
{
    public static int Count {
        get { return _count; }
    }

    static int _count;

    static ReflectionTypeHelper() {
        _count = Enum.GetValues(typeof(ReflectionType)).Length;
    }
}
