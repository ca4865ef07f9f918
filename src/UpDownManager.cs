/*
 * Runs a solitaire game in Unity: it builds the piles, deals cards, decides what a tap or drag
 * does, checks for a win, and keeps undo history, timer, move count, statistics and saved games. A
 * start method picks a mode, which sets the suit count, the foundation count and a save code. It
 * then either schedules a saved game to be restored or calls dealGame, whose coroutines move cards
 * out of the deal pile one at a time. Player moves are recorded through logMove and reversed by
 * undoMove. Saving writes every card and undo entry as one delimited string, indexed by position
 * in allHands. Most methods share the pause flag, the card list and the mode name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Library.Scripts.Utils;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public class UpDownManager : ElevenEleven.Singleton<UpDownManager>
{
	/// <summary>
	/// When true, pausing, quitting or leaving a game does not call saveGame.
	/// </summary>
	public bool overrideAutoSave = false;

	/// <summary>
	/// Running schedule offset for the deal coroutines; each card is queued at the current value
	/// and the value then grows by a multiple of dealDelayTime.
	/// </summary>
	float dealDelayInternal = 0;

    /// <summary>
    /// Resting local Y of the top and bottom bars, recorded on the first bringInBars; -1 means not
    /// yet recorded.
    /// </summary>
    float topBarInPos;
    float botBarInPos;

    [Header("-------------------------------------------------------------")]
    [Space(4)]
    public float pileSpacing = 1.48f;
    public float foundationVertSpacing = 2.36f;
    public float tableauVertSpacing = -0.11f;
    public float boosterVertPos = 2.36f;
    public float reinforcementVertPos = 2.36f;
    public float dealpileVertPos = 2.36f;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public List<HandManager> tableau;
	public List<HandManager> foundations;
	public List<HandManager> boosters;
    /// <summary>
    /// Player moves in order. undoMove pops from the end, and saveGame and loadGameOnDelay
    /// serialise and restore the list.
    /// </summary>
    public List<Undo> undoHistory;
    public HandManager reinforcements;
    public HandManager dealPile;
    /// <summary>
    /// Every pile in creation order: tableau 0-4, foundations 5-9, boosters 10-11, reinforcements
    /// 12 and deal pile 13. Saved games store these indices, so changing this order breaks existing
    /// saves.
    /// </summary>
    public List<HandManager> allHands;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public CardInfo cardPrefab;
    public HandManager handPrefab;
    public AchievementHandler achievements;
    public GamecenterHandler gamecenter;
    public TweetAScreenshot screenshots;
    public iCloudHandler icloud;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public bool gettingHints;
    public GameObject hintOverlay;
    public tk2dSprite hintOverlaySprite;
	/// <summary>
	/// Index into allCards of the card whose hints are being shown; nextHint moves it forward
	/// through the list.
	/// </summary>
	int hintCardIndex;
    /// <summary>
    /// Next tableau column to test for the current hint card, so each nextHint call resumes where
    /// the last one stopped.
    /// </summary>
    int pileExamineIndex = 0;

    /// <summary>
    /// True once the reinforcement pile has been pulsed as the final hint, or when it was empty as
    /// hints began.
    /// </summary>
    bool pulsedReinforcements;
    bool showedHints;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public bool gameStarted;
    /// <summary>
    /// Set only when the last deal coroutine's delay has passed or a save has been loaded. Hints
    /// and saving are refused until then.
    /// </summary>
    public bool dealCompelte;
	public bool gameComplete;
    public TextMeshPro quitButtonFace;
    public TextMeshPro quitButtonText;
    public GameObject gameCompleteObject;
    public TextMeshPro gameEndFreeplayInfo;
	public TimedTextBoxInfoShower gameCompleteText;
    public TWButton newGame;
    public GameObject shareBestTime;
    public GameObject shareFewestMoves;
    public GameObject shareUndo;
    public GameObject shareScore;
    public GameObject noPlaysRemainObject;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public MainMenuManager mainMenu;
    public OptionsMenuManager optionsMenu;
    public TutorialManager tutorialManager;
    public AchievementsListManager achievementsManager;
    public AdManager adManager;
    public PurchaseManager purchaseManager;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public GameObject topBar;
    public GameObject botBar;
    public Transform botBarUndo;
    public Transform botBarHint;

    public HandManager toHand;
    public CardInfo toHandCard;

    public float newGameWait = 1.0f;
    public float dealDelayTime = 0.1f;

    public int numSuits;
    /// <summary>
    /// Suffix for the per-mode statistics keys such as bestTime_ and totalPlays_, computed by
    /// setSaveCode.
    /// </summary>
    public int saveCode;

    Deck cardDeck;
    /// <summary>
    /// Tableau column that a tap tries first; -1 means none. Taps and drops update it.
    /// </summary>
    int lastTableauMovedTo = -1;

    public GameObject pauseMenu;
    /// <summary>
    /// Stops the timer in Update. resetTable sets it, logMove clears it, so the clock first runs
    /// after the first recorded move.
    /// </summary>
    public ObscuredBool paused;
    public TextMeshPro pauseMenuPlayInfo;
    public TWButton pauseMenuNewGame;
    public TWButton pauseMenuRestartDeal;

    /// <summary>
    /// Counters for the game in progress. A redeal keeps them, and they are saved with the game.
    /// </summary>
    int numMoves = 0;
    float time = 0f;
    int numUndos = 0;

    /// <summary>
    /// Seconds left before the undo button responds again; Update counts it down.
    /// </summary>
    float undoDelay = 0;
    /// <summary>
    /// Mode key such as "1", "1ex", "5" or "4Seeded". It selects the start method, the suit
    /// override, the coin rules and the save key.
    /// </summary>
    public ObscuredString modeName;

    public TextMeshPro tx_time;
    public int clockMode = 1; // 0 = number of moves, 1 = both, 2 = time of day

    public tk2dCameraAnchor bottomAnchor;

    [HideInInspector]
    public List<CardInfo> allCards;
    /// <summary>
    /// Next ID handed to a new card. The ID links saved undo entries back to cards on load.
    /// </summary>
    int cardIDIndex = 0;

	public ColorPalette palettes;
    [HideInInspector]
    public bool bigNumbers = false;
    [HideInInspector]
    public bool conserveBattery = false;
	[HideInInspector]
	public int singleSuitSuit = 0;

    public TWButton menuButton;

    bool doneTut_Main;
    bool doneTut_20;
    bool doneTut_Empty;
    bool doneTut_Multi;
    bool doneTut_Quit;
    bool doneTut_OneSuit;
    public bool doneTut_Column;
    /// <summary>
    /// Unlike the other tutorial flags, this count is not read from prefs and Start resets it to
    /// zero.
    /// </summary>
    public int doneTut_ColumnCount;
    bool doneTut_TapOrDrag;

    public bool lastMoveReinforce;
    bool playingTutorial;
    /// <summary>
    /// True for numbered-deal modes. It sends saves to a file, keeps the seed across resets and
    /// skips achievements and leaderboard reports.
    /// </summary>
    ObscuredBool seededMode;

    /// <summary>
    /// Seed passed to UnityEngine.Random before each deal. It is saved with the game and shown in
    /// seeded share messages.
    /// </summary>
    private ObscuredInt gameSeed
    {
        get;
        set;
    }

    /// <summary>
    /// Sets the ObscuredPrefs crypto key in Awake, which Unity runs before Start, so every later
    /// prefs read and write uses the same key. The bar positions are set to -1 so bringInBars
    /// records them on first use.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        ObscuredPrefs.CryptoKey = "YOUR_CRYPTO_KEY";

        topBarInPos = -1;
        botBarInPos = -1;
        overrideAutoSave = false;
    }

    // Use this for initialization
    void Start ()
    {
        // The deck and the piles must exist before anything can deal, and allCards must exist
        // before resetTable iterates it.
        cardDeck = new Deck();
        setupTable ();
		allCards = new List<CardInfo>();
        undoDelay = 0;

        doneTut_Main = ObscuredPrefs.GetBool("doneTut_Main", false);
        doneTut_20 = ObscuredPrefs.GetBool("doneTut_20", false);
        doneTut_Empty = ObscuredPrefs.GetBool("doneTut_Empty", false);
        doneTut_Multi = ObscuredPrefs.GetBool("doneTut_Multi", false);
        doneTut_Quit = ObscuredPrefs.GetBool("doneTut_Quit", false);
        doneTut_OneSuit = ObscuredPrefs.GetBool("doneTut_OneSuit", false);
        doneTut_Column = ObscuredPrefs.GetBool("doneTut_Column", false);
        doneTut_TapOrDrag = ObscuredPrefs.GetBool("doneTut_TapOrDrag", false);

        // The big-numbers default depends on the dynamic font size; a value the player has saved
        // takes precedence.
        bigNumbers = ObscuredPrefs.GetBool("bigNumbers", DynamicText.getDynamicFontSize() > 4);
        conserveBattery = ObscuredPrefs.GetBool("conserveBattery", false);

		singleSuitSuit = ObscuredPrefs.GetInt("singleSuitSuit", 0);

        clockMode = ObscuredPrefs.GetInt("clockMode", 1);

        doneTut_ColumnCount = 0;

        // Battery saving halves the target frame rate from 60 to 30.
        if (conserveBattery)
            Application.targetFrameRate = 30;
        else
            Application.targetFrameRate = 60;

        // Returning players go to the menu. On the first launch the tutorial starts instead and
        // update_latest is stored.
        if (doneTut_Main)
        {
            mainMenu.showMenuChoice(0);
        }
        else
        {
            startTutorial(1.0f);
            ObscuredPrefs.SetInt("update_latest", 6);
            ObscuredPrefs.Save();
        }

        // Only device models containing "iPad" may autorotate to landscape; all others have
        // landscape rotation turned off.
        if(SystemInfo.deviceModel.Contains("iPad"))
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
        }
        else
        {
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
        }
    }

    /// <summary>
    /// Resets the tutorial flags in memory and clears the save for each non-seeded mode by setting
    /// modeName before each clearGame call. It leaves modeName set to "5".
    /// </summary>
    void setAlwaysTutorialTest()
    {
        doneTut_Main = false;
        doneTut_20 = false;
        doneTut_Empty = false;
        doneTut_Multi = false;
        doneTut_Quit = false;
        doneTut_OneSuit = false;
        doneTut_Column = false;
        doneTut_TapOrDrag = false;

        modeName = "1";
        clearGame();
        modeName = "1ex";
        clearGame();
        modeName = "2";
        clearGame();
        modeName = "3";
        clearGame();
        modeName = "4";
        clearGame();
        modeName = "5";
        clearGame();
    }
    
	// Update is called once per frame
	void Update ()
    {
        // The clock runs only while a game is in progress, not yet won and not paused.
        if (gameStarted && !gameComplete && !paused)
        {
            time += Time.deltaTime;
        }

        // clockMode 1 example: time 125.4 with 3 moves shows "02:05" above "3 moves"; exactly one
        // move uses the singular word.
        if(clockMode == 0)
            tx_time.text = numMoves + (numMoves == 1 ? " move" : " moves");
        else if(clockMode == 1)
            tx_time.text = timeToString(time) + "\n" + numMoves + (numMoves == 1 ? " move" : " moves");
        else if (clockMode == 2)
            tx_time.text = System.DateTime.Now.ToString("h:mm tt") + "\n" + numMoves + (numMoves == 1 ? " move" : " moves");

        // Counts down the throttle that undoMove sets.
        if (undoDelay > 0)
        undoDelay -= Time.deltaTime;
    }

    /// <summary>
    /// Saves when the app is paused, then shows the pause menu only if no menu, ad, sign-in,
    /// consent screen, tutorial step, store, achievement list, options or deck view is on screen
    /// and the game is not won.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause && !overrideAutoSave)
        {
            saveGame();
        }

        bool tutIsPlaying = false;
        // A tutorial counts as playing if any of its steps is active in the hierarchy.
        foreach (TutorialStep step in tutorialManager.tutorials)
        {
            if (step.gameObject.activeInHierarchy)
            {
                tutIsPlaying = true;
            }
        }
        
        if (pause && !mainMenu.visible && !mainMenu.mainMenuContent.activeInHierarchy && 
            !adManager.showingAd && !NoodleGPGSHandler.instance.isSigningIn && !gameComplete && !NoodleNewsHandler.showingGDPR &&
            !tutIsPlaying && !StoreKitManager.showingMenu && !achievementsManager.content.activeInHierarchy && !optionsMenu.visible &&
            !mainMenu.numberedDeckView.visible)
            showPauseMenu();
    }

    /// <summary>
    /// saveGame checks for itself whether a game can be saved, so calling it here on every quit is
    /// enough.
    /// </summary>
    void OnApplicationQuit()
    {
        if (!overrideAutoSave)
        {
            saveGame();
        }
    }

    /// <summary>
    /// Formats seconds as MM:SS. 100000000 is the "no best time yet" value and returns "N/A".
    /// Example: 125.4 gives 2 minutes and 5 seconds, so "02:05". Minutes are not capped, so 3725
    /// gives "62:05".
    /// </summary>
    public string timeToString(float t)
    {
        if (t == 100000000f)
            return "N/A";

        string s;

        int minutes = Mathf.FloorToInt(t / 60);
        int seconds = Mathf.FloorToInt(t - minutes * 60);

        if (minutes < 10)
        {
            s = "0";
        }
        else
        {
            s = string.Empty;
        }

        s += minutes + ":";

        if (seconds < 10)
        {
            s += "0";
        }
        else
        {
            s += string.Empty;
        }

        s += seconds;

        return s;
    }

    /// <summary>
    /// Leaves a game and returns to the menu. The menu delay matches how long the closing overlay
    /// takes: 0.2 s for the pause menu, 0.6 s for the win screen.
    /// </summary>
    void quit()
    {
        adManager.hideAdRequestor();

        NoodleBackHandler.instance.backEnabled = false;
        noPlaysRemainObject.SetActive(false);

        float delay = 0;

        if (paused)
        {
            hidePauseMenu();
            NoodleBackHandler.instance.backEnabled = false;
            delay = 0.2f;
        }
        else if (gameComplete)
        {
            hideGameCompleteScreen();
            delay = 0.6f;
        }

        // Saving must come before resetTable, because resetTable empties allCards and saveGame
        // skips an empty table.
        if (!overrideAutoSave)
        {
            saveGame();
        }

        resetTable();
        bringOutBars();

        foreach (HandManager pile in foundations)
        {
            pile.hideBase(0);
        }

        foreach (HandManager pile in tableau)
        {
            pile.hideBase(0);
        }

        // Seeded games return to the seeded deal menu, and all other games return to the main
        // menu.
        if(seededMode)
            mainMenu.showSeededMenu(delay);
        else
            mainMenu.showMenu(delay, false);

        // Leaving a game at least once is recorded, which also suppresses the quit tip that
        // cancelHints can show.
        if (!doneTut_Quit)
        {
			ObscuredPrefs.SetBool ("doneTut_Quit", true);
            ObscuredPrefs.Save();
        }
    }

    /// <summary>
    /// Opens the pause menu and swaps its back-button entry for hidePauseMenu. The back button
    /// stays off until the slide-in tween finishes, so it cannot fire halfway through the
    /// animation.
    /// </summary>
    void showPauseMenu()
    {
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.PushToBackStack(hidePauseMenu);
        NoodleBackHandler.instance.backEnabled = false;

        pauseMenuNewGame.enable();
        pauseMenuRestartDeal.enable();

        // In the coin modes "5" and "1ex", the remaining play count is shown and New Game is
        // disabled at zero. Restart Deal is also disabled when no cards are on the table, because
        // there is nothing to redeal.
        if (purchaseManager.isPurchased())
        {
            pauseMenuPlayInfo.text = string.Empty;
        }
        else if (modeName == "5")
        {
            int five = ObscuredPrefs.GetInt("fiveSuitCoins", 0);

            if (five == 0)
                pauseMenuPlayInfo.text = "no plays remaining";
            else if (five == 1)
                pauseMenuPlayInfo.text = five + " play remaining";
            else
                pauseMenuPlayInfo.text = five + " plays remaining";

            if (five <= 0)
            {
                pauseMenuNewGame.disable();

                if(allCards.Count == 0)
                    pauseMenuRestartDeal.disable();
            }
        }
        else if (modeName == "1ex")
        {
            int single = ObscuredPrefs.GetInt("exSingleSuitCoins", 0);

            if (single == 0)
                pauseMenuPlayInfo.text = "no plays remaining";
            else if (single == 1)
                pauseMenuPlayInfo.text = single + " play remaining";
            else
                pauseMenuPlayInfo.text = single + " plays remaining";

            if (single <= 0)
            {
                pauseMenuNewGame.disable();

                if (allCards.Count == 0)
                    pauseMenuRestartDeal.disable();
            }
        }
        else
        {
            pauseMenuPlayInfo.text = string.Empty;
        }

        pauseMenu.SetActive(true);
        // The menu starts below the screen at -10.25 and slides up to 0.87 plus the
        // device-specific offset.
        pauseMenu.transform.position = pauseMenu.transform.position.MoveYTo(-10.25f);

        LeanTween.cancel(pauseMenu);
        LeanTween.moveY(pauseMenu, 0.87f + iPhoneXAdjust.pauseMenuOverlay, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(
            delegate() 
            {
                NoodleBackHandler.instance.backEnabled = true;
            });

        paused = true;
        menuButton.disable();
    }

    /// <summary>
    /// Mirror of showPauseMenu. The game is unpaused only if a move has been made, so closing the
    /// menu before the first move does not start the clock.
    /// </summary>
    void hidePauseMenu()
    {
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.PushToBackStack(showPauseMenu);
        NoodleBackHandler.instance.backEnabled = false;

        LeanTween.cancel(pauseMenu);
        LeanTween.moveY(pauseMenu, -10.25f, 0.2f).setEase(LeanTweenType.easeInCubic).
            setOnComplete(
            delegate() 
            {
                pauseMenu.SetActive(false);

                if (numMoves > 0)
                {
                    paused = false;
                }

                menuButton.enable();
                NoodleBackHandler.instance.backEnabled = true;
            });
    }

    /// <summary>
    /// Slides the win overlay off screen and deactivates it once it has left. The back button is
    /// not re-enabled here.
    /// </summary>
    void hideGameCompleteScreen()
    {
        NoodleBackHandler.instance.backEnabled = false;

        LeanTween.cancel(gameCompleteObject);
        LeanTween.moveY(gameCompleteObject, -10.25f, 0.6f).setEase(LeanTweenType.easeOutCubic).
            setOnComplete(
            delegate() { gameCompleteObject.SetActive(false); });
    }

    void restartModeButton()
    {
        restartMode();
    }

    /// <summary>
    /// Hides any open overlay, clears the mode's save, resets the table and calls the start method
    /// for modeName. With redeal true, the current seed and counters survive, so the same deal is
    /// played again.
    /// </summary>
    void restartMode(bool redeal = false)
    {
        float delay = 0;

        if (paused)
        {
            hidePauseMenu();
            NoodleBackHandler.instance.backEnabled = false;
            delay = 0.2f;
        }
        else if (gameComplete)
        {
            hideGameCompleteScreen();
            delay = 0.6f;
        }

        clearGame();
        resetTable(redeal);

        if (modeName == "1")
            start1Suit(delay, redeal);
        else if (modeName == "1ex")
            start1SuitExtended(delay, redeal);
        else if (modeName == "2")
            start2Suit(delay, redeal);
        else if (modeName == "3")
            start3Suit(delay, redeal);
        else if (modeName == "4")
            start4Suit(delay, redeal);
        else if (modeName == "5")
            start5Suit(delay, redeal);
        else if (modeName == "1Seeded")
            start1SuitSeeded(gameSeed, delay, redeal);
        else if (modeName == "1exSeeded")
            start1SuitExtendedSeeded(gameSeed, delay, redeal);
        else if (modeName == "2Seeded")
            start2SuitSeeded(gameSeed, delay, redeal);
        else if (modeName == "3Seeded")
            start3SuitSeeded(gameSeed, delay, redeal);
        else if (modeName == "4Seeded")
            start4SuitSeeded(gameSeed, delay, redeal);
        else if (modeName == "5Seeded")
            start5SuitSeeded(gameSeed, delay, redeal);
    }

    void restartDeal()
    {
        restartMode(true);
    }

    /// <summary>
    /// Returns all cards to the pool and clears undo history. Without redeal it also zeroes the
    /// counters and, outside seeded mode, picks a new seed. The table stays paused until the first
    /// move.
    /// </summary>
    void resetTable(bool redeal = false)
    {
        playingTutorial = false;
        lastMoveReinforce = false;

        menuButton.enable();

        // Each card is removed from its pile before being recycled, so no pile keeps a reference
        // to a pooled card.
        foreach (CardInfo card in allCards)
        {
            card.parentHand.removeCard(card);
            card.Recycle();
        }

        allCards.Clear();
        undoHistory.Clear();
        paused = true;
        
        cardIDIndex = 0;

        if (!redeal)
        {
            if(!seededMode)
                gameSeed = MileraExtensions.getRandomSeed();

            time = 0f;
            numMoves = 0;
            numUndos = 0;
        }

        lastTableauMovedTo = -1;

        gameStarted = true;
		gameComplete = false;
        gettingHints = false;
    }

    /// <summary>
    /// Prepares the tutorial as a one-suit, four-set game with its own random seed. The deal itself
    /// happens later, in dealTutorial.
    /// </summary>
    public void startTutorial(float delay = 0)
    {
        numSuits = 1;
        foundations[4].gameObject.SetActive(false);

        gameSeed = MileraExtensions.getRandomSeed();
        reinforcements.cardSpacing = -0.87f;

        modeName = "1";
        setSaveCode(4);
        tutorialManager.showTutorial(9, string.Empty);
    }

    /// <summary>
    /// Deals with both the tutorial and redeal flags. Because the redeal flag skips the ad and the
    /// play count in dealGameIn, the play is counted here instead.
    /// </summary>
    public void dealTutorial()
    {
        bringInBars();
        resetTable();

        playingTutorial = true;

        dealGame(4, 0, true, true);
        showBases(4);

        int nPlays = ObscuredPrefs.GetInt("totalPlays_" + saveCode, 0);
        nPlays++;
        ObscuredPrefs.SetInt("totalPlays_" + saveCode, nPlays);
        ObscuredPrefs.Save();
    }

    void button1Suit()
    {
        start1Suit(0);
    }

    /// <summary>
    /// Every start method follows the same order: mode flags, then the foundation count, then a
    /// reset, then setSaveCode, then either loading a save or dealing. seededMode and numSuits must
    /// be set before setSaveCode and loadGame, because both read them.
    /// </summary>
    public void start1Suit(float delay = 0, bool redeal = false)
    {
        seededMode = false;
        numSuits = 1;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        // Four sets put 25 cards in the reinforcement pile. Five-set modes hold 35 and use the
        // tighter -0.91 spacing.
        reinforcements.cardSpacing = -0.87f;
        modeName = "1";

        setSaveCode(4);

        // loadGame returns true when a save exists and its restore has been scheduled; only
        // otherwise is a fresh game dealt.
        if (!loadGame(delay))
            dealGame(4, delay, false, redeal);

        showBases(4);
    }

    void button2Suit()
    {
        start2Suit(0);
    }

    public void start2Suit(float delay = 0, bool redeal = false)
    {
        seededMode = false;
        numSuits = 2;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;
        modeName = "2";

        setSaveCode(4);

        if (!loadGame(delay))
            dealGame(4, delay, false, redeal);

        showBases(4);
    }

    void button3Suit()
    {
        start3Suit(0);
    }

    public void start3Suit(float delay = 0, bool redeal = false)
    {
        seededMode = false;
        numSuits = 3;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;
        modeName = "3";

        setSaveCode(4);

        if (!loadGame(delay))
            dealGame(4, delay, false, redeal);

        showBases(4);
    }

    void button4Suit()
    {
        start4Suit(0);
    }

    public void start4Suit(float delay = 0, bool redeal = false)
    {
        seededMode = false;
        numSuits = 4;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;
        modeName = "4";

        setSaveCode(4);

        if (!loadGame(delay))
            dealGame(4, delay, false, redeal);

        showBases(4);
    }

    void button5Suit()
    {
        start5Suit(0);
    }

    /// <summary>
    /// Five suits use all five foundations and five sets of 13 cards, so the save code is 5.
    /// </summary>
    public void start5Suit(float delay = 0, bool redeal = false)
    {
        seededMode = false;
        numSuits = 5;
        foundations[4].gameObject.SetActive(true);

        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.91f;
        modeName = "5";

        setSaveCode(5);

		// Without a save, a non-purchased fresh start costs one coin. With zero coins nothing is
		// dealt and the no-plays notice appears. Example: 1 coin deals and stores 0; the next try
		// finds 0, stays at 0 and deals nothing.
		if (!loadGame (delay)) 
		{
			ObscuredBool tradePass = true;

			if (!redeal && !purchaseManager.isPurchased())
			{
				int coins = ObscuredPrefs.GetInt ("fiveSuitCoins", 0);

				if (coins <= 0)
				{
					tradePass = false;
				}

				// The stored count is clamped so that it never drops below zero.
				coins -= 1;

				if (coins < 0)
					coins = 0;

				ObscuredPrefs.SetInt ("fiveSuitCoins", coins);
				ObscuredPrefs.Save ();
			}

			if (tradePass) 
			{
				dealGame (5, delay, false, redeal);
			} 
			else
			{
				noPlaysRemainObject.SetActive(true);
			}
		}
        showBases(5);
    }

    void button1SuitExtended()
    {
        start1SuitExtended(0);
    }

    /// <summary>
    /// One suit dealt as five sets uses the fifth foundation and its own coin key. Its save code is
    /// -1, set by setSaveCode.
    /// </summary>
    public void start1SuitExtended(float delay = 0, bool redeal = false)
    {
        seededMode = false;
        numSuits = 1;
        foundations[4].gameObject.SetActive(true);

        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.91f;
        modeName = "1ex";

        setSaveCode(5);

        if (!loadGame(delay))
        {
            ObscuredBool tradePass = true;

            if (!redeal && !purchaseManager.isPurchased())
            {
                Debug.Log("reduce!");

                int coins = ObscuredPrefs.GetInt("exSingleSuitCoins", 0);

				if (coins <= 0)
				{
					tradePass = false;
				}

                coins -= 1;

                if (coins < 0)
                    coins = 0;

                ObscuredPrefs.SetInt("exSingleSuitCoins", coins);
                ObscuredPrefs.Save();
            }

            if (tradePass == true)
            {
                dealGame(5, delay, false, redeal);
            }
            else
            {
                noPlaysRemainObject.SetActive(true);
            }
        }

        showBases(5);
    }

    /// <summary>
    /// Seeded starts store the given seed first. Because resetTable keeps the seed in seeded mode,
    /// the deal can be reproduced. No coins are charged in any seeded mode.
    /// </summary>
    public void start1SuitSeeded(int seed, float delay = 0, bool redeal = false)
    {
        gameSeed = seed;
        seededMode = true;

        numSuits = 1;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;

        modeName = "1Seeded";

        setSaveCode(4);

        if (!loadGame(delay))
            dealGame(4, delay, false, redeal);

        showBases(4);
    }

    public void start2SuitSeeded(int seed, float delay = 0, bool redeal = false)
    {
        gameSeed = seed;
        seededMode = true;
        numSuits = 2;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;

        modeName = "2Seeded";

        setSaveCode(4);

        if (!loadGame(delay))
            dealGame(4, delay, false, redeal);

        showBases(4);
    }

    public void start3SuitSeeded(int seed, float delay = 0, bool redeal = false)
    {
        gameSeed = seed;
        seededMode = true;
        numSuits = 3;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;

        modeName = "3Seeded";

        setSaveCode(4);

        if (!loadGame(delay))
            dealGame(4, delay, false, redeal);

        showBases(4);
    }

    public void start4SuitSeeded(int seed, float delay = 0, bool redeal = false)
    {
        gameSeed = seed;
        seededMode = true;
        numSuits = 4;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;

        modeName = "4Seeded";

        setSaveCode(4);

        if (!loadGame(delay))
            dealGame(4, delay, false, redeal);

        showBases(4);
    }

    public void start5SuitSeeded(int seed, float delay = 0, bool redeal = false)
    {
        gameSeed = seed;
        seededMode = true;
        numSuits = 5;
        foundations[4].gameObject.SetActive(true);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.91f;

        modeName = "5Seeded";

        setSaveCode(5);

        if (!loadGame(delay))
            dealGame(5, delay, false, redeal);

        showBases(5);
    }

    public void start1SuitExtendedSeeded(int seed, float delay = 0, bool redeal = false)
    {
        gameSeed = seed;
        seededMode = true;
        numSuits = 1;
        foundations[4].gameObject.SetActive(true);
        noPlaysRemainObject.SetActive(false);

        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.91f;

        modeName = "1exSeeded";

        setSaveCode(5);

        if (!loadGame(delay))
            dealGame(5, delay, false, redeal);

        showBases(5);
    }

    /// <summary>
    /// Creates the piles once, adding each to allHands in the order the save format depends on. On
    /// rounded-corner screens, the tableau and foundation rows are placed relative to the top bar
    /// rather than at fixed heights.
    /// </summary>
    void setupTable()
    {
        undoHistory = new List<Undo>();

        for (int i = 0; i < 5; i++)
        {
			HandManager hand;

			if (!NoodleRoundedCorners.instance.isRounded ()) {
				hand = handPrefab.Spawn (transform, new Vector3 (i * pileSpacing, tableauVertSpacing + iPhoneXAdjust.tableauSpacing, 0));
			} else {
				hand = handPrefab.Spawn (transform, new Vector3 (i * pileSpacing, topBar.transform.position.y - 7.3f + tableauVertSpacing, 0));
			}

            hand.name = "tableau " + (i + 1);
            hand.gameManager = this;

			BoxCollider coll = hand.GetComponent<BoxCollider> ();
			// Each tableau collider is 28 units tall, so the whole column length can be hit.
			coll.size = coll.size.MoveYTo (28f).MoveZTo (0.1f);

            tableau.Add(hand);
			allHands.Add (hand);
			hand.hideBase (0);
        }

        for (int i = 0; i < 5; i++)
        {
			HandManager hand;

			if (!NoodleRoundedCorners.instance.isRounded ()) {
				hand = handPrefab.Spawn (transform, new Vector3 (i * pileSpacing, foundationVertSpacing + iPhoneXAdjust.foundationSpacing, 0));
			} else {
				hand = handPrefab.Spawn (transform, new Vector3 (i * pileSpacing, topBar.transform.position.y - 7.3f + foundationVertSpacing, 0));
			}

            hand.name = "foundation " + (i + 1);
            // A spacing close to -1 draws foundation cards almost on top of each other.
            hand.cardSpacing = -0.992f;
            hand.gameManager = this;

            foundations.Add (hand);
			allHands.Add (hand);
			hand.hideBase (0);
        }

        for (int i = 0; i < 2; i++)
        {
			HandManager hand = handPrefab.Spawn (transform, new Vector3 (i * pileSpacing, boosterVertPos + iPhoneXAdjust.boosterSpacing, 0));
            hand.name = "booster " + (i + 1);
            hand.cardSpacing = -1.00f;
			hand.hideBase (0);
            hand.gameManager = this;

			boosters.Add(hand);
			allHands.Add (hand);
        }

        // Reinforcements sit to the right of the fourth column. They are laid out unstacked, with
        // a gap every five cards, matching the five-card batches dealt and played from them.
        reinforcements = handPrefab.Spawn(transform, new Vector3(3 * pileSpacing + .98f, reinforcementVertPos + iPhoneXAdjust.reinforcementSpacing, 0));
        reinforcements.cardSpacing = -0.87f;
        reinforcements.stack = false;
        reinforcements.spaceEveryXCards = 5;
        reinforcements.cardZOffset = -.27f;
        reinforcements.name = "reinforcements";
        reinforcements.hideBase(0);
        reinforcements.maxCards = 100;
        reinforcements.GetComponent<HandManager>().gameManager = this;
        allHands.Add(reinforcements);

        dealPile = handPrefab.Spawn(transform, new Vector3(2 * pileSpacing + .04f, dealpileVertPos + iPhoneXAdjust.dealPileSpacing, 0));
        dealPile.cardSpacing = -0.99f;
        dealPile.cardSpacingHidden = -0.99f;
        dealPile.name = "deal pile";
        dealPile.maxCards = 100;
        dealPile.hideBase(0);
        dealPile.GetComponent<HandManager>().gameManager = this;
        allHands.Add(dealPile);
    }

    /// <summary>
    /// Example: two suits give 2, and seeded two suits give 20. One suit with five sets gives -1,
    /// or -10 when seeded. These values keep the statistics of each variant apart.
    /// </summary>
    void setSaveCode(int nSetsInDeck)
    {
        saveCode = numSuits;

        if (numSuits == 1 && nSetsInDeck == 5)
        {
            saveCode = -1;
        }

        if (seededMode)
        {
            saveCode *= 10;
        }
    }

    /// <summary>
    /// Pushes showPauseMenu onto the back stack. The bars animate only when they are hidden: the
    /// first time, their resting Y is recorded, then they are placed one unit outside it and
    /// tweened back in with the device offset.
    /// </summary>
    public void bringInBars()
    {
        NoodleBackHandler.instance.PushToBackStack(showPauseMenu);
        NoodleBackHandler.instance.backEnabled = false;

        if (!topBar.activeSelf)
        {
            // The int cast compares the stored value with the -1 that Awake uses to mean "not yet
            // recorded".
            if ((int)topBarInPos == -1)
                topBarInPos = topBar.transform.localPosition.y;

            if ((int)botBarInPos == -1)
                botBarInPos = botBar.transform.localPosition.y;

            topBar.SetActive(true);
            botBar.SetActive(true);

            topBar.transform.localPosition = topBar.transform.localPosition.MoveYTo(topBarInPos + 1);
            botBar.transform.localPosition = botBar.transform.localPosition.MoveYTo(botBarInPos - 1);

            botBarUndo.localPosition = botBarUndo.localPosition.MoveYTo(iPhoneXAdjust.botBarButtons);
            botBarHint.localPosition = botBarHint.localPosition.MoveYTo(iPhoneXAdjust.botBarButtons);

            LeanTween.moveLocalY(topBar, topBarInPos + iPhoneXAdjust.topBarY, 0.4f).setEase(LeanTweenType.easeOutExpo);
            LeanTween.moveLocalY(botBar, botBarInPos + iPhoneXAdjust.botBarY, 0.4f).setEase(LeanTweenType.easeOutExpo);
        }
    }

    /// <summary>
    /// Tweens the bars one unit past their resting position and deactivates them when each tween
    /// ends.
    /// </summary>
    void bringOutBars()
    {
        LeanTween.moveLocalY(topBar, topBarInPos + 1f, 0.4f).setEase(LeanTweenType.easeOutExpo).setOnComplete(
            delegate() { topBar.SetActive(false); });
        LeanTween.moveLocalY(botBar, botBarInPos - 1f, 0.4f).setEase(LeanTweenType.easeOutExpo).setOnComplete(
            delegate() { botBar.SetActive(false); });
    }

    /// <summary>
    /// Shows the first nSetsInDeck foundation bases and all five tableau bases.
    /// </summary>
    void showBases(int nSetsInDeck)
    {
        for(int i = 0; i < nSetsInDeck; i++)
        {
            foundations[i].showBase(0);
        }

        for (int i = 0; i < 5; i++)
        {
            tableau[i].showBase(0);
        }
    }

    /// <summary>
    /// Clears any pending tap target and shows the multi-suit tip the first time. A fresh deal
    /// shows an interstitial, and then all earlier coroutines are stopped so that an unfinished
    /// deal or load cannot run alongside the new one.
    /// </summary>
    void dealGame(int nSetsInDeck = 4, float delay = 0, bool tutorial = false, bool redeal = false)
    {
        toHand = null;
        toHandCard = null;

        if (numSuits > 1 && !doneTut_Multi)
        {
            doneTut_Multi = true;
            tutorialManager.showTutorial(8, "doneTut_Multi");
        }

        dealCompelte = false;

        if (!redeal)
        {
            adManager.ShowVideoInterstitial();
        }

        StopAllCoroutines();
        StartCoroutine(dealGameIn(nSetsInDeck, delay, tutorial, redeal));
        Prime31.FlurryAnalytics.logEvent("New Game", new Dictionary<string, string> { { "mode", modeName } });
    }

    /// <summary>
    /// Waits for any ad to close and for the start delay. It then fills the deal pile and schedules
    /// timed coroutines that move cards from it, in the order tableau, boosters, reinforcements.
    /// </summary>
    IEnumerator dealGameIn(int nSetsInDeck = 4, float delay = 0, bool tutorial = false, bool redeal = false)
    {
        while (adManager.showingAd)
            yield return null;

        yield return new WaitForSeconds(delay);

        if (!tutorial)
            NoodleBackHandler.instance.backEnabled = true;

        // The deal pile starts below the screen at -11.7 and is tweened up to -8.54 after 0.2 s.
        dealPile.transform.localPosition = dealPile.transform.localPosition.MoveYTo(-11.7f);

        if (!redeal)
        {
            int nPlays = ObscuredPrefs.GetInt("totalPlays_" + saveCode, 0);
            nPlays++;
            ObscuredPrefs.SetInt("totalPlays_" + saveCode, nPlays);
            ObscuredPrefs.Save();
        }

        // Seeding Unity's global generator right before the deck is built makes any use of it in
        // setupNewDeck repeat for the same seed, which is how a redeal or a numbered deal gets the
        // same layout.
        UnityEngine.Random.InitState(gameSeed);
        cardDeck.setupNewDeck(numSuits, nSetsInDeck, tutorial);

        // The whole deck goes into the deal pile face down: 52 cards for four sets, 65 for five.
        for (int i = 0; i < nSetsInDeck * 13; i++)
        {
            dealNewCardToPile(dealPile, false, false);
        }

        dealDelayInternal = newGameWait;

        LeanTween.moveLocalY(dealPile.gameObject, -8.54f + iPhoneXAdjust.dealPileSpacing, 0.6f).setEase(LeanTweenType.easeOutQuart).setDelay(0.2f);

        // Five rows across five columns, with only the last row face up. With five sets, columns
        // 0-2 get a sixth, face-up card after their fifth, face-down one. That gives 25 tableau
        // cards with four sets and 28 with five.
        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < 5; i++)
            {
                StartCoroutine(dealCardToPile(dealDelayInternal, tableau[i], nSetsInDeck != 5 && j == 4 || nSetsInDeck == 5 && j == 4 && i > 2, true));
                dealDelayInternal += dealDelayTime;

                if (nSetsInDeck == 5 && i < 3 && j == 4)
                {
                    StartCoroutine(dealCardToPile(dealDelayInternal, tableau[i], true, true));
                    dealDelayInternal += dealDelayTime;
                }
            }
        }

        // Pause before the boosters, which each receive one face-up card.
        dealDelayInternal += dealDelayTime * 5;

        for (int i = 0; i < 2; i++)
        {
            StartCoroutine(dealCardToPile(dealDelayInternal, boosters[i], true, false));
            dealDelayInternal += dealDelayTime * 2;
        }

        dealDelayInternal += dealDelayTime * 3;

		// Reinforcements get five batches of five cards, plus two more batches with five sets.
		// Total 25+2+25=52 with four sets, and 28+2+35=65 with five, which empties the deal pile.
		for (int i = 0; i < 5; i++)
        {
			StartCoroutine(dealCardToPile(dealDelayInternal, reinforcements, false, false, 5));
			dealDelayInternal += dealDelayTime * 3;
        }

        if(nSetsInDeck == 5)
        {
            for (int i = 0; i < 2; i++)
            {
                StartCoroutine(dealCardToPile(dealDelayInternal, reinforcements, false, false, 5));
                dealDelayInternal += dealDelayTime * 3;
            }
        }

        dealDelayInternal += dealDelayTime;

        // The deal counts as complete only after the last scheduled card move, which gates hints
        // and saving.
        StartCoroutine(setDealCompleteIn(dealDelayInternal));
    }

    IEnumerator setDealCompleteIn(float delay)
    {
        yield return new WaitForSeconds(delay);
        dealCompelte = true;
    }

    /// <summary>
    /// Pops the next card from the deck and creates it on the given pile.
    /// </summary>
    void dealNewCardToPile(HandManager pile, bool faceUp = false, bool enableDropShadow = true, int cardID = -1)
    {
        CardValues c = cardDeck.pop();
        dealNewCardToPile(c, pile, faceUp, enableDropShadow, cardID);
    }

    /// <summary>
    /// Spawns a card from the pool and gives it the next sequential ID, or the given ID when
    /// restoring a save. cardIDIndex advances in both cases.
    /// </summary>
    void dealNewCardToPile(CardValues c, HandManager pile, bool faceUp = false, bool enableDropShadow = true, int cardID = -1)
    {
        CardInfo infoObject = cardPrefab.Spawn(transform);

        // Single-suit modes replace the suit with the chosen one, whatever the deck produced.
        if (modeName == "1" || modeName == "1ex" || modeName == "1Seeded" || modeName == "1exSeeded")
        {
            c.suit = singleSuitSuit;
        }

        infoObject.init(c, faceUp, this);
        infoObject.AddToHand(pile);

        infoObject.transform.localPosition = Vector3.zero;

        if (cardID == -1)
            infoObject.cardID = cardIDIndex;
        else
            infoObject.cardID = cardID;

        allCards.Add(infoObject);
        cardIDIndex++;

        // Cards in boosters, reinforcements or the deal pile are moved to the UI layer.
        infoObject.moveToUI(pile.name.Contains("booster") || pile.name.Contains("reinforcements") || pile.name.Contains("deal"));
    }

    /// <summary>
    /// After its delay, moves numberToMove cards from the front of the deal pile to the target,
    /// turning each face up if asked.
    /// </summary>
    IEnumerator dealCardToPile(float delay, HandManager pile, bool faceUp = false, bool enableDropShadow = true, int numberToMove = 1)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < numberToMove; i++)
        {
            CardInfo card = dealPile.cards[0];

            card.moveToPile(pile, false, false);

            if (faceUp)
            {
                card.reveal(dealDelayTime, false);
            }
        }
    }

    /// <summary>
    /// Records a move before the card changes pile. fromPile is read from card.parentHand, so
    /// calling this after the card is reparented would record the wrong source. The first recorded
    /// move also unpauses the clock.
    /// </summary>
    public void logMove(CardInfo card, bool cardRevealed, HandManager to)
    {
        paused = false;

        Undo u = new Undo();

        u.card = card;
        u.fromPile = card.parentHand;
        u.toPile = to;
        u.cardWasFacedown = !card.faceUp;
        u.revealedCard = cardRevealed;

        undoHistory.Add(u);

        numMoves++;

        updateUndoDebug();
    }

    /// <summary>
    /// Runs after a move. A win is declared when the foundation top values add up to 52 with four
    /// foundations or 65 with five, meaning every foundation ends in a 13. Otherwise it may show
    /// the empty-column, tap-or-drag or one-suit tip.
    /// </summary>
    public void checkForGameComplete()
    {
        // The table-win achievement is checked before the foundation test.
        if (isTableWin())
            achievements.checkAchievement(modeName + "S_Table", 1);

        gameCompleteText.init();

        int topValueSum = 0;

        int nFoundations = 4;

        if (foundations[4].gameObject.activeSelf)
            nFoundations = 5;

        for (int i = 0; i < nFoundations; i++)
        {
            topValueSum += foundations[i].getTopCardValue();
        }

        int homeCount = 52;

        if (foundations[4].gameObject.activeSelf)
            homeCount = 65;

        if (topValueSum == homeCount)
        {
			if (!gameComplete) 
			{
				doGameComplete ();
			}
        }
        else if (numMoves > 0)
        {
            bool noEmptyTutShown = true;

            if (!doneTut_Empty)
            {
                foreach (HandManager pile in tableau)
                {
                    if (pile.cards.Count == 0)
                    {
                        doneTut_Empty = true;
                        tutorialManager.showTutorial(7, "doneTut_Empty");
                        noEmptyTutShown = false;
                        break;
                    }
                }
            }

            // Tips wait for 60 or 45 moves, and are not shown right after a reinforcement move or
            // when the empty-column tip has just appeared.
            if (noEmptyTutShown && !doneTut_TapOrDrag && numMoves >= 60 && !lastMoveReinforce)
            {
                doneTut_TapOrDrag = true;
                tutorialManager.showTutorial(11, "doneTut_TapOrDrag");
            }

            if (noEmptyTutShown && !doneTut_OneSuit && numMoves >= 45 && !lastMoveReinforce)
            {
                doneTut_OneSuit = true;
                tutorialManager.showTutorial(3, "doneTut_OneSuit");
            }
        }
    }

    void doShareTime()
    {
        string message = "I cleared";

        message += getModeNameAsString();

        message += " in " + timeToString(ObscuredPrefs.GetFloat("bestTime_" + saveCode, 0)) + "!";

        screenshots.takeScreenshot(message);
    }

    void doShareMoves()
    {
        string message = "I cleared";

        message += getModeNameAsString();

        message += " in " + ObscuredPrefs.GetInt("bestMoves_" + saveCode, 0) + " moves!";

        screenshots.takeScreenshot(message);
    }

    /// <summary>
    /// A negative stored value is the negated fewest undos, shared as "only using N undos". A
    /// positive value is the count of undo-less wins.
    /// </summary>
    void doShareUndos()
    {
        string message = "I cleared";

        message += getModeNameAsString();

        int nUndos = ObscuredPrefs.GetInt("bestUndos_" + saveCode, -99999999);

        if(nUndos < 0)
        {
            nUndos *= -1;
            message += " only using " + nUndos + " undos!";
        }
        else
        {
            message += " without undos " + nUndos + " times!";
        }

        screenshots.takeScreenshot(message);
    }

    void doShareScore()
    {
        string message = "I scored " + ObscuredPrefs.GetInt("bestScore_" + saveCode, 0) + " points in";

        message += getModeNameAsString();

        screenshots.takeScreenshot(message);
    }

    /// <summary>
    /// Turns modeName into the text for share messages. Seeded modes include the deal number, and
    /// an unknown mode returns an empty string.
    /// </summary>
    string getModeNameAsString()
    {
        if (modeName == "1")
            return " Single Suit!";
        else if (modeName == "2")
            return " Two Suit!";
        else if (modeName == "3")
            return " Three Suit!";
        else if (modeName == "4")
            return " Four Suit!";
        else if (modeName == "5")
            return " Five Suit!";
        else if (modeName == "1ex")
            return " Ex Single Suit!";
        else if (modeName == "1Seeded")
            return " Single Suit Deal #" + gameSeed + " ";
        else if (modeName == "2Seeded")
            return " Two Suit Deal #" + gameSeed + " ";
        else if (modeName == "3Seeded")
            return " Three Suit Deal #" + gameSeed + " ";
        else if (modeName == "4Seeded")
            return " Four Suit Deal #" + gameSeed + " ";
        else if (modeName == "5Seeded")
            return " Five Suit Deal #" + gameSeed + " ";
        else if (modeName == "1exSeeded")
            return " Ex Single Suit Deal #" + gameSeed + " ";

        return string.Empty;
    }

    /// <summary>
    /// Ends a won game: it routes the back button to quit, deletes the save so the finished game
    /// cannot be resumed, updates the per-save-code records, builds the win text, reports stats and
    /// starts the card animation.
    /// </summary>
    public void doGameComplete()
    {
        NoodleBackHandler.instance.backEnabled = false;
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.PushToBackStack(quit);

        // The review prompt is asked only when the flag from an earlier win is already set, so the
        // first win never triggers it.
        if (UnityEngine.PlayerPrefs.GetInt ("hasWonForReview", 0) == 1) {
            Prime31.EtceteraAndroid.askForReview (1, 0, 999999999, "Enjoying Flipflop Solitaire?", "Leave a review!", false);
        }

        UnityEngine.PlayerPrefs.SetInt("hasWonForReview", 1);

        clearGame();

        dealCompelte = false;

        // In seeded mode, this deal number is marked complete in its deck.
        if (seededMode)
            NumberedDecksManager.Instance.availableDecks[modeName].CompleteGame(gameSeed, true);

        shareUndo.SetActive(false);
        shareScore.SetActive(false);
        shareBestTime.SetActive(false);
        shareFewestMoves.SetActive(false);

        gameComplete = true;
        AUDIO.AudioManager.PlayWin();
        menuButton.disable();

        foreach (HandManager pile in tableau)
        {
            pile.hideBase(0);
        }

        if (saveCode == -1)
            gameCompleteText.addText("<u>You Won " + numSuits + "-Suit Extended!\t</u>", false, null);
        else
            gameCompleteText.addText("<u>You Won " + numSuits + "-Suit!\t\t\t</u>", false, null);

        gameCompleteText.addReturn();
        gameCompleteText.addReturn();

        // 100000000 means no best time yet, which leads to the "Your first win!" line.
        float best = ObscuredPrefs.GetFloat("bestTime_" + saveCode, 100000000f);
        if (time < best)
        {
            ObscuredPrefs.SetFloat("bestTime_" + saveCode, time);
            gameCompleteText.addText("<#ffe800>New Best Time! \t\t" + timeToString(time) + "</color>", false, shareBestTime);
            gameCompleteText.addReturn();

            if (best == 100000000f)
            {
                gameCompleteText.addText("Your first win!", false, null);
            }
            else
            {
                gameCompleteText.addText("Old Best Time: \t\t" + timeToString(best), false, null);
            }

            best = time;
        }
        else
        {
            gameCompleteText.addText("Time: \t\t\t\t" + timeToString(time), false, null);
            gameCompleteText.addReturn();
            gameCompleteText.addText("Best Time: \t\t\t" + timeToString(best), false, null);
        }
        gameCompleteText.addReturn();

        // 99999999 means no fewest-move record yet.
        int bestMoves = ObscuredPrefs.GetInt("bestMoves_" + saveCode, 99999999);
        if (numMoves < bestMoves)
        {
            ObscuredPrefs.SetInt("bestMoves_" + saveCode, numMoves);
            gameCompleteText.addText("<#ffe800>New Fewest Moves!\t" + numMoves + "</color>", false, shareFewestMoves);
            gameCompleteText.addReturn();

            if (bestMoves == 99999999)
            {
                gameCompleteText.addText("Old Fewest Moves:\tN/A", false, null);
            }
            else
            {
                gameCompleteText.addText("Old Fewest Moves:\t" + bestMoves, false, null);
            }

            bestMoves = numMoves;
        }
        else
        {
            gameCompleteText.addText("Moves: \t\t\t" + numMoves, false, null);
            gameCompleteText.addReturn();
            gameCompleteText.addText("Fewest Moves:\t\t" + bestMoves, false, null);
        }
        gameCompleteText.addReturn();

        // Signed encoding: negative stores the negated fewest undos, positive counts undo-less
        // wins. Example: a stored -5 and 3 undos makes -3 greater than -5, so -3 is stored. After
        // any undo-less win, the value stays positive and only grows.
        int bestUndos = ObscuredPrefs.GetInt("bestUndos_" + saveCode, -99999999);

        if (numUndos == 0)
        {
            if (bestUndos < 0)
            {
                ObscuredPrefs.SetInt("bestUndos_" + saveCode, 1);
                bestUndos = 1;
            }
            else
            {
                bestUndos++;
                ObscuredPrefs.SetInt("bestUndos_" + saveCode, bestUndos);
            }

            gameCompleteText.addText("Undo-less Wins:\t\t" + (bestUndos - 1), false, null);
            gameCompleteText.addText("<#ffe800>Undo-less Wins:\t\t" + bestUndos + "</color>", true, shareUndo);
        }
        else if (bestUndos > 0)
        {
            gameCompleteText.addText("Undos: \t\t\t" + numUndos, false, null);
        }
        else if (numUndos * -1 > bestUndos)
        {
            ObscuredPrefs.SetInt("bestUndos_" + saveCode, numUndos * -1);
            gameCompleteText.addText("<#ffe800>New Fewest Undos!\t" + numUndos + "</color>", false, shareUndo);
        }
        else
        {
            gameCompleteText.addText("Undos: \t\t\t" + numUndos, false, null);
        }
        gameCompleteText.addReturn();

        gameCompleteText.addReturn();
        
        // Example: 300.7 s, 150 moves and 2 undos give 7200 - 300 - 300 - 20 = 6580.
        int score = 7200 - Mathf.FloorToInt(time) - numMoves * 2 - numUndos * 10;
        int bestScore = ObscuredPrefs.GetInt("bestScore_" + saveCode, 0);
        if (score > bestScore)
        {
            ObscuredPrefs.SetInt("bestScore_" + saveCode, score);
            gameCompleteText.addText("<#ffe800>New Best Score:\t\t" + score + "</color>", false, shareScore);
        }
        else
        {
            gameCompleteText.addText("Score:\t\t\t\t" + score, false, null);
            gameCompleteText.addReturn();
            gameCompleteText.addText("Best Score:\t\t\t" + bestScore, false, null);
        }

        gameCompleteText.addReturn();
        gameCompleteText.addReturn();

        // The play was already counted when the game was dealt, so this total includes the game
        // just won.
        int plays = ObscuredPrefs.GetInt("totalPlays_" + saveCode, 0);

        gameCompleteText.addText("Total Plays:\t\t\t" + plays, false, null);
        gameCompleteText.addReturn();
        
        int wins = ObscuredPrefs.GetInt("totalWins_" + saveCode, 0);
        wins++;
        ObscuredPrefs.SetInt("totalWins_" + saveCode, wins);

        // The old and new totals are both added; the true flag on the second entry changes how it
        // is displayed.
        gameCompleteText.addText("Total Wins:\t\t\t" + (wins - 1), false, null);
        gameCompleteText.addText("<#ffe800>Total Wins:\t\t\t" + (wins) + "</color>", true, null);
        gameCompleteText.addReturn();
        gameCompleteText.addReturn();

        // Example: 5 plays and 3 wins after this one: the old rate is 2/4 = 50% and the new rate
        // 3/5 = 60%, shown as "+10%". With a single play, only the new rate is shown.
        int previousRate = (int)((wins - 1) / ((float)plays - 1) * 100);
        int newRate = (int)(((float)wins) / ((float)plays) * 100);

        if (plays - 1 == 0)
            gameCompleteText.addText("Win Rate:\t\t\t" + newRate + "%", false, null);
        else
            gameCompleteText.addText("Win Rate:\t\t\t" + newRate + "%" + (newRate != previousRate ? " <b><size=80%><#5ba87d>(+" + (newRate - previousRate) + "%)" : string.Empty), false, null);

        ObscuredPrefs.Save();

        icloud.saveMode(modeName);

        gameCompleteObject.transform.position = gameCompleteObject.transform.position.MoveYTo(bottomAnchor.transform.position.y - 3.15f);
        gameCompleteObject.SetActive(true);

        // Leaderboards and achievements are updated only for non-seeded modes.
        if (!seededMode)
        {
            gamecenter.reportBestScore(modeName, saveCode);
            gamecenter.reportLeastMoves(modeName, saveCode);
            gamecenter.reportLeastUndos(modeName, saveCode);
            gamecenter.reportTotalPlays(modeName, saveCode);
            gamecenter.reportTotalWins(modeName, saveCode);
            gamecenter.reportBestTime(modeName, saveCode);
        }
        
        newGame.gameObject.SetActive(true);
        newGame.enable();

        // The same coin rules as the pause menu decide the plays-left text and whether New Game
        // can be pressed.
        if (purchaseManager.isPurchased())
        {
            gameEndFreeplayInfo.text = string.Empty;
        }
        else if (modeName == "5")
        {
            int five = ObscuredPrefs.GetInt("fiveSuitCoins", 0);

            if (five == 0)
                gameEndFreeplayInfo.text = "no plays remaining";
            else if (five == 1)
                gameEndFreeplayInfo.text = five + " play remaining";
            else
                gameEndFreeplayInfo.text = five + " plays remaining";

            if (five <= 0)
                newGame.disable();
        }
        else if (modeName == "1ex")
        {
            int single = ObscuredPrefs.GetInt("exSingleSuitCoins", 0);

            if (single == 0)
                gameEndFreeplayInfo.text = "no plays remaining";
            else if (single == 1)
                gameEndFreeplayInfo.text = single + " play remaining";
            else
                gameEndFreeplayInfo.text = single + " plays remaining";

            if (single <= 0)
                newGame.disable();
        }
        else
        {
            gameEndFreeplayInfo.text = string.Empty;
        }

        // Seeded wins hide New Game and relabel the quit button.
        if (seededMode)
        {
            quitButtonFace.text = "J";
            quitButtonText.text = "sweet";
            newGame.gameObject.SetActive(false);
        }
        else
        {
            quitButtonText.text = "quit";
            quitButtonFace.text = "K";
        }

        LeanTween.cancel(gameCompleteObject);
        LeanTween.moveY(gameCompleteObject, 0.87f + iPhoneXAdjust.gameEndOverlay, 1f).setEase(LeanTweenType.easeInOutCubic);

        gameCompleteText.delayToStart = 1.5f;
        gameCompleteText.show();

        if (!seededMode)
        {
            achievements.checkAchievement(modeName + "S_1GAME", wins);
            achievements.checkAchievement(modeName + "S_10GAME", wins);
            achievements.checkAchievement(modeName + "S_100GAME", wins);
            achievements.checkAchievement(modeName + "S_1000GAME", wins);
            achievements.checkAchievement(modeName + "S_HORSEFINGERS", best);
            achievements.checkAchievement(modeName + "S_CARFINGERS", best);
            achievements.checkAchievement(modeName + "S_AIRPLANEFINGERS", best);
            achievements.checkAchievement(modeName + "S_ROCKETSHIPFINGERS", best);
            achievements.checkAchievement(modeName + "S_PENCIL", numUndos);
            achievements.checkAchievement(modeName + "S_PEN", bestUndos);
            achievements.checkAchievement(modeName + "S_PAINT", bestUndos);
            achievements.checkAchievement(modeName + "S_PERFECT", bestUndos);
            achievements.checkAchievement(modeName + "S_NORMAL", bestMoves);
            achievements.checkAchievement(modeName + "S_BIG", bestMoves);
            achievements.checkAchievement(modeName + "S_PLANET", bestMoves);
            achievements.checkAchievement(modeName + "S_GALAXY", bestMoves);
        }

        icloud.saveAchievements();

        StartCoroutine(animateCardsForGameComplete());
    }

    /// <summary>
    /// Waits until the top card of each active foundation has stopped moving. It then bumps the
    /// foundations one after another, and gives cards taken from random non-empty foundations ever
    /// later animation starts, 0.3 s apart after 1.5 s.
    /// </summary>
    IEnumerator animateCardsForGameComplete()
    {
        while (foundations[0].cards[foundations[0].cards.Count - 1].moveLock || foundations[1].cards[foundations[1].cards.Count - 1].moveLock 
            || foundations[2].cards[foundations[2].cards.Count - 1].moveLock || foundations[3].cards[foundations[3].cards.Count - 1].moveLock)
            yield return null;

        while (foundations[4].gameObject.activeSelf && foundations[4].cards[foundations[4].cards.Count - 1].moveLock)
            yield return null;

        for (int i = 0; i < foundations.Count; i++)
        {
            LeanTween.moveLocalY(foundations[i].gameObject, foundations[i].gameObject.transform.localPosition.y + 0.3f, 1f).setEase(LeanTweenType.punch).setDelay(i * 0.05f);
        }

        float delay = 0.3f;
        int index = 0;

        int nFoundations = 4;

        if (foundations[4].gameObject.activeSelf)
            nFoundations = 5;

        for (int i = 0; i < nFoundations*13; i++)
        {
            int foundationIndex = UnityEngine.Random.Range(0, nFoundations);

            while (foundations[foundationIndex].cards.Count == 0)
            {
                foundationIndex = UnityEngine.Random.Range(0, nFoundations);
            }

            foundations[foundationIndex].cards[foundations[foundationIndex].cards.Count - 1].orderInHand = 52 - index;
            foundations[foundationIndex].cards[foundations[foundationIndex].cards.Count - 1].updateArtLayers(1000);
            foundations[foundationIndex].cards[foundations[foundationIndex].cards.Count - 1].doGameCompleteAnimation(1.5f + delay * index);
            index++;
        }
    }

    /// <summary>
    /// Starts a hint pass if the deal is done and cards exist. It dims the screen and finds the
    /// first face-up card that is not on a foundation. A foundation move is shown at once;
    /// otherwise nextHint searches the tableau.
    /// </summary>
    public void getHints()
    {
        if (!dealCompelte)
            return;

        if (allCards.Count == 0)
            return;

            NoodleBackHandler.instance.backEnabled = false;

        showedHints = false;
        gettingHints = true;
        hintOverlay.SetActive(true);

        // With no reinforcements, the final reinforcement pulse is treated as already done.
        if(reinforcements.cards.Count > 0)
            pulsedReinforcements = false;
        else
            pulsedReinforcements = true;

        hintOverlaySprite.color = new Color(0, 0, 0, 0);

        LeanTween.cancel(hintOverlay);
        LeanTween.value(hintOverlay, hintOverlaySprite.color, new Color(0, 0, 0, 0.68f), 0.3f).
            setEase(LeanTweenType.easeOutCubic).
            setOnUpdate(delegate(Color val) { hintOverlaySprite.color = val; }); 

        for (int i = 0; i < allCards.Count; i++)
        {
            if (allCards[i].faceUp && !allCards[i].parentHand.name.Contains("foundation")) //check all face up cards
            {
                hintCardIndex = i;
                pileExamineIndex = 0;

                foreach (HandManager pile in foundations) //examine foundations
                {
                    if (pile.gameObject.activeSelf && isLegalMove(allCards[hintCardIndex], pile, true))// can they go to the foundation?
                    {
                        showedHints = true;
                        allCards[hintCardIndex].moveToPileSample(pile);
                        return;
                    }
                }

                nextHint();
                return; 
            }
        }
    }

    /// <summary>
    /// Shows one hint per call. It first resumes the tableau search for the current card from
    /// pileExamineIndex, then moves on to later face-up cards, checking foundations before
    /// recursing into the tableau search. When the cards run out, it pulses the reinforcements
    /// once, then ends the pass.
    /// </summary>
    public void nextHint()
    {
        if (gettingHints)
        {
            if (hintCardIndex < allCards.Count && allCards[hintCardIndex].faceUp && !allCards[hintCardIndex].parentHand.name.Contains("foundation")) //check if card is valid
            {
                for (int i = pileExamineIndex; i < tableau.Count; i++) //begin search from wherever we left off
                {
                    // The card must be draggable from where it sits and legal on the column, and
                    // the column must not be its own.
                    if (allCards[hintCardIndex].parentHand != tableau[i] && allCards[hintCardIndex].checkDragLegal(false) && isLegalMove(allCards[hintCardIndex], tableau[i], false)) //is this a valid move?
                    {
                        pileExamineIndex = i + 1;
                        allCards[hintCardIndex].moveToPileSample(tableau[i]);
                        showedHints = true;
                        return;
                    }
                }
            }

            //increment the parent card
            pileExamineIndex = 0;
			hintCardIndex++;

            for (int i = hintCardIndex; i < allCards.Count; i++)
            {
                if (allCards[i].faceUp && !allCards[i].parentHand.name.Contains("foundation")) //check all face up cards
                {
                    hintCardIndex = i;

                    foreach (HandManager pile in foundations) //examine foundations
                    {
                        if (pile.gameObject.activeSelf && isLegalMove(allCards[hintCardIndex], pile, true))// can they go to the foundation?
                        {
                            allCards[hintCardIndex].moveToPileSample(pile);
                            showedHints = true;
                            return;
                        }
                    }

                    nextHint();
                    return;
                }
            }

            if (!pulsedReinforcements)
            {
                pulsedReinforcements = true;
                reinforcements.cards[reinforcements.cards.Count - 1].samplePulse();
                showedHints = true;
            }
            else
            {
                cancelHints(false);
            }
        }
    }

    void cancelHintsButton()
    {
        cancelHints(true);
    }

    /// <summary>
    /// Ends a hint pass and fades the overlay out. With cleanup, the pending sample move is
    /// cancelled. If the pass showed nothing, the quit tip is shown the first time once the fade
    /// ends.
    /// </summary>
    void cancelHints(bool cleanup = true)
    {
        NoodleBackHandler.instance.backEnabled = true;

        gettingHints = false;

        if(cleanup && hintCardIndex >= 0 && hintCardIndex < allCards.Count)
            allCards[hintCardIndex].cancelSampleMove();

        LeanTween.value(hintOverlay, hintOverlaySprite.color, new Color(0, 0, 0, 0), 0.3f).
            setEase(LeanTweenType.easeOutCubic).
            setOnUpdate(delegate (Color val) { hintOverlaySprite.color = val; })
            .setOnComplete(
            delegate ()
            {
                hintOverlay.SetActive(false);

                if (!showedHints && !doneTut_Quit)
                {
                    doneTut_Quit = true;
                    tutorialManager.showTutorial(10, "doneTut_Quit");
                }
            });
    }

    public TextMeshPro undoDebugBox;

    /// <summary>
    /// Lists the undo history in a debug text box, only when one is assigned. An entry with no card
    /// and no source pile is shown as an un-flip.
    /// </summary>
    public void updateUndoDebug()
    {
        if (undoDebugBox != null)
        {
            undoDebugBox.text = string.Empty;

            int index = 1;

            foreach (Undo u in undoHistory)
            {
                undoDebugBox.text += index + ": ";

                if (u.fromPile == null && u.card == null)
                {
                    undoDebugBox.text += "un-flip";
                }
                else
                {
                    undoDebugBox.text += u.card.value + ". " + u.fromPile.name + "->" + u.toPile.name;
                }

                undoDebugBox.text += "\n";

                index++;
            }
        }
    }

    public void undoButton()
    {
        undoMove(true);
    }

    /// <summary>
    /// Reverses the last move. The 0.1 s throttle applies only to button presses. Undoing a move
    /// whose source is reinforcements undoes four more entries, which matches clickedCard dealing
    /// five reinforcement cards at once.
    /// </summary>
    public void undoMove(bool continueMovingReinforcements = true)
    {
        if (undoHistory.Count > 0)
        {
            if (undoDelay <= 0 || continueMovingReinforcements == false)
            {
                undoDelay = 0.1f;
                numUndos++;

                Undo u = undoHistory[undoHistory.Count - 1];
                undoHistory.RemoveAt(undoHistory.Count - 1);

                // The card that this move turned over on the source pile is turned face down again
                // before the moved card returns on top of it.
                if (u.revealedCard)
                {
                    u.fromPile.unflipTopCard();
                }

                u.card.moveToPile(u.fromPile, false, false);

                if (u.cardWasFacedown)
                {
                    u.card.hide();
                }

                if(u.fromPile == reinforcements && continueMovingReinforcements)
                {
                    for(int i = 0; i < 4; i++)
                    {
                        undoMove(false);
                    }
                }
            }
        }

        updateUndoDebug();
    }

    /// <summary>
    /// One recorded move: the card, its source and target piles, whether it was face down before
    /// moving, and whether the move turned over a card on the source pile.
    /// </summary>
    public struct Undo
    {
        public CardInfo card;
        public HandManager fromPile;
        public HandManager toPile;
        public bool revealedCard;
        public bool cardWasFacedown;
    }

    public void flickedCard(CardInfo card)
    {

    }

    /// <summary>
    /// Handles a tap. A reinforcement tap deals the top five reinforcement cards to the five
    /// columns and subtracts four from the move count. A lone card first tries the foundations.
    /// After that, the last column used is tried, then a scored search of the other columns.
    /// </summary>
    public void clickedCard(CardInfo card)
    {
        if ((paused && pauseMenu.activeSelf) || gettingHints)
            return;

        if (card.parentHand == reinforcements)
        {
            for (int i = 0; i < 5; i++)
            {
                // Each pass takes the current last card, so the five cards come off the end of the
                // pile in turn.
                CardInfo c = reinforcements.cards[reinforcements.cards.Count - 1];

                c.reveal(0.1f+0.05f*i, true);
                c.moveToPile(tableau[i]);

                if (playingTutorial)
                    c.moveDelay = 0.25f * i;
                else
                    c.moveDelay = 0.05f * i;
            }

            numMoves -= 4;
        }
        else // Move the card to the foundation / pile
        {
            if (card.attachedCard == null)
            {
                //check move to suit pile first
                for (int i = 0; i < foundations.Count; i++)
                {
                    if (foundations[i].gameObject.activeSelf && isLegalMove(card, foundations[i], true))
                    {
                        card.moveToPile(foundations[i], true);
                        return;
                    }
                }
            }

            if (lastTableauMovedTo != -1 && isLegalMove(card, tableau[lastTableauMovedTo], false))
            {
                card.moveToPile(tableau[lastTableauMovedTo], true);
                return;
            }
            
            // Scoring for a nonempty column: +1 if the suit matches, +1 if the card is lower, +2
            // if the values are adjacent, otherwise 0. An empty column scores 0. A closer column
            // wins unless it scores 1; equal distance goes to the higher score; and while the best
            // score is 0, a farther column can still replace it.
            int bestFactor = 0;
            int prox = 6;
            int currentColumn = 0;

            for (int i = 0; i < tableau.Count; i++)
            {
                if (tableau[i] == card.parentHand)
                {
                    currentColumn = i;
                }
            }

            HandManager bestHand = null;

            for (int i = 0; i < tableau.Count; i++)
            {
                if (tableau[i] != card.parentHand && isLegalMove(card, tableau[i], false))
                {
                    int newFactor = 0;

                    if (tableau[i].cards.Count == 0)
                    {
                        newFactor = 0;
                    }
                    else
                    {
                        CardInfo bottomOfThatStack = tableau[i].cards[tableau[i].cards.Count - 1];

                        if (bottomOfThatStack.suit == card.suit)
                        {
                            newFactor++;
                        }

                        if (card.value < bottomOfThatStack.value)
                        {
                            newFactor++;
                        }

                        if (Mathf.Abs(bottomOfThatStack.value - card.value) == 1)
                        {
                            newFactor++;
                            newFactor++;
                        }
                        else
                        {
                            newFactor = 0;
                        }
                    }

                    // Example: a card in column 2, with columns 1 and 3 legal. Column 1 (another
                    // suit, lower top) scores 2 and is taken at distance 1. Column 3 (same suit,
                    // top one higher) scores 4 at the same distance and replaces it.
                    int thisProx = Mathf.Abs(i - currentColumn);

                    if (thisProx < prox && newFactor != 1)
                    {
                        prox = thisProx;
                        bestFactor = newFactor;
                        bestHand = tableau[i];
                        lastTableauMovedTo = i;
                    }
                    else if (thisProx == prox)
                    {
                        if (newFactor > bestFactor)
                        {
                            prox = thisProx;
                            bestFactor = newFactor;
                            bestHand = tableau[i];
                            lastTableauMovedTo = i;
                        }
                    }
                    else if (bestFactor == 0)
                    {
                        prox = thisProx;
                        bestFactor = newFactor;
                        bestHand = tableau[i];
                        lastTableauMovedTo = i;
                    }
                }
            }

            if (bestHand != null)
            {
                card.moveToPile(bestHand, true);
                return;
            }

            // A second search that ignores the 20-card cap. It only runs when the first found
            // nothing, so prox is still 6 and bestFactor 0. Empty columns score 1 here, so a
            // closer empty column is picked only through the bestFactor == 0 branch.
            for (int i = 0; i < tableau.Count; i++)
            {
                if (tableau[i] != card.parentHand && isLegalMove(card, tableau[i], false, false, false))
                {
                    int newFactor = 0;

                    if (tableau[i].cards.Count == 0)
                    {
                        newFactor = 1;
                    }
                    else
                    {
                        CardInfo bottomOfThatStack = tableau[i].cards[tableau[i].cards.Count - 1];

                        if (bottomOfThatStack.suit == card.suit)
                        {
                            newFactor++;
                        }

                        if (card.value < bottomOfThatStack.value)
                        {
                            newFactor++;
                        }

                        if (Mathf.Abs(bottomOfThatStack.value - card.value) == 1)
                        {
                            newFactor++;
                            newFactor++;
                        }
                        else
                        {
                            newFactor = 0;
                        }
                    }

                    int thisProx = Mathf.Abs(i - currentColumn);

                    if (thisProx < prox && newFactor != 1)
                    {
                        prox = thisProx;
                        bestFactor = newFactor;
                        bestHand = tableau[i];
                        lastTableauMovedTo = i;
                    }
                    else if (thisProx == prox)
                    {
                        if (newFactor > bestFactor)
                        {
                            prox = thisProx;
                            bestFactor = newFactor;
                            bestHand = tableau[i];
                            lastTableauMovedTo = i;
                        }
                    }
                    else if (bestFactor == 0)
                    {
                        prox = thisProx;
                        bestFactor = newFactor;
                        bestHand = tableau[i];
                        lastTableauMovedTo = i;
                    }
                }
            }

            if (bestHand != null)
                card.moveToPile(bestHand, true);
        }
    }

    /// <summary>
    /// Decides where a dragged card lands: the nearest tableau column by squared distance, unless
    /// an active foundation is nearer. The second-nearest column is kept as a fallback, used when
    /// the nearest target is illegal and the two distances differ by less than 1.
    /// </summary>
    public void updateCardParent(CardInfo selectedCard)
    {
        float smallestDist = 9999999f;
        HandManager targetPile = null;
        bool targetPileIsFoundation = false;

        float smallestDist2 = 9999999f;
        HandManager targetPile2 = null;
        int targetPile2Index = 0;

        for (int i = 0; i < tableau.Count; i++)
        {
            Vector2 diff = selectedCard.transform.position;
            diff.x -= tableau[i].transform.position.x;
            diff.y -= tableau[i].transform.position.y;

            float dist = diff.sqrMagnitude;

            if (Mathf.Abs(dist) < smallestDist)
            {
                smallestDist = dist;
                targetPile = tableau[i];
                lastTableauMovedTo = i;
            }
        }

        //check closest tableau, don't care about closest foundation, get next closest
        for (int i = 0; i < tableau.Count; i++)
        {
            Vector2 diff = selectedCard.transform.position;
            diff.x -= tableau[i].transform.position.x;
            diff.y -= tableau[i].transform.position.y;

            float dist = diff.sqrMagnitude;

            if (tableau[i] != targetPile && Mathf.Abs(dist) < smallestDist2)
            {
                smallestDist2 = dist;
                targetPile2 = tableau[i];
                targetPile2Index = i;
            }
        }

        //check foundations:
        for (int i = 0; i < foundations.Count; i++)
        {
            if (foundations[i].gameObject.activeSelf)
            {
                Vector2 diff = selectedCard.transform.position;
                diff.x -= foundations[i].transform.position.x;
                diff.y -= foundations[i].transform.position.y;

                float dist = diff.sqrMagnitude;

                if (Mathf.Abs(dist) < smallestDist)
                {
                    smallestDist = dist;
                    targetPile = foundations[i];
                    targetPileIsFoundation = true;
                    lastTableauMovedTo = -1;
                }
            }
        }

        if (targetPile == selectedCard.parentHand)
        {
            AUDIO.AudioManager.PlayDrop();
        }

        // A drop on the card's own pile after an upward drag of more than 10 units is passed to
        // flickedCard.
        if (targetPile == selectedCard.parentHand && selectedCard.yDragDist < -10)
        {
            lastTableauMovedTo = -1;
            flickedCard(selectedCard);
        }
        else if (isLegalMove(selectedCard, targetPile, targetPileIsFoundation, true))
        {
            selectedCard.moveToPile(targetPile, true);
            targetPile.updateCardPositions();
            // After a successful drop, the next tap prefers the second-nearest column.
            lastTableauMovedTo = targetPile2Index;
        }
        else
        {
                    if (!targetPileIsFoundation && targetPile2 != null && isLegalMove(selectedCard, targetPile2, targetPileIsFoundation))
                    {
                        Vector2 diff = selectedCard.transform.position;
                        diff.x -= targetPile2.transform.position.x;
                        diff.y -= targetPile2.transform.position.y;

                        float dist = diff.sqrMagnitude;

                        if (Mathf.Abs(dist - smallestDist) < 1)
                        {
                            selectedCard.moveToPile(targetPile2, true);
                            targetPile2.updateCardPositions();
                            return;
                        }
                    }

                lastTableauMovedTo = -1;
                AUDIO.AudioManager.PlayDrop();
        }
    }

    /// <summary>
    /// Counts the dragged card and every card attached below it. More than 20 cards in the result
    /// makes any move illegal. Foundations take one card at a time: an ace on an empty pile, or the
    /// next value in the same suit. Tableau columns take any run when empty, or one whose top card
    /// is one higher or lower than the column's last card, in any suit.
    /// </summary>
    public bool isLegalMove(CardInfo card, HandManager pile, bool isFoundationMove, bool closestDropTarget = false, bool ignoreMaxCards = false)
    {
        int numCards = 1;

        CardInfo attached = card.attachedCard;

        while (attached != null)
        {
            numCards++;
            attached = attached.attachedCard;
        }

        if (!ignoreMaxCards && numCards + pile.cards.Count > 20)
        {
            // For an actual drop target, a second check that ignores the cap tells whether the cap
            // alone blocked the move. Only then is the limit pulsed, the blocked sound played and
            // the tip shown once.
            if (closestDropTarget && isLegalMove(card, pile, isFoundationMove, closestDropTarget, true))
            {
                pile.pulseMaxIndicator(pile.cards.Count + numCards);
                AUDIO.AudioManager.PlayBlocked();

                if (!doneTut_20)
                {
                    doneTut_20 = true;
                    tutorialManager.showTutorial(6, "doneTut_20");
                }
            }

            return false;
        }

        if (isFoundationMove)
        {
            if (numCards > 1)
                return false;

            if (pile.cards.Count == 0 && card.value == 1)
            {
                return true;
            }

            if (pile.cards.Count > 0 && card.value - pile.cards[pile.cards.Count - 1].value == 1 && card.suit == pile.cards[pile.cards.Count - 1].suit)
            {
                return true;
            }

            return false;
        }
        else
        {
            if (card.parentHand == pile)
                return false;

            if (pile.cards.Count == 0)
            {
                return true;
            }

            if (Mathf.Abs(pile.cards[pile.cards.Count - 1].value - card.value) == 1)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// A table win means every column is empty or holds exactly 13 cards, running from 13 at index
    /// 0 down to 1 and draggable as one run, with one full column per 13 cards in play. Outside
    /// seeded mode it returns false once the achievement for this save code is already earned.
    /// </summary>
    bool isTableWin()
    {
        if (!seededMode)
        {
            // Example: save code 3 gives index 2, and the extended mode (-1) uses 5.
            int mode = saveCode - 1;

            if (saveCode == -1)
                mode = 5;

            if (achievements.achievements[96 + mode].achieved)
                return false;
        }

        int numFull = 0;

        foreach (HandManager pile in tableau)
        {
            if (pile.cards.Count != 0 && pile.cards.Count != 13)
                return false;

            if (pile.cards.Count == 13)
                numFull++;
        }

        if (numFull != allCards.Count / 13)
            return false;

        foreach (HandManager pile in tableau)
        {
            if (pile.cards.Count > 0)
                if (pile.cards[0].value != 13 || pile.cards[pile.cards.Count - 1].value != 1)
                    return false;
        }

        foreach (HandManager pile in tableau)
        {
            if (pile.cards.Count > 0)
                if (!pile.cards[0].checkDragLegal(true))
                    return false;
        }

        return true;
    }

    /// <summary>
    /// Skips saving before the deal finishes, while a menu is open, in mode "T", or with no cards.
    /// Format: cards as id:suit:value:faceUp:shadow:pileIndex, comma-separated, in foundation,
    /// tableau, booster, reinforcement order; then "|" and the undo entries as
    /// cardID:from:wasFacedown:revealed:to; then undos, moves, time and seed, each after a "|".
    /// </summary>
    void saveGame()
    {
        if (!gameStarted || !dealCompelte || mainMenu.visible || modeName == "T" || optionsMenu.visible || achievementsManager.visible || allCards.Count == 0)
            return;

        ObscuredString savedData = string.Empty;

        foreach (HandManager pile in foundations)
        {
            foreach (CardInfo card in pile.cards)
            {
                savedData += getCardSaveString(card);
                savedData += ",";
            }
        }

        foreach (HandManager pile in tableau)
        {
            foreach (CardInfo card in pile.cards)
            {
                savedData += getCardSaveString(card);
                savedData += ",";
            }
        }

        foreach (HandManager pile in boosters)
        {
            foreach (CardInfo card in pile.cards)
            {
                savedData += getCardSaveString(card);
                savedData += ",";
            }
        }

		// When reinforcements are empty, the card list ends with a comma; loading skips the empty
		// item this leaves.
		int i = 0;

		foreach (CardInfo card in reinforcements.cards)
        {
            savedData += getCardSaveString(card);

            if (i != reinforcements.cards.Count-1) {
				savedData += ",";
			}

			i++;
        }

        savedData += "|";

        i = 0;

        foreach (Undo u in undoHistory)
        {
            savedData += u.card.cardID + ":";

            for(int index = 0; index < allHands.Count; index++)
            {
                if (u.fromPile == allHands[index])
                {
                    savedData += index;
                    break;
                }
            }

            savedData += ":";
            savedData += u.cardWasFacedown ? 1 : 0;
            savedData += ":";
            savedData += u.revealedCard ? 1 : 0;
            savedData += ":";

            for (int index = 0; index < allHands.Count; index++)
            {
                if (u.toPile == allHands[index])
                {
                    savedData += index;
                    break;
                }
            }

            if (i != undoHistory.Count - 1)
            {
                savedData += ",";
            }

            i++;
        }

        savedData += "|";

        savedData += numUndos + "|";
        savedData += numMoves + "|";
        savedData += time.ToString() + "|";
        savedData += gameSeed;

        // Seeded games are written to a file named by mode and seed, with an EventPrefs flag
        // marking that it exists. Other modes use one ObscuredPrefs key per mode.
        if (seededMode)
        {
            FileStream file = new FileStream(getSeededSaveLocation(), FileMode.Create);

            StreamWriter writer = new StreamWriter(file);
            writer.Write(savedData);
            writer.Flush();
            writer.Close();

            EventPrefs.SetBool(getEventPrefsSeededSaveName(), true);
            EventPrefs.Save();
        }
        else
        {
            ObscuredPrefs.SetString("saveFile_" + modeName, savedData);
            ObscuredPrefs.Save();
        }
    }

    /// <summary>
    /// Pile index is the card's position in allHands. Example: a face-up card with a shadow on the
    /// first foundation, ID 17, suit 2, value 6 gives "17:2:6:1:1:5".
    /// </summary>
    string getCardSaveString(CardInfo card)
    {
        string cardString = string.Empty;

        cardString += card.cardID + ":";
        cardString += card.suit + ":";
        cardString += card.value + ":";

        cardString += card.faceUp ? 1 : 0;
        cardString += ":";

        cardString += card.dropShadowActive? 1 : 0;
        cardString += ":";

        for(int i = 0; i < allHands.Count; i++)
        {
            if(card.parentHand == allHands[i])
            {
                cardString += i;
                break;
            }
        }

        return cardString;
    }

    string getSeededSaveLocation()
    {
        return getSeededSaveLocation(modeName, gameSeed);
    }

    string getEventPrefsSeededSaveName()
    {
        return getEventPrefsSeededSaveName(modeName, gameSeed);
    }

    /// <summary>
    /// Static so that code outside this class can locate a seeded save from just the mode and seed.
    /// </summary>
    public static string getSeededSaveLocation(string modeName, int gameSeed)
    {
        return Application.persistentDataPath + "/saveFile_" + modeName + gameSeed+".sav";
    }

    public static string getEventPrefsSeededSaveName(string modeName, int gameSeed)
    {
        return "saveFile_" + modeName + gameSeed;
    }

    void loadGameButton()
    {
        loadGame(0);
    }

    /// <summary>
    /// Only checks that a save exists, then schedules the restore and returns true. In seeded mode,
    /// a flag without its file is deleted so the next check does not look for the file again.
    /// </summary>
    bool loadGame(float delay)
    {
        if (seededMode)
        {
            if (!EventPrefs.GetBool(getEventPrefsSeededSaveName(), false))
                return false;

            if (!File.Exists(getSeededSaveLocation()))
            {
                EventPrefs.DeleteKey(getEventPrefsSeededSaveName());
                return false;
            }
        }
        else
        {
            if (!ObscuredPrefs.HasKey("saveFile_" + modeName))
                return false;
        }

        StartCoroutine(loadGameOnDelay(delay));
        return true;
    }

    /// <summary>
    /// Clears the table and rebuilds each card with its saved ID, pile and face, in the order
    /// saved. It then relinks the undo entries to cards by ID and restores counters, time and seed.
    /// A save without a seed segment gets a new random seed.
    /// </summary>
    IEnumerator loadGameOnDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        NoodleBackHandler.instance.backEnabled = true;

        resetTable();

		string data = string.Empty;

        if (seededMode)
        {
            data = File.ReadAllText(getSeededSaveLocation());
        }
        else
        {
            data = ObscuredPrefs.GetString("saveFile_" + modeName);
        }

        string[] dataSegments = data.Split('|');

        string[] cardData = dataSegments[0].Split(',');

        foreach (string cardDatum in cardData)
        {
            if (cardDatum != string.Empty)
            {
                string[] cardAttributes = cardDatum.Split(':');

                CardValues c = new CardValues();

                // Single-suit modes take the current chosen suit, not the saved one.
                if (modeName == "1" || modeName == "1ex" || modeName == "1Seeded" || modeName == "1exSeeded")
                {
                    c.suit = singleSuitSuit;
                }
                else
                {
                    c.suit = Convert.ToInt32(cardAttributes[1]);
                }

                c.value = Convert.ToInt32(cardAttributes[2]);
                dealNewCardToPile(c, allHands[Convert.ToInt32(cardAttributes[5])], cardAttributes[3] == "1" ? true : false, cardAttributes[4] == "1" ? true : false, Convert.ToInt32(cardAttributes[0]));
            }
        }

        string[] undoData = dataSegments[1].Split(',');

        foreach (string undoDatum in undoData)
        {
            if (undoDatum != string.Empty)
            {
                string[] undoAttributes = undoDatum.Split(':');

                Undo u = new Undo();

                //card
                foreach (CardInfo card in allCards)
                {
                    if (card.cardID == Convert.ToInt32(undoAttributes[0]))
                    {
                        u.card = card;
                        break;
                    }
                }

                u.fromPile = allHands[Convert.ToInt32(undoAttributes[1])];
                u.cardWasFacedown = undoAttributes[2] == "1" ? true : false;
                u.revealedCard = undoAttributes[3] == "1" ? true : false;
                u.toPile = allHands[Convert.ToInt32(undoAttributes[4])];

                undoHistory.Add(u);
            }
        }

        numUndos = Convert.ToInt32(dataSegments[2]);
        numMoves = Convert.ToInt32(dataSegments[3]);

        time = float.Parse(dataSegments[4]);

        if (dataSegments.Length > 5)
        {
            gameSeed = Convert.ToInt32(dataSegments[5]);
        }
        else
        {
            gameSeed = MileraExtensions.getRandomSeed();
        }

        // A restored game is unpaused and counts as fully dealt, so hints and saving work at once.
        paused = false;
        dealCompelte = true;
    }

    /// <summary>
    /// Deletes the save for the current mode: the file and its flag in seeded mode, or the
    /// EventPrefs key named after the mode otherwise.
    /// </summary>
    void clearGame()
    {
        if (seededMode)
        {
            if (File.Exists(getSeededSaveLocation()))
                File.Delete(getSeededSaveLocation());
            EventPrefs.DeleteKey(getEventPrefsSeededSaveName());
        }
        else
        {
            EventPrefs.DeleteKey("saveFile_" + modeName);
        }

        ObscuredPrefs.Save();
    }
}
