/*
 * Tests of what a game leaves behind: win records, undo records, free-play coins, options,
 * achievements, numbered decks and purchases. Most start with LaunchAfterTutorial. WinTwoSuit then
 * loads a NearWin save, opens two suit and taps column 1, so the last king goes home and the game
 * is won; the stats on screen are checked against the prefs the game writes. Pause taps pause-menu
 * buttons, and Pref reads an int pref with 0 as default. Products count as bought only after
 * Stubs.Billing.GrantForTest and a restore; otherwise buying is declined.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    // A button of the pause menu.
    void Pause(string button)
    {
        Do("tap menu");
        Do("tap " + button);
    }

    string WinTwoSuit(int undos, int moves)
    {
        // Needs the app at the mode choice, where LaunchAfterTutorial leaves it. The one tap adds
        // a move, so a save with 100 moves is won in 101.
        ObscuredPrefs.SetString("saveFile_2", NearWin(undos, moves, 7));
        PlayMode("two suit", 2f);
        Do("tap tableau 1");
        Stubs.Loop.Run(10f);
        return Do("look");
    }

    static int Pref(string key) { return ObscuredPrefs.GetInt(key, 0); }

    // J8
    [Fact]
    public void TappingTheLastCardHomeWinsRecordsAndShares()
    {
        LaunchAfterTutorial();
        // Total plays is set after launch and is still 1 at the win, so resuming a saved game
        // counts no new play.
        ObscuredPrefs.SetInt("totalPlays_2", 1);
        string look = null;
        string printed = Captured(false, () => look = WinTwoSuit(0, 100));
        foreach (string line in new[] { "You Won 2-Suit!", "Your first win!", "Old Fewest Moves: N/A", "Undo-less Wins: 1", "Total Plays: 1", "Total Wins: 1", "Win Rate: 100%" })
            Assert.Contains(line, look);
        // A first win shows no change of win rate, and without the hasWonForReview flag it prints
        // no review prompt.
        Assert.DoesNotContain("(+", look);
        Assert.DoesNotContain("[review prompt]", printed);
        Assert.Equal(1, Pref("totalWins_2"));
        // 101 moves: the 100 saved plus the winning tap.
        Assert.Equal(101, Pref("bestMoves_2"));
        // The score is 7200, less the whole seconds of the best time, less 2 per move. With 12.6
        // seconds it is 7200 - 12 - 202 = 6986.
        Assert.Equal(7200 - Mathf.FloorToInt(ObscuredPrefs.GetFloat("bestTime_2", 0)) - 202, Pref("bestScore_2"));
        // A won game's save is deleted.
        Assert.False(ObscuredPrefs.HasKey("saveFile_2"));
        Assert.Equal(1, Pref("achievement_2S_1GAME"));
        Assert.Equal(1, Stubs.Leaderboards.Best(NoodleGPGSHandler.TWO_SUIT_TOTAL_WINS));
        printed = Captured(false, () => Do("tap share moves"));
        // Sharing prints the moves text and writes the image into the cache folder.
        Assert.Contains("[share] I cleared Two Suit! in 101 moves!", printed);
        Assert.True(File.Exists(Path.Combine(dataDir, "cache", "shared img.png")));
    }

    [Fact]
    public void AWonGameEmptiesItsFoundationsCardByCardAndANewGameStillDeals()
    {
        LaunchAfterTutorial();
        ObscuredPrefs.SetString("saveFile_2", NearWin(0, 100, 7));
        PlayMode("two suit", 2f);
        Do("tap tableau 1");
        Stubs.Loop.Run(4f);
        // Four seconds after the win some cards have dropped below y -10 and some have not, so the
        // foundations empty one card at a time.
        Assert.Contains(game.allCards, c => c.transform.position.y > -10f);
        Assert.Contains(game.allCards, c => c.transform.position.y < -10f);
        Stubs.Loop.Run(16f);
        Assert.All(game.allCards, c => Assert.True(c.transform.position.y < -10f));
        // After 20 seconds every card is below, every foundation is empty, and new game still
        // deals the five columns.
        Assert.Equal(4, Regex.Matches(Do("look"), @"pile foundation \d: \(empty\)").Count);
        Do("tap new game");
        Stubs.Loop.Run(9f);
        Assert.Equal(5, Regex.Matches(Do("look"), @"pile tableau \d: ##, ##, ##, ##, card \d+ \w+\n").Count);
    }

    [Fact]
    public void ALaterWinKeepsBetterRecordsShowsTheRateChangeAndAsksForAReview()
    {
        LaunchAfterTutorial();
        // These earlier records beat this win's, so all three must be kept.
        ObscuredPrefs.SetFloat("bestTime_2", 50f);
        ObscuredPrefs.SetInt("bestMoves_2", 10);
        ObscuredPrefs.SetInt("bestScore_2", 9000);
        ObscuredPrefs.SetInt("totalPlays_2", 4);
        ObscuredPrefs.SetInt("totalWins_2", 1);
        UnityEngine.PlayerPrefs.SetInt("hasWonForReview", 1);
        string look = null;
        string printed = Captured(false, () => look = WinTwoSuit(3, 100));
        // The rate is 2 wins of 4 plays, 50%. The change compares it with 1 win of 3 plays, 33.3%,
        // so the game just won counts in neither; 16.7 rounds to +17%.
        foreach (string line in new[] { "Best Time: 00:50", "Fewest Moves: 10", "Best Score: 9000", "Win Rate: 50% (+17%)" })
            Assert.Contains(line, look);
        // With hasWonForReview set in PlayerPrefs the win prints the review prompt;
        // TappingTheLastCardHomeWinsRecordsAndShares, without it, prints none.
        Assert.Contains("[review prompt]", printed);
        Assert.Equal(10, Pref("bestMoves_2"));
        Assert.Equal(9000, Pref("bestScore_2"));
        Assert.Equal(2, Pref("totalWins_2"));
    }

    // Undo-less wins count up as a positive value; otherwise minus the fewest undos is kept.
    [Theory]
    [InlineData(2, 0, 3)]
    [InlineData(4, 3, 4)]
    [InlineData(-99999999, 3, -3)]
    [InlineData(-2, 3, -2)]
    public void TheSignOfBestUndosTellsUndolessWinsFromFewestUndos(int before, int undos, int after)
    {
        // Cases: 2 undo-less wins plus one more gives 3. A positive record stays when the win used
        // undos (4 stays 4). -99999999 with 3 undos becomes -3. -2 stays when 3 undos is worse.
        LaunchAfterTutorial();
        ObscuredPrefs.SetInt("bestUndos_2", before);
        WinTwoSuit(undos, 100);
        Assert.Equal(after, ObscuredPrefs.GetInt("bestUndos_2", 0));
    }

    [Theory]
    [InlineData("five suit", "fiveSuitCoins")]
    [InlineData("ex single suit", "exSingleSuitCoins")]
    public void FreePlaysSpendOneCoinPerNewDealOnly(string card, string coins)
    {
        LaunchAfterTutorial();
        // With no coins the mode shows its no-plays notice and writes 0 coins; the -1 default
        // shows the key was set.
        PlayMode(card);
        Assert.True(game.noPlaysRemainObject.activeSelf);
        Assert.Equal(0, ObscuredPrefs.GetInt(coins, -1));
        Pause("quit");
        // The one coin is spent on the new deal. The restart and the resume that follow still
        // leave the count at 0, with all 65 cards dealt.
        ObscuredPrefs.SetInt(coins, 1);
        PlayMode(card);
        Pause("restart deal");
        Stubs.Loop.Run(9f);
        Pause("quit");
        PlayMode(card);
        Assert.Equal(0, Pref(coins));
        Assert.Equal(65, game.allCards.Count);
        // Once the full-game unlock is restored, a new game deals with no coins left.
        Stubs.Billing.GrantForTest(StoreKitManager.kProductIDFullGameUnlock);
        scene.store.RestorePurchases();
        Pause("new game");
        Stubs.Loop.Run(9f);
        Assert.Equal(65, game.allCards.Count);
        Assert.Equal(0, Pref(coins));
    }

    // J9
    [Fact]
    public void OptionChoicesPersistAndPaidOnesStayOffForFreePlayers()
    {
        LaunchAfterTutorial();
        Do("tap classic games");
        Do("tap options");
        // For a free player the palette tap lands on the options content instead of a button. The
        // other buttons answer with empty text.
        Assert.Equal("the tap reached options content", Do("tap colour palette"));
        foreach (string b in new[] { "big numbers", "single suit colour", "more options", "ambient audio", "conserve battery", "clock mode", "haptics" })
            Assert.Equal("", Do("tap " + b));
        // Conserve battery sets the frame rate to 30 at once, and it is 30 again after the
        // relaunch.
        Assert.Equal(30, Application.targetFrameRate);
        Relaunch();
        Assert.True(game.bigNumbers && game.conserveBattery);
        // After the relaunch each choice tapped once is still in effect, and the palette is still
        // 0.
        Assert.Equal(new[] { 1, 2, 0, 1, 30, 0 }, new[] { game.singleSuitSuit, game.clockMode, AUDIO.AudioManager.GetHapticsAmt(), AUDIO.AudioManager.curAmbient, Application.targetFrameRate, scene.palette.curPalette });
    }

    // J10
    [Fact]
    public void AchievementsListPagesByEight()
    {
        // Set before launch, so the list counts 1 of 102.
        ObscuredPrefs.SetInt("achievement_1S_1GAME", 1);
        ObscuredPrefs.Save();
        LaunchAfterTutorial();
        Do("tap classic games");
        Do("tap achievements");
        string look = Do("look");
        Assert.Contains("complete count: 1 of 102 Complete", look);
        Assert.Contains("Rocketship fingers", look);
        Assert.DoesNotContain("Pencil", look);
        // The first page has no previous button.
        Assert.DoesNotContain("previous achievements", look);
        // 102 achievements at eight a page make 13 pages, the last holding 6. Twelve next taps
        // reach it, and there the next button is gone.
        for (int i = 0; i < 12; i++) Do("tap next achievements");
        look = Do("look");
        Assert.Contains("Table Win - Ex Single Suit", look);
        Assert.DoesNotContain("next achievements", look);
        Do("tap previous achievements");
        Assert.Contains("previous achievements", Do("look"));
    }

    [Theory]
    [InlineData("2S_10GAME", 9, false)]
    [InlineData("2S_10GAME", 10, true)]
    [InlineData("2S_CARFINGERS", 241, false)]
    [InlineData("2S_CARFINGERS", 240, true)]
    public void AnAchievementNeedsItsValueOnTheRightSideOfTheRequirement(string id, int value, bool earned)
    {
        LaunchAfterTutorial();
        // 2S_10GAME needs at least 10 and 2S_CARFINGERS at most 240. An earned one is stored as 1,
        // shows its popup and counts on the list.
        scene.achievements.checkAchievement(id, value);
        Stubs.Loop.Run(1f);
        Assert.Equal(earned ? 1 : 0, Pref("achievement_" + id));
        Assert.Equal(earned, Do("look").Contains("Achievement Complete!"));
        Do("tap classic games");
        Do("tap achievements");
        Assert.Contains("complete count: " + (earned ? 1 : 0) + " of 102 Complete", Do("look"));
    }

    // J11
    [Fact]
    public void ANumberedDeckPlaysItsSeedAndIsSolvedWhenWon()
    {
        LaunchAfterTutorial();
        Do("tap numbered deals");
        // Only deck 1 is open to a free player.
        Assert.Contains("two suit decks: deck 1, deck 2 (locked)", Do("look"));
        Do("tap two suit deck 1");
        Stubs.Loop.Run(9f);
        Pause("quit");
        string save = Path.Combine(dataDir, "saveFile_2Seeded20000.sav");
        // Quitting writes the deck's save to a file named by its key, ending in the deck's seed
        // 20000.
        Assert.EndsWith("|20000", File.ReadAllText(save));
        Assert.Contains("deck 1 (in progress)", Do("look"));
        // With the file replaced by a near win, the next open of deck 1 resumes it.
        File.WriteAllText(save, NearWin(0, 50, 20000));
        Do("tap two suit deck 1");
        Stubs.Loop.Run(2f);
        Do("tap tableau 1");
        Stubs.Loop.Run(10f);
        Do("tap quit");
        string look = Do("look");
        Assert.Contains("deck 1 (solved)", look);
        Assert.Contains("two suit deals/solved: 1/1", look);
        // Winning marks the deck solved: state byte 1 at index 0, and the save file deleted.
        Assert.Equal(1, ObscuredPrefs.GetByteArray("2SeededGameStates")[0]);
        Assert.False(File.Exists(save));
    }

    // J12
    [Fact]
    public void BuyingAnswersUnpaidAndUnlocksNothing()
    {
        LaunchAfterTutorial();
        Do("tap numbered deals");
        // The '.' in this pattern matches any character.
        Assert.Matches("unlock decks: Unlock decks 2-20. for all modes: 0.99", Do("look"));
        string printed = Captured(false, () => Do("tap unlock decks"));
        Do("tap deals back");
        Do("tap classic games");
        Stubs.Loop.Run(3f);
        Do("tap unlock pitch");
        Assert.Contains("buy: unlock (2.99)", Do("look"));
        printed += Captured(false, () => { Do("tap buy"); Do("tap restore purchases"); });
        Assert.Contains("decksunlocked0: payment declined", printed);
        Assert.Contains("fullgameunlock: payment declined\n[dialog] Purchase Failed.: PaymentDeclined", printed);
        Assert.False(scene.purchases.isPurchased() || StoreKitManager.FullGameUnlocked);
        Assert.Equal(0, NumberedDecksManager.Instance.unlockedDecks.count);
        Assert.Equal(1, NumberedDecksManager.Instance.unlockedGames);
    }

    [Fact]
    public void ThePitchShowsTheFirstTimeItIsOffered()
    {
        LaunchAfterTutorial();
        Do("tap classic games");
        Stubs.Loop.Run(4f);
        // The first visit to classic games offers the pitch without a tap on it.
        Assert.Contains("unlock pitch: unlock the full game", Do("look"));
    }

    [Fact]
    public void RestoredProductsUnlockDecksSeedsAndPaidOptions()
    {
        LaunchAfterTutorial();
        // Granted products take effect through RestorePurchases, and the relaunch checks that they
        // last.
        Stubs.Billing.GrantForTest(StoreKitManager.kProductIDFullGameUnlock);
        Stubs.Billing.GrantForTest(NumberedDecksManager.DecksUnlockedId + "1");
        scene.store.RestorePurchases();
        Relaunch();
        NumberedDeckDetails two = NumberedDecksManager.Instance.availableDecks["2Seeded"];
        // 221 games are open, indices 0 to 220. A deck's seed is 20000 plus its index, so index
        // 220 maps to seed 20220 and back.
        Assert.Equal(221, NumberedDecksManager.Instance.unlockedGames);
        Assert.True(two.gameStates[220].unlocked && two.gameStates[221].locked);
        Assert.Equal(20220, two.NumberedDeckToSeed(220));
        Assert.Equal(220, two.SeedtoNumberedDeck(20220));
        Do("tap classic games");
        Do("tap options");
        Do("tap colour palette");
        // With the full game unlocked, the palette tap now reaches its button and moves the
        // palette to 1.
        Assert.Equal(1, scene.palette.curPalette);
        // A purchase adds 200 decks: #222 to #421.
        Assert.Equal("Unlock decks 222-421 for all modes: 0.99", Scene.Shown(scene.allDecksText.text.text));
    }
}
