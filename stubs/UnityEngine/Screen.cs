// Stand-in for Unity's UnityEngine.Screen (engine, not rebuilt): the device screen size from the host's settings
// (SCREEN_WIDTH, SCREEN_HEIGHT) and the autorotation flags the game sets.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return Stubs.Settings.GetInt("SCREEN_WIDTH", 1125); } }
        public static int height { get { return Stubs.Settings.GetInt("SCREEN_HEIGHT", 2436); } }

        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
    }
}
