// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi; not rebuilt): a sign-in
// service. Activate makes it the engine's Social platform; its local user signs in on a later frame
// (setting SIGNIN "refuse" makes it fail); ReportScore keeps the scores of each board for this run;
// ShowLeaderboardUI shows the default board's best score, or every board when none is set.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        static PlayGamesClientConfiguration configuration = PlayGamesClientConfiguration.DefaultConfiguration;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { if (instance == null) instance = new PlayGamesPlatform(configuration); return instance; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
            if (instance == null) instance = new PlayGamesPlatform(config);
        }

        // Makes this platform the one behind UnityEngine.Social.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Log("activated");
            return Instance;
        }

        static void Log(string message)
        {
            if (DebugLogEnabled) Debug.Log("[play games] " + message);
        }

        readonly Stubs.SignInAccount account = new Stubs.SignInAccount("play games");
        readonly UnityEngine.SocialPlatforms.Impl.LocalUser user;
        string defaultLeaderboard = string.Empty;

        PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            user = new UnityEngine.SocialPlatforms.Impl.LocalUser(account);
            Stubs.Loop.OnReset += () => { defaultLeaderboard = string.Empty; };
        }

        public ILocalUser localUser { get { return user; } }

        public void SignOut() { account.SignOut(); }

        public string GetUserDisplayName() { return account.UserName; }

        public string GetUserId() { return account.Id; }

        public void SetDefaultLeaderboardForUI(string leaderboardId)
        {
            defaultLeaderboard = leaderboardId ?? string.Empty;
        }

        public void ShowLeaderboardUI() { Stubs.Leaderboards.Show(defaultLeaderboard); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("score " + score + " to " + board + (account.Authenticated ? "" : " (not signed in)"));
            Stubs.Leaderboards.Report(board, score);
            Stubs.Loop.Later(0f, () => { if (callback != null) callback(true); });
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            account.ReportProgress(achievementID, progress, callback);
        }

        public void LoadAchievements(Action<IAchievement[]> callback) { account.LoadAchievements(callback); }
    }
}
