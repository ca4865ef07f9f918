// Stand-in for Unity's UnityEngine.Time, Input and KeyCode (engine, not rebuilt): time is the simulated clock that
// Stubs.Loop advances one frame at a time; the only key is the back key (Escape), pressed through Stubs.Loop.PressBack().
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_Unscaled;
        internal static float s_Delta;
        internal static int s_Frame;
        private static float s_TimeScale = 1f;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_Delta; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void ResetClock()
        {
            s_Time = 0; s_Unscaled = 0; s_Delta = 0f; s_Frame = 0; s_TimeScale = 1f;
        }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Stubs.Loop.KeyPressedThisFrame(key); }

        // The key is released one frame after it went down, as on a device.
        public static bool GetKeyUp(KeyCode key) { return Stubs.Loop.KeyPressedThisFrame(key, 1); }
    }

    public enum KeyCode
    {
        Escape = 27,
    }
}
