/*
 * Implements IPlayerPrefs by passing each call unchanged to the static ObscuredPrefs store. Code
 * written against the interface can then use this store or the file-based XPlayerPrefsWrapper. An
 * instance holds no state of its own, so all instances read and write the same shared keys.
 */
using CodeStage.AntiCheat.ObscuredTypes; // Needs to be included before UnityEngine
using UnityEngine;

namespace Bramerix.Scripts.PlayerPrefs {
    public class ObscuredPrefsWrapper : IPlayerPrefs {
        public ObscuredPrefsWrapper() {
        }

        public void SetInt(string key, int value) {
            ObscuredPrefs.SetInt(key, value);
        }

        public int GetInt(string key, int defaultValue) {
            return ObscuredPrefs.GetInt(key, defaultValue);
        }

        /// <summary>
        /// With no default given, ObscuredPrefs decides what a missing key returns.
        /// XPlayerPrefsWrapper instead passes 0, 0 or string.Empty explicitly.
        /// </summary>
        public int GetInt(string key) {
            return ObscuredPrefs.GetInt(key);
        }

        public void SetFloat(string key, float value) {
            ObscuredPrefs.SetFloat(key, value);
        }

        public float GetFloat(string key, float defaultValue) {
            return ObscuredPrefs.GetFloat(key, defaultValue);
        }

        public float GetFloat(string key) {
            return ObscuredPrefs.GetFloat(key);
        }

        public void SetString(string key, string value) {
            ObscuredPrefs.SetString(key, value);
        }

        public string GetString(string key, string defaultValue) {
            return ObscuredPrefs.GetString(key, defaultValue);
        }

        public string GetString(string key) {
            return ObscuredPrefs.GetString(key);
        }

        public bool HasKey(string key) {
            return ObscuredPrefs.HasKey(key);
        }

        public void DeleteKey(string key) {
            ObscuredPrefs.DeleteKey(key);
        }

        public void DeleteAll() {
            ObscuredPrefs.DeleteAll();
        }

        /// <summary>
        /// Persisting pending writes is left entirely to ObscuredPrefs.Save.
        /// </summary>
        public void Save() {
            ObscuredPrefs.Save();
        }
    }
}
