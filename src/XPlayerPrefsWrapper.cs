/*
 * Adapts an XPlayerPrefs object, created for the given file name, to the IPlayerPrefs interface by
 * mapping each call to the matching lower-case method. Each wrapper owns its own XPlayerPrefs
 * instance.
 */
using UnityEngine;

public class XPlayerPrefsWrapper : Bramerix.Scripts.PlayerPrefs.IPlayerPrefs {
    private XPlayerPrefs xPlayerPrefs { get; set; }

    public XPlayerPrefsWrapper(string fileName) {
        xPlayerPrefs = new XPlayerPrefs(fileName);
    }

    public void SetInt(string key, int value) {
        xPlayerPrefs.setInt(key, value);
    }

    public int GetInt(string key, int defaultValue) {
        return xPlayerPrefs.getInt(key, defaultValue);
    }

    /// <summary>
    /// The overloads without a default pass 0, 0 or string.Empty, so a missing key is read with
    /// those fallbacks.
    /// </summary>
    public int GetInt(string key) {
        return xPlayerPrefs.getInt(key, 0);
    }

    public void SetFloat(string key, float value) {
        xPlayerPrefs.setFloat(key, value);
    }

    public float GetFloat(string key, float defaultValue) {
        return xPlayerPrefs.getFloat(key, defaultValue);
    }

    public float GetFloat(string key) {
        return xPlayerPrefs.getFloat(key, 0);
    }

    public void SetString(string key, string value) {
        xPlayerPrefs.setString(key, value);
    }

    public string GetString(string key, string defaultValue) {
        return xPlayerPrefs.getString(key, defaultValue);
    }

    public string GetString(string key) {
        return xPlayerPrefs.getString(key, string.Empty);
    }

    public bool HasKey(string key) {
        return xPlayerPrefs.hasKey(key);
    }

    public void DeleteKey(string key) {
        xPlayerPrefs.deleteKey(key);
    }

    public void DeleteAll() {
        xPlayerPrefs.deleteAll();
    }

    /// <summary>
    /// Persisting is left to XPlayerPrefs.save; callers of the interface call Save after writing.
    /// </summary>
    public void Save() {
        xPlayerPrefs.save();
    }
}
