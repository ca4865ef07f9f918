/*
 * Keeps per-mode statistics, achievements and numbered-deck progress in step between ObscuredPrefs
 * and key-value cloud storage by merging in both directions. Start subscribes to iCloudManager
 * events and requests every key. OnCloudDataReceivedAction then uploads local data for any key the
 * cloud has nothing for, or merges the cloud value into local prefs and uploads the merged result.
 * Mode stats merge field by field, keeping the better value; achievements merge by OR; a suit game
 * solved in the cloud is marked solved locally. Changes to modes and achievements made on other
 * devices go through the same load-then-save path.
 */
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using PridaLia;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// Cloud payload for one mode; leastMoves and leastUndos map to the bestMoves_ and bestUndos_ pref
/// keys. Unset stats carry the pref defaults (0, 99999999, -99999999), so an unplayed mode passes
/// through a merge unchanged.
/// </summary>
[System.Serializable]
public class ModeData {
    public int bestScore;
    public int leastMoves;
    public int leastUndos;
    public int totalPlays;
    public int totalWins;
    public float bestTime;
}

/// <summary>
/// Achieved flags in the same order as achievementsManager.achievements; loading matches them by
/// index, not by ID.
/// </summary>
[System.Serializable]
public class AchievementData {
    public bool[] storedAchievements;
}

public class iCloudHandler : MonoBehaviour {

    public AchievementHandler achievementsManager;
    /// <summary>
    /// Set true by loadMode after a merge; in this class it is cleared only in Start.
    /// </summary>
    public bool mainMenuNeedsUpdate;

    void Start () {
        mainMenuNeedsUpdate = false;

        //register for events
        iCloudManager.OnCloudInitAction += OnCloundInitAction; //initiation status

        iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
        iCloudManager.OnStoreDidChangeExternally += HandleOnStoreDidChangeExternally;

        // Requested after subscribing, so the replies reach OnCloudDataReceivedAction.
        refreshiCloudData ();
    }

    /// <summary>
    /// Removes the same three handlers from the static events, so they are not called on a
    /// destroyed instance.
    /// </summary>
    void OnDestroy () {
        iCloudManager.OnCloudInitAction -= OnCloundInitAction;
        iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;
        iCloudManager.OnStoreDidChangeExternally -= HandleOnStoreDidChangeExternally;
    }

    #region achievements

    /// <summary>
    /// Builds the flag array from the live achievements, uploads it, then refreshes the page; if
    /// the list is null it only logs.
    /// </summary>
    public void saveAchievements () {
        if (achievementsManager.achievements != null) {
            AchievementData temp = new AchievementData ();

            temp.storedAchievements = new bool[achievementsManager.achievements.Length];
            for (int i = 0; i < achievementsManager.achievements.Length; i++) {
                temp.storedAchievements[i] = achievementsManager.achievements[i].achieved;
            }

            iCloudManager.Instance.setData ("Achievements", PlayerPrefsSerializer.EncodeToBytes (temp));
            achievementsManager.renderPage ();
        }

        Debug.Log ("saved achievements");
    }

    /// <summary>
    /// Merges by index up to the shorter array, so a flag that is true on either side stays true,
    /// e.g. local false and cloud true gives true. Each achieved entry is written to its
    /// achievement_ pref as 1, and updateNumComplete then recounts.
    /// </summary>
    void loadAchievements (MemoryStream value) {
        if (achievementsManager.achievements != null) {
            AchievementData temp = PlayerPrefsSerializer.LoadFromMemoryStream<AchievementData> (value);
            for (int i = 0; i < Mathf.Min (temp.storedAchievements.Length, achievementsManager.achievements.Length); i++) {
                achievementsManager.achievements[i].achieved = temp.storedAchievements[i] || achievementsManager.achievements[i].achieved;

                if (achievementsManager.achievements[i].achieved) {
                    ObscuredPrefs.SetInt ("achievement_"+achievementsManager.achievements[i].ID, 1);
                }
            }
            achievementsManager.updateNumComplete ();
        }
    }

    #endregion

    void loadMode (string saveCode, MemoryStream value) {
        // "1ex" is the cloud key for the mode whose prefs use save code -1, the same mapping
        // GamecenterHandler uses.
        if (saveCode == "1ex") saveCode = "-1";
        ModeData temp = PlayerPrefsSerializer.LoadFromMemoryStream<ModeData> (value);

        // Each stat keeps the better side: the higher value for score, plays and wins, the lower
        // for moves and time; e.g. local bestMoves 120 and cloud 95 stores 95.
        int bestScore = ObscuredPrefs.GetInt ("bestScore_"+saveCode, 0);
        if (temp.bestScore > bestScore) {
            ObscuredPrefs.SetInt ("bestScore_"+saveCode, temp.bestScore);
        }

        int leastMoves = ObscuredPrefs.GetInt ("bestMoves_"+saveCode, 99999999);
        if (temp.leastMoves < leastMoves) {
            ObscuredPrefs.SetInt ("bestMoves_"+saveCode, temp.leastMoves);
        }

        // Here the higher value wins, with -99999999 as the unset default, so any real cloud value
        // replaces an empty local one.
        int leastUndos = ObscuredPrefs.GetInt ("bestUndos_"+saveCode, -99999999);
        if (temp.leastUndos > leastUndos) {
            ObscuredPrefs.SetInt ("bestUndos_"+saveCode, temp.leastUndos);
        }

        int totalPlays = ObscuredPrefs.GetInt ("totalPlays_"+saveCode, 0);
        if (temp.totalPlays > totalPlays) {
            ObscuredPrefs.SetInt ("totalPlays_"+saveCode, temp.totalPlays);
        }

        int totalWins = ObscuredPrefs.GetInt ("totalWins_"+saveCode, 0);
        if (temp.totalWins > totalWins) {
            ObscuredPrefs.SetInt ("totalWins_"+saveCode, temp.totalWins);
        }

        float bestTime = ObscuredPrefs.GetFloat ("bestTime_"+saveCode, 99999999f);
        if (temp.bestTime < bestTime) {
            ObscuredPrefs.SetFloat ("bestTime_"+saveCode, temp.bestTime);
        }

        // Saved once after all six fields; the flag then marks the main menu for an update.
        ObscuredPrefs.Save ();

        mainMenuNeedsUpdate = true;
    }

    /// <summary>
    /// Uploads under the original key ("1ex" stays "1ex") while reading prefs under -1; unset stats
    /// are uploaded as their defaults.
    /// </summary>
    public void saveMode (string saveCode) {
        string cloudKey = saveCode;
        if (saveCode == "1ex") saveCode = "-1";

        ModeData temp = new ModeData ();
        temp.bestScore = ObscuredPrefs.GetInt ("bestScore_"+saveCode, 0);
        temp.leastMoves = ObscuredPrefs.GetInt ("bestMoves_"+saveCode, 99999999);
        temp.leastUndos = ObscuredPrefs.GetInt ("bestUndos_"+saveCode, -99999999);

        temp.totalPlays = ObscuredPrefs.GetInt ("totalPlays_"+saveCode, 0);
        temp.totalWins = ObscuredPrefs.GetInt ("totalWins_"+saveCode, 0);
        temp.bestTime = ObscuredPrefs.GetFloat ("bestTime_"+saveCode, 99999999f);

        iCloudManager.Instance.setData (cloudKey, PlayerPrefsSerializer.EncodeToBytes (temp));
        Debug.Log ("saved iCloud Mode " + cloudKey);

    }

    /// <summary>
    /// Every request is answered through OnCloudDataReceivedAction; the numbered-deck details key
    /// holds an int, and each suit has its own key.
    /// </summary>
    public void refreshiCloudData () {
        iCloudManager.Instance.requestDataForKey ("1");
        iCloudManager.Instance.requestDataForKey ("2");
        iCloudManager.Instance.requestDataForKey ("3");
        iCloudManager.Instance.requestDataForKey ("4");
        iCloudManager.Instance.requestDataForKey ("5");

        iCloudManager.Instance.requestDataForKey ("1ex");
        iCloudManager.Instance.requestDataForKey ("Achievements");

        //numbered decks
        iCloudManager.Instance.requestDataForKey ("NumberedDeckDetails.NumberedDeckDetails");
        // One key per suit, built by SuitIdToSaveId, so that IsSaveId can recognise these keys
        // when the replies come back.
        foreach (SuitInfo suitInfo in NumberedDecksManager.suits) {
            iCloudManager.Instance.requestDataForKey(NumberedDecksManager.SuitIdToSaveId(suitInfo.suitId));
        }
    }

    private void OnCloundInitAction (SA.Common.Models.Result result) {
        if (result.IsSucceeded) {
            Debug.Log ("inited icloud");
        } else {
            Debug.Log ("failed to init icloud");
        }
    }

    private void OnCloudDataReceivedAction (iCloudData data) {
        // An empty value means the cloud has nothing for this key, so local data is uploaded to
        // seed it; otherwise the cloud value is merged into prefs first and the merged result is
        // uploaded, so both sides end up with the better of each.
        if (data.IsEmpty) {
            if (data.key == "1") {
                saveMode (data.key);
            } else if (data.key == "2") {
                saveMode (data.key);
            } else if (data.key == "3") {
                saveMode (data.key);
            } else if (data.key == "4") {
                saveMode (data.key);
            } else if (data.key == "5") {
                saveMode (data.key);
            } else if (data.key == "1ex") {
                saveMode (data.key);
            } else if (data.key == "Achievements") {
                saveAchievements ();
            } else if (data.key == "NumberedDeckDetails.NumberedDeckDetails") {
                SaveUnlockedGames ();
            } else if (NumberedDecksManager.IsSaveId(data.key)) {
                SaveSuitSolved(data.key);
            }
        } else {
            if (data.key == "1") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "2") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "3") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "4") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "5") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "1ex") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "Achievements") {
                this.loadAchievements (new MemoryStream (data.bytesValue));
                this.saveAchievements ();
            } else if (data.key == "NumberedDeckDetails.NumberedDeckDetails") {
                // The unlocked count arrives as an int rather than bytes; it is only compared and
                // is never written locally.
                TryLoadUnlockedGames(data.intValue);
            } else if (NumberedDecksManager.IsSaveId(data.key)) {
                LoadSuitSolves(data);
            }
        }
    }

    /// <summary>
    /// Reads one byte per game up to MaxGames, where nonzero means solved. A game solved only in
    /// the cloud is marked solved locally, and a game solved only locally also sets changed, so
    /// deckDetails.Save runs in both cases.
    /// </summary>
    private static void LoadSuitSolves (iCloudData data) {
        string suitId = NumberedDecksManager.SaveIdToSuitId (data.key);
        NumberedDeckDetails deckDetails = NumberedDecksManager.suits.Find ((SuitInfo suit) => suit.suitId == suitId).numberedDeckDetails;

        bool changed = false;
        for (int i = 0; i < NumberedDecksManager.MaxGames; i++) {
            // e.g. cloud bytes [1,0]: game 0 is solved, game 1 is not, and games from index 2 on
            // count as unsolved because they are past the array.
            bool solvedInCloud = i < data.bytesValue.Length && System.Convert.ToBoolean (data.bytesValue[i]);
            if (deckDetails.gameStates[i].solved) {
                if (!solvedInCloud) {
                    changed = true;
                }
            } else if (solvedInCloud) {
                deckDetails.gameStates[i].solved = true;
                changed = true;
            }
        }

        if (changed) {
            deckDetails.Save ();
        }
    }

    /// <summary>
    /// Maps the save id back to its suit and uploads that deck's saved game states under the same
    /// id.
    /// </summary>
    public static void SaveSuitSolved (string saveId) {
        string suitId = NumberedDecksManager.SaveIdToSuitId (saveId);
        NumberedDeckDetails deckDetails = NumberedDecksManager.suits.Find ((SuitInfo suit) => suit.suitId == suitId).numberedDeckDetails;

        byte[] savedStates = deckDetails.GetSavedGameStates ();
        SaveSuitSolved (saveId, savedStates);
    }

    public static void SaveSuitSolved (string saveId, byte[] saveData) {
        iCloudManager.Instance.setData (saveId, saveData);
    }

    /// <summary>
    /// Uploads the local unlocked count as an int under the shared details key.
    /// </summary>
    public static void SaveUnlockedGames () {
        iCloudManager.Instance.setInt ("NumberedDeckDetails.NumberedDeckDetails", NumberedDecksManager.Instance.unlockedGames);
    }

    /// <summary>
    /// Only a cloud count above the local one brings up the prompt, and only YES restores purchases
    /// through StoreKitManager.
    /// </summary>
    private static void TryLoadUnlockedGames (int cloudUnlockedDecks) {
        if (NumberedDecksManager.Instance.unlockedGames < cloudUnlockedDecks) {
            IOSDialog dialog = IOSDialog.Create ("Previous Purchases Found", "Would you like to restore your purchases on this device?");
            dialog.OnComplete += (IOSDialogResult result) => {
                if (result == IOSDialogResult.YES) {
                    StoreKitManager.Instance.RestorePurchases ();
                }
            };
        }
    }

    private void HandleOnStoreDidChangeExternally (List<iCloudData> changedData) {
        // Some data was changed from other devices,
        // iCloudManager also will fire separate event for each data updated

        foreach (iCloudData data in changedData) {

            // Deck and suit keys are not handled in this loop.
            if (data.key == "1") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "2") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "3") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "4") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "5") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "1ex") {
                this.loadMode (data.key, new MemoryStream (data.bytesValue));
                this.saveMode (data.key);
            } else if (data.key == "Achievements") {
                this.loadAchievements (new MemoryStream (data.bytesValue));
                this.saveAchievements ();
            }
        }
    }
}
