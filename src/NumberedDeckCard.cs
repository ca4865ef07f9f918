/*
 * One card in the deck grid, bound to a single deck index of a suit by Initialize. It listens to
 * that deck's NumberedDeckStateInfo, and on each change it toggles configured child objects and
 * recolors configured graphics. It also writes the "Deck #n" label, with a lock glyph when locked,
 * and hides locked cards beyond the row holding the last unlocked deck. Clicks go through Play,
 * which passes only unlocked decks on to the owning DealsView.
 */
using System;
using System.Collections.Generic;
using PridaLia;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NumberedDeckCard : MonoBehaviour
{
    private const int DeckNumberOffset = 10000;

    [SerializeField]
    private TMP_Text m_dealNumberText;

    private TMP_Text dealNumberText
    {
        get { return m_dealNumberText; }
    }

    [SerializeField]
    private StateColor m_cardColor;

    private StateColor cardColor
    {
        get { return m_cardColor; }
    }

    [SerializeField]
    private List<StateColor> m_objectColors;

    private List<StateColor> objectColors
    {
        get { return m_objectColors; }
    }

    private DealsView dealsView { get; set; }

    private int deckNumber { get; set; }

    [SerializeField]
    private List<StateObject> m_stateObjects;

    private List<StateObject> stateObjects
    {
        get { return m_stateObjects; }
    }

    private NumberedDeckStateInfo gameState
    {
        // Valid only after Initialize; it indexes the suit's state array directly, so deckNumber
        // must be below MaxGames.
        get { return dealsView.suitInfo.numberedDeckDetails.gameStates[deckNumber]; }
    }

    private CanvasGroup m_canvasGroup;

    private CanvasGroup canvasGroup
    {
        get { return m_canvasGroup ? m_canvasGroup : m_canvasGroup = GetComponent<CanvasGroup>(); }
    }

    /// <summary>
    /// OnDestroy reads gameState through dealsView and deckNumber only once this has run.
    /// </summary>
    public void Initialize(DealsView dealsView, int deckNumber)
    {
        this.dealsView = dealsView;
        this.deckNumber = deckNumber;
        gameState.stateChanged += UpdateDisplay;
        // Draws the current state at once instead of waiting for a stateChanged event.
        UpdateDisplay(gameState);
    }

    void OnDestroy()
    {
        if (dealsView != null)
            gameState.stateChanged -= UpdateDisplay;
    }

    /// <summary>
    /// Rich-text prefix put before the label of locked decks; the trailing space separates it from
    /// "Deck".
    /// </summary>
    const string lockedCharacter = "<color=#FFC600>\uE000</color> ";

    public void Play()
    {
        // Locked decks ignore clicks; UpdateDisplay also makes hidden locked cards
        // non-interactable.
        if(gameState.locked)
        {
            return;
        }

        dealsView.Play(deckNumber);
    }

    private void UpdateDisplay(NumberedDeckStateInfo state)
    {
        foreach (var stateObject in stateObjects)
        {
            stateObject.UpdateActiveState(state);
        }

        foreach (var stateColor in objectColors)
        {
            stateColor.UpdateActiveState(state);
        }

        // Labels are one-based: deck index 0 shows "Deck\n#1".
        dealNumberText.text = string.Format("{0}Deck\n#{1}", state.locked ? lockedCharacter : string.Empty, deckNumber + 1);

        // Locked cards stay visible up to the end of the five-card row holding the last unlocked
        // deck, and are hidden after it. With 21 unlocked games, ceil(21/5)=5 gives a cutoff of
        // 25, so locked indices 21 to 24 still show and 25 onward are hidden; with 1 unlocked,
        // indices 1 to 4 show.
        if (state.locked &&
            deckNumber >= 5 * Mathf.CeilToInt(NumberedDecksManager.Instance.unlockedGames / 5f))
        {
            canvasGroup.alpha = 0.0f;
            canvasGroup.interactable = false;
        }
        else
        {
            canvasGroup.alpha = 1.0f;
            canvasGroup.interactable = true;
        }
    }

    /// <summary>
    /// Shows a GameObject when any of its set flags matches the deck's state; flags combine with
    /// OR, so an object with no flags set is always hidden.
    /// </summary>
    [Serializable]
    class StateObject
    {
        [SerializeField]
        private GameObject m_gameObject;

        private GameObject gameObject
        {
            get { return m_gameObject; }
        }

        [SerializeField]
        private bool m_visibleWhenLocked;

        public bool visibleWhenLocked
        {
            get { return m_visibleWhenLocked; }
        }

        [SerializeField]
        private bool m_visibleWhenUnlocked;

        public bool visibleWhenUnlocked
        {
            get { return m_visibleWhenUnlocked; }
        }

        [SerializeField]
        private bool m_visibleWhenSolved;

        public bool visibleWhenSolved
        {
            get { return m_visibleWhenSolved; }
        }

        [SerializeField]
        private bool m_visibleWhenMidGame;

        public bool visibleWhenMidGame
        {
            get { return m_visibleWhenMidGame; }
        }

        public void UpdateActiveState(NumberedDeckStateInfo currentState)
        {
            gameObject.SetActive((visibleWhenLocked && currentState.locked) ||
                                 (visibleWhenUnlocked && currentState.unlocked) ||
                                 (visibleWhenMidGame && currentState.midGame) ||
                                 (visibleWhenSolved && currentState.solved));
        }
    }

    /// <summary>
    /// Gives a Graphic one color from the deck state. Locked wins, then solved, then mid-game, and
    /// unlocked is the fallback.
    /// </summary>
    [Serializable]
    class StateColor
    {
        [SerializeField]
        private Graphic m_graphic;

        private Graphic graphic
        {
            get { return m_graphic; }
        }

        [SerializeField]
        private Color m_lockedColor;

        private Color lockedColor
        {
            get { return m_lockedColor; }
        }

        [SerializeField]
        private Color m_unlockedColor;

        private Color unlockedColor
        {
            get { return m_unlockedColor; }
        }

        [SerializeField]
        private Color m_solvedColor;

        private Color solvedColor
        {
            get { return m_solvedColor; }
        }

        [SerializeField]
        private Color m_midGameColor;

        private Color midGameColor
        {
            get { return m_midGameColor; }
        }

        public void UpdateActiveState(NumberedDeckStateInfo currentState)
        {
            // A deck that is both solved and mid-game takes the solved color, since solved is
            // tested first.
            if(currentState.locked)
            {
                graphic.color = lockedColor;
            }
            else if(currentState.solved)
            {
                graphic.color = solvedColor;
            }
            else if(currentState.midGame)
            {
                graphic.color = midGameColor;
            }
            else
            {
                graphic.color = unlockedColor;
            }
        }
    }
}
