/*
 * Checks the GameWorld rules that decide placement, dropping and dragging in each GameType, the
 * joker inside runs, the spread of numbers in a deal, and the swap of a revealed card. The first
 * fact calls the rule methods on bare components with plain cards. The others lay out columns
 * through Play and read Card flags or deck contents after a command.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the table jobs rest on: what may be dropped and dragged in each mode, runs with a
/// joker, the easy-mode spread of a deal, and the swap of a revealed card.
/// </summary>
public class TableRuleTests
{
    /// <summary>
    /// The card has no shape (null third argument), which is enough for rule methods that only
    /// compare rank and suit.
    /// </summary>
    private static Card C(CardRank rank, CardSuit suit)
    {
        return new Card(rank, suit, null);
    }

    [Fact]
    public void PlacementNeedsOneLowerAndInHighScoreTheSameColour()
    {
        // Reset leaves only the GameMgr and GameWorld made here, and changing mgr.gameType alone
        // changes the world's answers below.
        UnityHost.Reset();
        GameMgr mgr = new GameObject("GameMgr").AddComponent<GameMgr>();
        GameWorld world = new GameObject("GameWorld").AddComponent<GameWorld>();
        Card nineH = C(CardRank.Nine, CardSuit.Hearts), eightH = C(CardRank.Eight, CardSuit.Hearts);
        Card eightS = C(CardRank.Eight, CardSuit.Spades), sevenS = C(CardRank.Seven, CardSuit.Spades);
        Card sevenH = C(CardRank.Seven, CardSuit.Hearts), joker = C(CardRank.Joker, CardSuit.Joker);

        foreach (GameType type in new[] { GameType.HighScore, GameType.Replay, GameType.TimeAttack, GameType.Mission })
        {
            mgr.gameType = type;
            bool colourRule = type == GameType.HighScore;
            Assert.False(world.IsWrongPlacement(eightH, nineH));
            // 8S on 9H breaks the colour rule, so it is wrong only in HighScore; 7 on 9 is wrong
            // in every mode, and a joker fits either way.
            Assert.Equal(colourRule, world.IsWrongPlacement(eightS, nineH));
            Assert.True(world.IsWrongPlacement(sevenS, nineH));
            Assert.False(world.IsWrongPlacement(joker, nineH));
            Assert.False(world.IsWrongPlacement(sevenS, joker));
            // Across a joker only TimeAttack leaves the colour out.
            Assert.False(world.IsWrongPlacementByJokerDeck(sevenH, nineH));
            // Across a joker, 7 goes on 9 two apart; 7S on 9H mixes colours, so it is wrong in
            // every mode except TimeAttack.
            Assert.Equal(type != GameType.TimeAttack, world.IsWrongPlacementByJokerDeck(sevenS, nineH));
            // Dropping looks at the numbers alone, in every mode.
            Assert.True(world.IsDropLeagueRule(eightS, nineH));
            Assert.False(world.IsDropLeagueRule(sevenS, nineH));
            Assert.True(world.IsDropLeagueRule(joker, sevenS) && world.IsDropLeagueRule(sevenS, joker));
        }
    }

    [Fact]
    public void JokerBridgesARunOfTwoApartAndStandsInForACardOfACompleteRun()
    {
        Play.Start("game highscore");
        // Puts a joker in play so the JK name can be placed in the columns below.
        Play.World.InitJokerCard();

        Play.Column(0, "9H", "JK", "7H");
        Assert.True(Play.Find("9H").IsDragable);
        Play.Column(0, "9S", "JK", "7H");
        // 9S, JK, 7H mixes colours, so in HighScore 9S can't be lifted with the run, though JK and
        // 7H still can.
        Assert.False(Play.Find("9S").IsDragable);
        Assert.True(Play.Find("JK").IsDragable && Play.Find("7H").IsDragable);
        GameMgr.self.gameType = GameType.TimeAttack;
        // Place lays the column out again so draggability is worked out afresh for TimeAttack.
        Play.Place();
        Assert.True(Play.Find("9S").IsDragable);
        // A card under a joker on top has nothing to be compared with.
        Play.Column(0, "8H", "JK");
        Assert.False(Play.Find("8H").IsDragable);

        GameMgr.self.gameType = GameType.HighScore;
        // Run('S', 13, 3) gives eleven spades from king to three, so run[0]..run[10]; with JK in
        // the place of the two and AS on top, the column is a full run of 13, leaves column 1
        // empty and fills stack 0.
        string[] run = Play.Run('S', 13, 3);
        Play.Column(1, run[0], run[1], run[2], run[3], run[4], run[5], run[6], run[7], run[8], run[9], run[10], "JK", "AS");
        Assert.Empty(Play.World.rowDecks[1].Cards);
        Assert.Equal(13, Play.World.stackDeckModelList[0].Deck.Cards.Count);
    }

    [Fact]
    public void DealAvoidsTwoEqualNumbersInOnePass()
    {
        Play.Start("game highscore");
        // 7C, 5S and 5H go into the dealer's deck face down and not draggable before the table is
        // placed again.
        foreach (string name in new[] { "7C", "5S", "5H" })
        {
            Card card = Play.Find(name);
            card.Deck = Play.World.Dealer.Deck;
            card.Visible = card.IsDragable = false;
        }
        Play.Place();

        Play.Do("deal");

        // Only one of the two fives is dealt: 5S stays in the dealer deck, and the seven column
        // tops show seven different numbers.
        Assert.Equal("5H", Example.Name(Play.World.rowDecks[0].TopCard));
        Assert.Equal("7C", Example.Name(Play.World.rowDecks[1].TopCard));
        Assert.Same(Play.World.Dealer.Deck, Play.Find("5S").Deck);
        Assert.Equal(7, new HashSet<int>(Play.World.rowDecks.ConvertAll(d => d.TopCard.Number)).Count);
    }

    [Fact]
    public void RevealedCardMayBeSwappedForOneThatContinuesTheLongestRun()
    {
        Play.Start("game highscore");
        Play.Column(0, "9H", "8H", "7H");
        Play.Column(1, "(2C)");
        Play.Column(2, "(6H)", "(6D)", "(TH)", "(TD)", "(4S)");
        Card two = Play.Find("2C");
        // The seed is fixed so the random pick of the replacement is the same on every run.
        two.IsSwap = true;
        UnityEngine.Random.seed = 3;

        Play.Do("open 1");

        // Opening column 1 puts one of the face-down candidates of column 2 there, and 2C goes to
        // the bottom (index 0) of another deck.
        Assert.Contains(Example.Name(Play.World.rowDecks[1].TopCard), new[] { "6H", "6D", "TH", "TD" });
        Assert.NotSame(Play.World.rowDecks[1], two.Deck);
        Assert.Same(two, two.Deck.Cards[0]);
    }
}
