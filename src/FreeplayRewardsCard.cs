/*
 * Shows a stamp card overlay that adds one stamp per call and, when the card fills, grants a
 * freeplay coin of one of two kinds, alternating between them. getStamp pauses the manager and
 * pushes hide onto the back stack. It then calls setupCard to restore the saved stamp count and
 * coin kind from ObscuredPrefs, and tweens the backdrop and card in. The card's move tween
 * completes into doStamp, which animates the next stamp, and that stamp's scale tween completes
 * into stampComplete, which counts the stamp and saves it. numStamps and fiveSuitCoinNext are
 * shared by these steps, so setupCard must load them before doStamp reads them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class FreeplayRewardsCard : MonoBehaviour {
    /// <summary>
    /// Paused by getStamp; hide clears its adManager.showingAd flag.
    /// </summary>
    public UpDownManager manager;
    public MainMenuManager mainMenu;
    public NotificationManager notifications;
    [Header ("-------------------------------------------------------------")]
    [Space (4)]
    public GameObject stampCardObject;
    /// <summary>
    /// Dimming sprite whose alpha is tweened between 0 and 0.68; Update reads its active state to
    /// tell whether the card is showing.
    /// </summary>
    public tk2dSprite backdrop;
    /// <summary>
    /// Disabled in getStamp and enabled again only by stampComplete, once the new stamp has been
    /// counted.
    /// </summary>
    public TWButton hideButton;

    [Header ("-------------------------------------------------------------")]
    [Space (4)]
    public GameObject[] stampObjects; // what gets activated

    /// <summary>
    /// Indexed in step with stampObjects; doStamp fades the entry at numStamps from alpha 0 to 1.
    /// </summary>
    public TMPro.TextMeshPro[] stamps; // stamp images with colors w/ alpha = 0
    public GameObject disableInfo;
    public GameObject fiveSuitInfo;
    public GameObject singleSuitInfo;

    /// <summary>
    /// Stamps already earned, loaded from prefs; it is also the index doStamp reveals next, and it
    /// wraps to 0 when it reaches stampObjects.Length.
    /// </summary>
    ObscuredInt numStamps;
    /// <summary>
    /// Chooses which coin a full card grants; it flips after each grant, so the two kinds
    /// alternate.
    /// </summary>
    ObscuredBool fiveSuitCoinNext;

    public void getStamp () {

        // Back is turned on again by the scale tween at the end of this method, after a 0.2 s
        // delay plus 0.5 s.
        NoodleBackHandler.instance.backEnabled = false;
        NoodleBackHandler.instance.PushToBackStack (hide);

        manager.paused = true;

        // Must run before the tweens start, because it loads numStamps, which doStamp uses as an
        // index once the move tween completes.
        setupCard ();

        backdrop.gameObject.SetActive (true);
        hideButton.disable ();
        // Reset to transparent before cancelling and restarting the fade, so a repeat call always
        // fades from alpha 0 to 0.68 over 0.3 s.
        backdrop.color = new Color (0, 0, 0, 0);
        LeanTween.cancel (backdrop.gameObject);
        LeanTween.value (backdrop.gameObject, backdrop.color, new Color (0.0f, 0.0f, 0.0f, 0.68f), 0.3f).setEase (LeanTweenType.easeOutCubic).setOnUpdate ((Color val) => {
            backdrop.color = val;
        });

        stampCardObject.SetActive (true);
        // The card starts 9 units below and at triple size; after 0.2 s both tweens bring it to y
        // 0 and scale 1 in 0.5 s.
        stampCardObject.transform.localPosition = stampCardObject.transform.localPosition.MoveYTo (-9f);
        stampCardObject.transform.localScale = new Vector3 (3, 3, 3);
        LeanTween.moveLocalY (stampCardObject, 0.0f, 0.5f).setDelay (0.2f).setEase (LeanTweenType.easeOutExpo).setOnComplete (doStamp);
        LeanTween.scale (stampCardObject, new Vector3 (1, 1, 1), 0.5f).setDelay (0.2f).setEase (LeanTweenType.easeOutExpo).setOnComplete (() => {
            NoodleBackHandler.instance.backEnabled = true;
        });
    }

    private void setupCard () {
        // Both defaults give a fresh card: no stamps, with the single suit coin next.
        numStamps = ObscuredPrefs.GetInt ("numStamps", 0);
        fiveSuitCoinNext = ObscuredPrefs.GetBool ("fiveSuitCoinNext", false);

        fiveSuitInfo.SetActive (fiveSuitCoinNext);
        singleSuitInfo.SetActive (!fiveSuitCoinNext);

        // Shows only stamps earned before this call; e.g. numStamps 3 activates indices 0 to 2 and
        // leaves index 3 for doStamp.
        for (int i = 0; i < stampObjects.Length; i++) {
            stampObjects[i].SetActive (i < numStamps);
        }

        // The ad-disable hint appears the first time a card is set up, and the flag is written at
        // once so later cards hide it.
        bool disableAdShown = ObscuredPrefs.GetBool ("AdDisableTutShown", false);
        if (!disableAdShown) {
            disableInfo.SetActive (true);
            ObscuredPrefs.SetBool ("AdDisableTutShown", true);
        } else {
            disableInfo.SetActive (false);
        }
    }

    /// <summary>
    /// Reveals the stamp at index numStamps, which still holds the old count, since stampComplete
    /// increments it only after these tweens end.
    /// </summary>
    private void doStamp () {
        stampObjects[numStamps].SetActive (true);
        // Alpha is forced to 0 so the fade below always starts from invisible.
        stamps[numStamps].color = new Color (stamps[numStamps].color.r, stamps[numStamps].color.g, stamps[numStamps].color.b, 0);

        stampObjects[numStamps].transform.localScale = new Vector3 (3, 3, 3);
        LeanTween.value (stampObjects[numStamps], stamps[numStamps].color, new Color (stamps[numStamps].color.r, stamps[numStamps].color.g, stamps[numStamps].color.b, 1), 0.5f).setEase (LeanTweenType.easeOutCubic).setDelay (0.2f).setOnUpdate ((Color val) => {
            stamps[numStamps].color = val;
        });

        LeanTween.scale (stampObjects[numStamps], new Vector3 (1, 1, 1), 0.5f).setDelay (0.2f).setEase (LeanTweenType.easeOutExpo).setOnComplete (stampComplete);
    }

    /// <summary>
    /// Plays the sound for the stamp just placed, numbered from 1 (hence the +1), before the count
    /// is incremented.
    /// </summary>
    void stampComplete () {

        AUDIO.AudioManager.PlayStamp (numStamps+1);

        hideButton.enable ();
        numStamps++;

        // Full card: e.g. with 10 stamp objects, a count of 9 becomes 10, one coin of the current
        // kind is added to its pref counter, the kind flips and the count resets to 0.
        if (numStamps == stampObjects.Length) {
            if (fiveSuitCoinNext) {
                notifications.add ("+1 Freeplay for <#f1a81f>Five Suit</color> <b>!");

                int fiveSuitCoins = ObscuredPrefs.GetInt ("fiveSuitCoins", 0);
                ObscuredPrefs.SetInt ("fiveSuitCoins", fiveSuitCoins + 1);

            } else {
                notifications.add ("+1 Freeplay for <#f1a81f>Ex Single Suit</color> <b>!");

                int exSingleSuitCoins = ObscuredPrefs.GetInt ("exSingleSuitCoins", 0);
                ObscuredPrefs.SetInt ("exSingleSuitCoins", exSingleSuitCoins + 1);

            }

            fiveSuitCoinNext = !fiveSuitCoinNext;
            numStamps = 0;
        }

        // Count and kind are written and saved after every stamp, so the next setupCard resumes
        // from here.
        ObscuredPrefs.SetInt ("numStamps", numStamps);
        ObscuredPrefs.SetBool ("fiveSuitCoinNext", fiveSuitCoinNext);

        ObscuredPrefs.Save ();

    }

    /// <summary>
    /// Pops the entry pushed in getStamp, then slides the card to y 9 and fades the backdrop out
    /// over 0.3 s, deactivating each when its tween ends; once the backdrop is inactive, Update no
    /// longer calls hide.
    /// </summary>
    private void hide () {
        NoodleBackHandler.instance.PopStack ();

        notifications.hideNotifier ();

        LeanTween.moveLocalY (stampCardObject, 9f, 0.3f).setEase (LeanTweenType.easeInExpo).setOnComplete (() => {
            stampCardObject.SetActive (false);
        });

        LeanTween.value (backdrop.gameObject, backdrop.color, new Color (0.0f, 0.0f, 0.0f, 0.0f), 0.3f).setEase (LeanTweenType.easeInCubic).setOnUpdate ((Color val) => {
            backdrop.color = val;
        }).setOnComplete (() => {
            backdrop.gameObject.SetActive (false);
        });
        manager.adManager.showingAd = false;
    }

    private void Update () {
        // Escape is only handled while the backdrop is active, i.e. while the card is up, and back
        // is enabled, i.e. once the intro has ended.
        if (Input.GetKeyDown (KeyCode.Escape) && backdrop.gameObject.activeSelf && NoodleBackHandler.instance.backEnabled) {
            hide ();
        }
    }
}
