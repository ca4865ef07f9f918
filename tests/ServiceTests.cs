/*
 * Drives the launched game through its ad, stamp-card, leaderboard, cloud-merge, server-settings,
 * back-button, screen-shape and prefs services, and checks the outcome through saved prefs, scene
 * objects, captured output and the "look" text. Each test first seeds prefs, stub settings or the
 * server file, then launches past the tutorial, then advances the stub loop by set seconds so
 * timers and loads can finish. Pref values written before a launch only count once they are saved.
 */
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using Library.Scripts.Utils;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    /// <summary>
    /// Saves right after setting, so the game that launches next reads the seeded value.
    /// </summary>
    static void Seed(string key, int value) { ObscuredPrefs.SetInt(key, value); ObscuredPrefs.Save(); }

    /// <summary>
    /// The server settings file sits in this test's data folder; writing or deleting it changes
    /// what the next launch fetches.
    /// </summary>
    string Server { get { return Path.Combine(dataDir, "server.txt"); } }

    // J13
    [Fact]
    public void AnAdsEndGivesOneStampOnTheCard()
    {
        // With 2 games already counted, the game played here brings an ad at its end; the counter
        // then goes back to 0 and one stamp is added.
        Seed("levelsSinceLastAd", 2);
        LaunchAfterTutorial(2f);
        PlayMode("two suit", 6f);
        Assert.True(scene.rewards.stampCardObject.activeSelf);
        Assert.Equal(0, (int)ObscuredPrefs.GetInt("levelsSinceLastAd", -1));
        Assert.Equal(1, (int)ObscuredPrefs.GetInt("numStamps", 0));
        Do("tap close stamp card");
        // Closing the card must not leave the ad flagged as still showing.
        Assert.False(scene.ads.showingAd);
    }

    [Fact]
    public void AStaticInterstitialGivesAStampAndRestartsThePacingAndARewardedVideoShowsAsAnAd()
    {
        Seed("levelsSinceLastAd", 2);
        LaunchAfterTutorial(2f);
        // The second call, 1 s later, lands while the first ad is playing; the stamp card after 4
        // s shows the ad has ended.
        scene.heyzap.ShowInterstitial();
        Stubs.Loop.Run(1f);
        scene.heyzap.ShowInterstitial();
        Stubs.Loop.Run(4f);
        Assert.True(scene.rewards.stampCardObject.activeSelf);
        Do("tap close stamp card");
        // Right after a stamp the pacing has restarted, so a third interstitial does not play.
        Assert.DoesNotContain("[ad] interstitial playing", Captured(false, () => { scene.heyzap.ShowInterstitial(); Stubs.Loop.Run(4f); }));
        scene.ads.isRewardedVideoAvailable();
        Stubs.Loop.Run(1f);
        // The availability check comes 1 s before the show so a video can load; the rewarded video
        // counts as showing at 1 s and is over by 5 s.
        scene.ads.showRewardedVideo();
        Stubs.Loop.Run(1f);
        Assert.True(scene.ads.showingAd);
        Stubs.Loop.Run(4f);
        Assert.False(scene.ads.showingAd);
    }

    [Fact]
    public void WithNoAdLoadedAfterFiveGamesThePlayerWaitsForOne()
    {
        // Five games are counted and ad fill takes 20 s, so the game ends with the player waiting
        // on the loading text until the video arrives.
        Seed("levelsSinceLastAd", 5);
        Stubs.Settings.Set("AD_FILL_SECONDS", "20");
        LaunchAfterTutorial(2f);
        PlayMode("two suit", 2f);
        Assert.Contains("ad requestor text: loading ad...", Do("look"));
        Assert.Contains("[ad] video playing", Captured(false, () => Stubs.Loop.Run(20f)));
        Assert.True(scene.rewards.stampCardObject.activeSelf);
    }

    // The fifth stamp gives a coin, Ex Single Suit and Five Suit in turn.
    [Theory]
    [InlineData(false, "exSingleSuitCoins", "Ex Single Suit")]
    [InlineData(true, "fiveSuitCoins", "Five Suit")]
    public void TheFifthStampGivesACoin(bool fiveSuitNext, string coins, string mode)
    {
        // This flag picks which mode the coin goes to: false gives Ex Single Suit, true gives Five
        // Suit.
        ObscuredPrefs.SetBool("fiveSuitCoinNext", fiveSuitNext);
        Seed("numStamps", 4);
        LaunchAfterTutorial();
        // From 4 stamps this one is the fifth; the count goes back to 0 and one coin is added for
        // the chosen mode.
        scene.rewards.getStamp();
        Stubs.Loop.Run(1.5f);
        Assert.Equal(1, (int)ObscuredPrefs.GetInt(coins, 0));
        Assert.Equal(0, (int)ObscuredPrefs.GetInt("numStamps", -1));
        Assert.Contains(mode, Do("look"));
    }

    // levels: games since the last ad; seconds: the ad timer's count 5 s before the deal.
    [Theory]
    [InlineData(1, 0, true, null, 2, false)]            // under minLevels 2: counted
    [InlineData(3, 0, true, "minLevels=4", 4, false)]   // the server's minLevels
    [InlineData(0, 120, true, null, 0, false)]          // the timer passes 120 s: an ad
    [InlineData(0, 115, true, null, 1, false)]          // 120 s is not over 120
    [InlineData(3, 0, false, null, 4, false)]           // none loaded under 5 games: counted
    public void AdPacing(int levels, int seconds, bool loaded, string server, int levelsAfter, bool prompt)
    {
        // Only the minLevels case writes a server file; the other cases keep the default minLevels
        // of 2.
        if (server != null) File.WriteAllText(Server, server);
        Seed("levelsSinceLastAd", levels);
        PlayerPrefs.SetInt("firstLaunch", 1);
        PlayerPrefs.SetInt("secondsSinceLastAd", seconds);
        PlayerPrefs.Save();
        // When loaded, 5.5 s of launch lets an ad load before the deal; otherwise a single step
        // runs and no ad is ready. For 120 s plus the 5 s run the timer reaches 125, over 120, so
        // the ad plays and levels go to 0; for 115 it only reaches 120, so the game is counted and
        // 0 becomes 1.
        LaunchAfterTutorial(loaded ? 5.5f : 0f);
        if (!loaded) Stubs.Loop.Step();
        scene.ads.ShowVideoInterstitial();
        // No case here expects the waiting prompt, so each one checks that the requestor stays
        // hidden.
        Assert.Equal(prompt, scene.ads.adRequestor.activeSelf);
        Stubs.Loop.Run(5f);
        Assert.Equal(levelsAfter, (int)ObscuredPrefs.GetInt("levelsSinceLastAd", -1));
    }

    [Fact]
    public void IronSourceHandlerLoadsShowsRetriesAndRewards()
    {
        LaunchAfterTutorial();
        // The handler's four callbacks append letters to one log, so their order can be checked at
        // the end.
        ISAdHandler ads = scene.ironSource;
        string log = "";
        ads.onInterstitialStart = () => log += "S";
        ads.onInterstitialEnd = () => log += "E";
        ads.onInterstitialFail = () => log += "F";
        ads.onVideoReward = () => log += "R";
        ads.init("key", false, false);
        ads.initBanners(false, true);
        Stubs.Loop.Run(1f);
        Assert.True(ads.interstitialReady && ads.rewardedReady);
        string shown = Captured(false, () => { ads.showBannerAd(); Stubs.Loop.Run(1f); });
        Assert.Contains("[ad] banner BANNER at TOP", shown);
        // The second call comes while the first ad is still playing, so it fails at once; the log
        // gets S, then F, then E when the ad ends, then R for the video reward.
        ads.showInterstitial();
        ads.showInterstitial();
        Stubs.Loop.Run(0.1f);
        Assert.False(ads.interstitialReady);
        // While purchased is true, 4 s pass without the interstitial becoming ready again; once it
        // is false and 60 s have run, it is ready again.
        ads.updatePurchased(true);
        Stubs.Loop.Run(4f);
        Assert.False(ads.interstitialReady);
        ads.updatePurchased(false);
        ads.showRewardedAd();
        Stubs.Loop.Run(4f);
        Assert.Equal("SFER", log);
        Stubs.Loop.Run(60f);
        Assert.True(ads.interstitialReady);
    }

    [Fact]
    public void IronSourceVideoHeldBackAtInitLoadsOnCacheVideo()
    {
        LaunchAfterTutorial();
        // The third argument holds the rewarded video back, so it stays not ready until cacheVideo
        // asks for it.
        scene.ironSource.init("key", false, true);
        Stubs.Loop.Run(1f);
        Assert.False(scene.ironSource.rewardedReady);
        scene.ironSource.cacheVideo();
        Stubs.Loop.Run(1f);
        Assert.True(scene.ironSource.rewardedReady);
    }

    // J14
    [Fact]
    public void GameCenterReportsSavedStatsAndAStatButtonShowsItsBoard()
    {
        ObscuredPrefs.SetBool("autoLogIntoGamecenter", true);
        // The saved 83.456 s must arrive on the best-time board as 83460.
        ObscuredPrefs.SetFloat("bestTime_2", 83.456f);
        Seed("totalWins_-1", 3);
        LaunchAfterTutorial(2f);
        Assert.True(NoodleGPGSHandler.isLoggedIn());
        Assert.Equal(83460L, Stubs.Leaderboards.Best(NoodleGPGSHandler.TWO_SUIT_BEST_TIME));
        Assert.Equal(3L, Stubs.Leaderboards.Best(NoodleGPGSHandler.EXSINGLE_SUIT_TOTAL_WINS));
        // No least-moves stat was saved, so that board gets no score.
        Assert.Null(Stubs.Leaderboards.Best(NoodleGPGSHandler.TWO_SUIT_LEAST_MOVES));
        // Each pause and resume sends the stored best time once more, so two rounds give exactly
        // two reports.
        string reports = Captured(true, () => { for (int i = 0; i < 2; i++) { Do("pause"); Do("resume"); Stubs.Loop.Run(1f); } });
        Assert.Equal(2, reports.Split("score 83460 to").Length - 1);
        Do("tap classic games");
        Stubs.Loop.Run(2f);
        Do("tap two suit/open");
        string shown = Captured(false, () => Do("tap two suit/best time"));
        Assert.Contains("[leaderboard] " + NoodleGPGSHandler.TWO_SUIT_BEST_TIME + ": 83460", shown);
    }

    [Fact]
    public void AutoSignInStopsAfterARefusal()
    {
        LaunchAfterTutorial(2f);
        Assert.True(NoodleGPGSHandler.isLoggedIn());
        Stubs.Settings.Set("SIGNIN", "refuse");
        Relaunch(2f);
        // After one refused sign-in the game stops signing in by itself, so a later launch that
        // would accept still ends up logged out.
        Assert.False(NoodleGPGSHandler.ShouldAutoLogin());
        Stubs.Settings.Set("SIGNIN", "accept");
        Relaunch(2f);
        Assert.False(NoodleGPGSHandler.isLoggedIn());
    }

    [Fact]
    public void BoardNamesMapToIds()
    {
        LaunchAfterTutorial(2f);
        // Only the wins board gets a score; the other two boards should show "no score", which
        // proves each name maps to its own id.
        NoodleGPGSHandler.ReportScore(7, "1exS_TotalWins");
        string shown = Captured(false, () =>
        {
            NoodleGPGSHandler.showLeaderBoard("5S_LeastMoves");
            NoodleGPGSHandler.showLeaderBoard("TotalAchievements");
            NoodleGPGSHandler.showLeaderBoard("1exS_TotalWins");
        });
        Assert.Contains("[leaderboard] " + NoodleGPGSHandler.FIVE_SUIT_LEAST_MOVES + ": no score", shown);
        Assert.Contains("[leaderboard] " + NoodleGPGSHandler.TOTAL_ACHIEVEMENTS + ": no score", shown);
        Assert.Contains("[leaderboard] " + NoodleGPGSHandler.EXSINGLE_SUIT_TOTAL_WINS + ": 7", shown);
    }

    // J15: a data folder (inside this test's) that shares this test's cloud file.
    void LaunchIn(string folder, Action seed)
    {
        // The loop is reset before each launch; the cloud file sits in the test's root folder
        // while DATA_DIR is a fresh subfolder, so two folders share one cloud. The seed runs after
        // the folder is chosen and is saved before the game starts.
        Stubs.Loop.Reset();
        Stubs.Settings.Set("CLOUD_FILE", Path.Combine(dataDir, "cloud.txt"));
        Stubs.Settings.Set("DATA_DIR", Directory.CreateDirectory(Path.Combine(dataDir, folder)).FullName);
        seed();
        ObscuredPrefs.Save();
        LaunchAfterTutorial(2f);
    }

    [Fact]
    public void ACloudSharedByTwoDataFoldersMergesTheBestValues()
    {
        string output = "";
        LaunchIn("a", () =>
        {
            ObscuredPrefs.SetInt("bestScore_2", 500); ObscuredPrefs.SetInt("bestMoves_2", 120);
            ObscuredPrefs.SetFloat("bestTime_2", 300f); ObscuredPrefs.SetInt("totalPlays_2", 10);
            ObscuredPrefs.SetInt("bestUndos_2", 4);
            ObscuredPrefs.SetByteArray("2SeededGameStates", new byte[] { 0, 0, 0, 1 });
            // Folder a also holds the full-game unlock, which b finds through the cloud as a
            // previous purchase.
            ObscuredPrefs.SetInt(StoreKitManager.UnlockedFullGameId, 1);
        });
        output = Captured(false, () => LaunchIn("b", () =>
        {
            ObscuredPrefs.SetInt("bestScore_2", 400); ObscuredPrefs.SetInt("bestMoves_2", 100);
            ObscuredPrefs.SetFloat("bestTime_2", 350f); ObscuredPrefs.SetInt("totalPlays_2", 12);
            ObscuredPrefs.SetInt("bestUndos_2", 2);
        }));
        // The merge takes score 500, time 300 and undos 4 from a, and moves 100 and plays 12 from
        // b.
        Assert.Equal("500 100 300 12 4", ObscuredPrefs.GetInt("bestScore_2", 0) + " " + ObscuredPrefs.GetInt("bestMoves_2", 0) + " " +
            ObscuredPrefs.GetFloat("bestTime_2", 0) + " " + ObscuredPrefs.GetInt("totalPlays_2", 0) + " " + ObscuredPrefs.GetInt("bestUndos_2", 0));
        // Menu card 1 shows the merged best score of 500 rather than b's 400.
        Assert.Equal("Highscore: 500", scene.menu.menucards[1].bestTime.text.text);
        Assert.Equal(1, ObscuredPrefs.GetByteArray("2SeededGameStates")[3]);
        Assert.Contains("[dialog] Previous Purchases Found", output);
        // A win here earns an achievement, which the cloud hands on.
        ObscuredPrefs.SetString("saveFile_2", NearWin(0, 500, 7));
        PlayMode("two suit", 2f);
        Do("tap tableau 1");
        Stubs.Loop.Run(10f);
        // Back in folder a, moves of 100 and the achievement won in b arrive through the cloud.
        LaunchIn("a", () => { });
        Assert.Equal(100, (int)ObscuredPrefs.GetInt("bestMoves_2", 0));
        Assert.Equal(1, (int)ObscuredPrefs.GetInt("achievement_2S_1GAME", 0));
    }

    [Fact]
    public void ExSingleSuitStatsMergeThroughTheCloud()
    {
        // Ex Single Suit stats use the -1 key suffix; a's 9 plays show up on b's card.
        LaunchIn("a", () => ObscuredPrefs.SetInt("totalPlays_-1", 9));
        LaunchIn("b", () => { });
        Do("tap classic games");
        Stubs.Loop.Run(2f);
        Do("tap ex single suit/open");
        Assert.Contains("ex single suit/total plays: Total Plays: 9", Do("look"));
    }

    // J16
    [Fact]
    public void ServerSettingsAreFetchedCachedAndDefaulted()
    {
        LaunchAfterTutorial();
        // With no server file the default 2 comes back.
        Assert.Equal(2, scene.serverSettings.getInt("minLevels", 2));
        File.WriteAllText(Server, "minLevels=4\n");
        Relaunch();
        Assert.True(scene.serverSettings.settingsRetrieved);
        Assert.Equal(4, scene.serverSettings.getInt("minLevels", 2));
        File.Delete(Server);
        // With the file deleted, nothing is fetched, but the value 4 cached from the last launch
        // is still returned.
        Relaunch();
        Assert.False(scene.serverSettings.settingsRetrieved);
        Assert.Equal(4, scene.serverSettings.getInt("minLevels", 2));
    }

    [Fact]
    public void SettingsLinesParseLaterKeysWinAndLinesWithoutEqualsAreSkipped()
    {
        // Both \r\n and \n endings are read; the later minLevels=5 replaces 3, the blank line and
        // "noise" are skipped, "ads=1=x" still reads as true, and "a b" keeps its space.
        File.WriteAllText(Server, "minLevels=3\r\nnoise\nads=1=x\n\nminLevels=5\nname=a b\n");
        LaunchAfterTutorial();
        ServerSettingsManager s = scene.serverSettings;
        Assert.Equal(5, s.getInt("minLevels", 2));
        Assert.True(s.getBool("ads", false));
        Assert.Equal("a b", s.getString("name", ""));
        Assert.Equal("none", s.getString("noise", "none"));
    }

    // J17
    public class PauseProbe : MonoBehaviour
    {
        public bool paused;
        /// <summary>
        /// The game reports pause changes through this callback; paused holds the latest value.
        /// </summary>
        void OnApplicationPause(bool p) { paused = p; }
    }

    [Fact]
    public void BackClosesTheTopScreenAndAnEmptyStackSendsTheAppToTheBackground()
    {
        LaunchAfterTutorial();
        PauseProbe probe = scene.root.AddComponent<PauseProbe>();
        Do("tap classic games");
        Stubs.Loop.Run(2f);
        // The look text drops "classic games" once that screen opens; back brings it back without
        // pausing the app.
        Assert.DoesNotContain("classic games", Do("look"));
        Do("back");
        Assert.Contains("classic games", Do("look"));
        Assert.False(probe.paused);
        Stubs.Loop.Run(1f);
        // After 1 s, a back press with no screen left sends the app to the background, which the
        // probe sees as a pause.
        Do("back");
        Assert.True(probe.paused);
    }

    // J18
    [Theory]
    [InlineData(1125, 2436, "X")]
    [InlineData(640, 960, "i")]
    [InlineData(750, 1334, "T")]
    [InlineData(1536, 2048, "P")]
    [InlineData(1668, 2388, "P")]
    [InlineData(2436, 1125, "")]
    public void PlatformGuessesTheDeviceFromTheScreenRatio(int width, int height, string kind)
    {
        Stubs.Settings.Set("SCREEN_WIDTH", width.ToString());
        Stubs.Settings.Set("SCREEN_HEIGHT", height.ToString());
        // The letters are joined in a fixed order, so a screen that matches several checks shows
        // all of them; the landscape screen matches none.
        Assert.Equal(kind, (Platform.isiPhone() ? "i" : "") + (Platform.isiPhoneTall() ? "T" : "") +
            (Platform.isiPhoneX() ? "X" : "") + (Platform.isiPad() ? "P" : ""));
    }

    [Theory]
    [InlineData("iPhone10,3", true)]
    [InlineData("iPad7,5", false)]
    public void RoundedCornersComeFromThePhoneList(string model, bool rounded)
    {
        Stubs.Settings.Set("DEVICE_MODEL", model);
        LaunchAfterTutorial();
        Assert.Equal(rounded, NoodleRoundedCorners.instance.isRounded());
        // On a rounded phone the bottom bar buttons take this scale.
        if (rounded) Assert.Equal(0.94000006f, iPhoneXAdjust.botBarButtons);
        // The default screen has the iPhone X ratio either way.
        PlayMode("two suit", 2f);
        // On a rounded phone the menu button sits at -0.2 and the time at 0; otherwise they sit at
        // 0 and 0.25.
        Assert.Equal(rounded ? -0.2f : 0f, game.menuButton.transform.localPosition.y, 3);
        Assert.Equal(rounded ? 0f : 0.25f, game.tx_time.transform.localPosition.y, 3);
    }

    [Fact]
    public void SmallComponentsDoTheirPart()
    {
        LaunchAfterTutorial();
        ObscuredPrefs.SetInt("update_latest", 5);
        // With a newer update number saved, the release notes appear only once more than 0.3 s
        // have passed after launch.
        Relaunch(0.3f);
        Assert.Null(scene.Find("close notes"));
        Stubs.Loop.Run(0.3f);
        Assert.NotNull(scene.Find("close notes"));

        Do("tap close notes");
        Do("tap classic games");
        Do("tap options");
        Do("tap more options");
        // A tap's sound comes with a buzz unless haptics are off.
        Assert.DoesNotContain("Vibration", Captured(true, () => Do("tap haptics")));
        // The first tap turns haptics off, so no buzz comes with its sound; the second turns them
        // back on.
        Assert.Contains("Vibration: 0,4", Captured(true, () => Do("tap haptics")));
    }

    [Fact]
    public void HoldingAMoveButtonScrollsTheDealsWithItsPressedGlyphShown()
    {
        LaunchAfterTutorial();
        Do("tap numbered deals");
        // Holding the button shows its pressed glyph, and the deals scroll past the first range of
        // ten.
        Assert.Equal("two suit deals/next decks shows: DbWN", Do("hold two suit deals/next decks 1"));
        Assert.DoesNotContain("two suit deals/deck range: Decks #1 - 10", Do("look"));
    }

    // J19
    [Fact]
    public void EventPrefsShareObscuredKeysAndCallListenersAndFilePrefsPersist()
    {
        LaunchAfterTutorial();
        // EventPrefs writes the same obscured key as an int and tells listeners; the unlock raises
        // the unlocked games to 21 and deleting the key drops them back to 1.
        EventPrefs.SetBool(StoreKitManager.UnlockedFullGameId, true);
        Assert.Equal(1, (int)ObscuredPrefs.GetInt(StoreKitManager.UnlockedFullGameId, 0));
        Assert.Equal(21, NumberedDecksManager.Instance.unlockedGames);
        EventPrefs.DeleteKey(StoreKitManager.UnlockedFullGameId);
        Assert.False(ObscuredPrefs.HasKey(StoreKitManager.UnlockedFullGameId));
        Assert.Equal(1, NumberedDecksManager.Instance.unlockedGames);

        XPlayerPrefsWrapper prefs = new XPlayerPrefsWrapper("x.prefs");
        prefs.SetInt("a", 3);
        prefs.SetString("b", "t");
        prefs.Save();
        // This change is not saved, so a new wrapper on the same file still reads 3.
        prefs.SetInt("a", 4);
        XPlayerPrefsWrapper again = new XPlayerPrefsWrapper("x.prefs");
        Assert.Equal(3, again.GetInt("a"));
        Assert.Equal("t", again.GetString("b"));
    }
}
