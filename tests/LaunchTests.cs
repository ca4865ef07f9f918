using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void FirstLaunchPlaysTheTutorialAndTheNextOpensTheModeChoice()
    {
        Launch(2f);
        string look = Do("look");
        Assert.Contains("tutorial expert", look);
        Assert.DoesNotContain("what's new", look);
        // The consent answer started the analytics and news sessions.
        Assert.True(Prime31.FlurryAnalytics.sessionStarted);
        Assert.True(NoodleNewsClient.SessionStarted);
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
}
