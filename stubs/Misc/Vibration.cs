// Stand-in for the device haptics plugin (Vibration, not rebuilt): records each request (count and last pattern in
// milliseconds) and logs it; there is no motor here.
using System;
using UnityEngine;

public static class Vibration
{
    /// <summary>Vibration requests since start or the last Stubs.Loop.Reset.</summary>
    public static int Count { get; private set; }

    /// <summary>The last pattern: {0, ms} for a one-shot, else the waveform's wait/vibrate timings.</summary>
    public static long[] LastPattern { get; private set; }

    static Vibration()
    {
        Stubs.Loop.OnReset += () =>
        {
            Count = 0;
            LastPattern = null;
        };
    }

    public static void CreateOneShot(long milliseconds)
    {
        Record(new long[] { 0L, milliseconds });
    }

    /// <summary>timings alternate wait and vibrate durations; repeat -1 plays once.</summary>
    public static void CreateWaveform(long[] timings, int repeat)
    {
        Record((long[])timings.Clone());
    }

    private static void Record(long[] pattern)
    {
        Count++;
        LastPattern = pattern;
        Debug.Log("Vibration: " + string.Join(",", pattern));
    }
}
