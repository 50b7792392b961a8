// Stands in for the UnbiasedTime plugin (a clock the player cannot move by changing the device
// time). Here it is the device clock.
using System;

public static class UnbiasedTime
{
    public static DateTime Now { get { return DateTime.Now; } }
}
