/*
 * Shows queued text banners one at a time. Update starts the front entry whenever nothing is
 * showing. showNotifier slides the banner in, notifierShown holds it for 5 seconds and then slides
 * it out. hidNotifier removes the front entry and clears the flag, so the next entry starts on a
 * following frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
    {
    public GameObject notification;
    public TMPro.TextMeshPro notificationText;
    /// <summary>
    /// The entry on screen stays at index 0 until hidNotifier removes it.
    /// </summary>
    private List<string> notifiersToShow;
    private bool showingNotifier;
    
    void Start()
        {
        notifiersToShow = new List<string>();
        showingNotifier = false;
        }

    void Update()
        {
        // The entry is not removed when it is shown, so this flag is what stops Update from
        // restarting the same banner every frame.
        if (!showingNotifier && notifiersToShow.Count > 0)
            {
            showNotifier(notifiersToShow[0]);
            }
        }

    public void add(string notificationText)
        {
        notifiersToShow.Add(notificationText);
        }

    public void testNotifier()
        {
        add("test notification!");
        }

    void showNotifier(string text)
        {
        showingNotifier = true;
        AUDIO.AudioManager.PlayNotificationSound();
        notificationText.text = text;
        notification.SetActive(true);
        LeanTween.cancel(notification);
        // The banner snaps to its hidden Y before sliding in, so every banner enters from the same
        // place even if the last tween was cut short.
        notification.transform.localPosition = notification.transform.localPosition.MoveYTo(12f + iPhoneXAdjust.notifierHideAdjust);
        LeanTween.moveLocalY(notification, 10.04f + iPhoneXAdjust.notifierShowAdjust, 0.35f)
            .setEase(LeanTweenType.easeOutCubic)
            .setOnComplete(notifierShown);
        }

    void notifierShown()
        {
        LeanTween.cancel(notification);
        notification.transform.localPosition = notification.transform.localPosition.MoveYTo(10.04f + iPhoneXAdjust.notifierShowAdjust);
        // Slides the banner back out after a 5-second delay, so a banner is on screen for about
        // 0.35 + 5 + 0.35 seconds.
        LeanTween.moveLocalY(notification, 12f + iPhoneXAdjust.notifierHideAdjust, 0.35f)
            .setDelay(5f)
            .setEase(LeanTweenType.easeInCubic)
            .setOnComplete(hidNotifier);
        }

    /// <summary>
    /// Dismisses the banner early by cancelling the pending delayed tween and sliding out now. It
    /// does nothing when no banner is showing.
    /// </summary>
    public void hideNotifier()
        {
        if (showingNotifier)
            {
            LeanTween.cancel(notification);
            LeanTween.moveLocalY(notification, 12f + iPhoneXAdjust.notifierHideAdjust, 0.35f)
                .setEase(LeanTweenType.easeInCubic)
                .setOnComplete(hidNotifier);
            }
        }

    void hidNotifier()
        {
        notifiersToShow.RemoveAt(0);
        showingNotifier = false;
        notification.SetActive(false);
        }
    }
