/*
 * Drives the options screen. show pushes hide onto the back stack, hides the main menu, locks the
 * paid buttons for players who have not purchased, refreshes every label, and animates the content
 * up from below. Each setting handler changes a value on UpDownManager or the audio manager and
 * refreshes its label. Most handlers also save the new value through ObscuredPrefs right away. The
 * back button is disabled during the transitions, and show re-enables it through
 * playDealAfterDelay.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class OptionsMenuManager : MonoBehaviour
    {
    public UpDownManager manager;
    public MainMenuManager mainMenu;

    public GameObject content;

    public Transform sampleCardsObject;
    [SpaceAttribute(4)]
    [Header("-------------------------------------------------------------")]
    public List<CardInfo> sampleCards;

    public ColorPalette colorPaletteManager;
    public BGPatternBuilder backgroundManager;
    public PurchaseManager purchaseManager;

    public TMPro.TextMeshPro TMP_bigNumbers;
    public TMPro.TextMeshPro TMP_suit;
    public TMPro.TextMeshPro TMP_ambientAudio;
    public TMPro.TextMeshPro TMP_conserveBattery;
    public TMPro.TextMeshPro TMP_clockMode;
    public TMPro.TextMeshPro TMP_haptics;

    public TWButton conserveBattery;

    public GameObject page1;
    public GameObject page2;

    /// <summary>
    /// These buttons are disabled unless purchaseManager reports a purchase. The check runs again
    /// on every show.
    /// </summary>
    public TWButton[] disableForFree;

    /// <summary>
    /// Set true in show and false only when hide's slide-out completes.
    /// </summary>
    public bool visible;
    void Start()
        {
        visible = false;
        // MoveXTo and MoveYTo replace the X and Y components of the chained vector, and Z is left
        // unchanged.
        sampleCardsObject.localPosition = sampleCardsObject.localPosition.MoveXTo(iPhoneXAdjust.optionsCardsX).MoveYTo(iPhoneXAdjust.optionsCardsY);
        sampleCardsObject.localScale = sampleCardsObject.localScale.MoveXTo(iPhoneXAdjust.optionsCardsScale).MoveYTo(iPhoneXAdjust.optionsCardsScale);
        }

    public void show()
        {
        NoodleBackHandler.instance.PushToBackStack(new NoodleBackHandler.BackDelegate(hide));
        NoodleBackHandler.instance.backEnabled = false;
        visible = true;
        mainMenu.hideMenu(0f);
        content.SetActive(true);

        if (!purchaseManager.isPurchased())
            {
            foreach (TWButton b in disableForFree)
                {
                b.disable();
                }
            }
        else
            {
            foreach (TWButton b in disableForFree)
                {
                b.enable();
                }
            }

        // The suit index is mapped to a character code starting at 67, so suit 0 gives code 67 and
        // suit 4 gives code 71.
        TMP_suit.text = Convert.ToChar(67 + manager.singleSuitSuit) + string.Empty;
        updateCardArt();
        setAmbientText();
        setClockModeText();
        setHapticsText();

        // The content starts below the screen, 18 units plus the adjust offset, at double scale.
        // After a 0.5 second delay both the position and the scale tween to rest.
        // playDealAfterDelay uses the same delay for the sound and for turning the back button
        // back on.
        content.transform.localPosition = content.transform.localPosition.MoveYTo(-1 * (18 + iPhoneXAdjust.optionsHideY));
        content.transform.localScale = new Vector3(2f, 2f, 2f);
        LeanTween.moveLocalY(content, 0f, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.scale(content, new Vector3(1f, 1f, 1f), 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutExpo);
        StartCoroutine(playDealAfterDelay(0.5f));

        if (manager.conserveBattery)
            {
            TMP_conserveBattery.text = "conserve battery: <#943572FF>on";
            }
        else
            {
            TMP_conserveBattery.text = "conserve battery: <#943572FF>off";
            }
        }

    public void hide()
        {
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.backEnabled = false;
        // Slides the content to -18 over 0.3 seconds, plays the drop sound when the slide starts,
        // and deactivates the content when it completes.
        LeanTween.moveLocalY(content, -18f, 0.3f)
            .setOnStart(() => { AUDIO.AudioManager.PlayDrop(); })
            .setOnComplete(() =>
                {
                content.SetActive(false);
                visible = false;
                })
            .setEase(LeanTweenType.easeInExpo);
        mainMenu.showMenu(0.4f, false);
        }

    System.Collections.IEnumerator playDealAfterDelay(float delay)
        {
        yield return new WaitForSeconds(delay);
        AUDIO.AudioManager.PlayDeal();
        NoodleBackHandler.instance.backEnabled = true;
        }

    /// <summary>
    /// Each cycle handler refreshes the card art because the palette or pattern changes how the
    /// sample cards look.
    /// </summary>
    void nextColor()
        {
        colorPaletteManager.nextPalette();
        updateCardArt();
        }

    void nextBackground()
        {
        backgroundManager.nextPattern();
        updateCardArt();
        }

    void nextCardBack()
        {
        colorPaletteManager.nextBackPalette();
        updateCardArt();
        }

    void nextAmbient()
        {
        AUDIO.AudioManager.NextAmbient();
        setAmbientText();
        }

    void setAmbientText()
        {
        // maxAmbient is checked first and means no ambient audio. Values 0 to 2 have names. Any
        // other value leaves the label as it was.
        if (AUDIO.AudioManager.curAmbient == AUDIO.AudioManager.maxAmbient)
            {
            TMP_ambientAudio.text = "ambient audio: <#943572FF>none";
            }
        else if (AUDIO.AudioManager.curAmbient == 0)
            {
            TMP_ambientAudio.text = "ambient audio: <#943572FF>ocean";
            }
        else if (AUDIO.AudioManager.curAmbient == 1)
            {
            TMP_ambientAudio.text = "ambient audio: <#943572FF>creek";
            }
        else if (AUDIO.AudioManager.curAmbient == 2)
            {
            TMP_ambientAudio.text = "ambient audio: <#943572FF>rainstorm";
            }
        }

    /// <summary>
    /// toggleClockMode keeps clockMode in the range 0 to 2, and each of those values has a label.
    /// </summary>
    void setClockModeText()
        {
        if (manager.clockMode == 0)
            {
            TMP_clockMode.text = "clock mode: <#943572FF>none";
            }
        else if (manager.clockMode == 1)
            {
            TMP_clockMode.text = "clock mode: <#943572FF>timer";
            }
        else if (manager.clockMode == 2)
            {
            TMP_clockMode.text = "clock mode: <#943572FF>clock";
            }
        }

    void setHapticsText()
        {
        // Only amounts 0 and 2 are recognised. Any other amount leaves the label unchanged, and
        // toggleHaptics then sets it to 2.
        int amount = AUDIO.AudioManager.GetHapticsAmt();
        if (amount == 0)
            {
            TMP_haptics.text = "haptics off";
            }
        else if (amount == 2)
            {
            TMP_haptics.text = "haptics on";
            }
        }

    private void updateCardArt()
        {
        if (manager.bigNumbers)
            {
            TMP_bigNumbers.text = "use small numbers";
            }
        else
            {
            TMP_bigNumbers.text = "use big numbers";
            }

        foreach (CardInfo card in sampleCards)
            {
            card.setupCardArt();
            }

        // The colour is taken from the current palette at index singleSuitSuit. That index runs
        // from 0 to 4, so each palette needs five suit colours.
        TMP_suit.color = colorPaletteManager.palettes[colorPaletteManager.curPalette].suits[manager.singleSuitSuit];
        }

    void toggleBigNumbers()
        {
        manager.bigNumbers = !manager.bigNumbers;
        updateCardArt();
        // Saved straight away, so the choice persists even if the menu is never closed.
        ObscuredPrefs.SetBool("bigNumbers", manager.bigNumbers);
        ObscuredPrefs.Save();
        }

    void toggleSingleSuit()
        {
        // Cycles through suits 0 to 4. For example, 4 becomes 5, which wraps to 0.
        manager.singleSuitSuit++;
        if (manager.singleSuitSuit == 5)
            {
            manager.singleSuitSuit = 0;
            }
        ObscuredPrefs.SetInt("singleSuitSuit", manager.singleSuitSuit);
        ObscuredPrefs.Save();
        TMP_suit.text = Convert.ToChar(67 + manager.singleSuitSuit) + string.Empty;
        TMP_suit.color = colorPaletteManager.palettes[colorPaletteManager.curPalette].suits[manager.singleSuitSuit];
        }

    void toggleConserveBattery()
        {
        manager.conserveBattery = !manager.conserveBattery;
        if (manager.conserveBattery)
            {
            TMP_conserveBattery.text = "conserve battery: <#943572FF>on";
            // Saved as a flag here. show refreshes only the label from manager.conserveBattery and
            // does not set the frame rate.
            Application.targetFrameRate = 30;
            }
        else
            {
            TMP_conserveBattery.text = "conserve battery: <#943572FF>off";
            Application.targetFrameRate = 60;
            }
        ObscuredPrefs.SetBool("conserveBattery", manager.conserveBattery);
        ObscuredPrefs.Save();
        }

    void toggleClockMode()
        {
        // Cycles clockMode 0, 1, 2 and back to 0. For example, 2 becomes 3, which wraps to 0.
        manager.clockMode++;
        if (manager.clockMode == 3)
            {
            manager.clockMode = 0;
            }
        setClockModeText();
        ObscuredPrefs.SetInt("clockMode", manager.clockMode);
        ObscuredPrefs.Save();
        }

    void toggleHaptics()
        {
        int amount = AUDIO.AudioManager.GetHapticsAmt();
        if (amount == 2)
            {
            AUDIO.AudioManager.SetHapticsAmt(0);
            }
        else
            {
            AUDIO.AudioManager.SetHapticsAmt(2);
            }
        setHapticsText();
        }

    /// <summary>
    /// Exactly one of the two pages is active after either call.
    /// </summary>
    void gotoPage1()
        {
        page1.SetActive(true);
        page2.SetActive(false);
        }

    void gotoPage2()
        {
        page1.SetActive(false);
        page2.SetActive(true);
        }
    }
