/*
 * Holds the per-deck state of one suit mode: MaxGames NumberedDeckStateInfo entries, the solved
 * count and the highest solved deck. Initialize, called by the suit's DealsView, registers this
 * object with NumberedDecksManager and builds each entry from the unlocked total, the in-progress
 * flag and the saved solved bytes. It then tracks solve changes and changes to the unlocked total.
 * Deck numbers map to seeds through the suit's index in NumberedDecksManager.suits, and solved
 * states are saved as one byte per deck.
 */
using System;
using Library.Scripts.Utils;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class NumberedDeckDetails
{
    public NumberedDeckDetails(string id)
    {
        this.id = id;
    }

    private DealsView dealsView { get; set; }

    public string id { get; private set; }

    private int suitIndex { get; set; }

    private NumberedDeckStateInfo[] m_gameStates = new NumberedDeckStateInfo[NumberedDecksManager.MaxGames];

    public NumberedDeckStateInfo[] gameStates
    {
        get { return m_gameStates; }
    }

    public int rowCount
    {
        // Five decks per row; with MaxGames at 1021 this gives ceil(204.2)=205 rows.
        get { return Mathf.CeilToInt(NumberedDecksManager.MaxGames / 5f); }
    }

    public Action<int> numSolvedChanged { get; set; }

    /// <summary>
    /// Starts at -1, so the first assignment in Initialize always differs; it reports the score and
    /// raises numSolvedChanged even when nothing is solved.
    /// </summary>
    private int m_numSolved = -1;

    public int numSolved
    {
        get { return m_numSolved; }
        private set
        {
            if (m_numSolved == value) return;
            m_numSolved = value;

            Debug.Log("before ---------------------------------------------------------------------------------------------------------------------------------------------");
            // Reads dealsView, so numSolved must not change before Initialize.
            NoodleGPGSHandler.ReportScore(m_numSolved, dealsView.suitInfo.leaderboardId);
            Debug.Log("after ---------------------------------------------------------------------------------------------------------------------------------------------");

            if (numSolvedChanged != null)
            {
                numSolvedChanged(value);
            }
        }
    }

    public int highestSolvedDeck
    {
        get;
        private set;
    }

    public NumberedDeckRowDetails GetRow(int rowIndex)
    {
        int startDeckIndex = 5 * rowIndex;
        // The last row is shorter: row 204 spans indices 1020 to 1021, a count of 1.
        int endDeckIndex = Mathf.Min(5 * (rowIndex + 1), gameStates.Length);
        int count = endDeckIndex - startDeckIndex;
        return new NumberedDeckRowDetails(dealsView, startDeckIndex, count);
    }

    public void Initialize(DealsView dealsView)
    {
        this.dealsView = dealsView;
        suitIndex = NumberedDecksManager.suits.FindIndex(obj => obj.suitId == id);

        // Dictionary.Add throws on a duplicate key, so each suit id can be initialized only once.
        NumberedDecksManager.Instance.availableDecks.Add(id, this);

        var savedList = ObscuredPrefs.GetByteArray(NumberedDecksManager.SuitIdToSaveId(id));

        int solvedCount = 0;
        for (int i = 0; i < gameStates.Length; i++)
        {
            // If the saved list is shorter than the array, the remaining decks are unsolved; any
            // nonzero byte counts as solved.
            gameStates[i] = new NumberedDeckStateInfo(this,
                                                      i,
                                                      i < NumberedDecksManager.Instance.unlockedGames,
                                                      GameInProgress(i),
                                                      i < savedList.Length && Convert.ToBoolean(savedList[i]));

            gameStates[i].solveChanged += SolveChanged;

            if (gameStates[i].solved)
            {
                solvedCount++;
                // Indices rise through the loop, so this keeps the largest solved index; if
                // nothing is solved it stays 0.
                highestSolvedDeck = i;
            }
        }

        numSolved = solvedCount;

        NumberedDecksManager.Instance.unlockedGamesChanged += UnlockedGamesChanged;
    }

    ~NumberedDeckDetails()
    {
        for (int i = 0; i < gameStates.Length; i++)
        {
            gameStates[i].solveChanged -= SolveChanged;
        }
    }

    void SolveChanged(NumberedDeckStateInfo stateInfo, bool solved)
    {
        if (solved)
        {
            numSolved++;
            // Unsolving lowers the count but leaves highestSolvedDeck as it was.
            highestSolvedDeck = Mathf.Max(highestSolvedDeck, stateInfo.deckNumber);
        }
        else
        {
            numSolved--;
        }
    }

    void UnlockedGamesChanged(int prevUnlockedCount, int unlockedCount)
    {
        // Only one loop runs, depending on direction: going from 21 to 221 unlocks indices 21 to
        // 220, and a smaller total relocks indices from the new count up to the old count minus
        // one.
        for (int i = prevUnlockedCount; i < unlockedCount; i++)
        {
            gameStates[i].unlocked = true;
        }

        for (int i = unlockedCount; i < prevUnlockedCount; i++)
        {
            gameStates[i].unlocked = false;
        }
    }

    public void Play(int deckNumber)
    {
        var suitInfo = NumberedDecksManager.suits[suitIndex];
        if (suitInfo != null && suitInfo.beginGameAction != null)
        {
            suitInfo.beginGameAction(NumberedDeckToSeed(deckNumber));
        }
    }

    public void Save()
    {
        string saveId = NumberedDecksManager.SuitIdToSaveId(id);
        byte[] byteArray = GetSavedGameStates();
        ObscuredPrefs.SetByteArray(saveId, byteArray);
        // Writes the same bytes to local prefs and to iCloud under one save id.
        iCloudHandler.SaveSuitSolved(saveId, byteArray);
    }

    public byte[] GetSavedGameStates()
    {
        byte[] byteArray = new byte[gameStates.Length];
        for (int i = 0; i < gameStates.Length; i++)
        {
            byteArray[i] = Convert.ToByte(gameStates[i].solved);
        }

        return byteArray;
    }

    public void CompleteGame(int seed, bool save = true)
    {
        int deckIndex = SeedtoNumberedDeck(seed);
        // The seed must come from this suit, or the derived index falls outside the array.
        gameStates[deckIndex].solved = true;
        if (save)
        {
            Save();
        }
    }

    public int NumberedDeckToSeed(int deckNumber)
    {
        // Example: suitIndex 2 and deck 7 give seed 20007; SeedtoNumberedDeck subtracts the same
        // offset to get 7 back.
        return NumberedDecksManager.SuitOffset * suitIndex + deckNumber;
    }

    public int SeedtoNumberedDeck(int seed)
    {
        return seed - NumberedDecksManager.SuitOffset * suitIndex;
    }

    public bool GameInProgress(int deckNumber)
    {
        return EventPrefs.GetBool(UpDownManager.getEventPrefsSeededSaveName(id, NumberedDeckToSeed(deckNumber)));
    }
}
