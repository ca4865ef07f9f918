/*
 * Groups a suit's id, its leaderboard id and a callback that begins a game from an int. It also
 * builds the suit's NumberedDeckDetails from the id. Every property has a private setter that is
 * used only in the constructor, so the values stay fixed after construction.
 */
using System;

public class SuitInfo {
    private string m_suitId;
    private string m_leaderboardId;
    private Action<int> m_beginGameAction;
    private NumberedDeckDetails m_numberedDeckDetails;

    public SuitInfo(string suitId, string leaderboardId, Action<int> beginGameAction) {
        this.suitId = suitId;
        this.leaderboardId = leaderboardId;
        this.beginGameAction = beginGameAction;
        // Each SuitInfo creates its own NumberedDeckDetails from the same suitId it stores.
        numberedDeckDetails = new NumberedDeckDetails(suitId);
    }

    public string suitId {
        get { return m_suitId; }
        private set { m_suitId = value; }
    }
    public string leaderboardId {
        get { return m_leaderboardId; }
        private set { m_leaderboardId = value; }
    }
    public Action<int> beginGameAction {
        get { return m_beginGameAction; }
        private set { m_beginGameAction = value; }
    }
    public NumberedDeckDetails numberedDeckDetails {
        get { return m_numberedDeckDetails; }
        private set { m_numberedDeckDetails = value; }
    }
}
