// Stand-in for Unity's UnityEngine.PlayerPrefs (engine, not rebuilt): key/value preferences kept in the file "prefs.txt" in
// Application.persistentDataPath, so a later run reads what an earlier one saved. Loaded on first use, written by Save()
// (and by Stubs.Loop.Quit), read again after Stubs.Loop.Reset or when the DATA_DIR setting changes.
// File format: one entry a line, "key<TAB>type<TAB>value" with type i/f/s, backslash, tab, CR and LF escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private struct Entry
        {
            public char type; // 'i', 'f', 's'
            public string value;
        }

        private static readonly object gate = new object();
        private static Dictionary<string, Entry> entries;
        private static string loadedPath;

        static PlayerPrefs()
        {
            // Stubs.Loop.Reset and a change of DATA_DIR drop the loaded entries, including any set
            // since the last Save, and the next access reads the file again; Unity has neither
            // hook.
            Stubs.Loop.OnReset += Unload;
            Stubs.Settings.Changed += key =>
            {
                if (key != null && key != "DATA_DIR") return;
                lock (gate)
                {
                    if (loadedPath != null && loadedPath != FilePath) Unload();
                }
            };
        }

        /// <summary>Full path of the preferences file for the current DATA_DIR.</summary>
        public static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        private static void Unload()
        {
            lock (gate)
            {
                entries = null;
                loadedPath = null;
            }
        }

        private static Dictionary<string, Entry> Store()
        {
            if (entries != null) return entries;
            string path = FilePath;
            var d = new Dictionary<string, Entry>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    if (line.Length == 0) continue;
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3 || parts[1].Length != 1) continue;
                    char t = parts[1][0];
                    if (t != 'i' && t != 'f' && t != 's') continue;
                    d[Unescape(parts[0])] = new Entry { type = t, value = Unescape(parts[2]) };
                }
            }
            entries = d;
            loadedPath = path;
            return d;
        }

        private static string Escape(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        private static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static void Put(string key, char type, string value)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (gate) Store()[key] = new Entry { type = type, value = value ?? "" };
        }

        private static bool TryGet(string key, char type, out string value)
        {
            value = null;
            if (key == null) return false;
            lock (gate)
            {
                Entry e;
                if (Store().TryGetValue(key, out e) && e.type == type) { value = e.value; return true; }
            }
            return false;
        }

        public static void SetInt(string key, int value) { Put(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Put(key, 's', value); }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            int v;
            if (TryGet(key, 'i', out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
            return defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string s;
            float v;
            if (TryGet(key, 'f', out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
            return defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            string s;
            return TryGet(key, 's', out s) ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            if (key == null) return false;
            lock (gate) return Store().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (key == null) return;
            lock (gate) Store().Remove(key);
        }

        public static void DeleteAll()
        {
            lock (gate) Store().Clear();
        }

        /// <summary>Writes every entry to the file (replacing it as a whole).</summary>
        public static void Save()
        {
            lock (gate)
            {
                if (entries == null) return; // nothing read or changed since the last load
                string path = loadedPath ?? FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var sb = new StringBuilder();
                var keys = new List<string>(entries.Keys);
                keys.Sort(StringComparer.Ordinal);
                foreach (string k in keys)
                {
                    Entry e = entries[k];
                    sb.Append(Escape(k)).Append('\t').Append(e.type).Append('\t').Append(Escape(e.value)).Append('\n');
                }
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
                File.Move(tmp, path, true);
            }
        }
    }
}
