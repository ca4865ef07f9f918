/*
 * Singleton that owns the unlocked game total shared by every suit, the registry of initialized
 * NumberedDeckDetails, the suit list and the save-key helpers. The total is rebuilt from the
 * full-game flag and the purchase count when the count changes or the "100GamesWon" event pref
 * fires. It is then saved to iCloud and announced through unlockedGamesChanged with the old and
 * new totals.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using PridaLia;
using Library.Scripts.Utils;
using UnityEngine;

public class NumberedDecksManager : Singleton<NumberedDecksManager>
{
    private const string AppendedSaveId = "GameStates";


    /// <summary>
    /// Larger than MaxGames, so suit i owns seeds i*10000 to i*10000+1020 and no two suits overlap.
    /// </summary>
    public const int SuitOffset = 10000;

    public const int MaxDecksUnlockedPurchases = 5;

    public const int MaxGames = 1021;

    public const string NumberedDeckDetailsId = "NumberedDeckDetails";

    public const string UnlockedGamesId = NumberedDeckDetailsId + ".NumberedDeckDetails";


    public const string DecksUnlockedId = "com.zalmevel.flipflopsolitaire.200decksunlocked";

    private UnlockedDecks m_unlockedDecks;

    public static string SuitIdToSaveId(string suitId)
    {
        return suitId + AppendedSaveId;
    }

    /// <summary>
    /// Removes the suffix's length from the end without checking it, so test with IsSaveId first.
    /// Example: "2SeededGameStates" returns "2Seeded".
    /// </summary>
    public static string SaveIdToSuitId(string saveId)
    {
        // Strip out the appended "GameStates".
        return saveId.Substring(0, saveId.Length - AppendedSaveId.Length);
    }

    public Dictionary<string, NumberedDeckDetails> availableDecks = new Dictionary<string, NumberedDeckDetails>();

    public static bool IsSaveId(string saveID)
    {
        return saveID.EndsWith(AppendedSaveId);
    }


    public UnlockedDecks unlockedDecks
    {
        get { return m_unlockedDecks; }
        private set { m_unlockedDecks = value; }
    }

    int m_unlockedGames = 1;

    protected override void Awake()
    {
        base.Awake();
        unlockedDecks = new UnlockedDecks();
        EventPrefs.AddListener("100GamesWon", DeckCountChanged);
        unlockedDecks.countChanged += DeckCountChanged;
        // The start-up count is computed without an iCloud save.
        UpdatedUnlockedGamesCount(saveToIcloud: false);
    }

    void DeckCountChanged(string key)
    {
        UpdatedUnlockedGamesCount(saveToIcloud: true);
    }

    void DeckCountChanged(int decksUnlocked)
    {
        UpdatedUnlockedGamesCount(saveToIcloud: true);
    }

    public int unlockedGames
    {
        get { return m_unlockedGames; }
        // Clamped to 1..MaxGames, so indices below unlockedGames always fit the state arrays.
        private set { m_unlockedGames = Mathf.Clamp(value, 1, MaxGames); }
    }

    private void UpdatedUnlockedGamesCount(bool saveToIcloud)
    {
        int newCount = 1;
        if (StoreKitManager.FullGameUnlocked)
        {
            newCount += 20;
        }
        // Example: the full game plus 5 purchases gives 1 + 20 + 1000 = 1021, exactly MaxGames; 5
        // purchases alone give 1001.
        newCount += 200 * unlockedDecks.count;

        // Returns early when the total is unchanged, so nothing is saved or announced.
        if (unlockedGames == newCount) return;
        int prevUnlocked = unlockedGames;
        unlockedGames = newCount;

        if (saveToIcloud)
        {
            iCloudHandler.SaveUnlockedGames();
        }

        if (unlockedGamesChanged != null)
        {
            unlockedGamesChanged(prevUnlocked, unlockedGames);
        }
    }

    public Action<int, int> unlockedGamesChanged { get; set; }


    /// <summary>
    /// List order sets each suit's index, and with it the seeds and in-progress keys, so reordering
    /// entries changes which seed a deck number maps to.
    /// </summary>
    public static List<SuitInfo> suits = new List<SuitInfo>
                {
                    new SuitInfo("1exSeeded", "LEADERBOARD_ID_1EX_SEEDED", (seed) => { UpDownManager.Instance.start1SuitExtendedSeeded(seed); }),

                    new SuitInfo("1Seeded", "NumberedDecks_0", (seed) => { UpDownManager.Instance.start1SuitSeeded(seed); }),

                    new SuitInfo("2Seeded","LEADERBOARD_ID_2_SEEDED", (seed) => { UpDownManager.Instance.start2SuitSeeded(seed); }),

                    new SuitInfo("3Seeded", "LEADERBOARD_ID_3_SEEDED", (seed) => { UpDownManager.Instance.start3SuitSeeded(seed); }),

                    new SuitInfo("4Seeded","LEADERBOARD_ID_4_SEEDED", (seed) => { UpDownManager.Instance.start4SuitSeeded(seed); }),

                    new SuitInfo("5Seeded","LEADERBOARD_ID_5_SEEDED", (seed) => { UpDownManager.Instance.start5SuitSeeded(seed); }),
                };
}
