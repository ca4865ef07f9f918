// Stand-in for Unity's UnityEngine.Application and RuntimePlatform (engine, not rebuilt): paths, platform and frame rate from the
// host's settings (Stubs.Settings DATA_DIR, STREAMING_ASSETS, PLATFORM); OpenURL shows the address to the player.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
    }

    public static class Application
    {
        private static int s_TargetFrameRate = -1;

        /// <summary>Folder that survives runs: setting DATA_DIR (default "./data"), made absolute and created.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Path.GetFullPath(Stubs.Settings.Get("DATA_DIR", "./data"));
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>DATA_DIR/cache, created.</summary>
        public static string temporaryCachePath
        {
            get
            {
                string dir = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Setting STREAMING_ASSETS, default the folder "StreamingAssets" beside the game assembly.</summary>
        public static string streamingAssetsPath
        {
            get
            {
                string dir = Stubs.Settings.Get("STREAMING_ASSETS", null);
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
                return Path.GetFullPath(dir);
            }
        }

        /// <summary>Setting PLATFORM ("Android" or "IPhonePlayer", any RuntimePlatform name); default Android.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                string name = Stubs.Settings.Get("PLATFORM", "Android");
                RuntimePlatform p;
                if (name != null && Enum.TryParse(name.Trim(), true, out p)) return p;
                string n = (name ?? "").Trim().ToLowerInvariant();
                if (n == "ios" || n == "iphone" || n == "ipad") return RuntimePlatform.IPhonePlayer;
                return RuntimePlatform.Android;
            }
        }

        /// <summary>Frames per second the player loop simulates; -1 means the platform default.</summary>
        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        /// <summary>There is no browser: the address is shown to the player.</summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[open url] " + url);
            Console.Out.Flush();
        }
    }
}
