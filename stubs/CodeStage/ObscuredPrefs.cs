// Stand-in for the anti-cheat plugin's CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs: keeps every value unencrypted in
// the engine's PlayerPrefs store under the same key (bool as int 1/0, byte arrays as base64 strings), so values outlive
// a run and plain PlayerPrefs readers see the same keys.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        /// <summary>Kept only because the game sets it; nothing is encrypted.</summary>
        public static string CryptoKey = "";

        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }

        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }

        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }

        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        public static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

        public static void SetByteArray(string key, byte[] value)
        {
            PlayerPrefs.SetString(key, Convert.ToBase64String(value ?? new byte[0]));
        }

        /// <summary>The stored bytes, or an empty array when the key is absent or not base64.</summary>
        public static byte[] GetByteArray(string key)
        {
            string stored = PlayerPrefs.GetString(key, "");
            if (string.IsNullOrEmpty(stored)) return new byte[0];
            try
            {
                return Convert.FromBase64String(stored);
            }
            catch (FormatException)
            {
                return new byte[0];
            }
        }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
        public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
