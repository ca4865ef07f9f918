// Stand-in for the device haptics plugin (Vibration, not rebuilt): logs each request's pattern in milliseconds;
// there is no motor here.
using System;
using UnityEngine;

public static class Vibration
{
    public static void CreateOneShot(long milliseconds)
    {
        Log(new long[] { 0L, milliseconds });
    }

    /// <summary>timings alternate wait and vibrate durations; repeat -1 plays once.</summary>
    public static void CreateWaveform(long[] timings, int repeat)
    {
        Log(timings);
    }

    /// <summary>The pattern: {0, ms} for a one-shot, else the waveform's wait/vibrate timings.</summary>
    private static void Log(long[] pattern)
    {
        Debug.Log("Vibration: " + string.Join(",", pattern));
    }
}
