// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (engine, not rebuilt): the calls go to
// the active platform (Social.Active); until another is activated (Play Games) a local platform whose player
// signs in on a later frame (setting SIGNIN "refuse" makes it fail).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
    }

    // The engine's own platform, active until the game activates another.
    public class Local : ISocialPlatform
    {
        readonly Stubs.SignInAccount account = new Stubs.SignInAccount("social");
        readonly Impl.LocalUser user;

        public Local() { user = new Impl.LocalUser(account); }

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            account.ReportProgress(achievementID, progress, callback);
        }

        public void LoadAchievements(Action<IAchievement[]> callback) { account.LoadAchievements(callback); }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        readonly Stubs.SignInAccount account;
        public LocalUser(Stubs.SignInAccount account) { this.account = account; }

        public void Authenticate(Action<bool> callback) { account.Authenticate(callback); }
        public bool authenticated { get { return account.Authenticated; } }
    }

    public class Achievement : IAchievement
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { if (active == null) active = new Local(); return active; }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
    }
}
