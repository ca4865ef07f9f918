using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using TMPro;

/// <summary>
/// A player's commands, one a line: look, tap NAME, drag NAME ONTO, hold NAME SECONDS, back, wait SECONDS, pause,
/// resume, quit. A touch goes to what is in front at NAME's place on the screen. Each action is followed by half a
/// second of frames so tweens settle. Execute returns what to print (may be empty); an unknown command or name is
/// answered with one line and the game goes on.
/// </summary>
public class Commands
{
    /// <summary>Simulated seconds run after each action.</summary>
    public float settleSeconds = 0.75f;

    /// <summary>True once quit ran.</summary>
    public bool quit;

    readonly Scene scene;

    public Commands(Scene s)
    {
        scene = s;
    }

    public string Execute(string line)
    {
        if (line == null) return string.Empty;
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return string.Empty;

        string verb = line;
        string rest = string.Empty;
        int space = line.IndexOf(' ');
        if (space > 0)
        {
            verb = line.Substring(0, space);
            rest = line.Substring(space + 1).Trim();
        }

        switch (verb.ToLowerInvariant())
        {
            case "look":
                return Look();
            case "tap":
                return Tap(rest);
            case "drag":
                return Drag(rest);
            case "hold":
                return Hold(rest);
            case "back":
                Stubs.Loop.PressBack();
                Settle();
                return string.Empty;
            case "wait":
                {
                    float seconds;
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                        return "wait needs a number of seconds";
                    Stubs.Loop.Run(seconds);
                    return string.Empty;
                }
            case "pause":
                Stubs.Loop.SetApplicationPause(true);
                Settle();
                return string.Empty;
            case "resume":
                Stubs.Loop.SetApplicationPause(false);
                Settle();
                return string.Empty;
            case "quit":
                Quit();
                return string.Empty;
        }
        return "unknown command: " + verb + " (commands: look, tap NAME, drag NAME ONTO, hold NAME SECONDS, back, wait SECONDS, pause, resume, quit)";
    }

    /// <summary>Quits the app (it saves); only once.</summary>
    public void Quit()
    {
        if (quit) return;
        quit = true;
        Stubs.Loop.Quit();
    }

    void Settle()
    {
        Stubs.Loop.Run(settleSeconds);
    }

    // ------------------------------------------------------------------------------------------------
    // tap and drag
    // ------------------------------------------------------------------------------------------------

    /// <summary>The words of a command's rest: "quoted names" stay whole.</summary>
    static List<string> Quoted(string rest)
    {
        List<string> parts = new List<string>();
        int i = 0;
        while (i < rest.Length)
        {
            if (rest[i] == ' ') { i++; continue; }
            if (rest[i] == '"')
            {
                int end = rest.IndexOf('"', i + 1);
                if (end < 0) end = rest.Length;
                parts.Add(rest.Substring(i + 1, end - i - 1).Trim());
                i = end + 1;
            }
            else
            {
                int end = rest.IndexOf(' ', i);
                if (end < 0) end = rest.Length;
                parts.Add(rest.Substring(i, end - i));
                i = end;
            }
        }
        return parts;
    }

    string Tap(string name)
    {
        if (name.StartsWith("\"") && name.EndsWith("\"") && name.Length >= 2) name = name.Substring(1, name.Length - 2).Trim();
        if (name.Length == 0) return "tap what?";
        GameObject target = Resolve(name, true);
        if (target == null) return "nothing called \"" + name + "\" here";
        Vector2 point;
        GameObject hit = Touched(target, out point);
        if (hit == null) return Nothing(name, point);
        Stubs.Pointer.Tap(hit, point);
        Settle();
        return Reached("tap", target, hit);
    }

    /// <summary>Presses NAME, lets the frames run for SECONDS, prints NAME's text as it shows then, and lets go.</summary>
    string Hold(string rest)
    {
        int space = rest.LastIndexOf(' ');
        float seconds;
        if (space <= 0 || !float.TryParse(rest.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
            return "hold needs a name and a number of seconds";
        string name = rest.Substring(0, space).Trim().Trim('"');
        GameObject target = Resolve(name, true);
        if (target == null) return "nothing called \"" + name + "\" here";
        Vector2 point;
        GameObject hit = Touched(target, out point);
        if (hit == null) return Nothing(name, point);
        UnityEngine.EventSystems.PointerEventData press = Stubs.Pointer.Press(hit, point);
        Stubs.Loop.Run(seconds);
        TMP_Text text = target.GetComponentInChildren<TMP_Text>();
        string shown = text != null ? name + " shows: " + Scene.Shown(text.text) : string.Empty;
        Stubs.Pointer.Release(hit, press, true);
        Settle();
        string reached = Reached("hold", target, hit);
        return reached.Length > 0 ? reached + "\n" + shown : shown;
    }

    /// <summary>Where a player touches target: a card at its top strip, the part a card lying on it leaves in view.</summary>
    static Vector3 TouchPoint(GameObject target)
    {
        if (target.GetComponent<CardInfo>() != null) return target.transform.position + new Vector3(0, 0.8f, 0);
        return target.transform.position;
    }

    /// <summary>What a touch at target's place reaches (null: nothing), and that place in screen pixels.</summary>
    static GameObject Touched(GameObject target, out Vector2 point)
    {
        point = Stubs.Pointer.ScreenPoint(TouchPoint(target));
        return Stubs.Pointer.Hit(point);
    }

    static string Nothing(string name, Vector2 point)
    {
        if (point.x < 0 || point.y < 0 || point.x > Screen.width || point.y > Screen.height) return "\"" + name + "\" is off the screen";
        return "nothing at \"" + name + "\" takes a touch";
    }

    /// <summary>One line when the touch went to something other than target (or a part of it).</summary>
    static string Reached(string verb, GameObject target, GameObject hit)
    {
        for (Transform t = hit.transform; t != null; t = t.parent)
        {
            if (t.gameObject == target) return string.Empty;
        }
        return "the " + verb + " reached " + hit.name;
    }

    string Drag(string rest)
    {
        if (rest.Length == 0) return "drag what onto what?";

        // "drag A onto B", or "drag A B" split where both halves name something.
        GameObject what = null;
        GameObject onto = null;
        int at = rest.IndexOf(" onto ", StringComparison.OrdinalIgnoreCase);
        if (rest.StartsWith("\""))
        {
            List<string> parts = Quoted(rest);
            parts.RemoveAll(p => string.Equals(p, "onto", StringComparison.OrdinalIgnoreCase));
            if (parts.Count != 2) return "drag needs two names: drag \"NAME\" \"ONTO\"";
            what = Resolve(parts[0], true);
            onto = Resolve(parts[1], false);
            if (what == null) return "nothing called \"" + parts[0] + "\" here";
            if (onto == null) return "nothing called \"" + parts[1] + "\" here";
        }
        else if (at > 0)
        {
            what = Resolve(rest.Substring(0, at).Trim(), true);
            onto = Resolve(rest.Substring(at + 6).Trim(), false);
            if (what == null) return "nothing called \"" + rest.Substring(0, at).Trim() + "\" here";
            if (onto == null) return "nothing called \"" + rest.Substring(at + 6).Trim() + "\" here";
        }
        else
        {
            for (int i = rest.IndexOf(' '); i > 0 && (what == null || onto == null); i = rest.IndexOf(' ', i + 1))
            {
                what = Resolve(rest.Substring(0, i).Trim(), true);
                onto = what != null ? Resolve(rest.Substring(i + 1).Trim(), false) : null;
            }
            if (what == null || onto == null) return "can't tell what to drag onto what in \"" + rest + "\"";
        }

        // The finger keeps its hold on the card, so the card comes to lie on the drop point.
        Vector3 grip = TouchPoint(what) - what.transform.position;
        Vector2 start;
        GameObject hit = Touched(what, out start);
        if (hit == null) return Nothing(what.name, start);
        Stubs.Pointer.Drag(hit, start, Stubs.Pointer.ScreenPoint(DropPoint(onto) + grip));
        Settle();
        return Reached("drag", what, hit);
    }

    /// <summary>Where a drop onto target lands: a pile's own place (a card stands for its pile).</summary>
    Vector3 DropPoint(GameObject target)
    {
        CardInfo card = target.GetComponent<CardInfo>();
        if (card != null && card.parentHand != null) return card.parentHand.transform.position;
        return target.transform.position;
    }

    /// <summary>
    /// The object a name means. A pile's name means its top card when a card is to be taken (tap, drag
    /// source), the pile itself otherwise; a card's name means the first face-up card of that name, the
    /// top-most first; anything else is found by name, shown text or path.
    /// </summary>
    GameObject Resolve(string name, bool takeCard)
    {
        HandManager pile = FindPile(name);
        if (pile != null)
        {
            if (takeCard && pile.cards.Count > 0) return pile.cards[pile.cards.Count - 1].gameObject;
            return pile.gameObject;
        }

        CardInfo card = FindCard(name);
        if (card != null) return card.gameObject;

        NumberedDeckCard deck = FindDeck(name);
        if (deck != null) return deck.gameObject;

        // Of several objects with the name, one a tap reaches now is meant.
        List<GameObject> all = scene.FindAll(name);
        foreach (GameObject go in all)
        {
            if (Tappable(go.transform)) return go;
        }
        return all.Count > 0 ? all[0] : null;
    }

    HandManager FindPile(string name)
    {
        foreach (HandManager pile in Piles())
        {
            if (string.Equals(pile.name, name, StringComparison.OrdinalIgnoreCase)) return pile;
        }
        return null;
    }

    /// <summary>
    /// A card by the name look prints: "card 5 spades", "card 5 spades#2" for the second face-up card of that name in
    /// its pile, either after "PILE/" for that pile only. Of several piles, the one where it lies nearest the top; a
    /// face-down card only when no face-up one has the name.
    /// </summary>
    CardInfo FindCard(string name)
    {
        HandManager only = null;
        int slash = name.LastIndexOf('/');
        if (slash > 0)
        {
            only = FindPile(name.Substring(0, slash).Trim());
            if (only == null) return null;
            name = name.Substring(slash + 1).Trim();
        }
        int nth;
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash).Trim();
        else nth = 1;

        CardInfo best = null;
        int bestDepth = int.MaxValue;
        CardInfo anyDown = null;
        foreach (HandManager pile in Piles())
        {
            if (only != null && pile != only) continue;
            int seen = 0;
            for (int i = 0; i < pile.cards.Count; i++)
            {
                CardInfo c = pile.cards[i];
                if (c == null || !string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase)) continue;
                if (!c.faceUp)
                {
                    if (anyDown == null) anyDown = c;
                }
                else if (++seen == nth && pile.cards.Count - 1 - i < bestDepth)
                {
                    best = c;
                    bestDepth = pile.cards.Count - 1 - i;
                }
            }
        }
        return best != null ? best : anyDown;
    }

    NumberedDeckCard FindDeck(string name)
    {
        if (scene.numberedDeals == null || name.IndexOf("deck", StringComparison.OrdinalIgnoreCase) < 0) return null;
        string wanted = System.Text.RegularExpressions.Regex.Replace(name.Replace("/", " ").Replace("#", " ").Replace(" deals ", " "), " +", " ").Trim();
        foreach (Transform t in Scene.Walk(scene.numberedDeals.transform))
        {
            NumberedDeckCard deck = t.GetComponent<NumberedDeckCard>();
            if (deck == null) continue;
            string state;
            if (string.Equals(DeckLabel(deck, out state), wanted, StringComparison.OrdinalIgnoreCase) && Visible(t) && InViewport(t)) return deck;
        }
        return null;
    }

    /// <summary>Whether a card in a scrolling list lies inside the list's viewport (what scrolled out is not seen).</summary>
    static bool InViewport(Transform t)
    {
        UnityEngine.UI.ScrollRect scroll = t.GetComponentInParent<UnityEngine.UI.ScrollRect>();
        if (scroll == null || scroll.viewport == null) return true;
        Vector3 local = scroll.viewport.InverseTransformPoint(t.position);
        return scroll.viewport.rect.Contains(new Vector2(local.x, local.y));
    }

    /// <summary>"two suit deck 3" for the third deck card of the Two Suit view; state: locked, solved, in progress.</summary>
    static string DeckLabel(NumberedDeckCard deck, out string state)
    {
        List<string> states = new List<string>();
        string number = "?";
        foreach (TMP_Text text in deck.GetComponentsInChildren<TMP_Text>())
        {
            string shown = Scene.Shown(text.text);
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(shown, "#(\\d+)");
            if (m.Success)
            {
                number = m.Groups[1].Value;
                if (shown.Contains("[locked]")) states.Add("locked");
            }
            else if (shown.Length > 0)
            {
                states.Add(shown);
            }
        }
        state = string.Join(", ", states);
        DealsView view = deck.GetComponentInParent<DealsView>();
        string viewName = view != null ? view.name : string.Empty;
        if (viewName.EndsWith(" deals")) viewName = viewName.Substring(0, viewName.Length - 6);
        return (viewName + " deck " + number).Trim();
    }

    List<HandManager> Piles()
    {
        List<HandManager> piles = new List<HandManager>();
        if (scene.game == null || scene.game.allHands == null) return piles;
        foreach (HandManager h in scene.game.allHands)
        {
            if (h != null && h.gameObject.activeInHierarchy) piles.Add(h);
        }
        return piles;
    }

    // ------------------------------------------------------------------------------------------------
    // look
    // ------------------------------------------------------------------------------------------------

    string Look()
    {
        StringBuilder sb = new StringBuilder();
        List<string> buttons = new List<string>();

        Dictionary<string, List<string>> decks = new Dictionary<string, List<string>>();
        byName = new Dictionary<string, List<Transform>>();
        foreach (Transform t in Scene.Walk(scene.root.transform))
        {
            List<Transform> list;
            if (!byName.TryGetValue(t.name, out list)) byName[t.name] = list = new List<Transform>();
            list.Add(t);
        }

        // Texts, in hierarchy order.
        foreach (Transform t in Scene.Walk(scene.root.transform))
        {
            if (!Visible(t)) continue;
            if (t.GetComponentInParent<CardInfo>() != null) continue;
            if (CoveredOnMenuCard(t)) continue;

            // A numbered deal card is listed as "<mode> deck N" on its view's line.
            NumberedDeckCard deck = t.GetComponentInParent<NumberedDeckCard>();
            if (deck != null)
            {
                if (deck.transform == t && InViewport(t))
                {
                    string state;
                    string label = DeckLabel(deck, out state);
                    string key = label.Substring(0, label.IndexOf("deck ")).Trim();
                    List<string> entries;
                    if (!decks.TryGetValue(key, out entries)) decks[key] = entries = new List<string>();
                    entries.Add(label.Substring(label.IndexOf("deck ")) + (state.Length > 0 ? " (" + state + ")" : string.Empty));
                    if (Tappable(t)) buttons.Add(label);
                }
                continue;
            }

            TMP_Text text = t.GetComponent<TMP_Text>();
            if (text != null && text.enabled && text.color.a > 0.01f)
            {
                string shown = Scene.Shown(text.text);
                Transform owner = t;
                // A UI button's label child speaks for the button.
                if (t.parent != null && t.name == t.parent.name + " label" && Tappable(t.parent)) owner = t.parent;
                string label = Label(owner);
                // A button's own label that just repeats its name is listed with the buttons only.
                bool repeatsName = string.Equals(shown, owner.name, StringComparison.OrdinalIgnoreCase) && Tappable(owner);
                if (shown.Length > 0 && !repeatsName) sb.Append(label).Append(": ").Append(shown).Append('\n');
            }

            if (Tappable(t)) buttons.Add(Label(t));
        }

        foreach (KeyValuePair<string, List<string>> pair in decks)
        {
            sb.Append(pair.Key).Append(" decks: ").Append(string.Join(", ", pair.Value)).Append('\n');
        }

        // Piles, bottom card first; face-down cards hidden.
        foreach (HandManager pile in Piles())
        {
            // An empty pile shows only while its outline does (a game is on).
            if (pile.cards.Count == 0 && (pile.baseObject == null || !pile.baseObject.activeInHierarchy)) continue;
            List<string> cards = new List<string>();
            // A second face-up card of one name in the pile is "#2", and so on.
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (CardInfo c in pile.cards)
            {
                if (c == null) continue;
                if (!c.faceUp)
                {
                    cards.Add("##");
                    continue;
                }
                int n;
                seen.TryGetValue(c.name, out n);
                seen[c.name] = ++n;
                cards.Add(n > 1 ? c.name + "#" + n : c.name);
            }
            sb.Append("pile ").Append(pile.name).Append(": ").Append(cards.Count > 0 ? string.Join(", ", cards) : "(empty)").Append('\n');
        }

        sb.Append("buttons: ").Append(buttons.Count > 0 ? string.Join(", ", buttons) : "(none)");
        return sb.ToString();
    }

    /// <summary>
    /// The stat cards lie in a stack, each over the one before: of a card that is not the open one only its
    /// title strip (title, free-play note, the strip that opens it) shows.
    /// </summary>
    static bool CoveredOnMenuCard(Transform t)
    {
        MenuCardObject card = t.GetComponentInParent<MenuCardObject>();
        if (card == null || card.transform == t || card.playButton == null || !card.playButton.disabled) return false;
        for (Transform p = t; p != null && p != card.transform; p = p.parent)
        {
            if (p.name == "title" || p.name == "free plays" || p.name == "open") return false;
        }
        return true;
    }

    Dictionary<string, List<Transform>> byName;

    /// <summary>The object's name, with an ancestor's when the name alone is not unique among active objects.</summary>
    string Label(Transform t)
    {
        List<Transform> same;
        if (byName == null || !byName.TryGetValue(t.name, out same) || same.Count <= 1) return t.name;
        for (Transform p = t.parent; p != null && p != scene.root.transform; p = p.parent)
        {
            int count = 0;
            foreach (Transform o in same)
            {
                if (HasAncestorNamed(o, p.name)) count++;
            }
            if (count <= 1) return p.name + "/" + t.name;
        }
        return t.parent != null ? t.parent.name + "/" + t.name : t.name;
    }

    static bool HasAncestorNamed(Transform t, string name)
    {
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            if (p.name == name) return true;
        }
        return false;
    }

    /// <summary>Whether a tap would reach a button on t: a TWButton that is on, or an interactable UI Button, in front.</summary>
    static bool Tappable(Transform t)
    {
        TWButton tw = t.GetComponent<TWButton>();
        UnityEngine.UI.Button b = t.GetComponent<UnityEngine.UI.Button>();
        if ((tw == null || !tw.enabled || tw.disabled) && (b == null || !b.enabled || !b.IsInteractable())) return false;
        Vector2 point;
        GameObject hit = Touched(t.gameObject, out point);
        return hit != null && Reached("tap", t.gameObject, hit).Length == 0;
    }

    /// <summary>
    /// Whether t can be seen: not faded out by a CanvasGroup, not scaled to nothing, and on screen (its
    /// position inside the camera's view, with a small margin).
    /// </summary>
    bool Visible(Transform t)
    {
        for (Transform p = t; p != null; p = p.parent)
        {
            CanvasGroup g = p.GetComponent<CanvasGroup>();
            if (g != null && g.enabled && g.alpha <= 0.01f) return false;
            Vector3 s = p.localScale;
            if (Mathf.Abs(s.x) < 0.0001f || Mathf.Abs(s.y) < 0.0001f) return false;
        }
        Camera cam = scene.camera;
        if (cam == null) return true;
        Vector3 pos = t.position;
        Vector3 c = cam.transform.position;
        float halfH = cam.orthographicSize;
        float halfW = halfH * Screen.width / Mathf.Max(1, Screen.height);
        const float margin = 0.3f;
        return Mathf.Abs(pos.x - c.x) <= halfW + margin && Mathf.Abs(pos.y - c.y) <= halfH + margin;
    }
}
