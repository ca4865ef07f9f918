using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// A preference store of ints, floats and strings kept in one file in the data folder
/// (Application.persistentDataPath). The file is read when the store is made and written only by
/// save(). A key holds one value: setting it with another type replaces the old value.
/// </summary>
public class XPlayerPrefs {
    private class Data {
        public Dictionary<string, int> ints = new Dictionary<string, int>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public Dictionary<string, string> strings = new Dictionary<string, string>();
    }

    private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };

    private string path;
    private Data data;

    public XPlayerPrefs(string fileName) {
        path = Path.Combine(Application.persistentDataPath, fileName);
        if (File.Exists(path)) {
            try {
                data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), jsonOptions);
            } catch (JsonException e) {
                // A damaged file starts the store empty, as a missing one does.
                Debug.Log("XPlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }
        if (data == null) {
            data = new Data();
        }
    }

    public void setInt(string key, int value) {
        deleteKey(key);
        data.ints[key] = value;
    }

    public int getInt(string key, int defaultValue) {
        int value;
        return data.ints.TryGetValue(key, out value) ? value : defaultValue;
    }

    public void setFloat(string key, float value) {
        deleteKey(key);
        data.floats[key] = value;
    }

    public float getFloat(string key, float defaultValue) {
        float value;
        return data.floats.TryGetValue(key, out value) ? value : defaultValue;
    }

    public void setString(string key, string value) {
        deleteKey(key);
        data.strings[key] = value;
    }

    public string getString(string key, string defaultValue) {
        string value;
        return data.strings.TryGetValue(key, out value) ? value : defaultValue;
    }

    public bool hasKey(string key) {
        return data.ints.ContainsKey(key) || data.floats.ContainsKey(key) || data.strings.ContainsKey(key);
    }

    public void deleteKey(string key) {
        data.ints.Remove(key);
        data.floats.Remove(key);
        data.strings.Remove(key);
    }

    public void deleteAll() {
        data = new Data();
    }

    /// <summary>
    /// Writes every value to the file, through a temporary file so a failed write leaves the old
    /// file whole.
    /// </summary>
    public void save() {
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) {
            Directory.CreateDirectory(dir);
        }
        string tmp = path + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(data, jsonOptions));
        File.Move(tmp, path, true);
    }
}
