// Stand-in for Unity's UnityEngine.SystemInfo (engine, not rebuilt): the device model from the host's setting DEVICE_MODEL.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return Stubs.Settings.Get("DEVICE_MODEL", "iPhone10,3"); } }
    }
}
