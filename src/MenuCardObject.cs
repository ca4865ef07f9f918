/*
 * Represents one menu card for a game mode. It fills its button labels with that mode's statistics
 * from ObscuredPrefs, keyed by saveCode. It switches between showing stats and play buttons when
 * selected and a single card button when collapsed. Start sets sorting orders so cards with a
 * higher cardLayer draw above lower ones. Awake computes normalY and expandedY, which
 * MainMenuManager uses as animation targets; play hides the menu and starts the mode chosen by
 * saveCode.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using TMPro;
using AUDIO;

public class MenuCardObject : MonoBehaviour
{
///////////////////////Member Variables///////////////////////
#region MemberVariables
#region Editor Settable
    [SerializeField]
    public UpDownManager gameManager;
    [SerializeField]
    public MainMenuManager menuManager;
    [SerializeField]
    public int cardLayer;
    [SerializeField]
    public int saveCode;
    [SerializeField]
    public TWButton bestTime;
    [SerializeField]
    public TWButton leastMoves;
    [SerializeField]
    public TWButton highscore;
    [SerializeField]
    public TWButton totalPlays;
    [SerializeField]
    public TWButton totalWins;
    [SerializeField]
    public TWButton undolessWins;
    [SerializeField]
    public TWButton playButton;
    [SerializeField]
    public TWButton cardButton;
    [SerializeField]
    public TextMeshPro topBar;
    [SerializeField]
    public TextMeshPro title;
    [SerializeField]
    public TextMeshPro cardFront;
    [SerializeField]
    public tk2dSprite shadow1;
    [SerializeField]
    public tk2dSprite shadow2;
    [SerializeField]
    public TextMeshPro faceBG;
    [SerializeField]
    public TextMeshPro faceExpression;
#endregion

#region Private
    /// <summary>
    /// Set by updateData; setButtonsActive touches undolessWins only when this is true, so
    /// updateData should run before buttons are toggled.
    /// </summary>
    private bool undolessVisible = false;
#endregion

#region Public
    /// <summary>
    /// Animation targets read by MainMenuManager; expandedY sits 2.46 units above the card's scene
    /// position.
    /// </summary>
    public float normalY, expandedY;
    public bool expanded; 
    /// <summary>
    /// Read in Awake, so its value must be set in the inspector rather than by code running later.
    /// </summary>
    public int reverseIndex = 0;
#endregion
#endregion

///////////////////////Instantiating Functions///////////////////////
#region InstantiatingFunctions
    void Awake()
    {
        normalY = transform.localPosition.y;
        expandedY = transform.localPosition.y+2.46f;
        expanded = false;

        // On screens other than 1125x2436, 4:3 or iPad, both targets move down by 0.15 per
        // reverseIndex; for example, reverseIndex 3 gives 0.45 lower.
        if (!(Screen.width == 1125 && Screen.height == 2436) &&
            !Mathf.Approximately(Screen.width/(float)Screen.height, 0.75f) && !SystemInfo.deviceModel.Contains("iPad"))
        {
            normalY -= (0.15f*reverseIndex);
            expandedY -= (0.15f*reverseIndex);
        }
    }


    void Start()
    {
        setLayers();
    }
#endregion

///////////////////////Update Functions///////////////////////
#region UpdateFunctions
    void Update()
    {
    }
#endregion

///////////////////////Public Functions///////////////////////
#region PublicFunctions
    public void setButtonsActive(bool active)
    {
        // Selected cards enable stats and play and disable the card button; collapsed cards do the
        // reverse, so a tap on the card body can select it.
        if(active)
        {
            bestTime.enable();
            leastMoves.enable();
            highscore.enable();
            totalPlays.enable();
            totalWins.enable();
            if(undolessVisible)
                undolessWins.enable();
            playButton.enable();
            cardButton.disable();
        }
        else
        {
            bestTime.disable();
            leastMoves.disable();
            highscore.disable();
            totalPlays.disable();
            totalWins.disable();
            if(undolessVisible)
                undolessWins.disable();
            playButton.disable();
            cardButton.enable();
        }        
    }

    /// <summary>
    /// Labels go to buttons whose names differ from their text: highscore shows best time,
    /// totalPlays shows fewest moves, bestTime shows highscore and leastMoves shows total plays.
    /// </summary>
    public void updateData()
    {
        // With no saved time, 1e8 is passed to timeToString for formatting.
        float time = ObscuredPrefs.GetFloat("bestTime_" + saveCode, 1e8f);
        highscore.text.text = "Best Time: " + gameManager.timeToString(time);
        
        int moves = ObscuredPrefs.GetInt("bestMoves_" + saveCode, 99999999);
        totalPlays.text.text = "Fewest Moves: ";
        // 99999999 is the default used when no record exists, shown as N/A.
        if (moves == 99999999)
        {
            totalPlays.text.text += "N/A";
        }
        else
        {
            totalPlays.text.text += moves;
        }

        int score = ObscuredPrefs.GetInt("bestScore_" + saveCode, 0);
        bestTime.text.text = "Highscore: ";
        // A score of 0 counts as no record.
        if (score == 0)
        {
            bestTime.text.text += "N/A";
        }
        else
        {
            bestTime.text.text += score;
        }

        int plays = ObscuredPrefs.GetInt("totalPlays_" + saveCode, 0);
        leastMoves.text.text = "Total Plays: " + plays;

        int wins = ObscuredPrefs.GetInt("totalWins_" + saveCode, 0);
        totalWins.text.text =  "Total Wins: " + wins;

        int undolessWinsValue = ObscuredPrefs.GetInt("bestUndos_" + saveCode, -99999999);
        
        // A negative value, including the default, hides the undo-less row; 0 or more shows it.
        if (undolessWinsValue < 0)
        {
            undolessVisible = false;
            undolessWins.gameObject.SetActive(false);
        }
        else
        {
            undolessVisible = true;
            undolessWins.gameObject.SetActive(true);
            undolessWins.text.text = "Undo-less Wins: " + undolessWinsValue;
        }
    }
#endregion

///////////////////////Pravite Functions///////////////////////
#region PrivateFunctions
    private void openLeaderboard(string board)
    {
        gameManager.gamecenter.showLeaderboard(board);
    }

    private void toggleVisiblity()
    {
        // Delegates to the manager, which also updates the other cards and saves this section.
        menuManager.expandCard(this);
    }

    private void play()
    {
        // The menu hides before the bars come in and the mode starts. saveCode 1 to 5 pick a suit
        // count and -1 picks extended single suit; any other code starts nothing.
        menuManager.hideMenu();
        gameManager.bringInBars();
        if (saveCode == 1)
            gameManager.start1Suit();
        else if (saveCode == 2)
            gameManager.start2Suit();
        else if (saveCode == 3)
            gameManager.start3Suit();
        else if (saveCode == 4)
            gameManager.start4Suit();
        else if (saveCode == 5)
            gameManager.start5Suit();
        else if (saveCode == -1)
            gameManager.start1SuitExtended();
    }
    
    private void setLayers()
    {
        // Each card owns the band 100+10*cardLayer to +4. For cardLayer 2, shadows are at 120, the
        // front at 121, the top bar at 122, text at 123 and the face expression at 124. The next
        // layer starts at 130, so bands never overlap.
        cardFront.sortingOrder = 100+10*cardLayer+1;
        topBar.sortingOrder = 100+10*cardLayer+2;
        title.sortingOrder = 100+10*cardLayer+3;
        bestTime.text.sortingOrder = 100+10*cardLayer+3;
        leastMoves.text.sortingOrder = 100+10*cardLayer+3;
        highscore.text.sortingOrder = 100+10*cardLayer+3;
        totalPlays.text.sortingOrder = 100+10*cardLayer+3;
        totalWins.text.sortingOrder = 100+10*cardLayer+3;
        undolessWins.text.sortingOrder = 100+10*cardLayer+3;
        playButton.text.sortingOrder = 100+10*cardLayer+3;
        playButton.alsoDisable.sortingOrder = 100+10*cardLayer+3;
        faceBG.sortingOrder = 100+10*cardLayer+3;
        faceExpression.sortingOrder = 100+10*cardLayer+4;
        shadow1.SortingOrder = 100+10*cardLayer;
        shadow2.SortingOrder = 100+10*cardLayer;
    }
#endregion
}
