/*
 * Orders cards by suit with the higher suit value first; cards of equal suit fall back to
 * Card.CompareTo.
 */
using System;
using System.Collections.Generic;

public class CardSuitComparer : IComparer<Card>
{
    public int Compare(Card x, Card y)
    {
        if (x.Suit != y.Suit)
        {
            if (x.Suit < y.Suit)
            {
                return 1;
            }

            return -1;
        }

        return x.CompareTo(y);
    }
}
