// Stand-in for the iOS native plugin's iCloud key-value store (iCloudManager, iCloudData; not rebuilt): the store is
// a file, one "key<TAB>base64 value" line per key, at setting CLOUD_FILE (default <persistentDataPath>/cloud.txt),
// so two data folders can share one cloud. Requests are answered on a later frame; the file is watched every frame
// and keys another running copy changed are reported (OnStoreDidChangeExternally, then one
// OnCloudDataReceivedAction for each).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using SA.Common.Models;
using SA.Common.Pattern;

public class iCloudData
{
    readonly byte[] value;

    public iCloudData(string key, byte[] value)
    {
        this.key = key;
        this.value = value;
    }

    public string key { get; private set; }

    public bool IsEmpty { get { return value == null || value.Length == 0; } }

    public byte[] bytesValue { get { return value ?? new byte[0]; } }

    public int intValue
    {
        get
        {
            int n;
            return value != null && int.TryParse(Encoding.UTF8.GetString(value), out n) ? n : 0;
        }
    }
}

public class iCloudManager : Singleton<iCloudManager>
{
    public static event Action<Result> OnCloudInitAction;
    public static event Action<iCloudData> OnCloudDataReceivedAction;
    public static event Action<List<iCloudData>> OnStoreDidChangeExternally;

    bool started;
    string watchedPath;
    DateTime lastWrite;
    Dictionary<string, string> known = new Dictionary<string, string>();

    public iCloudManager()
    {
        Stubs.Loop.OnReset += () => {
            started = false;
            watchedPath = null;
            OnCloudInitAction = null;
            OnCloudDataReceivedAction = null;
            OnStoreDidChangeExternally = null;
        };
    }

    static string CloudPath()
    {
        return Path.GetFullPath(Stubs.Settings.Get("CLOUD_FILE", Application.persistentDataPath + "/cloud.txt"));
    }

    // First use (again after a reset): start watching the file and answer the init on a later frame.
    void EnsureStarted()
    {
        if (started) return;
        started = true;
        Stubs.Loop.Tick -= Poll;
        Stubs.Loop.Tick += Poll;
        CheckExternal(false);
        Stubs.Loop.Later(0f, () => {
            if (OnCloudInitAction != null) OnCloudInitAction(new Result());
        });
    }

    public void setData(string key, byte[] data)
    {
        EnsureStarted();
        CheckExternal(true);
        string path = CloudPath();
        string encoded = Convert.ToBase64String(data ?? new byte[0]);
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    Dictionary<string, string> store = Parse(new StreamReader(fs, Encoding.UTF8, false, 4096, true).ReadToEnd());
                    string old;
                    if (store.TryGetValue(key, out old) && old == encoded)
                    {
                        known[key] = encoded;
                        return;
                    }
                    store[key] = encoded;
                    StringBuilder sb = new StringBuilder();
                    foreach (KeyValuePair<string, string> pair in store)
                        sb.Append(pair.Key).Append('\t').Append(pair.Value).Append('\n');
                    byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
                    fs.SetLength(0);
                    fs.Position = 0;
                    fs.Write(bytes, 0, bytes.Length);
                }
                known[key] = encoded;
                lastWrite = File.GetLastWriteTimeUtc(path);
                return;
            }
            catch (IOException)
            {
                if (attempt >= 20) { Debug.LogError("iCloud stand-in: could not write " + path); return; }
                Thread.Sleep(5);
            }
        }
    }

    public void setInt(string key, int value)
    {
        setData(key, Encoding.UTF8.GetBytes(value.ToString()));
    }

    public void requestDataForKey(string key)
    {
        EnsureStarted();
        Stubs.Loop.Later(0f, () => {
            Dictionary<string, string> store = ReadStore(CloudPath());
            string encoded;
            byte[] value = store != null && store.TryGetValue(key, out encoded) ? Decode(encoded) : null;
            if (OnCloudDataReceivedAction != null) OnCloudDataReceivedAction(new iCloudData(key, value));
        });
    }

    void Poll(float deltaTime)
    {
        if (started) CheckExternal(false);
    }

    // Compares the file with what this copy last knew and reports the keys that changed.
    void CheckExternal(bool deferred)
    {
        string path = CloudPath();
        DateTime time = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
        if (path != watchedPath)
        {
            Dictionary<string, string> first = ReadStore(path);
            if (first == null) return;
            watchedPath = path;
            known = first;
            lastWrite = time;
            return;
        }
        if (time == lastWrite) return;
        Dictionary<string, string> now = ReadStore(path);
        if (now == null) return; // being written: look again next frame
        lastWrite = time;
        List<iCloudData> changed = new List<iCloudData>();
        foreach (KeyValuePair<string, string> pair in now)
        {
            string old;
            if (!known.TryGetValue(pair.Key, out old) || old != pair.Value)
                changed.Add(new iCloudData(pair.Key, Decode(pair.Value)));
        }
        known = now;
        if (changed.Count == 0) return;
        Debug.Log("iCloud stand-in: " + changed.Count + " key(s) changed by another copy");
        if (deferred) Stubs.Loop.Later(0f, () => Raise(changed));
        else Raise(changed);
    }

    static void Raise(List<iCloudData> changed)
    {
        if (OnStoreDidChangeExternally != null) OnStoreDidChangeExternally(changed);
        foreach (iCloudData data in changed)
            if (OnCloudDataReceivedAction != null) OnCloudDataReceivedAction(data);
    }

    // The store's contents, empty when there is no file yet, null when it can't be read now.
    static Dictionary<string, string> ReadStore(string path)
    {
        for (int attempt = 0; attempt < 5; attempt++)
        {
            try
            {
                if (!File.Exists(path)) return new Dictionary<string, string>();
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    return Parse(reader.ReadToEnd());
            }
            catch (IOException)
            {
                Thread.Sleep(2);
            }
        }
        return null;
    }

    static Dictionary<string, string> Parse(string text)
    {
        Dictionary<string, string> store = new Dictionary<string, string>();
        foreach (string line in text.Split('\n'))
        {
            int tab = line.IndexOf('\t');
            if (tab <= 0) continue;
            store[line.Substring(0, tab)] = line.Substring(tab + 1).Trim();
        }
        return store;
    }

    static byte[] Decode(string encoded)
    {
        try { return Convert.FromBase64String(encoded); }
        catch (FormatException) { return null; }
    }
}
