/*
 * Wraps the IronSource SDK for interstitial, rewarded video and banner ads, turning SDK events
 * into ready flags and optional Action callbacks for other code. init must run first: it stores
 * the app info and flags, initialises ad units and subscribes to SDK events. Interstitial and
 * banner units are skipped when purchased, and rewarded video can be deferred to cacheVideo.
 * Interstitials keep themselves loaded: a load starts after init and after each close, and load or
 * show failures retry 60 seconds later through a coroutine that calls loadInterstitial by name.
 * Banners also need initBanners before show or hide do anything, and are reloaded when shown more
 * than 30 seconds after the last hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ISAdHandler : MonoBehaviour
{
    /// <summary>
    /// Each callback is null-checked before it is invoked, so any can be left unassigned.
    /// </summary>
    public Action  onInterstitialStart;
    public Action  onInterstitialEnd;
    public Action  onInterstitialFail;
    public Action  updateInterstitialReady;
    
    public Action  onVideoStart;
    public Action  onVideoEnd;
    public Action  onVideoReward;
    public Action  onVideoFail;
    public Action  updateVideoNotReady;
    public Action  updateVideoReady;

    public Action  onBannerStart;
    public Action  onBannerEnd;   

    /// <summary>
    /// These mirror SDK state; showInterstitial and showRewardedAd do nothing unless the matching
    /// flag is true.
    /// </summary>
    public bool interstitialReady = false;
    public bool rewardedReady = false;
    /// <summary>
    /// True between an ad's opened event and its closed event, for both interstitials and rewarded
    /// video.
    /// </summary>
    public bool displayingAd = false;

    private ObscuredBool inited = false;
    private ObscuredBool initedBanners = false;
    /// <summary>
    /// Blocks a second interstitial load while one is pending; cleared on ready, load failure, show
    /// failure and close.
    /// </summary>
    private ObscuredBool loadingInterstitial = false;

    /// <summary>
    /// Set in init when disableCache is true, so the rewarded video unit is initialised later by
    /// cacheVideo instead of in init.
    /// </summary>
    private ObscuredBool videoNeedsInit = false;
    private ObscuredString info = "";

    private ObscuredBool purchased = false;
    private ObscuredBool disableCache = false;

    private IronSourceBannerPosition bannerPosition = IronSourceBannerPosition.BOTTOM;
    private IronSourceBannerSize bannerSize = IronSourceBannerSize.BANNER;
    /// <summary>
    /// Time.time of the most recent hide; 0 means the banner has never been hidden.
    /// </summary>
    private float lastBannerHideTime = 0.0f;

	public void init(string info, bool purchased, bool disableCache)
    {
        this.info = info;
        this.purchased = purchased;
        this.disableCache = disableCache;
        
        inited = true;

        interstitialReady = false;
        loadingInterstitial = false;
        rewardedReady = false;
        displayingAd = false;

        // Listeners are told rewarded video is unavailable before any SDK availability event can
        // report otherwise.
        updateObjectsWhenRewardedNotReady();

        videoNeedsInit = this.disableCache;

        // When purchased, only rewarded video is initialised (and only if caching is not
        // disabled); no interstitial load is started.
        if (!purchased)
        {
            IronSource.Agent.init(info, IronSourceAdUnits.INTERSTITIAL);
            IronSource.Agent.init(info, IronSourceAdUnits.BANNER);
            
            if (!this.disableCache)
                IronSource.Agent.init(info, IronSourceAdUnits.REWARDED_VIDEO);
            
            loadInterstitial();
        }
        else
        {
            if (!this.disableCache)
                IronSource.Agent.init(info, IronSourceAdUnits.REWARDED_VIDEO);
        }

        IronSource.Agent.validateIntegration();

        registerRewardedEvents();
        registerInterstitialEvents();
    }

    /// <summary>
    /// Only stores size and position; iPad selects LARGE and top selects TOP. The banner is loaded
    /// with these on the next showBannerAd that reloads.
    /// </summary>
    public void initBanners(bool iPad, bool top)
    {
        initedBanners = true;

        if (iPad)
            bannerSize = IronSourceBannerSize.LARGE;
        else
            bannerSize = IronSourceBannerSize.BANNER;

        if (top)
            bannerPosition = IronSourceBannerPosition.TOP;
        else
            bannerPosition = IronSourceBannerPosition.BOTTOM;

    }

    /// <summary>
    /// Only the flag changes; loadInterstitial checks it, so later loads stop once purchased, but
    /// units already initialised stay as they are.
    /// </summary>
    public void updatePurchased(bool isPurchased)
    {
        purchased = isPurchased;
    }

    public void showBannerAd()
    {
        if (inited && initedBanners)
        {
            // lastBannerHideTime stays 0 until the first hide, so the Approximately check
            // forces a load on the first show even when Time.time is still under 30.
            if (Time.time - lastBannerHideTime > 30 || Mathf.Approximately(lastBannerHideTime, 0.0f))
            {
                // The old banner is destroyed before a new one loads. Example: hidden at 100 s and
                // shown at 135 s gives 35 > 30, so it reloads; shown at 120 s it reuses the
                // existing banner.
                IronSource.Agent.destroyBanner();
                loadNewBanner();
            }

            // Display runs on every show, whether or not a reload happened.
            IronSource.Agent.displayBanner();

            if (onBannerStart != null)
                onBannerStart();
        }
    }

    public void hideBannerAd()
    {
        if (inited && initedBanners)
        {
            // Recorded so the next showBannerAd can decide whether to reload.
            lastBannerHideTime = Time.time;
            IronSource.Agent.hideBanner();
            
            if (onBannerEnd != null)
                onBannerEnd();
        }
    }

    public void showRewardedAd()
    {
        if (inited && rewardedReady)
        {
            IronSource.Agent.showRewardedVideo();
        }
    }

    public void showInterstitial()
    {
        if (inited && interstitialReady)
        {
            IronSource.Agent.showInterstitial();
        }
    }

    /// <summary>
    /// One-shot: clearing videoNeedsInit first makes repeat calls do nothing. It also does nothing
    /// before init or when caching was not disabled.
    /// </summary>
    public void cacheVideo()
    {
        if (inited && videoNeedsInit)
        {
            videoNeedsInit = false;
            IronSource.Agent.init(info, IronSourceAdUnits.REWARDED_VIDEO);
        }
    }

    #region Unity Events

    /// <summary>
    /// Forwards Unity's pause and resume state to the SDK.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    private void registerRewardedEvents()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }

    private void registerInterstitialEvents()
    {
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }

    private void updateObjectsWhenRewardedNotReady()
    {
        if (updateVideoNotReady != null)
            updateVideoNotReady();
    }

    private void updateObjectsWhenRewardedReady()
    {
        if (updateVideoReady != null)
            updateVideoReady();
    }

    #region Rewarded Video callbacks
    void RewardedVideoAdOpenedEvent()
    {
        displayingAd = true;

        if (onVideoStart != null)
            onVideoStart();
    }

    void RewardedVideoAdClosedEvent()
    {
        displayingAd = false;

        if (onVideoEnd != null)
            onVideoEnd();
    }

    /// <summary>
    /// Availability drives rewardedReady and notifies listeners of either state, so UI can both
    /// show and hide rewarded options.
    /// </summary>
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        rewardedReady = available;

        if (rewardedReady)
            updateObjectsWhenRewardedReady();
        else
            updateObjectsWhenRewardedNotReady();
    }

    void RewardedVideoAdStartedEvent()
    {
    }

    void RewardedVideoAdEndedEvent()
    {
    }

    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        if (onVideoReward != null)
            onVideoReward();
    }

    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        if (onVideoFail != null)
            onVideoFail();
    }
    #endregion

    #region Interstitial events
    /// <summary>
    /// Clearing the pending flag lets the retried loadInterstitial pass its guard after the
    /// 60-second wait.
    /// </summary>
    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        loadingInterstitial = false;
        StartCoroutine(launchFunctionIn(60.0f, "loadInterstitial"));
    }

    void InterstitialAdShowSucceededEvent()
    {

    }

    /// <summary>
    /// Clearing both flags lets the retry load run, and the failure callback fires immediately.
    /// </summary>
    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        interstitialReady = false;
        loadingInterstitial = false;
        StartCoroutine(launchFunctionIn(60.0f, "loadInterstitial"));

        if (onInterstitialFail != null)
            onInterstitialFail();
    }

    void InterstitialAdClickedEvent()
    {

    }

    /// <summary>
    /// Called by name via SendMessage from launchFunctionIn, so renaming it silently breaks the
    /// retry path. All three guards must pass before a load is requested.
    /// </summary>
    public void loadInterstitial()
    {
        if (!interstitialReady && !loadingInterstitial && !purchased)
        {
            loadingInterstitial = true;
            IronSource.Agent.loadInterstitial();
        }
    }

    /// <summary>
    /// Flags are reset before loading so the guard in loadInterstitial passes and the next
    /// interstitial is requested right away.
    /// </summary>
    void InterstitialAdClosedEvent()
    {
        if (onInterstitialEnd != null)
            onInterstitialEnd();

        displayingAd = false;

        interstitialReady = false;
        loadingInterstitial = false;
        loadInterstitial();
    }

    /// <summary>
    /// Clears the pending flag so a later close or failure can start a new load.
    /// </summary>
    void InterstitialAdReadyEvent()
    {
        interstitialReady = true;
        loadingInterstitial = false;

        Debug.Log("ADS: interstitial ready");

        if (updateInterstitialReady != null)
            updateInterstitialReady();
    }

    void InterstitialAdOpenedEvent()
    {
        displayingAd = true;

        if (onInterstitialStart != null)
            onInterstitialStart();
    }
    #endregion

    #endregion

    /// <summary>
    /// Uses the size and position chosen in initBanners, or the BANNER and BOTTOM defaults if it
    /// was never called.
    /// </summary>
    void loadNewBanner()
    {
        IronSource.Agent.loadBanner(bannerSize, bannerPosition);
    }

    /// <summary>
    /// SendMessage calls the named method on every component of this GameObject that has it.
    /// </summary>
    IEnumerator launchFunctionIn(float waitTime, string func)
    {
        yield return new WaitForSeconds(waitTime);
        gameObject.SendMessage(func);
    }
}
