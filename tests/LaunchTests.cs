using System;
using System.Diagnostics;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

public class LaunchTests : GameTest
{
    // J1
    [Fact]
    public void FirstLaunchPlaysTheTutorialAndTheNextOpensTheModeChoice()
    {
        string log = Captured(true, () => Launch(2f));
        string look = Do("look");
        Assert.Contains("tutorial expert", look);
        Assert.DoesNotContain("what's new", look);
        // The consent answer started the analytics and news sessions.
        Assert.Contains("Analytics: session started", log);
        Assert.Contains("News session started", log);
        Do("tap tutorial expert");
        Stubs.Loop.Run(3f);
        for (int i = 0; i < 6; i++) Do("tap tutorial next");
        Relaunch(2f);
        look = Do("look");
        Assert.DoesNotContain("tutorial expert", look);
        Assert.Contains("classic games", look);
    }

    [Fact]
    public void UpdateNotesShowOncePerNewVersion()
    {
        LaunchAfterTutorial();
        ObscuredPrefs.SetInt("update_latest", 5);
        Relaunch();
        Assert.Contains("what's new", Do("look"));
        Relaunch();
        Assert.DoesNotContain("what's new", Do("look"));
    }

    // J18: SKReviewIOS through the native stand-in, HideBelowIOSVersion.
    [Fact]
    public void OnIPhoneTheNotesReviewButtonAsksForAReviewAndBelowIOS103ItIsHidden()
    {
        Stubs.Settings.Set("PLATFORM", "IPhonePlayer");
        Stubs.Settings.Set("IOS_VERSION", "10.2");
        LaunchAfterTutorial();
        ObscuredPrefs.SetInt("update_latest", 5);
        Relaunch();
        Assert.DoesNotContain("review", Do("look"));
        ObscuredPrefs.SetInt("update_latest", 5);
        commands.Quit();

        // The native call prints from outside .NET: the program runs as a player starts it.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --PLATFORM=IPhonePlayer --IOS_VERSION=10.3 \"--DATA_DIR=" + dataDir + "\"");
        start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
        using (Process host = Process.Start(start))
        {
            // The game's log is read and dropped, so the program never waits on a full pipe.
            host.ErrorDataReceived += (sender, line) => { };
            host.BeginErrorReadLine();
            host.StandardInput.Write("tap review\nquit\n");
            host.StandardInput.Close();
            Assert.Contains("[review prompt] the App Store asks for a rating of this game", host.StandardOutput.ReadToEnd());
            host.WaitForExit();
        }
    }
}
