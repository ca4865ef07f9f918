// Stand-in for Unity's UnityEngine.iOS.Device (engine, not rebuilt): the device's iOS version from the host's
// setting IOS_VERSION (default "18.2").
namespace UnityEngine.iOS
{
    public static class Device
    {
        public static string systemVersion { get { return Stubs.Settings.Get("IOS_VERSION", "18.2"); } }
    }
}
