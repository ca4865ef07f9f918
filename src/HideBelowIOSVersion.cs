/*
 * On an iPhone player, deactivates this GameObject at Start when the device's iOS version is below
 * majorV.minorV. On any other platform the object is left as it is.
 */
using UnityEngine;

public class HideBelowIOSVersion : MonoBehaviour
{
    public int majorV = 10;
    public int minorV = 3;

    void Start()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
            return;

        string[] version = UnityEngine.iOS.Device.systemVersion.Split('.');
        int major = int.Parse(version[0]);
        // A version string with no dot, such as "11", is treated as minor version 0.
        int minor = version.Length > 1 ? int.Parse(version[1]) : 0;

        if (major < majorV || (major == majorV && minor < minorV))
            gameObject.SetActive(false);
    }
}
