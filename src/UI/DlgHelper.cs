using System;

public static class DlgHelper
{
    /// <summary>
    /// A duration in seconds as hh:mm:ss (hours past 24 for long spans; below zero shows zero).
    /// </summary>
    public static string GetTimeDesc(long seconds)
    {
        seconds = Math.Max(0, seconds);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
}
