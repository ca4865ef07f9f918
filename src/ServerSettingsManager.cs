/*
 * Holds key/value settings read from a remote text file. Start first loads the copy saved from the
 * last successful fetch, then downloads the file again. On success the new values are merged in,
 * settingsRetrieved is set and the raw text is saved. Each getter returns the caller's default
 * when a key is absent.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ServerSettingsManager : MonoBehaviour
    {
    private Dictionary<string, string> settings;
    private ObscuredString settingsLocation;

    public bool settingsRetrieved;

    void Awake()
        {
        // The random t query value makes each request URL differ, so a cached response for an
        // earlier URL is not reused.
        settingsLocation = "http://www.settings-host.example/gamesettings/flipflop.txt?t=" + UnityEngine.Random.Range(1, 100000000).ToString();
        settings = new Dictionary<string, string>();
        }

    void Start()
        {
        setSettings(ObscuredPrefs.GetString("serverSettings", string.Empty));
        StartCoroutine(Check());
        // Stays false if the download fails, while any values loaded from the saved copy are still
        // served.
        settingsRetrieved = false;
        }

    System.Collections.IEnumerator Check()
        {
        WWW w = new WWW(settingsLocation);
        yield return w;
        if (w.error == null)
            {
            setSettings(w.text);
            settingsRetrieved = true;
            ObscuredPrefs.SetString("serverSettings", w.text);
            ObscuredPrefs.Save();
            }
        }

    private void setSettings(string settingsString)
        {
        // Splits on both CR and LF and drops empty entries, so LF and CRLF files parse the same
        // way.
        List<string> lines = new List<string>(settingsString.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        foreach (string line in lines)
            {
            // Splits on every '=' and uses only the first two parts: "a=b=c" stores "b" under "a".
            // Lines without '=' are skipped. Keys already present are overwritten, and keys
            // missing from a new file keep their old values.
            string[] parts = line.Split(new char[] { '=' });
            if (parts.Length < 2)
                {
                continue;
                }
            if (settings.ContainsKey(parts[0]))
                {
                settings[parts[0]] = parts[1];
                }
            else
                {
                settings.Add(parts[0], parts[1]);
                }
            }
        }

    public bool getBool(string key, bool def)
        {
        if (!settings.ContainsKey(key))
            {
            return def;
            }
        // Only the exact value "1" counts as true. Values such as "true" or "yes" return false.
        return settings[key] == "1";
        }
    public int getInt(string key, int def)
        {
        if (!settings.ContainsKey(key))
            {
            return def;
            }
        // A value that is not an integer makes int.Parse throw a FormatException instead of
        // returning def.
        return int.Parse(settings[key]);
        }
    public string getString(string key, string def)
        {
        if (!settings.ContainsKey(key))
            {
            return def;
            }
        return settings[key];
        }
    }
