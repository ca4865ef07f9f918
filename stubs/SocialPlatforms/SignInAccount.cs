// Stand-in helper for the sign-in services (Unity's Social local platform, Play Games, Game Center; not rebuilt):
// one player account per service (sign-in answered on a later frame, refused when setting SIGNIN is "refuse",
// achievements reported), and the leaderboards on this machine, shared by the services, for this run.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace Stubs
{
    public class SignInAccount
    {
        readonly string service;
        readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        int generation;

        public bool Authenticated { get; private set; }
        public string UserName { get { return Authenticated ? "Local Player" : string.Empty; } }
        public string Id { get { return Authenticated ? "local-player-1" : string.Empty; } }

        public SignInAccount(string service)
        {
            this.service = service;
            Loop.OnReset += Clear;
        }

        public void Clear()
        {
            Authenticated = false;
            achievements.Clear();
            generation++;
        }

        // Signs the local player in on a later frame, unless setting SIGNIN is "refuse".
        public void Authenticate(Action<bool> callback)
        {
            int gen = generation;
            Loop.Later(0f, () => {
                if (gen != generation) return;
                bool ok = Authenticated || Settings.Get("SIGNIN", "accept") != "refuse";
                Authenticated = ok;
                Debug.Log("[" + service + "] sign-in " + (ok ? "succeeded" : "refused"));
                if (callback != null) callback(ok);
            });
        }

        public void SignOut()
        {
            Authenticated = false;
            Debug.Log("[" + service + "] signed out");
        }

        // Keeps the highest progress reported for each achievement; fails while signed out.
        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            bool ok = Authenticated;
            if (ok)
            {
                double old;
                if (!achievements.TryGetValue(id, out old) || progress > old) achievements[id] = progress;
            }
            Debug.Log("[" + service + "] achievement " + id + " " + progress + (ok ? "" : " (not signed in)"));
            int gen = generation;
            Loop.Later(0f, () => { if (gen == generation && callback != null) callback(ok); });
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            List<IAchievement> list = new List<IAchievement>();
            foreach (KeyValuePair<string, double> pair in achievements)
                list.Add(new Achievement());
            IAchievement[] result = list.ToArray();
            int gen = generation;
            Loop.Later(0f, () => { if (gen == generation && callback != null) callback(result); });
        }
    }

    // The leaderboards: every score reported to a board this run; the best is the highest, or the lowest for
    // boards whose id names a least count or a time.
    public static class Leaderboards
    {
        static readonly Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();

        static Leaderboards() { Loop.OnReset += Clear; }

        public static void Clear() { boards.Clear(); }

        public static void Report(string board, long score)
        {
            List<long> scores;
            if (!boards.TryGetValue(board, out scores)) boards[board] = scores = new List<long>();
            scores.Add(score);
        }

        public static bool LowerIsBetter(string board)
        {
            string b = board.ToLowerInvariant();
            return b.Contains("least") || b.Contains("time");
        }

        // The best score reported to the board, or null when none was.
        public static long? Best(string board)
        {
            List<long> scores;
            if (board == null || !boards.TryGetValue(board, out scores) || scores.Count == 0) return null;
            long best = scores[0];
            bool lower = LowerIsBetter(board);
            foreach (long s in scores)
                if (lower ? s < best : s > best) best = s;
            return best;
        }

        // Shows one board, or every board when board is null or empty.
        public static void Show(string board)
        {
            if (!string.IsNullOrEmpty(board))
            {
                long? best = Best(board);
                Console.WriteLine("[leaderboard] " + board + ": " + (best.HasValue ? best.Value.ToString() : "no score"));
                return;
            }
            if (boards.Count == 0)
            {
                Console.WriteLine("[leaderboard] no scores yet");
                return;
            }
            List<string> names = new List<string>(boards.Keys);
            names.Sort(StringComparer.Ordinal);
            foreach (string name in names)
                Console.WriteLine("[leaderboard] " + name + ": " + Best(name).Value);
        }
    }
}
