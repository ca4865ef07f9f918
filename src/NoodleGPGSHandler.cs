/*
 * Handles Google Play Games sign-in and sign-out, the auto sign-in preference, achievement
 * progress and leaderboard scores. Activate initializes the platform once per process.
 * OpenGooglePlaySignIn calls Activate and then either signs out or starts an asynchronous sign-in.
 * Start must have set instance before OpenGooglePlaySignIn runs, because the sign-in path writes
 * instance.isSigningIn. A PlayerPrefs key disables auto sign-in when it holds a nonzero value; it
 * is set after a sign-out, after a failed sign-in, and when Update sees authentication drop.
 * Leaderboard calls take short keys such as "2S_BestTime", which GetBoardID maps to platform ids.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class NoodleGPGSHandler : MonoBehaviour {

	//constants
	public static string autoSignInPref = "Auto Sign-In";

	//achievements list
	public const string TOTAL_ACHIEVEMENTS = "YOUR_TOTAL_ACHIEVEMENTS_ID";

	//1 suit leaderboards
	public const string SINGLE_SUIT_HIGHSCORE = "YOUR_SINGLE_SUIT_HIGHSCORE_ID";
	/// <summary>
	/// Each suit group holds six ids, reachable through GetBoardID keys of the form
	/// "&lt;n&gt;S_&lt;Stat&gt;", or "1exS_&lt;Stat&gt;" for the ex group.
	/// </summary>
	public const string SINGLE_SUIT_TOTAL_PLAYS = "YOUR_SINGLE_SUIT_TOTAL_PLAYS_ID";
	public const string SINGLE_SUIT_BEST_TIME = "YOUR_SINGLE_SUIT_BEST_TIME_ID";
	public const string SINGLE_SUIT_LEAST_MOVES = "YOUR_SINGLE_SUIT_LEAST_MOVES_ID";
	public const string SINGLE_SUIT_TOTAL_WINS = "YOUR_SINGLE_SUIT_TOTAL_WINS_ID";
	public const string SINGLE_SUIT_UNDOLESS_WINS = "YOUR_SINGLE_SUIT_UNDOLESS_WINS_ID";

	//2 suit leaderboards
	public const string TWO_SUIT_HIGHSCORE = "YOUR_TWO_SUIT_HIGHSCORE_ID";
	public const string TWO_SUIT_TOTAL_PLAYS = "YOUR_TWO_SUIT_TOTAL_PLAYS_ID";
	public const string TWO_SUIT_BEST_TIME = "YOUR_TWO_SUIT_BEST_TIME_ID";
	public const string TWO_SUIT_LEAST_MOVES = "YOUR_TWO_SUIT_LEAST_MOVES_ID";
	public const string TWO_SUIT_TOTAL_WINS = "YOUR_TWO_SUIT_TOTAL_WINS_ID";
	public const string TWO_SUIT_UNDOLESS_WINS = "YOUR_TWO_SUIT_UNDOLESS_WINS_ID";

	//3 suit leaderboards
	public const string THREE_SUIT_HIGHSCORE = "YOUR_THREE_SUIT_HIGHSCORE_ID";
	public const string THREE_SUIT_TOTAL_PLAYS = "YOUR_THREE_SUIT_TOTAL_PLAYS_ID";
	public const string THREE_SUIT_BEST_TIME = "YOUR_THREE_SUIT_BEST_TIME_ID";
	public const string THREE_SUIT_LEAST_MOVES = "YOUR_THREE_SUIT_LEAST_MOVES_ID";
	public const string THREE_SUIT_TOTAL_WINS = "YOUR_THREE_SUIT_TOTAL_WINS_ID";
	public const string THREE_SUIT_UNDOLESS_WINS = "YOUR_THREE_SUIT_UNDOLESS_WINS_ID";

	//4 suit leaderboards
	public const string FOUR_SUIT_HIGHSCORE = "YOUR_FOUR_SUIT_HIGHSCORE_ID";
	public const string FOUR_SUIT_TOTAL_PLAYS = "YOUR_FOUR_SUIT_TOTAL_PLAYS_ID";
	public const string FOUR_SUIT_BEST_TIME = "YOUR_FOUR_SUIT_BEST_TIME_ID";
	public const string FOUR_SUIT_LEAST_MOVES = "YOUR_FOUR_SUIT_LEAST_MOVES_ID";
	public const string FOUR_SUIT_TOTAL_WINS = "YOUR_FOUR_SUIT_TOTAL_WINS_ID";
	public const string FOUR_SUIT_UNDOLESS_WINS = "YOUR_FOUR_SUIT_UNDOLESS_WINS_ID";

	//5 suit leaderboards
	public const string FIVE_SUIT_HIGHSCORE = "YOUR_FIVE_SUIT_HIGHSCORE_ID";
	public const string FIVE_SUIT_TOTAL_PLAYS = "YOUR_FIVE_SUIT_TOTAL_PLAYS_ID";
	public const string FIVE_SUIT_BEST_TIME = "YOUR_FIVE_SUIT_BEST_TIME_ID";
	public const string FIVE_SUIT_LEAST_MOVES = "YOUR_FIVE_SUIT_LEAST_MOVES_ID";
	public const string FIVE_SUIT_TOTAL_WINS = "YOUR_FIVE_SUIT_TOTAL_WINS_ID";
	public const string FIVE_SUIT_UNDOLESS_WINS = "YOUR_FIVE_SUIT_UNDOLESS_WINS_ID";

	//1 ex suit leaderboards
	public const string EXSINGLE_SUIT_HIGHSCORE = "YOUR_EXSINGLE_SUIT_HIGHSCORE_ID";
	public const string EXSINGLE_SUIT_TOTAL_PLAYS = "YOUR_EXSINGLE_SUIT_TOTAL_PLAYS_ID";
	public const string EXSINGLE_SUIT_BEST_TIME = "YOUR_EXSINGLE_SUIT_BEST_TIME_ID";
	public const string EXSINGLE_SUIT_LEAST_MOVES = "YOUR_EXSINGLE_SUIT_LEAST_MOVES_ID";
	public const string EXSINGLE_SUIT_TOTAL_WINS = "YOUR_EXSINGLE_SUIT_TOTAL_WINS_ID";
	public const string EXSINGLE_SUIT_UNDOLESS_WINS = "YOUR_EXSINGLE_SUIT_UNDOLESS_WINS_ID";


	//data members
	private static bool activated = false;

	//singleton instance data
	public static NoodleGPGSHandler instance;

	//checks for object only
	public bool isSigningIn;

	//cache checks to see if login data changes
	private static bool lastAuthenticated = false;

	public void Start ()
	{
		// Assigned before the auto sign-in, since OpenGooglePlaySignIn dereferences instance. If
		// it runs before any Start has assigned instance, a NullReferenceException follows.
		instance = this;

		//log in automatically
		if (NoodleGPGSHandler.ShouldAutoLogin ()) {
			// Auto sign-in happens when the preference key is missing or holds 0.
			NoodleGPGSHandler.OpenGooglePlaySignIn ();
		}
	}

	/**
	 * Initialize GPGS services for later use
	 */
	public static void Activate ()
	{
		// The static flag makes repeat calls do nothing, so the platform configuration and
		// activation run once per process.
		if (!activated) {
			PlayGamesClientConfiguration config = new
                PlayGamesClientConfiguration.Builder ()
                .Build ();

			PlayGamesPlatform.InitializeInstance (config);
			// recommended for debugging:
			PlayGamesPlatform.DebugLogEnabled = true;
			// Activate the Google Play Games platform
			PlayGamesPlatform.Activate ();

			activated = true;
		}
	}

	/**
	 * sign in or out of google play services
	 */
	public static void OpenGooglePlaySignIn ()
	{		
		// Activate is called first so the platform is ready on either branch. The method acts as a
		// toggle based on the current authentication state.
		Activate ();

		// authenticated and trying to sign out
		if (Social.localUser.authenticated) {
			Debug.Log ("Signing Out!");
			PlayGamesPlatform.Instance.SignOut ();

			// After an explicit sign-out, the next Start will not sign the player back in.
			DontAutoSignIn ();
		} 
		// not authenticated and trying to sign in
		else {
			Debug.Log ("Attempting to Sign in!!!");

			//login event is running
			instance.isSigningIn = true;
			// The callback runs later, so isSigningIn stays true until the platform reports
			// success or failure.
			Social.localUser.Authenticate ((bool success) => {
				if (success) {
					Debug.Log ("Success!!!!!");
					Debug.Log ("Social.localUser.authenticated: " + Social.localUser.authenticated);
					//load achievements
					Social.LoadAchievements (achievements => {
					});
				} else {
					// A failed or cancelled sign-in turns auto sign-in off, so Start will not
					// retry it at the next launch.
					DontAutoSignIn ();
				}
				//login event is done
				instance.isSigningIn = false;
			});
		}

		// Captures the state at call time. A sign-in that succeeds later is picked up by Update,
		// which sees the mismatch.
		lastAuthenticated = Social.localUser.authenticated;

	}

	/**
	 * The game will no longer automatically sign in when launched
	 */
	public static void DontAutoSignIn ()
	{
		//save the logged in preference
		PlayerPrefs.SetInt (autoSignInPref, 1);
	}

	/**
	 * The game will automatically sign in when launched
	 */
	public static void DoAutoSignIn ()
	{
		// Deleting the key, rather than writing 0, lets the default of 0 in ShouldAutoLogin apply.
		PlayerPrefs.DeleteKey (autoSignInPref);
	}

	/**
	 * Should the game authenitcate when started?
	 */
	public static bool ShouldAutoLogin ()
	{
		/**
		 * checks the autoSignInPref. If it is 0, then autologin is enabled,
		 * if it doesn't exist then autologin is enabled.
		 * 
		 * it violates the signin preference used by other games, but it preserves it across app versions
		 */
		return PlayerPrefs.GetInt (autoSignInPref, 0) == 0;
	}

	public static bool isLoggedIn ()
	{
		return Social.localUser.authenticated;
	}

	public static string getDisplayName ()
	{
		return PlayGamesPlatform.Instance.GetUserDisplayName ();
	}

	public static string getUserId ()
	{
		return PlayGamesPlatform.Instance.GetUserId ();
	}

	public static void Achieve (string id)
	{
		Debug.Log ("Achieve: " + id);
		// Progress of 100.0 reports the achievement as complete.
		Social.ReportProgress (id, 100.0, (bool success) => {
			Debug.Log ("Success: " + success);
		});
	}

	public static void Achieve (string id, double progress)
	{
		Debug.Log ("Achieve: " + id);
		// The progress value is passed through unchanged, and the result is only logged.
		Social.ReportProgress (id, progress, (bool success) => {
			Debug.Log ("Success: " + success);
		});
	}

	public static void showLeaderBoard (string board)
	{
		string boardID = GetBoardID (board);
		// Keys that GetBoardID does not recognise come back as an empty string, and that empty
		// value is passed on as the default leaderboard.
		if (boardID == string.Empty) {
			PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI (string.Empty);
		} else {
			PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI (boardID);
		}

		PlayGamesPlatform.Instance.ShowLeaderboardUI ();
	}

	public static void ReportScore (long score, string board)
	{
		string boardID = GetBoardID (board);

		// Unrecognised keys are logged and dropped without reporting anything. For example,
		// "6S_Highscore" maps to an empty string and stops here.
		if (boardID == string.Empty) {
			Debug.Log ("could not map \"" + board + "\" to a leaderboard id");
			return;
		}
		// The report's success result is ignored.
		PlayGamesPlatform.Instance.ReportScore (score, boardID, success => {
		});
	}

	void Update ()
	{
		// A change from signed out to signed in is only recorded. A change from signed in to
		// signed out, such as a sign-out made outside the game, is recorded and also turns auto
		// sign-in off if it was still on.
		if (Social.localUser.authenticated && Social.localUser.authenticated != lastAuthenticated) {
			lastAuthenticated = true;
		} else if (Social.localUser.authenticated != lastAuthenticated) {
			//reset toggle
			lastAuthenticated = false;

			//prevent autosign because app could have been uninstalled
			if (ShouldAutoLogin ()) {
				DontAutoSignIn ();
			}
		}
	}

	/**
	 * returns the google play games id for the leaderboard/achievement list
	 */
	private static string GetBoardID (string board)
	{
		// The match is exact and case-sensitive over the five "<n>S_" groups, the "1exS_" group
		// and "TotalAchievements". Any other input falls through to an empty string, which
		// showLeaderBoard and ReportScore treat as unmapped.
		switch (board) {
		case "1S_Highscore":
			return SINGLE_SUIT_HIGHSCORE;
		case "1S_LeastMoves":
			return SINGLE_SUIT_LEAST_MOVES;
		case "1S_UndolessWins":
			return SINGLE_SUIT_UNDOLESS_WINS;
		case "1S_TotalPlays":
			return SINGLE_SUIT_TOTAL_PLAYS;
		case "1S_TotalWins":
			return SINGLE_SUIT_TOTAL_WINS;
		case "1S_BestTime":
			return SINGLE_SUIT_BEST_TIME;
		case "2S_Highscore":
			return TWO_SUIT_HIGHSCORE;
		case "2S_LeastMoves":
			return TWO_SUIT_LEAST_MOVES;
		case "2S_UndolessWins":
			return TWO_SUIT_UNDOLESS_WINS;
		case "2S_TotalPlays":
			return TWO_SUIT_TOTAL_PLAYS;
		case "2S_TotalWins":
			return TWO_SUIT_TOTAL_WINS;
		case "2S_BestTime":
			return TWO_SUIT_BEST_TIME;
		case "3S_Highscore":
			return THREE_SUIT_HIGHSCORE;
		case "3S_LeastMoves":
			return THREE_SUIT_LEAST_MOVES;
		case "3S_UndolessWins":
			return THREE_SUIT_UNDOLESS_WINS;
		case "3S_TotalPlays":
			return THREE_SUIT_TOTAL_PLAYS;
		case "3S_TotalWins":
			return THREE_SUIT_TOTAL_WINS;
		case "3S_BestTime":
			return THREE_SUIT_BEST_TIME;
		case "4S_Highscore":
			return FOUR_SUIT_HIGHSCORE;
		case "4S_LeastMoves":
			return FOUR_SUIT_LEAST_MOVES;
		case "4S_UndolessWins":
			return FOUR_SUIT_UNDOLESS_WINS;
		case "4S_TotalPlays":
			return FOUR_SUIT_TOTAL_PLAYS;
		case "4S_TotalWins":
			return FOUR_SUIT_TOTAL_WINS;
		case "4S_BestTime":
			return FOUR_SUIT_BEST_TIME;
		case "5S_Highscore":
			return FIVE_SUIT_HIGHSCORE;
		case "5S_LeastMoves":
			return FIVE_SUIT_LEAST_MOVES;
		case "5S_UndolessWins":
			return FIVE_SUIT_UNDOLESS_WINS;
		case "5S_TotalPlays":
			return FIVE_SUIT_TOTAL_PLAYS;
		case "5S_TotalWins":
			return FIVE_SUIT_TOTAL_WINS;
		case "5S_BestTime":
			return FIVE_SUIT_BEST_TIME;
		case "1exS_Highscore":
			return EXSINGLE_SUIT_HIGHSCORE;
		case "1exS_LeastMoves":
			return EXSINGLE_SUIT_LEAST_MOVES;
		case "1exS_UndolessWins":
			return EXSINGLE_SUIT_UNDOLESS_WINS;
		case "1exS_TotalPlays":
			return EXSINGLE_SUIT_TOTAL_PLAYS;
		case "1exS_TotalWins":
			return EXSINGLE_SUIT_TOTAL_WINS;
		case "1exS_BestTime":
			return EXSINGLE_SUIT_BEST_TIME;
		case "TotalAchievements":
			return TOTAL_ACHIEVEMENTS;
		default:
			return string.Empty;
		}
	}
}
