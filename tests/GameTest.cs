using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Library.Scripts.Utils;
using CodeStage.AntiCheat.ObscuredTypes;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs the game as the program does: a fresh data folder, the scene from the host's builder, and the
/// engine stand-in's frame loop; a player's commands go through the host's Commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir;
    protected Scene scene;
    protected Commands commands;

    protected UpDownManager game { get { return scene.game; } }

    protected GameTest()
    {
        dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        Stubs.Settings.Clear();
        Stubs.Settings.Set("DATA_DIR", dataDir);
        // The settings server is a file in the data folder (absent unless a test writes it).
        Stubs.Settings.Set("URL_REWRITE", "http://www.settings-host.example/gamesettings/flipflop.txt=file://" + dataDir + "/server.txt");
    }

    /// <summary>Starts the app (a new scene over the same data folder) and lets it run.</summary>
    protected void Launch(float seconds = 1f)
    {
        Stubs.Loop.Reset();
        // A new app process would start with the store connection and the pref listeners the game keeps in
        // statics unset (listeners of a torn-down scene would call into its destroyed objects).
        foreach (FieldInfo f in typeof(StoreKitManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) f.SetValue(null, null);
        StoreKitManager.showingMenu = false;
        ((IDictionary)typeof(EventPrefs).GetField("listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        scene = SceneBuilder.Build();
        commands = new Commands(scene);
        Stubs.Loop.Run(seconds);
    }

    /// <summary>
    /// Starts the app as a player who has seen the first-launch tutorial, those that fire in play, and this version's
    /// update notes.
    /// </summary>
    protected void LaunchAfterTutorial(float seconds = 1f)
    {
        Stubs.Loop.Reset();
        foreach (string t in new[] { "Main", "Multi", "Empty", "20", "OneSuit", "TapOrDrag", "Quit" }) ObscuredPrefs.SetBool("doneTut_" + t, true);
        string notes = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "update_notes.txt"));
        ObscuredPrefs.SetInt("update_latest", int.Parse(notes.Split('~')[0]));
        ObscuredPrefs.Save();
        Launch(seconds);
    }

    /// <summary>From the mode choice, opens a mode's stat card (its object name, e.g. "two suit") and plays it.</summary>
    protected void PlayMode(string card, float seconds = 9f)
    {
        Do("tap classic games");
        Stubs.Loop.Run(2f);
        if (Regex.IsMatch(Do("look"), "(: |, )" + card + "/open")) Do("tap " + card + "/open");
        Do("tap " + card + "/play");
        Stubs.Loop.Run(seconds);
    }

    /// <summary>Quits the app (it saves) and starts it again.</summary>
    protected void Relaunch(float seconds = 1f)
    {
        commands.Quit();
        Launch(seconds);
    }

    // A save with every card home but the last foundation's king, face up on column 1.
    protected static string NearWin(int undos, int moves, int seed)
    {
        StringBuilder s = new StringBuilder();
        for (int f = 0, id = 0; f < 4; f++)
            for (int v = 1; v <= 13; v++, id++)
                s.Append(id + ":" + f % 2 + ":" + v + ":1:1:" + (f == 3 && v == 13 ? 0 : 5 + f) + ",");
        return s.ToString().TrimEnd(',') + "||" + undos + "|" + moves + "|90|" + seed;
    }

    protected string Do(string line)
    {
        return commands.Execute(line);
    }

    /// <summary>What the program prints while action runs: to the player (standard output) or to its log.</summary>
    protected static string Captured(bool log, Action action)
    {
        TextWriter old = log ? Console.Error : Console.Out;
        StringWriter w = new StringWriter();
        if (log) Console.SetError(w); else Console.SetOut(w);
        try { action(); } finally { if (log) Console.SetError(old); else Console.SetOut(old); }
        return w.ToString();
    }

    public void Dispose()
    {
        Stubs.Loop.Reset();
        Stubs.Settings.Clear();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
