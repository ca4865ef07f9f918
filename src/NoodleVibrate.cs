/*
 * Static vibration presets built on Vibration. The one-shot presets pass a single length, and the
 * waveform presets pass a timing array.
 */
using UnityEngine;

public class NoodleVibrate
    {
    public NoodleVibrate()
        {
        }

    /// <summary>
    /// The one-shot lengths step down by 4 from VeryStrong to Weak: 16, 12, 8 and 4.
    /// </summary>
    public static void VeryStrong()
        {
        Vibration.CreateOneShot(16L);
        }

    public static void Strong()
        {
        Vibration.CreateOneShot(12L);
        }

    public static void Mid()
        {
        Vibration.CreateOneShot(8L);
        }

    public static void Weak()
        {
        Vibration.CreateOneShot(4L);
        }

    public static void Notify()
        {
        // Each waveform preset passes -1 as the second argument to CreateWaveform.
        Vibration.CreateWaveform(new long[] { 0L, 10L, 150L, 10L }, -1);
        }

    public static void Success()
        {
        Vibration.CreateWaveform(new long[] { 0L, 10L, 120L, 15L }, -1);
        }

    public static void Failure()
        {
        Vibration.CreateWaveform(new long[] { 0L, 10L, 70L, 10L, 70L, 15L, 70L, 7L }, -1);
        }
    }
