/*
 * Decides, on each call to ShowVideoInterstitial, whether to show a video interstitial through
 * HeyzapAdManager, counting calls without an ad in levelsSinceLastAd, which is saved to
 * ObscuredPrefs. Start wires the callbacks: an interstitial start pauses the game, and a completed
 * one unpauses it, resets the count and awards a rewards-card stamp. Nothing is shown while
 * manager reports a purchase.
 */
using UnityEngine;
using com.heyzap.sdk.ads;
using AUDIO;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage;

public class AdManager : MonoBehaviour {
    public PurchaseManager manager;
    public ServerSettingsManager settings;
	public UpDownManager game;

	public FreeplayRewardsCard rewardsCard;
	public GameObject adRequestor;

    private ObscuredBool showAds;

    private ObscuredInt levelsSinceLastAd;
    public bool showingAd = false;

    public HeyzapAdManager ham;
    
    void Awake() {
        // Keeps this object across scene loads.
        DontDestroyOnLoad(gameObject);
	}
	
	private void startedInterstitial() {
		showingAd = true;
	}
	
	private void endedInterstitial(bool complete = true) {
		adRequestor.SetActive(false);
		showingAd = false;
	}
	
	private void startedVideo() {
		game.paused = true;
		showingAd = true;
	}

	private void endedVideoSuccess() {
		endedVideo(true);
	}

	private void endedVideoFail() {
		endedVideo(false);
	}

	private void endedVideo(bool complete = true) {
		game.paused = false;
		if (complete) {
			levelsSinceLastAd = 0;
			ObscuredPrefs.SetInt("levelsSinceLastAd", levelsSinceLastAd);
			ObscuredPrefs.Save();
			rewardsCard.getStamp();
		} else {
			Debug.Log("failed to show interstitial");
			showingAd = false;
		}
	}
	
	private void startedRewardedVideo() {
		showingAd = true;
	}
	
	private void finishedRewardedVideo() {
		showingAd = false;
	}
	
	private void onVideoReward() {
		
	}
	
	void Start () {
        showAds = !(bool)manager.isPurchased();
        levelsSinceLastAd = ObscuredPrefs.GetInt("levelsSinceLastAd", 0);

        ham.Init();
        // Interstitial callbacks go to the video handlers, not to startedInterstitial and
        // endedInterstitial.
        ham.onInterstitialStart = startedVideo;
        ham.onInterstitialEnd = endedVideoSuccess;
        ham.onInterstitialFail = endedVideoFail;
        
        ham.onVideoStart = startedRewardedVideo;
        ham.onVideoEnd = finishedRewardedVideo;
        ham.onVideoReward = onVideoReward;
		ham.onVideoFail = finishedRewardedVideo;

        // Fires when an interstitial finishes loading; it shows the ad only if adRequestor is
        // still active, which ShowVideoInterstitial sets when it starts a fetch.
        ham.updateInterstitialReady = updateInterstitialReady;
    }

    public void reInitShowAds() {
		showAds = !(bool)manager.isPurchased();
		ham.reInitShowAds();
	}

    public void updateInterstitialReady() {
        if (adRequestor.activeSelf)
            ShowVideoInterstitial();
    }

    public void hideAdRequestor() {
        adRequestor.SetActive(false);
    }
	
    public void ShowVideoInterstitial() {
		adRequestor.SetActive(false);
		Debug.Log ("Show Interstitial");

		if (!showAds) return;

		showingAd = true;
        // Shows an ad once the count reaches minLevels (from server settings, default 2) or the
        // PlayerPrefs key secondsSinceLastAd exceeds 120. With minLevels 2, a count of 1 becomes 2
        // with no ad. A count of 3 with nothing loaded becomes 4. At 5 or more, the requestor is
        // shown and a fetch starts.
        if (levelsSinceLastAd >= settings.getInt("minLevels", 2) || PlayerPrefs.GetInt("secondsSinceLastAd", 0) > 120) {
            if (ham.isVideoInterstitialReady()) {
                ham.ShowVideoInterstitial();
            } else {
                Debug.Log("SHOW WAIT TO LOAD AD");

                if (levelsSinceLastAd >= 5) {
                    adRequestor.SetActive(true);

                    ham.fetchVideoInterstitial();
                } else {
                    levelsSinceLastAd+=1;
                    showingAd = false;
                    endedInterstitial();
                }
            }
        } else {
            Debug.Log("just increase timer");            
            levelsSinceLastAd+=1;
            showingAd = false;
            endedInterstitial();
        }

        // Saved on every path, including when an ad starts; in that case the count is unchanged
        // until endedVideo resets it.
        ObscuredPrefs.SetInt("levelsSinceLastAd", levelsSinceLastAd);
        ObscuredPrefs.Save();

	}

    public bool isRewardedVideoAvailable() {
        return ham.isRewardedVideoAvailable();
    }

    public void showRewardedVideo() {
        if (!showAds) return;
        ham.showRewardedVideo();
    }

}
