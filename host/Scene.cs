using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The scene built by SceneBuilder: the root everything lives under, the objects the command loop and the
/// tests reach for, and a finder by name or by "parent/child" path.
/// </summary>
public class Scene
{
    public GameObject root;
    public GameObject prefabs;
    public Camera camera;

    public UpDownManager game;
    public MainMenuManager menu;
    public OptionsMenuManager options;
    public AchievementsListManager achievementsList;
    public AchievementHandler achievements;
    public TutorialManager tutorial;
    public NotificationManager notifications;
    public FreeplayRewardsCard rewards;

    public StoreKitManager store;
    public PurchaseManager purchases;
    public AllDecksPurchasedText allDecksText;

    public AdManager ads;
    public HeyzapAdManager heyzap;
    public ISAdHandler ironSource;
    public ServerSettingsManager serverSettings;
    public NoodleNewsHandler news;
    public GamecenterHandler gamecenter;
    public iCloudHandler icloud;
    public NoodleRoundedCorners roundedCorners;
    public ColorPalette palette;
    public BGPatternBuilder background;
    public TweetAScreenshot screenshots;

    public NumberedDecksDisplayableItem numberedDeals;

    /// <summary>
    /// An active object by name, by the text it shows, or by a path "ancestor/child" (each part a name or a
    /// shown text, the parts in order from the outside in, not necessarily direct children). Null when none.
    /// </summary>
    public GameObject Find(string nameOrPath)
    {
        List<GameObject> all = FindAll(nameOrPath);
        return all.Count > 0 ? all[0] : null;
    }

    /// <summary>Every active object that matches, in hierarchy order (depth first).</summary>
    public List<GameObject> FindAll(string nameOrPath)
    {
        List<GameObject> result = new List<GameObject>();
        if (root == null || string.IsNullOrEmpty(nameOrPath)) return result;
        Collect(root.transform, nameOrPath.Trim(), result);
        return result;
    }

    void Collect(Transform within, string spec, List<GameObject> result)
    {
        // The whole spec as one name (names and texts may hold '/'), exact first, then ignoring case.
        foreach (Transform t in Walk(within))
            if (t != within && Matches(t, spec, false) && !result.Contains(t.gameObject)) result.Add(t.gameObject);
        if (result.Count == 0)
            foreach (Transform t in Walk(within))
                if (t != within && Matches(t, spec, true) && !result.Contains(t.gameObject)) result.Add(t.gameObject);
        if (result.Count > 0) return;

        // Then as "ancestor/rest" at each '/'.
        for (int i = spec.IndexOf('/'); i >= 0; i = spec.IndexOf('/', i + 1))
        {
            string left = spec.Substring(0, i).Trim();
            string right = spec.Substring(i + 1).Trim();
            if (left.Length == 0 || right.Length == 0) continue;
            List<GameObject> ancestors = new List<GameObject>();
            Collect(within, left, ancestors);
            foreach (GameObject a in ancestors)
            {
                List<GameObject> inner = new List<GameObject>();
                Collect(a.transform, right, inner);
                foreach (GameObject g in inner)
                    if (!result.Contains(g)) result.Add(g);
            }
            if (result.Count > 0) return;
        }
    }

    static bool Matches(Transform t, string spec, bool ignoreCase)
    {
        StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        if (string.Equals(t.name, spec, cmp)) return true;
        TMP_Text text = t.GetComponent<TMP_Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
        {
            string shown = Shown(text.text);
            if (string.Equals(shown, spec, cmp)) return true;
            if (string.Equals(shown.Replace(" / ", " "), spec, cmp)) return true;
        }
        return false;
    }

    /// <summary>The active objects under t (t included), depth first in child order.</summary>
    public static IEnumerable<Transform> Walk(Transform t)
    {
        if (t == null || !t.gameObject.activeInHierarchy) yield break;
        yield return t;
        for (int i = 0; i < t.childCount; i++)
            foreach (Transform c in Walk(t.GetChild(i)))
                yield return c;
    }

    /// <summary>
    /// A text as the player reads it: rich-text tags dropped, the lock glyph named, tabs as spaces, lines
    /// joined with " / ".
    /// </summary>
    public static string Shown(string text)
    {
        if (text == null) return string.Empty;
        string s = System.Text.RegularExpressions.Regex.Replace(text, "<[^<>]*>", string.Empty);
        s = s.Replace("\uE000", "[locked]").Replace("\t", " ").Replace("\r", string.Empty);
        s = System.Text.RegularExpressions.Regex.Replace(s, " {2,}", " ");
        string[] lines = s.Split('\n');
        List<string> kept = new List<string>();
        foreach (string line in lines)
        {
            string l = line.Trim();
            if (l.Length > 0) kept.Add(l);
        }
        return string.Join(" / ", kept);
    }
}
