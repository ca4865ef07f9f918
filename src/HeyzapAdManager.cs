/*
 * Shows Heyzap interstitial, video and rewarded ads, but only while the player has not made the
 * purchase checked in Init. The Show methods check the SDK's availability and either show an ad or
 * start a fetch. The display listeners turn the SDK's state strings into updates of showingAd, the
 * game's pause flag, Flurry events and the public Action callbacks. A persisted counter makes
 * static interstitials wait until enough calls have passed without an ad. Init must run before any
 * Show call, because it decides showAds and registers the listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Heyzap;
using Prime31;
using CodeStage.AntiCheat.ObscuredTypes;

public class HeyzapAdManager : MonoBehaviour {

	/// <summary>
	/// Its isPurchased result decides showAds, both in Init and in reInitShowAds.
	/// </summary>
	public PurchaseManager manager;
	/// <summary>
	/// Provides the "minLevels" gate used by ShowInterstitial, with 2 as the default.
	/// </summary>
	public ServerSettingsManager settings;
	/// <summary>
	/// Its paused flag is set while a video ad is on screen and cleared when it hides.
	/// </summary>
	public UpDownManager game;
	public FreeplayRewardsCard rewardsCard;

	//var
	ObscuredBool showAds;
	/// <summary>
	/// Counts Show calls that ended without an ad on screen, and is stored under
	/// "levelsSinceLastAd" so it survives restarts. ShowInterstitial resets it when it shows an ad,
	/// and endedVideo resets it when a video hides.
	/// </summary>
	ObscuredInt levelsSinceLastAd;
	
	/// <summary>
	/// Set to true by the Show methods and by every "show" event, and set back to false when no ad
	/// appears, when an interstitial hides, or when a rewarded ad fails or finishes.
	/// </summary>
	public bool showingAd;
	public bool autoFetchVideos;
	
	/// <summary>
	/// The video listener raises this callback as well, so it fires for both static and video
	/// interstitials.
	/// </summary>
	public Action onInterstitialStart;
	public Action onInterstitialEnd;
	public Action onInterstitialFail;

	/// <summary>
	/// Raised on "available" from both the interstitial and the video listeners.
	/// </summary>
	public Action updateInterstitialReady;

	/// <summary>
	/// The onVideo callbacks are raised only by the rewarded (incentivized) listener, not by the
	/// HZVideoAd listener.
	/// </summary>
	public Action onVideoStart;
	public Action onVideoEnd;
	public Action onVideoReward;
	public Action onVideoFail;

	void Awake() {
		// Keeps the manager, along with its registered listeners and callbacks, alive across scene
		// loads.
		DontDestroyOnLoad(this.gameObject);
	}
	
	void startedInterstitial()
	{
		showingAd = true;
	}
	
	void endedInterstitial( bool complete = true )
	{
		showingAd = false;
	}
	
	void startedVideo()
	{
		game.paused = true;
		showingAd = true;
	}
	
	/// <summary>
	/// Besides unpausing the game, this zeroes both the level counter and the "secondsSinceLastAd"
	/// PlayerPrefs value, so a video restarts the interstitial spacing.
	/// </summary>
	void endedVideo( bool complete = true )
	{
		levelsSinceLastAd = 0;
		PlayerPrefs.SetInt( "secondsSinceLastAd", 0 );
		game.paused = false;
	}
	
	void startedRewardedVideo()
	{
		showingAd = true;
	}
	
	void finishedRewardedVideo( bool complete )
	{
		showingAd = false;
	}

	public void Init()
	{
		// A purchase turns ads off. In that case the listeners are not registered and no video is
		// fetched.
		showAds = !manager.isPurchased();
		levelsSinceLastAd = ObscuredPrefs.GetInt("levelsSinceLastAd", 0);

		if (showAds) {
			// The two Start calls differ only in their second argument, and showAds decides which
			// one runs.
			HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", 16);
			
			// The listeners must be set before the first fetch so the "available" and "show"
			// events reach this class.
			setupVideoListener();
			setupInterstitialListener();
			setupIncentivizedListener();
				
			// Fetching up front lets the first ShowVideoInterstitial find a video that is already
			// loaded.
			HZVideoAd.Fetch();
		}
		else {
			HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", 17);	
		}
			
		if (autoFetchVideos) {
			Debug.Log("ad autofetched");
		}
 	}

	public void reInitShowAds()
	{
		Debug.Log("reInitShowAds");
		// Updates only the gate flag, for example after a purchase, and does not restart the SDK
		// or change its listeners.
		showAds = !manager.isPurchased();
	}
	
	///------------------------------------------------------------------
	/// Utils
	///------------------------------------------------------------------
	int tapCount = 0;
	public void showTestSuite()
	{
		tapCount += 1;
		// Opens the mediation test suite only on every tenth call, meaning taps 10, 20, 30 and so
		// on.
		if ( tapCount % 10 == 0 )
		{
			HeyzapAds.ShowMediationTestSuite();
		}
	}

	public void showHypr() {
	}

	///------------------------------------------------------------------
	/// INTERSTITIAL
	///------------------------------------------------------------------
	public void ShowInterstitial()
	{
		if (!showAds) { return; }

		Debug.Log( "ShowInterstitial" );
		
		// Set before the level check and cleared again when no interstitial is shown on this call.
		showingAd = true;	
	

		// With minLevels at 2 and the counter at 0, the first two calls raise the counter to 1 and
		// then 2. The third call passes this check and, if an ad is available, shows it and resets
		// the counter to 0. If no ad is available, it starts a fetch and the counter becomes 3.
		if ( levelsSinceLastAd >= settings.getInt("minLevels", 2))
		{
			bool interstitialShown = false;
			if ( !interstitialShown )
			{	
				if ( HZInterstitialAd.IsAvailable() )
				{
					HZInterstitialAd.Show();
					interstitialShown = true;
					levelsSinceLastAd = 0;
				}
				else if ( !HZInterstitialAd.IsAvailable() )
				{
					// Starts a load so that a later call may find an ad ready.
					HZInterstitialAd.Fetch();
				}
			}

			
			if ( !interstitialShown == true )
			{	
				levelsSinceLastAd++;
				showingAd = false;
			}
		}
		else
		{
			levelsSinceLastAd++;
			showingAd = false;
		}

		// The counter is saved on every call that gets past the showAds check.
		ObscuredPrefs.SetInt("levelsSinceLastAd", levelsSinceLastAd);
		ObscuredPrefs.Save();

	}
	
	/// <summary>
	/// Unlike ShowInterstitial, this skips the minLevels gate and does not reset the counter when
	/// it shows an ad. The reset happens later, in endedVideo, when the video's "hide" event
	/// arrives.
	/// </summary>
	public void ShowVideoInterstitial()
	{
		if (!showAds) { return; }
		
		Debug.Log( "ShowVideoInterstitial" );
		
		showingAd = true;	
	
		bool interstitialShown = false;
		if ( !interstitialShown )
		{	
			if ( HZVideoAd.IsAvailable() )
			{
				HZVideoAd.Show();
				interstitialShown = true;
			}
			else if ( !HZVideoAd.IsAvailable() )
			{
				HZVideoAd.Fetch();
			}
		}
		
		if ( !interstitialShown )
		{	
			levelsSinceLastAd++;
			showingAd = false;
		}

		ObscuredPrefs.SetInt("levelsSinceLastAd", levelsSinceLastAd);
		ObscuredPrefs.Save();
	}

	public bool isVideoInterstitialReady()
	{
		// Only checks availability and starts no fetch, unlike isRewardedVideoAvailable.
		return HZVideoAd.IsAvailable();
	}

	public bool isRewardedVideoAvailable()
	{
		if ( HZIncentivizedAd.IsAvailable() )
			return true;
		
		// Asking for availability also starts a load when no ad is ready, so polling this method
		// refills the rewarded ad.
		HZIncentivizedAd.Fetch();
		return false;
	}
	
	/// <summary>
	/// Neither sets showingAd nor fetches. The listener's "show" event sets the flag, and
	/// "incentivized_result_complete" fetches the next ad.
	/// </summary>
	public void showRewardedVideo()
	{
		if (!showAds) { return; }

		bool rewardedShown = false;
		if ( !rewardedShown )
		{
			if ( HZIncentivizedAd.IsAvailable() )
			{
				HZIncentivizedAd.Show();
				rewardedShown = true;
			}
		}
	}

	
	///==================================================================
	/// Listeners
	///==================================================================
	
	void setupInterstitialListener()
	{
		HZInterstitialAd.AdDisplayListener listener = delegate(string adState, string adTag) {

			if ( adState.Equals("show") )
			{
				Debug.Log ( "interstitial Ad SHOW" );
				startedInterstitial();

				FlurryAnalytics.logEvent("Ad Shown", new Dictionary<string,string>{{ "type", "interstitial" }});	

				if ( onInterstitialStart != null )
					onInterstitialStart();
			}

			if ( adState.Equals("hide") )
			{
				Debug.Log ( "interstitial Ad HIDE" );

				endedInterstitial();
				// Loads the next interstitial as soon as the current one closes.
				HZInterstitialAd.Fetch();
	
				if ( onInterstitialEnd != null )
					onInterstitialEnd();
			}

			if ( adState.Equals("failed") )
			{
				Debug.Log ( "interstitial Ad HIDE" );	
				
				if ( onInterstitialFail != null )
					onInterstitialFail();
			}

			if ( adState.Equals("available") )
			{
				Debug.Log ( "static ad loaded" );	
							
				if ( updateInterstitialReady != null )
					updateInterstitialReady();
			}

			if ( adState.Equals("fetch_failed") ) {
			}
			
			if( adState.Equals("audio_starting") ) {
			}
			
			if( adState.Equals("audio_finished") ) {
			}

			if ( adState.Equals("click") )
			{
				FlurryAnalytics.logEvent("Ad Clicked", new Dictionary<string,string>{{ "type", "interstitial" }});		
			}
			
		};
		HZInterstitialAd.SetDisplayListener(listener);
	}

	public void fetchVideoInterstitial()
	{
		HZVideoAd.Fetch();
	}

	void setupVideoListener()
	{
		HZVideoAd.AdDisplayListener listener = delegate(string adState, string adTag) {
			
			if ( adState.Equals("show") )
			{
				Debug.Log ( "video Ad SHOW" );
				startedVideo();
				
				FlurryAnalytics.logEvent("Ad Shown", new Dictionary<string,string>{{ "type", "video" }});	
				
				if ( onInterstitialStart != null )
					onInterstitialStart();
			}
			
			if ( adState.Equals("hide") )
			{
				Debug.Log ( "video Ad HIDE" );
				
				endedVideo();
				// Loads the next video after one hides, so ShowVideoInterstitial can find one
				// ready.
				HZVideoAd.Fetch();
				
				if ( onInterstitialEnd != null )
					onInterstitialEnd();
			}
			
			if ( adState.Equals("failed") )
			{
				Debug.Log ( "video Ad FAILED" );	
				
				if ( onInterstitialFail != null )
					onInterstitialFail();
			}
			
			if ( adState.Equals("available") )
			{
				Debug.Log ( "video ad loaded" );	
				
				if ( updateInterstitialReady != null )
					updateInterstitialReady();
			}
			
			if ( adState.Equals("fetch_failed") ) {
			}
			
			if( adState.Equals("audio_starting") ) {
			}
			
			if( adState.Equals("audio_finished") ) {
			}
			
			if ( adState.Equals("click") )
			{
				FlurryAnalytics.logEvent("Ad Clicked", new Dictionary<string,string>{{ "type", "video" }});		
			}

		};
		HZVideoAd.SetDisplayListener(listener);
	}

	void setupIncentivizedListener()
	{
		HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
			if( adState.Equals("show") )
			{
				startedRewardedVideo();

				FlurryAnalytics.logEvent("Ad Shown", new Dictionary<string,string>{{ "type", "rewarded" }});	

				if ( onVideoStart != null )
					onVideoStart();
			} 
	
			// The "hide" event does not clear showingAd. The incentivized_result events and
			// "failed" do that.
			if( adState.Equals("hide") ) {
				if ( onVideoEnd != null )
					onVideoEnd();
			}
	
			if( adState.Equals("failed") ) {

				showingAd = false;
				
				if ( onVideoFail != null )
					onVideoFail();

			}
			
			if( adState.Equals("available") ) {
			}
			
			if( adState.Equals("fetch_failed") ) {	
			}
			
			if( adState.Equals("audio_starting") ) {
			}
			
			if( adState.Equals("audio_finished") ) {
			}
			
			if( adState.Equals("incentivized_result_complete") ) {
				// A completed view fetches the next rewarded ad and then raises onVideoReward. An
				// incomplete view clears showingAd but raises no reward.
				finishedRewardedVideo( true );
				HZIncentivizedAd.Fetch();
		
				if ( onVideoReward != null )
					onVideoReward();
			}
			
			if( adState.Equals("incentivized_result_incomplete") ) {
				finishedRewardedVideo( false );
					
			}

			if ( adState.Equals("click") )
			{
				FlurryAnalytics.logEvent("Ad Clicked", new Dictionary<string,string>{{ "type", "rewarded" }});					
			}
		};
		HZIncentivizedAd.SetDisplayListener(listener);

	}

}
