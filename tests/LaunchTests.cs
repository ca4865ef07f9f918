using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void FirstLaunchPlaysTheTutorialAndTheNextOpensTheModeChoice()
    {
        Launch(2f);
        Assert.Contains("tutorial expert", Do("look"));
        Do("tap tutorial expert");
        Stubs.Loop.Run(3f);
        for (int i = 0; i < 6; i++) Do("tap tutorial next");
        Relaunch(2f);
        string look = Do("look");
        Assert.DoesNotContain("tutorial expert", look);
        Assert.Contains("classic games", look);
    }
}
