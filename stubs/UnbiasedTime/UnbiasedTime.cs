// Stand-in for the UnbiasedTime plugin: the time is the system clock's.
using System;

public class UnbiasedTime
{
    static readonly UnbiasedTime instance = new UnbiasedTime();

    UnbiasedTime()
    {
    }

    public static UnbiasedTime Instance
    {
        get { return instance; }
    }

    // The local time now.
    public DateTime Now()
    {
        return DateTime.Now;
    }
}
