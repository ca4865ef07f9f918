/*
 * Sends locally saved per-mode statistics to leaderboards after sign-in succeeds, and opens a
 * leaderboard, starting sign-in first when needed. Start reads a saved flag and, if it is set,
 * calls initGamecenter, which hooks OnAuthFinished and starts GameCenterManager. On success,
 * OnAuthFinished sets loggedIn and saves the flag so later launches sign in automatically. It then
 * reports every stat for six modes and opens any board that showLeaderboard left in
 * thenOpenLeaderboard. Each report method reads one ObscuredPrefs key, skips that key's unset
 * default, and sends only if loggedIn or NoodleGPGSHandler.isLoggedIn is true.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using PridaLia;
using UnityEngine;

public class GamecenterHandler : PridaLia.Singleton<GamecenterHandler> {
    public AchievementHandler achievements;

    /// <summary>
    /// Read from prefs in Start; decides whether a resume calls initGamecenter again.
    /// </summary>
    bool autoLogIntoGamecenter;
    /// <summary>
    /// Set only by a successful OnAuthFinished and cleared in Awake and on pause; every report and
    /// showLeaderboard checks it together with NoodleGPGSHandler.isLoggedIn.
    /// </summary>
    bool loggedIn;

    /// <summary>
    /// A board requested while signed out; the empty string means nothing is pending, and
    /// OnAuthFinished opens the board and clears it.
    /// </summary>
    string thenOpenLeaderboard;

    protected override void Awake () {
        base.Awake ();

        loggedIn = false;
    }

    void Start () {
        autoLogIntoGamecenter = ObscuredPrefs.GetBool ("autoLogIntoGamecenter", false);
        if (autoLogIntoGamecenter) {
            initGamecenter (); // the bool check is handled in this function
        }

        thenOpenLeaderboard = String.Empty;
    }

    #region gpgs

    /// <summary>
    /// Handlers are set on every call made while logged out, removed first so that each resume
    /// (OnApplicationPause clears loggedIn) leaves one of each.
    /// </summary>
    public void initGamecenter () {
        // Skipped while signed in, so repeated calls neither start the manager again nor add
        // handlers.
        if (!loggedIn) {
            GameCenterManager.OnAuthFinished -= OnAuthFinished;
            GameCenterManager.OnScoreSubmitted -= OnScoreSubmited;
            GameCenterManager.OnAuthFinished += OnAuthFinished;
            GameCenterManager.OnScoreSubmitted += OnScoreSubmited;

            GameCenterManager.Init ();
        }
    }

    void OnApplicationPause (bool pauseStatus) {
        // On resume, sign in again only if the field loaded in Start is set; on pause, mark the
        // player signed out so the next resume starts sign-in again.
        if (pauseStatus == false) {
            if (autoLogIntoGamecenter) {
                initGamecenter ();
            }
        } else {
            loggedIn = false;
        }
    }

    void OnAuthFinished (SA.Common.Models.Result res) {
        if (res.IsSucceeded) {
            loggedIn = true;

            // Saved so that Start signs in automatically on later launches.
            ObscuredPrefs.SetBool ("autoLogIntoGamecenter", true);
            ObscuredPrefs.Save ();

            // report all scores now, possibly outdated, but will be written anyway
            for (int mode=0; mode<6; mode++) {
                // Mode loop: mode 0 maps to board prefix "1ex" with save code -1, and modes 1 to 5 map
                // to "1" to "5" with the same save code.
                string modeName = mode+String.Empty;
                int saveCode = mode;
                if (mode == 0) {
                    modeName = "1ex";
                    saveCode = -1;
                }

                // Each report checks sign-in again and skips its stat's unset default, so a mode
                // that was never played sends nothing.
                reportBestScore (modeName, saveCode);
                reportLeastMoves (modeName, saveCode);
                reportLeastUndos (modeName, saveCode);
                reportTotalPlays (modeName, saveCode);
                reportTotalWins (modeName, saveCode);
                reportBestTime (modeName, saveCode);
            }

            if (thenOpenLeaderboard != String.Empty) {
                showLeaderboard (thenOpenLeaderboard);
                thenOpenLeaderboard = String.Empty;
            }
        } else {
            Debug.Log ("Player auth failed");
        }
    }

    void OnScoreSubmited (GK_LeaderboardResult result) {
    }

    public void reportBestScore (string modeName, int saveCode) {
        if (loggedIn || NoodleGPGSHandler.isLoggedIn ()) {
            int bestScore = ObscuredPrefs.GetInt ("bestScore_"+saveCode, 0);
            // 0 is the default for a mode with no saved score, so it is not sent.
            if (bestScore != 0) {
                NoodleGPGSHandler.ReportScore (bestScore, modeName+"S_Highscore");
            }
        }
    }

    public void reportLeastMoves (string modeName, int saveCode) {
        if (loggedIn || NoodleGPGSHandler.isLoggedIn ()) {
            // 99999999 is the unset default and is checked below; a real value goes out as is,
            // e.g. 87 moves in mode 3 goes to board 3S_LeastMoves.
            int leastMoves = ObscuredPrefs.GetInt ("bestMoves_"+saveCode, 99999999);
            if (leastMoves != 99999999) {
                NoodleGPGSHandler.ReportScore (leastMoves, modeName+"S_LeastMoves");
            }
        }
    }

    public void reportLeastUndos (string modeName, int saveCode) {
        if (loggedIn || NoodleGPGSHandler.isLoggedIn ()) {
            // The unset default -99999999 also fails the positive-only check below.
            int leastUndos = ObscuredPrefs.GetInt ("bestUndos_"+saveCode, -99999999);
            if (leastUndos > 0) { // only report positive values otherwise you lock yourself out of having the highscore
                NoodleGPGSHandler.ReportScore (leastUndos, modeName+"S_UndolessWins");
            }
        }
    }

    public void reportTotalPlays (string modeName, int saveCode) {
        if (loggedIn || NoodleGPGSHandler.isLoggedIn ()) {
            int totalPlays = ObscuredPrefs.GetInt ("totalPlays_"+saveCode, 0);
            if (totalPlays != 0) {
                NoodleGPGSHandler.ReportScore (totalPlays, modeName+"S_TotalPlays");
            }
        }
    }

    public void reportTotalWins (string modeName, int saveCode) {
        if (loggedIn || NoodleGPGSHandler.isLoggedIn ()) {
            int totalWins = ObscuredPrefs.GetInt ("totalWins_"+saveCode, 0);
            if (totalWins != 0) {
                NoodleGPGSHandler.ReportScore (totalWins, modeName+"S_TotalWins");
            }
        }
    }

    public void reportBestTime (string modeName, int saveCode) {
        if (loggedIn || NoodleGPGSHandler.isLoggedIn ()) {
            float bestTime = ObscuredPrefs.GetFloat ("bestTime_"+saveCode, 99999999f);
            // Worked example: a stored 83.127f becomes decimal 83.127, rounds to 83.13, and is
            // sent as 83130 milliseconds.
            decimal num = Math.Round ((decimal) bestTime, 2); // round to curseconds 0.01f
            double roundedSeconds = (double) num;
            // The test uses the raw float, so the unset default 99999999f is never sent, even
            // though it is rounded above.
            if (bestTime < 99999999f) {
                NoodleGPGSHandler.ReportScore ((long) (roundedSeconds * 1000), modeName+"S_BestTime");
            }
        }
    }

    public void reportAchievements () {
        if (loggedIn || NoodleGPGSHandler.isLoggedIn ()) {
            // Sends the number of completed achievements, unless none are complete.
            if (achievements.getNumComplete () != 0) {
                NoodleGPGSHandler.ReportScore (achievements.getNumComplete (), "TotalAchievements");
            }
        }
    }

    /// <summary>
    /// Opens the board at once when signed in; otherwise stores it for OnAuthFinished and starts
    /// sign-in.
    /// </summary>
    public void showLeaderboard (string board) {
        if (loggedIn || NoodleGPGSHandler.isLoggedIn ()) {
            NoodleGPGSHandler.showLeaderBoard (board);
        } else {
            thenOpenLeaderboard = board;
            NoodleGPGSHandler.OpenGooglePlaySignIn ();
        }
    }

    #endregion
}
