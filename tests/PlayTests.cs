/*
 * Tests of play in the Two Suit mode and of the save string. Save turns a compact layout into the
 * card list the game reads, and Play stores it under saveFile_2 before launching past the tutorial
 * and opening the mode. Each test then sends a player's commands through Do and checks the game's
 * piles, undo history, timer text and prefs. Col and Cards read the running game; Cards gives a
 * snapshot string that tells two deals apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using Library.Scripts.Utils;
using Xunit;

public class PlayTests : GameTest
{
    // F1 ace; column 1: 9 face down under a 2; columns 2-5: 3, 4, Q, Q; five reinforcements.
    const string Layout = "5=01;0=~19,02;1=13;2=04;3=112;4=112;12=15,16,17,18,19";

    /// <summary>A save string: "hand=SV,..;hand=.." (S suit digit, V value, ~ face down) then "|undos|nUndos|moves|time|seed".</summary>
    static string Save(string layout, string rest = "||0|0|0|7")
    {
        // Each token becomes "index:suit:value:up:up:hand", numbered in layout order across all
        // piles. In Layout, "5=01" gives "0:0:1:1:1:5", and "0=~19,02" gives "1:1:9:0:0:0" and
        // "2:0:2:1:1:0".
        List<string> cards = new List<string>();
        foreach (string pile in layout.Split(';'))
        {
            // Every pile needs an '=', and each token needs a suit digit and at least one value
            // digit after any '~', or the indexing below throws.
            string[] p = pile.Split('=');
            foreach (string t in p[1].Split(','))
            {
                string c = t.TrimStart('~'), up = t[0] == '~' ? "0" : "1";
                // The value is everything after the suit digit, so "112" is suit 1, value 12. The
                // face-up flag is written into both the fourth and fifth fields.
                cards.Add(cards.Count + ":" + c[0] + ":" + c.Substring(1) + ":" + up + ":" + up + ":" + p[0]);
            }
        }
        // The rest begins with the '|' that ends the card list. The default "||0|0|0|7" gives an
        // empty undo list, zero undo count, moves and time, and seed 7.
        return string.Join(",", cards) + rest;
    }

    /// <summary>Plays Two Suit from its stat card, from a save when given.</summary>
    void Play(string save = null, float seconds = 9f)
    {
        Stubs.Loop.Reset();
        // The save must be in the prefs before launch, so opening the mode resumes it instead of
        // dealing.
        if (save != null) ObscuredPrefs.SetString("saveFile_2", save);
        ObscuredPrefs.Save();
        LaunchAfterTutorial();
        // A resumed save gets 2 seconds. A fresh deal gets the given seconds; the default 9
        // outlasts the 8 seconds after which ATwoSuitDealFillsTheColumnsByTheEndOfTheDeal finds
        // the deal complete.
        PlayMode("two suit", save == null ? seconds : 2f);
    }

    /// <summary>
    /// Index 0 is the pile named "tableau 1".
    /// </summary>
    HandManager Col(int i) { return game.tableau[i]; }

    /// <summary>
    /// Gives one word per hand, in allHands order, made of card names with their face-up flags, so
    /// equal strings mean the same cards in the same places.
    /// </summary>
    string Cards() { return string.Join(" ", game.allHands.Select(h => string.Join(",", h.cards.Select(c => c.name + c.faceUp)))); }

    // J2
    [Fact]
    public void MainMenuShowsStatCardsRemembersTheOpenCardAndShowsMoreGames()
    {
        // The prefs are written and saved before launch so the menu reads them when it starts.
        Stubs.Loop.Reset();
        ObscuredPrefs.SetInt("totalPlays_2", 7);
        ObscuredPrefs.SetInt("fiveSuitCoins", 2);
        ObscuredPrefs.Save();
        LaunchAfterTutorial(2f);
        Do("tap classic games");
        Stubs.Loop.Run(2f);
        Assert.Contains("five suit/free plays: 2 plays remaining", Do("look"));
        Do("tap two suit/open");
        // Opening the two suit card records its section index, 1.
        Assert.Equal(1, ObscuredPrefs.GetInt("lastOpenedSection", 0));
        Do("tap back to modes");
        Assert.Contains("classic games", Do("look"));
        Relaunch(2f);
        Do("tap classic games");
        Stubs.Loop.Run(2f);
        Assert.Contains("two suit/total plays: Total Plays: 7", Do("look"));
        // The more games tab shows an index.html in the data folder, beside the asset files
        // written there.
        Assert.Contains("[web view] showing file://" + Path.Combine(dataDir, "index.html"), Captured(false, () => Do("tap more games tab")));
        Assert.True(File.Exists(Path.Combine(dataDir, "assets/css/style.css")));
        File.Delete(Path.Combine(dataDir, "assets/css/style.css"));
        // With the style sheet gone and STREAMING_ASSETS pointing at a folder that does not exist,
        // a relaunch must not bring the sheet back, so the copy comes from that folder.
        Stubs.Settings.Set("STREAMING_ASSETS", Path.Combine(dataDir, "missing"));
        Relaunch(2f);
        Assert.False(File.Exists(Path.Combine(dataDir, "assets/css/style.css")));
    }

    // J3
    [Fact]
    public void ATwoSuitDealFillsTheColumnsByTheEndOfTheDeal()
    {
        Play(null, 1f);
        Assert.False(game.dealCompelte);
        Stubs.Loop.Run(7f);
        Assert.True(game.dealCompelte);
        // Five columns of four face-down cards ("##") under one face-up card.
        Assert.Equal(5, Regex.Matches(Do("look"), @"pile tableau \d: ##, ##, ##, ##, card \d+ \w+\n").Count);
    }

    // J4
    [Fact]
    public void TapsAndDragsMoveCardsAndReinforcementsCountOneMove()
    {
        // The tap sends column 1's 2 onto the ace in foundation 1 and turns the 9 up. The drag
        // moves column 2's suit-1 3 onto column 3's 4, emptying column 2.
        Play(Save(Layout));
        Do("tap tableau 1");
        Assert.Equal(2, game.foundations[0].cards.Count);
        Assert.True(Col(0).cards[0].faceUp);
        Do("drag \"tableau 2\" \"tableau 3\"");
        Assert.Empty(Col(1).cards);
        Do("tap reinforcements");
        // Before reinforcements the counts are 1, 0, 2, 1, 1; one card per column gives 2, 1, 3,
        // 2, 2.
        Assert.Equal(new[] { 2, 1, 3, 2, 2 }, game.tableau.Select(p => p.cards.Count));
        Assert.Empty(game.reinforcements.cards);
        // Three actions give "3 moves", so the five reinforcement cards count as one move.
        Assert.Matches(@"^\d\d:\d\d\n3 moves$", game.tx_time.text);
    }

    [Fact]
    public void ACardUnderATutorialStepDoesNotMove()
    {
        // Launch without LaunchAfterTutorial is a first start, so the tutorial runs and its
        // backdrop takes the drag before the card does.
        Launch(2f);
        Do("tap tutorial expert");
        Stubs.Loop.Run(3f);
        Assert.Equal("the drag reached tutorial backdrop", Do("drag \"card 1 spades\" \"foundation 1\""));
        Assert.Contains("pile foundation 1: (empty)", Do("look"));
    }

    // J5
    [Fact]
    public void UndoPutsMovesBackAndHintsEndOrCancel()
    {
        Play(Save(Layout));
        Do("tap tableau 1");
        // Undo returns the 2 to column 1 and turns the 9 back down, so column 1 has 2 cards again.
        Do("tap undo");
        Assert.False(Col(0).cards[0].faceUp);
        Assert.Equal(2, Col(0).cards.Count);
        Do("tap reinforcements");
        Do("tap undo");
        Assert.Equal(5, game.reinforcements.cards.Count);
        // Undoing reinforcements puts all five back and leaves columns 2 to 5 with one card each.
        Assert.All(game.tableau.Skip(1), p => Assert.Single(p.cards));
        Do("tap hint");
        Assert.True(game.gettingHints);
        // Left alone, hints end on their own within 15 seconds; the second round is ended by
        // cancel hints.
        Stubs.Loop.Run(15f);
        Assert.False(game.gettingHints);
        Do("tap hint");
        Do("tap cancel hints");
        Assert.False(game.gettingHints);
    }

    // J6
    [Fact]
    public void PauseMenuOpensAndRestartsTheSameDealStartsANewOneOrQuits()
    {
        Play();
        string deal = Cards();
        Do("tap menu");
        Assert.True(game.pauseMenu.activeSelf);
        Do("tap resume");
        Assert.False(game.pauseMenu.activeSelf);
        // The back command opens the pause menu as the menu button does.
        Do("back");
        Assert.True(game.pauseMenu.activeSelf);
        Do("tap restart deal");
        Stubs.Loop.Run(8f);
        // Restart deals the same cards in the same places; new game deals different ones.
        Assert.Equal(deal, Cards());
        Do("pause");
        Assert.True(game.pauseMenu.activeSelf);
        Do("tap new game");
        Stubs.Loop.Run(8f);
        Assert.NotEqual(deal, Cards());
        Do("tap menu");
        Do("tap quit");
        // Quitting returns to the menu and clears every card.
        Assert.True(scene.menu.visible);
        Assert.Empty(game.allCards);
    }

    // J7
    [Fact]
    public void QuitThenANewStartResumesTheGameAndAppPauseSaves()
    {
        Play(Save(Layout));
        Do("tap tableau 1");
        Do("tap reinforcements");
        string played = Cards();
        Do("tap menu");
        Do("tap quit");
        Relaunch();
        PlayMode("two suit", 2f);
        Assert.Equal(played, Cards());
        // Six undo entries come from only 2 moves, so the history is not one entry per move.
        Assert.Equal(6, game.undoHistory.Count);
        Assert.EndsWith("2 moves", game.tx_time.text);
        // With the save removed, pause alone writes a new one, ending in the seed 7 from Save's
        // default rest.
        ObscuredPrefs.DeleteKey("saveFile_2");
        Do("pause");
        Assert.EndsWith("|7", ObscuredPrefs.GetString("saveFile_2"));
    }

    [Fact]
    public void IsLegalMoveKeepsFoundationOrderColumnStepsAndTheTwentyCardLimit()
    {
        // Column 1 holds 20 cards alternating suit-0 5 and 6, with a 6 on top. Hands 10 and 11 are
        // read as boosters 0 and 1, holding the suit-1 ace and 2.
        Play(Save("5=01;0=" + string.Join(",", Enumerable.Repeat("05,06", 10)) + ";1=15;2=02;3=03;10=11;11=12"));
        CardInfo five = Col(1).cards[0], two = Col(2).cards[0], three = Col(3).cards[0];
        CardInfo ace1 = game.boosters[0].cards[0], two1 = game.boosters[1].cards[0];
        // An empty foundation takes an ace, and a foundation then takes the same suit one value
        // up. The suit-1 2 and the 3 are refused on the suit-0 ace.
        Assert.True(game.isLegalMove(ace1, game.foundations[1], true));
        Assert.True(game.isLegalMove(two, game.foundations[0], true));
        Assert.False(game.isLegalMove(two1, game.foundations[0], true));
        Assert.False(game.isLegalMove(three, game.foundations[0], true));
        // A column takes a card one value above or below its top card, of any suit here (2 on 3, 3
        // on 2), but not 5 on 3. An empty column takes the 5.
        Assert.True(game.isLegalMove(two1, Col(3), false));
        Assert.True(game.isLegalMove(three, Col(2), false));
        Assert.False(game.isLegalMove(five, Col(3), false));
        Assert.True(game.isLegalMove(five, Col(4), false));
        // 5 on column 1's 6 is one step, but the column already holds 20 cards; with the fifth
        // argument true the same move passes.
        Assert.False(game.isLegalMove(five, Col(0), false));
        Assert.True(game.isLegalMove(five, Col(0), false, false, true));
        // A blocked drag plays the blocked sound, shows 21 (the count the move would make) on
        // column 1's limit marker, and leaves the 5 in place.
        Assert.Contains("sound: blocked", Captured(true, () => Do("drag \"tableau 2\" \"tableau 1\"")));
        Assert.True(Col(0).maxIndicator.gameObject.activeSelf);
        Assert.Equal("21", Col(0).maxIndicator.text);
        Assert.Single(Col(1).cards);
    }

    [Theory]
    [InlineData("0=112;1=18;2=~010,07;3=08;4=112", "tableau 3", "tableau 4")] // equally near: the better score (same suit)
    [InlineData("0=05;1=14;2=112;3=06;4=112", "tableau 1", "tableau 2")] // the nearest beats a better score further off
    [InlineData("0=112;1=04;2=13;3=05;4=16", "tableau 4,tableau 2", "tableau 5")] // the column last moved to first
    public void ATapPicksTheColumn(string layout, string taps, string expected)
    {
        Play(Save(layout));
        CardInfo card = null;
        foreach (string t in taps.Split(','))
        {
            // Each card is read before its tap, so its parentHand afterwards shows where the tap
            // sent it, and only the last tap's card is checked. In the third case the 5 from
            // tableau 4 goes to the nearer tableau 5. Tableau 2's 4 then follows it there, past
            // the nearer tableau 3 and the now empty tableau 4.
            card = game.allHands.First(h => h.name == t).cards.Last();
            Do("tap " + t);
        }
        Assert.Equal(expected, card.parentHand.name);
    }

    [Fact]
    public void TheSaveStringRoundTripsCardsUndosMovesTimeAndSeed()
    {
        // The undo list holds one entry, with undo count 2, 3 moves, time 12.5 and seed 777.
        string save = Save("5=01;0=~19;1=13;10=11;12=15,16,17,18,19", "|0:0:0:1:5|2|3|12.5|777");
        Play(save);
        Do("pause");
        string[] a = save.Split('|'), b = ObscuredPrefs.GetString("saveFile_2").Split('|');
        // Everything but the time comes back unchanged. The time grows while the game runs, so it
        // only has to lie between 12.5 and 20.
        Assert.Equal(new[] { a[0], a[1], a[2], a[3], a[5] }, new[] { b[0], b[1], b[2], b[3], b[5] });
        Assert.InRange(float.Parse(b[4]), 12.5f, 20f);
        Do("tap resume");
        // Undoing the saved entry brings the ace (card 0) back onto column 1, above the face-down
        // 9.
        Do("tap undo");
        Assert.False(Col(0).cards[0].faceUp);
        Assert.Equal(1, Col(0).cards[1].value);
    }

    [Fact]
    public void ANumberedDealFlaggedAsSavedWithoutItsFileDealsAfresh()
    {
        LaunchAfterTutorial();
        // Deck 1 uses seed 20000, and the flag says it has a save, but no save file exists.
        EventPrefs.SetBool("saveFile_2Seeded20000", true);
        Do("tap numbered deals");
        Do("tap two suit deck 1");
        Stubs.Loop.Run(9f);
        // The missing file clears the flag, and the deck is dealt afresh.
        Assert.False(EventPrefs.GetBool("saveFile_2Seeded20000"));
        Assert.Equal(5, Regex.Matches(Do("look"), @"pile tableau \d: ##, ##, ##, ##, card \d+ \w+\n").Count);
    }

    [Fact]
    public void TimeToStringShowsNAOrMinutesAndSeconds()
    {
        LaunchAfterTutorial(0f);
        // Seconds are floored, so 754.9 shows as 12 minutes 34. Minutes go past 99 (6000 s is
        // 100:00), and a time as large as 100000000 shows N/A.
        Assert.Equal(new[] { "N/A", "00:05", "12:34", "100:00" }, new[] { 100000000f, 5.9f, 754.9f, 6000f }.Select(game.timeToString));
    }
}
