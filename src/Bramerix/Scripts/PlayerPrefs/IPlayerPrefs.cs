namespace Bramerix.Scripts.PlayerPrefs {
    /// <summary>
    /// A key/value preference store of ints under string keys, as EventPrefs uses it. Implemented by
    /// ObscuredPrefsWrapper and XPlayerPrefsWrapper, which also store floats and strings.
    /// </summary>
    public interface IPlayerPrefs {
        void SetInt(string key, int value);
        int GetInt(string key, int defaultValue);

        void DeleteKey(string key);

        /// <summary>
        /// Writes pending changes to storage.
        /// </summary>
        void Save();
    }
}
