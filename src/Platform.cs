/*
 * Classifies the device by the screen's width-to-height ratio, with each check passing when the
 * ratio is within 0.01 of a fixed value. Width divided by height is below 1 only in portrait, so
 * on a landscape screen every check returns false.
 */
using UnityEngine;

public static class Platform {
    public static bool isiPhone() {
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.6666667f) < 0.01) { return true; }
        return false;
    }

    public static bool isiPhoneTall() {
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.5622189f) < 0.01) { return true; }
        return false;
    }

    public static bool isiPhoneX() {
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.46182266f) < 0.01) { return true; }
        return false;
    }

    public static bool isiPad() {
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.75f) < 0.01) { return true; }
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.75f) < 0.01) { return true; }
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.74963397f) < 0.01) { return true; }
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.69849247f) < 0.01) { return true; }
        return false;
    }
}
