/*
 * One menu entry per suit mode. On Awake it finds the SuitInfo whose suitId matches the serialized
 * id and hands itself to that suit's NumberedDeckDetails, which loads the state and reports
 * scores. It shows a "solved/unlocked" count that refreshes when the solved count or the unlocked
 * total changes. Card clicks arrive through Play, and a coroutine then hides the parent, pauses,
 * hides the menu and asks the details to start the seeded game. It also opens the suit's
 * leaderboard, authenticating first when needed.
 */
using System.Collections;
using Library.Scripts.UI.DisplayCollection;
using Library.Scripts.UI.DisplayCollection.Tweens;
using SA.Common.Models;
using UnityEngine;
using TMPro;

public class DealsView : TweenDisplayableItem
{
    [SerializeField]
    private string m_titleName;

    [SerializeField]
    private string m_suitId;

    [SerializeField]
    private TMP_Text m_titleText;

    [SerializeField]
    private DisplayableItem m_parentDisplayableItem;

    [SerializeField]
    private TMP_Text m_completeDecksText;

    private string titleName
    {
        get { return m_titleName; }
    }

    public string suitId
    {
        get { return m_suitId; }
    }

    private TMP_Text titleText
    {
        get { return m_titleText; }
    }

    private DisplayableItem parentDisplayableItem
    {
        get { return m_parentDisplayableItem; }
    }

    private TMP_Text completeDecksText
    {
        get { return m_completeDecksText; }
    }

    private SuitInfo m_suitInfo;

    public SuitInfo suitInfo
    {
        get { return m_suitInfo; }
        private set { m_suitInfo = value; }
    }

    private bool startingGame
    {
        get;set;
    }

    protected override void OnValidate()
    {
        // Runs in the editor when serialized values change, so the title label previews the
        // configured name.
        titleText.text = titleName;
        base.OnValidate();
    }

    protected override void Awake()
    {
        base.Awake();
        titleText.text = titleName;
        suitInfo = NumberedDecksManager.suits.Find((suit) => suit.suitId == suitId);
        // Initialize loads the saved states and sets numSolved before the handler below is
        // attached, so the first count is drawn by the explicit call at the end of Awake.
        suitInfo.numberedDeckDetails.Initialize(this);
        suitInfo.numberedDeckDetails.numSolvedChanged += NumSolvedChanged;
        NumberedDecksManager.Instance.unlockedGamesChanged += UnlockedGamesChanged;
        UpdatedCompleteDecksText();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Disabling a GameObject stops its coroutines, so a PlayGameAsync cut short would leave
        // the flag set; clearing it here lets Play work again.
        startingGame = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        suitInfo.numberedDeckDetails.numSolvedChanged -= NumSolvedChanged;

        if (NumberedDecksManager.Instance)
        {
            NumberedDecksManager.Instance.unlockedGamesChanged -= UnlockedGamesChanged;
        }
    }

    public void Play(int deckNumber)
    {
        // Ignores further clicks until the pending start finishes, so one click cannot start two
        // games.
        if (startingGame) return;
        startingGame = true;
        StartCoroutine(PlayGameAsync(deckNumber));
    }

    IEnumerator PlayGameAsync(int deckNumber)
    {
        parentDisplayableItem.visible = false;

        // Allow the user to see feedback of their click.
        yield return new WaitForSeconds(0.5f);

        const float menuSlideDuration = 0.0f;
        MainMenuManager.Instance.hideMenu(menuSlideDuration);
        UpDownManager.Instance.bringInBars();

        suitInfo.numberedDeckDetails.Play(deckNumber);
        startingGame = false;
    }

    private void UnlockedGamesChanged(int arg1, int arg2)
    {
        UpdatedCompleteDecksText();
    }

    private void NumSolvedChanged(int count)
    {
        UpdatedCompleteDecksText();
    }

    void UpdatedCompleteDecksText()
    {
        // The solved count is capped by the unlocked total: with 30 solved and 21 unlocked it
        // shows "21/21".
        completeDecksText.text = string.Format(format: "{0}/{1}",
                arg0: Mathf.Min(suitInfo.numberedDeckDetails.numSolved, NumberedDecksManager.Instance.unlockedGames),
                arg1: NumberedDecksManager.Instance.unlockedGames);
    }

    public void ShowLeaderboard()
    {
        if(GameCenterManager.IsPlayerAuthenticated)
        {
            LoggedInShowLeaderboard();
        }
        else if(!GameCenterManager.IsInitialized)
        {
            // If Game Center is neither authenticated nor initialized, a one-shot auth listener is
            // attached before initializing; if it is initialized but not authenticated, nothing
            // happens.
            GameCenterManager.OnAuthFinished += GameCenterManagerOnOnAuthFinished;
            GamecenterHandler.Instance.initGamecenter();
        }
    }

    private void GameCenterManagerOnOnAuthFinished(Result obj)
    {
        // Unsubscribes first, so the handler runs once per request whether or not authentication
        // succeeded.
        GameCenterManager.OnAuthFinished -= GameCenterManagerOnOnAuthFinished;
        if (obj.IsSucceeded)
        {
            LoggedInShowLeaderboard();
        }
    }

    private void LoggedInShowLeaderboard()
    {
        GameCenterManager.ShowLeaderboard(suitInfo.leaderboardId);
    }
}
