/*
 * Drives the title-card main menu, moving between a choice screen with mode buttons, an expanded
 * menu of stacked MenuCardObject cards and a numbered-deals view with LeanTween animations. Each
 * screen entry clears, pushes or pops NoodleBackHandler's back stack and turns back off until its
 * animation ends. A completion callback or a coroutine turns it back on. Cards are snapped 18
 * units below their target at scale 8, then tweened up to their expanded or normal Y at scale
 * 4.98. The last opened section is saved in ObscuredPrefs by expandCard and restored by showMenu,
 * and Update refreshes card statistics whenever iCloud flags new data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using PridaLia;
using Library.Scripts.UI.DisplayCollection;
using TMPro;
using AUDIO;

/// <summary>
/// MenuCardObject reaches this class through a serialized reference to call expandCard and
/// hideMenu.
/// </summary>
public class MainMenuManager : Singleton<MainMenuManager>
{
///////////////////////Member Variables///////////////////////
#region MemberVariables
#region Editor Settable
    [SerializeField]
    public GameObject titleCard;
    [SerializeField]
    public GameObject titleCardOptions;
    [SerializeField]
    public GameObject titleCardAchievements;
    [SerializeField]
    public GameObject titleCardBack;
    [SerializeField]
    public GameObject modeButtons;
    [SerializeField]
    public MenuCardObject[] menucards;
    [SerializeField]
    public DisplayableItem numberedDealsDisplay;
    [SerializeField]
    public GameObject mainMenuContent;
    [SerializeField]
    public AnimationCurve cardCurve;
    /// <summary>
    /// Set true by showMenu and false by Start and hideMenu.
    /// </summary>
    [SerializeField]
    public bool visible = false;

    [SerializeField]
    public TextMeshPro freeplaySingle;

    [SerializeField]
    public TextMeshPro freeplayFive;

    [SerializeField]
    public PurchaseManager purchaseManager;
    [SerializeField]
    public StoreKitManager storekitManager;
    [SerializeField]
    public iCloudHandler iCloud;

    [SerializeField]
    public GameObject moreGames;

    [SerializeField]
    public TWButton moreGamesButton;

    [SerializeField]
    public NumberedDecksDisplayableItem numberedDeckView;
#endregion

#endregion

///////////////////////Instantiating Functions///////////////////////
#region InstantiatingFunctions

    void Start()
    {
        visible = false;
        // Setting visible on and then off runs both states through the display before leaving it
        // hidden.
        numberedDealsDisplay.visible = true;
        numberedDealsDisplay.visible = false;
    }

#endregion

///////////////////////Update Functions///////////////////////
#region UpdateFunctions

    void Update()
    {
        // The flag is cleared before refreshing, so each iCloud change triggers exactly one
        // refresh pass.
        if (iCloud.mainMenuNeedsUpdate)
        {
            iCloud.mainMenuNeedsUpdate = false;

            for (int i = 0; i < menucards.Length; i++)
            {
                menucards[i].updateData();
            }
        }
    }

#endregion

///////////////////////Public Functions///////////////////////
#region PublicFunctions

    public void backFromNumberDecks()
    {
        // Back stays off until showMenuChoice's title-card tween completes; the 0.25 s delay holds
        // the menu back briefly as the numbered view hides.
        NoodleBackHandler.instance.backEnabled = false;

        numberedDeckView.visible = false;
        showMenuChoice(0.25f);
    }

    /// <summary>
    /// Returns to the choice screen as the root: the back stack is cleared and nothing is pushed.
    /// </summary>
    public void showMenuChoice(float delay=0.0f)
    {
        NoodleBackHandler.instance.ClearStack();
        STFJ.GamesOverlayManager.SetVisible(true);

        mainMenuContent.SetActive(true);

        //compute the y position of the title card
        float yPos = 1.219623f+iPhoneXAdjust.menuTitleCardLayoutAdjust;
        // Title-card Y: base 1.219623 plus the iPhone X adjustment, lowered by 0.85 unless the
        // screen is 1125x2436, exactly 4:3 (e.g. 1536x2048 gives 0.75) or an iPad. For example,
        // 1080x1920 gives 0.5625, so it is lowered.
        if (!(Screen.width == 1125 && Screen.height == 2436) &&
            !Mathf.Approximately(Screen.width/(float)Screen.height, 0.75f) && !SystemInfo.deviceModel.Contains("iPad"))
        {
            yPos -= (0.85f);
        }

        //move title card down
        titleCard.transform.localPosition = titleCard.transform.localPosition.MoveYTo(-16.780376f);
        // Snapping the title card below the screen at scale 8 makes the tween start from the same
        // place every time.
        titleCard.transform.localScale = new Vector3(8.0f, 8.0f, 8.0f);

        //move card down
        foreach (MenuCardObject card in menucards)
        {
            // Cards are only parked off-screen here; the choice screen does not animate them in.
            card.transform.localPosition = card.transform.localPosition.MoveYTo(card.expandedY-18.0f);
            card.transform.localScale = new Vector3(8.0f, 8.0f, 8.0f);
        }

        //activate proper children
        titleCardOptions.SetActive(false);
        titleCardAchievements.SetActive(false);
        titleCardBack.SetActive(false);
        modeButtons.SetActive(true);

        //Animate everything  in
        LeanTween.moveLocalY(titleCard, yPos-1.0f, 0.5f).setDelay(delay).setEase(LeanTweenType.easeOutExpo)
            .setOnComplete(delegate ()
            {
                // Back re-enables only once the title card settles at yPos-1, one unit lower than
                // in showMenu, where transitionFromChoiceMenu later raises it.
                NoodleBackHandler.instance.backEnabled = true;
            });
        LeanTween.scale(titleCard, new Vector3(4.98f, 4.98f, 4.98f), 0.5f).setDelay(delay).setEase(LeanTweenType.easeOutExpo);
        // Deal sound plays 0.2 s after the title-card tween starts.
        StartCoroutine(playDealAfterDelay(delay+0.2f));
    }

    /// <summary>
    /// With the transition flag set, showMenu skips snapping the title card down and rescaling it,
    /// so it just slides from yPos-1 up to yPos.
    /// </summary>
    public void transitionFromChoiceMenu()
    {
        showMenu(0.0f, true);

        modeButtons.SetActive(false);
    }

    /// <summary>
    /// Pushing backFromNumberDecks makes back return to the choice screen. Back stays off until the
    /// title card has dropped and the menu content is deactivated.
    /// </summary>
    public void goToNumberedDeals()
    {
        NoodleBackHandler.instance.PushToBackStack(backFromNumberDecks);
        NoodleBackHandler.instance.backEnabled = false;

        STFJ.GamesOverlayManager.SetVisible(false);

        LeanTween.moveLocalY(titleCard, -16.780376f, 0.3f).setOnStart(
            delegate ()
            {
                AudioManager.PlayDrop();
            }
        ).setOnComplete(
            delegate()
            {
                mainMenuContent.SetActive(false);
                NoodleBackHandler.instance.backEnabled = true;
            }
        ).setDelay(0.0f).setEase(LeanTweenType.easeInExpo);

        // The numbered-deals display is shown at once, while the title card is still dropping.
        numberedDealsDisplay.visible = true;
    }

    /// <summary>
    /// Returns early while the title card is active but the back indicator is not yet shown, i.e.
    /// before showMenu's showBackAfterDelay has run. Otherwise it pops the entry showMenu pushed.
    /// </summary>
    public void backToMenuOptions()
    {
        if (!titleCardBack.gameObject.activeSelf && titleCard.gameObject.activeSelf)
        {
            return;
        }
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.backEnabled = false;

        STFJ.GamesOverlayManager.SetVisible(true);

        //compute the y position of the title card
        float yPos = 1.219623f+iPhoneXAdjust.menuTitleCardLayoutAdjust;
        if (!(Screen.width == 1125 &&  
            Screen.height == 2436) &&
            !Mathf.Approximately(Screen.width/(float)Screen.height, 0.75f) && 
            !SystemInfo.deviceModel.Contains("iPad"))
        {
            yPos -= (0.85f);
        }


        //Animate everything  in
        float delay=0.0f;
        // Cards drop in reverse order, 0.01 s apart. With 4 cards, delay ends at 0.04, so the
        // title card rises from 0.34 s, after the 0.3 s drops.
        for (int i=menucards.Length-1; i>=0; i--)
        {
            LeanTween.moveLocalY(menucards[i].gameObject, (menucards[i].expanded?menucards[i].expandedY:menucards[i].normalY)-18.0f, 0.3f).setOnStart(
                delegate()
                {
                }
            ).setDelay(delay).setEase(LeanTweenType.easeInExpo);
            delay += 0.01f;
        }

        storekitManager.hideTab();

        titleCardOptions.SetActive(false);
        titleCardAchievements.SetActive(false);
        titleCardBack.SetActive(false);
        // Back re-enables when the title card reaches the choice-screen position yPos-1.
        LeanTween.moveLocalY(titleCard, yPos-1.0f, 0.5f).setDelay(delay+0.3f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate()
        {
            NoodleBackHandler.instance.backEnabled = true;
        });

        modeButtons.SetActive(true);
        hideMoreGames(delay);
    }

    /// <summary>
    /// The delay parameter is ignored.
    /// </summary>
    public void showSeededMenu(float delay=0.0f)
    {
        goToNumberedDeals();
    }

    /// <summary>
    /// Builds the expanded card menu. Back is set to return to the choice screen and is re-enabled
    /// only after the full entrance animation.
    /// </summary>
    public void showMenu(float delay=0.0f, bool transitionFromChoiceMenu=false)
    {
        NoodleBackHandler.instance.ClearStack();
        NoodleBackHandler.instance.PushToBackStack(backToMenuOptions);
        NoodleBackHandler.instance.backEnabled = false;

        titleCardOptions.SetActive(true);
        titleCardAchievements.SetActive(true);

        STFJ.GamesOverlayManager.SetVisible(true);

        visible = true;
        // Defaults to 0, so the first card is the selected section when nothing has been saved.
        int lastSection = ObscuredPrefs.GetInt("lastOpenedSection", 0);

        mainMenuContent.SetActive(true);
        storekitManager.showTab();

        // Purchased users see no counter. Otherwise, e.g., 1 gives "1 play remaining" and 3 gives
        // "3 plays remaining".
        if(purchaseManager.isPurchased())
        {
            freeplaySingle.text = freeplayFive.text = string.Empty;
        }
        else
        {
            int freePlaysRemainingSingle = ObscuredPrefs.GetInt("exSingleSuitCoins", 0);
            int freePlaysRemainingFive = ObscuredPrefs.GetInt("fiveSuitCoins", 0);

            if (freePlaysRemainingSingle == 0)
                freeplaySingle.text = "no plays remaining";
            else if (freePlaysRemainingSingle == 1)
                freeplaySingle.text = freePlaysRemainingSingle + " play remaining";
            else
                freeplaySingle.text = freePlaysRemainingSingle + " plays remaining";

            // The in-progress note is added only when no plays remain and a save exists; <#000000>
            // is a TextMeshPro colour tag.
            if (ObscuredPrefs.HasKey("saveFile_1ex") && freePlaysRemainingSingle == 0)
            {
                freeplaySingle.text += "\n" + "<#000000>" + "*game in progress";
            }

            if (freePlaysRemainingFive == 0)
                freeplayFive.text = "no plays remaining";
            else if (freePlaysRemainingFive == 1)
                freeplayFive.text = freePlaysRemainingFive + " play remaining";
            else
                freeplayFive.text = freePlaysRemainingFive + " plays remaining";

            if (ObscuredPrefs.HasKey("saveFile_5") && freePlaysRemainingFive == 0)
            {
                freeplayFive.text += "\n" + "<#000000>" + "*game in progress";
            }
        }

        //expand selected section
        for (int i=0; i<menucards.Length; i++)
        {
            menucards[i].updateData();
            // Cards up to and including lastSection are expanded. For lastSection 2, cards 0 to 2
            // are expanded and later ones stay normal, and only card 2 gets active buttons.
            menucards[i].expanded = (i<=lastSection);
            menucards[i].setButtonsActive(lastSection == i);
        }

        // When transitioning, the title card keeps its choice-screen position and scale instead of
        // being snapped below the screen.
        if (!transitionFromChoiceMenu)
        {
            //move title card down
            titleCard.transform.localPosition = titleCard.transform.localPosition.MoveYTo(-16.780376f);
            titleCard.transform.localScale = new Vector3(8.0f, 8.0f, 8.0f);

            modeButtons.SetActive(false);
        }

        //move card down
        foreach(MenuCardObject card in menucards)
        {
            card.transform.localPosition = card.transform.localPosition.MoveYTo(
                (card.expanded?card.expandedY:card.normalY)-18.0f
            );
            card.transform.localScale = new Vector3(8.0f, 8.0f, 8.0f);
        }

        float yOffset = 0.0f;
        float yPos = 1.219623f+iPhoneXAdjust.menuTitleCardLayoutAdjust-yOffset;
        if (!(Screen.width == 1125 && Screen.height == 2436) &&
            !Mathf.Approximately(Screen.width/(float)Screen.height, 0.75f) && !SystemInfo.deviceModel.Contains("iPad"))
        {
            yPos -= (0.85f);
        }
        //Animate everything in
        if (transitionFromChoiceMenu)
        {
            // No scale tween here, because showMenuChoice already left the title card at 4.98.
            LeanTween.moveLocalY(titleCard, yPos, 0.5f).setDelay(delay).setEase(LeanTweenType.easeOutExpo);
        }
        else
        {
            LeanTween.moveLocalY(titleCard, yPos, 0.5f).setDelay(delay).setEase(LeanTweenType.easeOutExpo);
            LeanTween.scale(titleCard, new Vector3(4.98f, 4.98f, 4.98f), 0.5f).setDelay(delay).setEase(LeanTweenType.easeOutExpo);
            StartCoroutine(playDealAfterDelay(delay+0.2f));
            // Cards wait 0.2 s longer so they follow the title card in.
            delay += 0.2f;
        }

        foreach(MenuCardObject card in menucards)
        {
            // Each card starts 0.1 s after the previous one, and its deal sound plays 0.6 s into
            // its tween. With 3 cards on the non-transition path, delays are 0.2, 0.3 and 0.4.
            LeanTween.moveLocalY(card.gameObject, (card.expanded?card.expandedY:card.normalY) + iPhoneXAdjust.menuCardLayoutAdjust, 0.8f).setDelay(delay).setEase(cardCurve);
            LeanTween.scale(card.gameObject, new Vector3(4.98f, 4.98f, 4.98f), 0.8f).setDelay(delay).setEase(LeanTweenType.easeOutExpo);
            StartCoroutine(playDealAfterDelay(delay+0.6f));
            delay += 0.1f;
        }

        // More Games slides in after the last card starts. Back, its indicator and a deal sound
        // come 1.2 s after that.
        showMoreGames(delay);
        StartCoroutine(showBackAfterDelay(delay+1.2f));
    }

    private void showMoreGames(float delay)
    {
        LeanTween.moveLocalY(moreGames, 6.54f+iPhoneXAdjust.moreGamesY, 0.8f).setDelay(delay).setEaseOutElastic().setOnComplete(delegate()
        {
            moreGamesButton.enable();
        });
    }

    /// <summary>
    /// Waits, then shows the back indicator, plays the deal sound and re-enables back.
    /// </summary>
    IEnumerator showBackAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        titleCardBack.SetActive(true);
        AudioManager.PlayDeal();
        NoodleBackHandler.instance.backEnabled = true;
    }

    IEnumerator playDealAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        AudioManager.PlayDeal();
    }

    /// <summary>
    /// StopAllCoroutines cancels pending deal sounds and showBackAfterDelay, so the back indicator
    /// cannot reappear after the menu hides.
    /// </summary>
    public void hideMenu(float delay=0.0f)
    {
        titleCardBack.SetActive(false);

        STFJ.GamesOverlayManager.SetVisible(false);

        storekitManager.hideTab();

        visible = false;
        StopAllCoroutines();

        // Cards drop in reverse order, 0.01 s apart, with the delay carried on to the title card.
        for (int i=menucards.Length-1; i>=0; i--)
        {
            LeanTween.moveLocalY(menucards[i].gameObject, (menucards[i].expanded?menucards[i].expandedY:menucards[i].normalY)-18.0f, 0.3f).setOnStart(
                delegate()
                {
                }
            ).setDelay(delay).setEase(LeanTweenType.easeInExpo);
            delay += 0.01f;
        }

        // The title card drops after all cards, and the menu content is deactivated only when its
        // tween completes.
        LeanTween.moveLocalY(titleCard, -16.780376f, 0.3f).setOnStart(
            delegate()
            {
                AudioManager.PlayDrop();
            }
        ).setOnComplete(
            delegate()
            {
                mainMenuContent.SetActive(false);
            }
        ).setDelay(delay).setEase(LeanTweenType.easeInExpo);

        hideMoreGames(delay);
    }

    /// <summary>
    /// The button is disabled immediately while the panel slides up to Y 9.0.
    /// </summary>
    private void hideMoreGames(float delay)
    {
        moreGamesButton.disable();
        LeanTween.moveLocalY(moreGames, 9.0f, 0.8f).setDelay(delay);
    }


    /// <summary>
    /// Accordion layout: every card up to and including the chosen one expands, and later ones
    /// collapse. For three cards with index 1 chosen, cards 0 and 1 expand, card 2 collapses, and 1
    /// is saved. If the card is not in menucards, all expand and nothing is saved.
    /// </summary>
    public void expandCard(MenuCardObject cardToExpand)
	{
        bool pastChosenCard = false;
        int sectionIndex = 0;
		foreach(MenuCardObject card in menucards)
		{
			if(pastChosenCard)
			{
				LeanTween.moveLocalY(card.gameObject, card.normalY+iPhoneXAdjust.menuCardLayoutAdjust, 0.3f).setEase(LeanTweenType.easeOutExpo);
				card.expanded = false;
			}
			else
			{
				LeanTween.moveLocalY(card.gameObject, card.expandedY+iPhoneXAdjust.menuCardLayoutAdjust, 0.3f).setEase(LeanTweenType.easeOutExpo);
				card.expanded = true;
			}

            //if we're expanding this card, enable the buttons on the card being expanded
			if(card == cardToExpand)
			{
				pastChosenCard = true;
                card.setButtonsActive(true);

                // Saved and flushed immediately so the next showMenu reopens this section.
                ObscuredPrefs.SetInt("lastOpenedSection", sectionIndex);
                ObscuredPrefs.Save();
			}
			//otherwise disable their buttons
			else
			{
				card.setButtonsActive(false);
			}

            sectionIndex++;
		}
	}
#endregion
}
