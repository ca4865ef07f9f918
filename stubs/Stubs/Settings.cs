// Engine-side hook of the stand-ins (not part of any outside SDK): settings the host and tests set, read by the stand-ins.
// Lookup order: values Set() in this process, then environment variable "GAME_" + key, then the fallback.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Stubs
{
    public static class Settings
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private static readonly object gate = new object();

        /// <summary>Raised after Set changed a key's value (with that key) or after Clear (with null).</summary>
        public static event Action<string> Changed;

        public static string Get(string key, string fallback)
        {
            lock (gate)
            {
                string v;
                if (values.TryGetValue(key, out v)) return v;
            }
            string env = Environment.GetEnvironmentVariable("GAME_" + key);
            if (env != null) return env;
            return fallback;
        }

        public static int GetInt(string key, int fallback)
        {
            string s = Get(key, null);
            int v;
            if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
            return fallback;
        }

        public static void Set(string key, string value)
        {
            string before = Get(key, null);
            lock (gate)
            {
                if (value == null) values.Remove(key);
                else values[key] = value;
            }
            if (before == Get(key, null)) return;
            Action<string> h = Changed;
            if (h != null) h(key);
        }

        public static void Clear()
        {
            lock (gate) values.Clear();
            Action<string> h = Changed;
            if (h != null) h(null);
        }
    }
}
