// Stand-in for the iOS native plugin's Game Center manager (GameCenterManager, GK_LeaderboardResult; not rebuilt):
// Init signs the local player in and answers OnAuthFinished on a later frame (setting SIGNIN "refuse" makes it
// fail); ShowLeaderboard shows the board's best score from the leaderboards on this machine.
using System;
using SA.Common.Models;

public class GK_LeaderboardResult : Result
{
}

public static class GameCenterManager
{
    public static event Action<Result> OnAuthFinished;
    public static event Action<GK_LeaderboardResult> OnScoreSubmitted;

    static readonly Stubs.SignInAccount account = new Stubs.SignInAccount("game center");
    static bool initialized;

    static GameCenterManager()
    {
        Stubs.Loop.OnReset += () => {
            initialized = false;
            OnAuthFinished = null;
            OnScoreSubmitted = null;
        };
    }

    public static bool IsInitialized { get { return initialized; } }
    public static bool IsPlayerAuthenticated { get { return account.Authenticated; } }

    // Each call tries to sign in and answers OnAuthFinished on a later frame.
    public static void Init()
    {
        initialized = true;
        account.Authenticate(ok => {
            Result result = new Result(ok);
            if (OnAuthFinished != null) OnAuthFinished(result);
        });
    }

    public static void ShowLeaderboard(string leaderboardId)
    {
        Stubs.Leaderboards.Show(leaderboardId);
    }
}
