/*
 * Tests for the card model's rules: moving cards by setting Card.Deck, drawing one card at a time,
 * the order in which spread events fire, shuffling, and building mission decks. Each test builds
 * decks directly on a fresh Game. The Column helper lays out hearts by rank number. Each test then
 * checks the order of Deck.Cards and every card's Deck back-reference.
 */
using System.Collections.Generic;
using Xunit;

public class CardModelRulesTests
{
    /// <summary>
    /// Builds a deck of hearts whose ranks are the given numbers, first number at index 0. Cards
    /// are added straight to Cards rather than through the Deck setter.
    /// </summary>
    private static Deck Column(Game game, params int[] numbers)
    {
        Deck deck = new Deck(game);
        foreach (int n in numbers)
        {
            deck.Cards.Add(new Card((CardRank)n, CardSuit.Hearts, deck));
        }
        return deck;
    }

    [Fact]
    public void DeckSetterMovesRunOnTopInOrderAndReappendsOnSameDeck()
    {
        Game game = new Game();
        Deck from = Column(game, 9, 7, 6, 5);
        Deck to = Column(game, 8);
        Card grabbed = from.Cards[1];

        // GameWorld's drag loop: no increment, it ends because each move shrinks the old deck.
        int moves = 0;
        // The index is never advanced, because setting Deck takes the card out of from.Cards and
        // the next card slides into slot i. With 9, 7, 6, 5 and the 7 grabbed at index 1, three
        // moves leave only 9 behind, and the run lands on the 8 in its original order.
        for (int i = from.Cards.IndexOf(grabbed); i < from.Cards.Count; )
        {
            from.Cards[i].Deck = to;
            // Fails the test instead of looping forever if a move ever left the old deck the same
            // size.
            Assert.True(++moves <= 3);
        }

        Assert.Equal(new[] { 9 }, from.Cards.ConvertAll(c => c.Number));
        Assert.Equal(new[] { 8, 7, 6, 5 }, to.Cards.ConvertAll(c => c.Number));
        Assert.Same(to, grabbed.Deck);

        // Setting Deck to the deck the card is already in still moves it to the top. The 7 at
        // index 1 goes to the end, giving 8, 6, 5, 7.
        grabbed.Deck = to;
        Assert.Equal(new[] { 8, 6, 5, 7 }, to.Cards.ConvertAll(c => c.Number));
    }

    [Fact]
    public void DrawMovesCardsOneAtATimeSoTheirOrderReverses()
    {
        Game game = new Game();
        Deck row = Column(game, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1);
        Deck stack = new Deck(game);

        // Each draw takes the current top card, so 1 comes off first and lands at stack index 0,
        // and 13 ends on top.
        row.Draw(stack, 13);

        Assert.Empty(row.Cards);
        for (int i = 0; i < 13; i++)
        {
            // UndoCardBuild finds the card with Number n at stack index n - 1.
            Assert.Equal(i + 1, stack.Cards[i].Number);
            Assert.Same(stack, stack.Cards[i].Deck);
        }
    }

    [Fact]
    public void SpreadEventsFireAfterTheCardHasMovedAndGotItsDelay()
    {
        Game game = new Game();
        Deck stock = Column(game, 4, 3);
        Deck row = new Deck(game);
        Card card = stock.TopCard;
        List<string> seen = new List<string>();
        // Each handler records whether, at the moment it fires, the card already sits on top of
        // its new deck and carries the delay passed to that draw; otherwise it records "early".
        card.CardSpread += delegate { seen.Add(row.TopCard == card && card.MoveDelayTime == 0.25f ? "spread" : "early"); };
        card.CardUndoSpread += delegate { seen.Add(stock.TopCard == card && card.MoveDelayTime == 0.5f ? "undo" : "early"); };

        stock.DrawSpread(row, 0.25f);
        row.DrawUndoSpread(stock, 0.5f);

        Assert.Equal(new[] { "spread", "undo" }, seen);
        // After spreading out and back, the card ends face down.
        Assert.False(card.Visible);
    }

    [Fact]
    public void ShuffledPackStillHolds52DistinctCardsOfItsDeck()
    {
        Game game = new Game();
        Deck pack = new Deck(1, game, false);
        List<Card> before = new List<Card>(pack.Cards);

        pack.Shuffle(3);

        Assert.Equal(52, pack.Cards.Count);
        Assert.NotEqual(before, pack.Cards);
        HashSet<int> indexes = new HashSet<int>();
        foreach (Card card in pack.Cards)
        {
            Assert.Same(pack, card.Deck);
            Assert.InRange(card.Number, 1, 13);
            // With suit values 1 to 4 (the range the mission test below also relies on), number +
            // (suit - 1) * 13 gives each card its own value from 1 to 52. So 52 distinct values
            // mean there are no duplicates.
            indexes.Add(card.Number + ((int)card.Suit - 1) * 13);
        }
        Assert.Equal(52, indexes.Count);
    }

    [Fact]
    public void MissionDeckHoldsEachSuitFromAceUpToItsCount()
    {
        // The four suit counts give 3 + 0 + 13 + 1 = 17 cards, checked per suit below against
        // next[1] to next[4].
        Deck deck = new Deck(3, 0, 13, 1, new Game());

        Assert.Equal(17, deck.Cards.Count);
        int[] next = new int[5];
        foreach (Card card in deck.Cards)
        {
            Assert.Same(deck, card.Deck);
            // next counts the cards seen per suit, with index 0 unused. Each card must be exactly
            // the next rank up, so every suit runs from ace upward in order.
            next[(int)card.Suit]++;
            Assert.Equal(next[(int)card.Suit], card.Number);
        }
        Assert.Equal(new[] { 0, 3, 0, 13, 1 }, next);
    }
}
