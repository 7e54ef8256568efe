using System.Collections.Generic;

/// <summary>
/// An ordered pile of cards. Cards[0] is the bottom and the last card is the top. Cards change
/// decks through Card.Deck, which appends them on top of the new deck.
/// </summary>
public class Deck
{
    private List<Card> cards = new List<Card>();
    private Game game;
    private int index;
    private bool enabled = true;
    private DeckStackType stackType;

    /// <summary>
    /// An empty deck.
    /// </summary>
    public Deck(Game game)
    {
        this.game = game;
    }

    /// <summary>
    /// deckCount packs of 52 cards, each suit from Ace to King. isTimeAttack changes nothing: a
    /// TimeAttack game deals the same 52-card pack as the other modes.
    /// </summary>
    public Deck(int deckCount, Game game, bool isTimeAttack)
    {
        this.game = game;
        for (int i = 0; i < deckCount; i++)
        {
            for (int suit = (int)CardSuit.Spades; suit <= (int)CardSuit.Clovers; suit++)
            {
                AddCards((CardSuit)suit, 13);
            }
        }
    }

    /// <summary>
    /// A mission deck: each suit from Ace up to its own count.
    /// </summary>
    public Deck(int spadeCount, int heartCount, int diamondCount, int cloverCount, Game game)
    {
        this.game = game;
        AddCards(CardSuit.Spades, spadeCount);
        AddCards(CardSuit.Hearts, heartCount);
        AddCards(CardSuit.Diamonds, diamondCount);
        AddCards(CardSuit.Clovers, cloverCount);
    }

    private void AddCards(CardSuit suit, int count)
    {
        for (int rank = (int)CardRank.Ace; rank <= count; rank++)
        {
            cards.Add(new Card((CardRank)rank, suit, this));
        }
    }

    public List<Card> Cards
    {
        get { return cards; }
    }

    /// <summary>
    /// The last card, or null when the deck is empty.
    /// </summary>
    public Card TopCard
    {
        get
        {
            if (cards.Count == 0)
            {
                return null;
            }

            return cards[cards.Count - 1];
        }
    }

    /// <summary>
    /// The first card, or null when the deck is empty.
    /// </summary>
    public Card BottomCard
    {
        get
        {
            if (cards.Count == 0)
            {
                return null;
            }

            return cards[0];
        }
    }

    /// <summary>
    /// 0 for the stock and 1 to 7 for the rows.
    /// </summary>
    public int Index
    {
        get { return index; }
        set { index = value; }
    }

    /// <summary>
    /// Starts true. A drop onto a deck that is not enabled is never taken as the fallback target.
    /// </summary>
    public bool Enabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    public DeckStackType StackType
    {
        get { return stackType; }
        set { stackType = value; }
    }

    /// <summary>
    /// The number of this deck's cards that are enabled now. It is counted on every read, so it
    /// stays right when callers change Cards directly. Writing it changes nothing: the only writer
    /// resets a stack whose cards are all disabled already.
    /// </summary>
    public int enableCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i].Enabled)
                {
                    count++;
                }
            }

            return count;
        }
        set
        {
        }
    }

    /// <summary>
    /// Shuffles the cards times passes with the game's random. The cards stay in this deck.
    /// </summary>
    public void Shuffle(int times)
    {
        for (int n = 0; n < times; n++)
        {
            for (int i = cards.Count - 1; i > 0; i--)
            {
                int j = game.random.Next(i + 1);
                Card temp = cards[i];
                cards[i] = cards[j];
                cards[j] = temp;
            }
        }
    }

    /// <summary>
    /// Moves count cards one at a time from the top onto toDeck, so they land in reverse order.
    /// </summary>
    public void Draw(Deck toDeck, int count)
    {
        for (int i = 0; i < count; i++)
        {
            TopCard.Deck = toDeck;
        }
    }

    /// <summary>
    /// Deals the top card onto toDeck, gives it the delay and then raises its CardSpread.
    /// </summary>
    public void DrawSpread(Deck toDeck, float delayTime)
    {
        Card card = TopCard;
        card.Deck = toDeck;
        card.MoveDelayTime = delayTime;
        card.OnCardSpread();
    }

    /// <summary>
    /// Takes the top card back onto toDeck, gives it the delay and then raises its CardUndoSpread.
    /// </summary>
    public void DrawUndoSpread(Deck toDeck, float delayTime)
    {
        Card card = TopCard;
        card.Deck = toDeck;
        card.MoveDelayTime = delayTime;
        card.OnCardUndoSpread();
    }

    public void HideAllCards()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].Visible = false;
        }
    }

    public void EnableAllCards(bool enable)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].Enabled = enable;
        }
    }

    public void MakeAllCardsDragable(bool dragable)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].IsDragable = dragable;
        }
    }

    public void DrawEnableAllCards(bool enable)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].DrawEnable = enable;
        }
    }

    /// <summary>
    /// Counts the face-up cards. On a row these are the top ones.
    /// </summary>
    public int GetVisibleCardCount()
    {
        int count = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].Visible)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// The lowest card of the draggable run on top, the card to grab to move that run. Null when
    /// the top card cannot be dragged.
    /// </summary>
    public Card GetDragEnableCard()
    {
        Card dragCard = null;
        for (int i = cards.Count - 1; i >= 0 && cards[i].IsDragable; i--)
        {
            dragCard = cards[i];
        }

        return dragCard;
    }

    /// <summary>
    /// Like GetDragEnableCard, but the run holds only face-up cards.
    /// </summary>
    public Card GetDragEnableAndVisibleCard()
    {
        Card dragCard = null;
        for (int i = cards.Count - 1; i >= 0 && cards[i].IsDragable && cards[i].Visible; i--)
        {
            dragCard = cards[i];
        }

        return dragCard;
    }
}
