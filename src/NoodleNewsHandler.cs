/*
 * Runs the consent popup at startup and starts analytics and ads according to the player's answer.
 * Start locks the tutorial buttons and raises showingGDPR until the popup's callback runs.
 * HandleGDPRDialog passes the consent choice to the analytics, ad and NoodleNewsClient sessions.
 * One second later, on a launch after the first, it may show a creative unless "100GamesWon" is
 * set. privacyButton reopens the popup and repeats the same handling.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class NoodleNewsHandler : MonoBehaviour
    {

    /// <summary>
    /// Read once in Start from the "firstLaunch" pref, before ExecuteAfterTime writes that pref, so
    /// it is true only on launches after the first. It is cleared after one creative is shown, so
    /// at most one creative is shown per run.
    /// </summary>
    private static bool afterFirstLaunch;

    private bool newsStateChanged = false;
    public AdManager adManager;

    public GameObject privacyButtonInMenu;
    /// <summary>
    /// Public and static so that other code can check whether the consent popup is open.
    /// </summary>
    public static bool showingGDPR;

    public TWButton[] tutorialButtons;

    void Start()
        {
        // Keeps this handler alive across scene loads, so the event subscriptions and the
        // coroutine survive.
        DontDestroyOnLoad(gameObject);
        afterFirstLaunch = PlayerPrefs.GetInt("firstLaunch", 0) != 0;

        showingGDPR = true;
        foreach (TWButton b in tutorialButtons)
            {
            b.disabled = true;
            }

        Noodle.Gdpr.UI.GdprConsentPopupWindow.ShowIfRequired((bool trackingAllowed) =>
            {
            HandleGDPRDialog(trackingAllowed);
            foreach (TWButton b in tutorialButtons)
                {
                b.disabled = false;
                }
            showingGDPR = false;
            });

        NoodleNewsClient.OnWillShowCreative += OnWillShowCreative;
        NoodleNewsClient.OnDidDismissCreative += OnDidDismissCreative;
        }



    private void HandleGDPRDialog(bool trackingAllowed)
        {
        if (trackingAllowed)
            {
            Prime31.FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", false);
            }
        Heyzap.HeyzapAds.SetGdprConsent(trackingAllowed);
        // The second argument is the inverse of the consent, so it is true when tracking was
        // refused.
        NoodleNewsClient.StartSession("google", !trackingAllowed);
        privacyButtonInMenu.SetActive(Noodle.Gdpr.Gdpr.IsGdprApplicable);
        // This also runs after privacyButton. By then afterFirstLaunch has already been cleared,
        // so a second creative is not shown.
        StartCoroutine(ExecuteAfterTime(1f));
        }


    IEnumerator ExecuteAfterTime(float time)
        {
            yield return new WaitForSeconds(time);

            if (afterFirstLaunch && !ObscuredPrefs.GetBool("100GamesWon", false))
                {
                NoodleNewsClient.ShowCreative();
                afterFirstLaunch = false;
                }

            // Written only after the check, which means the very first launch never shows a
            // creative.
            PlayerPrefs.SetInt("firstLaunch", 1);
        }



    void OnApplicationPause(bool pause)
        {
        }


    static public void moreGames()
        {
        NoodleNewsClient.ShowMoreGames();
        }

    void OnWillShowCreative(bool shouldMute) 
        {
        }

    void OnDidDismissCreative(bool positiveAction) 
        {
        }

    // Update is called once per frame
    void Update()
        {
        }


    public void privacyButton()
        {
        showingGDPR = true;
        Noodle.Gdpr.UI.GdprConsentPopupWindow.Show((bool trackingAllowed) =>
            {
            HandleGDPRDialog(trackingAllowed);
            showingGDPR = false;
            });
        }
    }
