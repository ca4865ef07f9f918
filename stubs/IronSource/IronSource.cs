// Stand-in for the ironSource ads SDK (IronSource.Agent, IronSourceEvents and their value types; not rebuilt):
// a plain ad network with fill. loadInterstitial -> ready a moment later; showInterstitial -> opened, show succeeded,
// closed a few simulated seconds later; rewarded video available after init, show -> opened, rewarded, closed;
// banners load and show. Every answer comes through IronSourceEvents on a later frame.
using System;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    public static readonly IronSourceBannerSize LARGE = new IronSourceBannerSize("LARGE");

    readonly string description;
    public IronSourceBannerSize(string description) { this.description = description; }
    public override string ToString() { return description; }
}

public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2
}

/// <summary>
/// Carries nothing in this stub, while the SDK's error offers its code and description through
/// getters.
/// </summary>
public class IronSourceError
{
}

/// <summary>
/// Empty in this stub, while the SDK's placement gives the placement name and the reward's name and
/// amount.
/// </summary>
public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    /// <summary>
    /// Never raised in this stub, since no shown ad can be clicked.
    /// </summary>
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    static IronSourceEvents() { Stubs.Loop.OnReset += Clear; }

    static void Clear()
    {
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdStartedEvent = null;
        onRewardedVideoAdEndedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdShowFailedEvent = null;
        onInterstitialAdReadyEvent = null;
        onInterstitialAdLoadFailedEvent = null;
        onInterstitialAdShowSucceededEvent = null;
        onInterstitialAdShowFailedEvent = null;
        onInterstitialAdClickedEvent = null;
        onInterstitialAdOpenedEvent = null;
        onInterstitialAdClosedEvent = null;
    }

    // Raised by the agent (the SDK's native side in the real thing).
    internal static void RewardedOpened() { if (onRewardedVideoAdOpenedEvent != null) onRewardedVideoAdOpenedEvent(); }
    internal static void RewardedClosed() { if (onRewardedVideoAdClosedEvent != null) onRewardedVideoAdClosedEvent(); }
    internal static void RewardedAvailability(bool a) { if (onRewardedVideoAvailabilityChangedEvent != null) onRewardedVideoAvailabilityChangedEvent(a); }
    internal static void RewardedStarted() { if (onRewardedVideoAdStartedEvent != null) onRewardedVideoAdStartedEvent(); }
    internal static void RewardedEnded() { if (onRewardedVideoAdEndedEvent != null) onRewardedVideoAdEndedEvent(); }
    internal static void Rewarded(IronSourcePlacement p) { if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(p); }
    internal static void RewardedShowFailed(IronSourceError e) { if (onRewardedVideoAdShowFailedEvent != null) onRewardedVideoAdShowFailedEvent(e); }
    internal static void InterstitialReady() { if (onInterstitialAdReadyEvent != null) onInterstitialAdReadyEvent(); }
    internal static void InterstitialShowSucceeded() { if (onInterstitialAdShowSucceededEvent != null) onInterstitialAdShowSucceededEvent(); }
    internal static void InterstitialShowFailed(IronSourceError e) { if (onInterstitialAdShowFailedEvent != null) onInterstitialAdShowFailedEvent(e); }
    internal static void InterstitialOpened() { if (onInterstitialAdOpenedEvent != null) onInterstitialAdOpenedEvent(); }
    internal static void InterstitialClosed() { if (onInterstitialAdClosedEvent != null) onInterstitialAdClosedEvent(); }
}

public class IronSource
{
    const float LoadSeconds = 0.5f;
    const float PlaySeconds = 3f;

    static IronSource agent;
    public static IronSource Agent
    {
        get
        {
            if (agent == null)
            {
                agent = new IronSource();
                Stubs.Loop.OnReset += agent.Clear;
            }
            return agent;
        }
    }

    bool interstitialLoading, interstitialReady, showing;
    bool rewardedInited, rewardedAvailable;
    bool bannerLoaded, bannerHidden;
    IronSourceBannerSize bannerSize;
    IronSourceBannerPosition bannerPosition;
    int generation, bannerGeneration;

    void Clear()
    {
        interstitialLoading = interstitialReady = showing = false;
        rewardedInited = rewardedAvailable = false;
        bannerLoaded = bannerHidden = false;
        generation++;
        bannerGeneration++;
    }

    void After(float seconds, Action action)
    {
        int gen = generation;
        Stubs.Loop.Later(seconds, () => { if (gen == generation) action(); });
    }

    /// <summary>
    /// The app key is ignored and only the rewarded unit starts loading, whereas the real agent
    /// initialises the SDK with the key for every listed unit.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        Debug.Log("[ironsource] init " + string.Join(",", adUnits));
        foreach (string unit in adUnits)
        {
            if (unit != IronSourceAdUnits.REWARDED_VIDEO) continue;
            if (!rewardedInited)
            {
                rewardedInited = true;
                LoadRewarded();
            }
            else if (rewardedAvailable)
            {
                // Initialising again tells the current availability again.
                After(0f, () => IronSourceEvents.RewardedAvailability(rewardedAvailable));
            }
        }
    }

    void LoadRewarded()
    {
        After(LoadSeconds, () => {
            rewardedAvailable = true;
            IronSourceEvents.RewardedAvailability(true);
        });
    }

    /// <summary>
    /// Always reports a valid integration, while the SDK's check logs what it finds about the
    /// installed adapters and settings.
    /// </summary>
    public void validateIntegration()
    {
        Debug.Log("[ironsource] integration valid");
    }

    /// <summary>
    /// Only logs the pause state, which the real agent passes on to the native SDK.
    /// </summary>
    public void onApplicationPause(bool isPaused)
    {
        Debug.Log("[ironsource] application pause " + isPaused);
    }

    /// <summary>
    /// Loading always succeeds, so onInterstitialAdLoadFailedEvent is never raised, unlike with the
    /// real agent when no ad fills.
    /// </summary>
    public void loadInterstitial()
    {
        if (interstitialLoading) return;
        if (interstitialReady)
        {
            // Already loaded: tell it again.
            After(0f, () => { if (interstitialReady) IronSourceEvents.InterstitialReady(); });
            return;
        }
        interstitialLoading = true;
        After(LoadSeconds, () => {
            interstitialLoading = false;
            interstitialReady = true;
            IronSourceEvents.InterstitialReady();
        });
    }

    public void showInterstitial()
    {
        if (!interstitialReady || showing)
        {
            After(0f, () => IronSourceEvents.InterstitialShowFailed(new IronSourceError()));
            return;
        }
        interstitialReady = false;
        showing = true;
        After(0f, () => {
            Console.WriteLine("[ad] interstitial playing");
            IronSourceEvents.InterstitialOpened();
            IronSourceEvents.InterstitialShowSucceeded();
            After(PlaySeconds, () => {
                showing = false;
                IronSourceEvents.InterstitialClosed();
            });
        });
    }

    public void showRewardedVideo()
    {
        if (!rewardedAvailable || showing)
        {
            After(0f, () => IronSourceEvents.RewardedShowFailed(new IronSourceError()));
            return;
        }
        rewardedAvailable = false;
        showing = true;
        After(0f, () => {
            Console.WriteLine("[ad] rewarded video playing");
            IronSourceEvents.RewardedOpened();
            IronSourceEvents.RewardedStarted();
            IronSourceEvents.RewardedAvailability(false);
            After(PlaySeconds, () => {
                showing = false;
                IronSourceEvents.RewardedEnded();
                IronSourceEvents.Rewarded(new IronSourcePlacement());
                IronSourceEvents.RewardedClosed();
                LoadRewarded();
            });
        });
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        bannerSize = size;
        bannerPosition = position;
        bannerLoaded = false;
        bannerHidden = false;
        int bgen = ++bannerGeneration;
        After(LoadSeconds, () => {
            if (bgen != bannerGeneration) return;
            bannerLoaded = true;
            Debug.Log("[ironsource] banner loaded");
            if (!bannerHidden) PrintBanner();
        });
    }

    void PrintBanner()
    {
        Console.WriteLine("[ad] banner " + bannerSize + " at " + bannerPosition);
    }

    public void displayBanner()
    {
        bool wasHidden = bannerHidden;
        bannerHidden = false;
        if (bannerLoaded && wasHidden) PrintBanner();
    }

    public void hideBanner()
    {
        bannerHidden = true;
        Debug.Log("[ironsource] banner hidden");
    }

    public void destroyBanner()
    {
        bannerLoaded = false;
        bannerGeneration++;
        Debug.Log("[ironsource] banner destroyed");
    }
}
