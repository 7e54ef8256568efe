/*
 * Holds a game's cards and decks as lists returned by reference, plus a shared Random and a
 * comparer that orders cards by descending suit.
 */
using System;
using System.Collections.Generic;

public class Game
{
    private List<Card> cards = new List<Card>();
    private List<Deck> decks = new List<Deck>();

    internal Random random = new Random();

    internal CardSuitComparer cardSuitComparer = new CardSuitComparer();

    public Game()
    {
    }

    public List<Card> Cards
    {
        get { return cards; }
    }

    public List<Deck> Decks
    {
        get { return decks; }
    }
}
