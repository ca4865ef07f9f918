/*
 * Holds the unlocked, mid-game and solved flags of one numbered deck. Each setter returns early
 * when the value is unchanged; on a real change it fires the flag's own callback and then
 * stateChanged. The constructor listens on EventPrefs under the deck's seeded save name, and each
 * save under that id reloads midGame, which can fire callbacks. The finalizer removes that
 * listener.
 */
using System;
using UnityEngine.Events;
using Library.Scripts.Utils;

public class NumberedDeckStateInfo {
    private bool m_unlocked;
    private bool m_midGame;
    private bool m_solved;

    public NumberedDeckStateInfo(NumberedDeckDetails deckDetails, int deckNumber, bool unlocked, bool midGame, bool solved) {
        this.deckDetails = deckDetails;
        this.deckNumber = deckNumber;
        this.unlocked = unlocked;
        this.midGame = midGame;
        // The callbacks are still null here, so setting the initial flags fires nothing.
        this.solved = solved;

        EventPrefs.AddListener(GetEventPrefsId(), GameSaved, false);
    }

    public NumberedDeckDetails deckDetails { get; private set; }
    public int deckNumber { get; private set; }
    /// <summary>
    /// An inverse view of unlocked; setting it goes through the unlocked setter, so the same
    /// callbacks fire.
    /// </summary>
    public bool locked {
        get { return !unlocked; }
        set { unlocked = !value; }
    }
    public bool unlocked {
        get { return m_unlocked; }
        set { if (m_unlocked == value) return; m_unlocked = value; if (unlockChanged != null) unlockChanged(this, value); if (stateChanged != null) stateChanged(this); }
    }
    public Action<NumberedDeckStateInfo, bool> unlockChanged { get; set; }
    
    public bool midGame {
        get { return m_midGame; }
        set { if (m_midGame == value) return; m_midGame = value; if (midGameChanged != null) midGameChanged(this, value); if (stateChanged != null) stateChanged(this); }
    }
    public Action<NumberedDeckStateInfo, bool> midGameChanged { get; set; }
    
    public bool solved {
        get { return m_solved; }
        set { if (m_solved == value) return; m_solved = value; if (solveChanged != null) solveChanged(this, value); if (stateChanged != null) stateChanged(this); }
    }
    public Action<NumberedDeckStateInfo, bool> solveChanged { get; set; }
    
    public Action<NumberedDeckStateInfo> stateChanged { get; set; }

    ~NumberedDeckStateInfo() {
        EventPrefs.RemoveListener(GetEventPrefsId(), GameSaved);
    }

    private void GameSaved(string id) {
        // A missing stored value reads as false, clearing midGame.
        midGame = EventPrefs.GetBool(id, false);
    }

    /// <summary>
    /// The id is built from the deck's details and the seed for its number. deckDetails and
    /// deckNumber are set only in the constructor, so the finalizer rebuilds the same id.
    /// </summary>
    private string GetEventPrefsId() {
        return UpDownManager.getEventPrefsSeededSaveName(deckDetails.id, deckDetails.NumberedDeckToSeed(deckNumber));
    }
}
