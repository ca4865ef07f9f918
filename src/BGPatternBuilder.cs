using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The table's background pattern the player picks in options. The choice is kept in prefs and
/// applied to the background sprite.
/// </summary>
public class BGPatternBuilder : MonoBehaviour
{
    [Serializable]
    public class Pattern
    {
        public string name;
        public Color color;

        public Pattern(string name, Color color)
        {
            this.name = name;
            this.color = color;
        }
    }

    public List<Pattern> patterns;
    public int curPattern;

    /// <summary>
    /// The table background the pattern is drawn on.
    /// </summary>
    public tk2dSprite background;

    void Awake()
    {
        patterns = new List<Pattern>
        {
            new Pattern("felt", new Color(0.2f, 0.45f, 0.33f)),
            new Pattern("ocean", new Color(0.17f, 0.36f, 0.52f)),
            new Pattern("plum", new Color(0.38f, 0.22f, 0.38f)),
            new Pattern("sand", new Color(0.72f, 0.64f, 0.5f)),
            new Pattern("slate", new Color(0.25f, 0.27f, 0.3f)),
        };

        curPattern = ObscuredPrefs.GetInt("bgPattern", 0);

        if (curPattern < 0 || curPattern >= patterns.Count)
            curPattern = 0;

        apply();
    }

    public void nextPattern()
    {
        curPattern++;

        if (curPattern >= patterns.Count)
            curPattern = 0;

        ObscuredPrefs.SetInt("bgPattern", curPattern);
        ObscuredPrefs.Save();

        apply();
    }

    void apply()
    {
        if (background != null)
            background.color = patterns[curPattern].color;

        Debug.Log("background pattern: " + patterns[curPattern].name);
    }
}
