using System;

/// <summary>
/// One playing card. CardModel shows it and Deck holds it. The changes CardModel listens to are
/// raised as plain EventHandler events.
/// </summary>
public class Card : IComparable<Card>
{
    private CardRank rank;
    private CardSuit suit;
    private Deck deck;

    private bool visible = false;
    private bool enabled = false;
    private bool highLight = false;
    private bool drawEnable = false;

    private bool isDragable = false;
    private bool isSwap = true;
    private bool isUndoCard = false;
    private bool isTimeStartCard = false;

    private int point = 0;
    private int bonusMultiply = 1;
    private float moveDelayTime = 0f;
    private CardMoveState moveState;

    public event EventHandler VisibleChanged;
    public event EventHandler EnableChanged;
    public event EventHandler HighLightChanged;
    public event EventHandler DrawChanged;

    /// <summary>
    /// Raised by Deck.DrawSpread after the card has joined its new deck and got its delay.
    /// </summary>
    public event EventHandler CardSpread;

    /// <summary>
    /// Raised by Deck.DrawUndoSpread after the card has joined its new deck and got its delay.
    /// </summary>
    public event EventHandler CardUndoSpread;

    /// <summary>
    /// Only records the owner. The card is not added to deck.Cards; every caller adds it.
    /// </summary>
    public Card(CardRank rank, CardSuit suit, Deck deck)
    {
        this.rank = rank;
        this.suit = suit;
        this.deck = deck;
    }

    public CardRank Rank
    {
        get { return rank; }
    }

    public CardSuit Suit
    {
        get { return suit; }
    }

    /// <summary>
    /// The rank as a number, 1 for an Ace up to 13 for a King (14 for the Joker).
    /// </summary>
    public int Number
    {
        get { return (int)rank; }
    }

    /// <summary>
    /// Spades and Clovers are black, Hearts and Diamonds red, the Joker has its own color.
    /// </summary>
    public CardColor Color
    {
        get
        {
            switch (suit)
            {
                case CardSuit.Spades:
                case CardSuit.Clovers:
                    return CardColor.Black;
                case CardSuit.Hearts:
                case CardSuit.Diamonds:
                    return CardColor.Red;
                default:
                    return CardColor.Joker;
            }
        }
    }

    /// <summary>
    /// Setting it takes the card out of the old deck's Cards and appends it to the new deck's, so
    /// the card becomes the new deck's top. This also happens when the deck is the same one.
    /// </summary>
    public Deck Deck
    {
        get { return deck; }
        set
        {
            deck.Cards.Remove(this);
            deck = value;
            deck.Cards.Add(this);
        }
    }

    /// <summary>
    /// Starts false (face-down). VisibleChanged is raised when the value changes.
    /// </summary>
    public bool Visible
    {
        get { return visible; }
        set
        {
            if (visible != value)
            {
                visible = value;
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>
    /// EnableChanged is raised when the value changes. Deck.enableCount counts the enabled cards.
    /// </summary>
    public bool Enabled
    {
        get { return enabled; }
        set
        {
            if (enabled != value)
            {
                enabled = value;
                if (EnableChanged != null)
                {
                    EnableChanged(this, EventArgs.Empty);
                }
            }
        }
    }

    public bool HighLight
    {
        get { return highLight; }
        set
        {
            if (highLight != value)
            {
                highLight = value;
                if (HighLightChanged != null)
                {
                    HighLightChanged(this, EventArgs.Empty);
                }
            }
        }
    }

    public bool DrawEnable
    {
        get { return drawEnable; }
        set
        {
            if (drawEnable != value)
            {
                drawEnable = value;
                if (DrawChanged != null)
                {
                    DrawChanged(this, EventArgs.Empty);
                }
            }
        }
    }

    public bool IsDragable
    {
        get { return isDragable; }
        set { isDragable = value; }
    }

    /// <summary>
    /// Starts true, so the first deal may swap hidden cards like a new game does.
    /// </summary>
    public bool IsSwap
    {
        get { return isSwap; }
        set { isSwap = value; }
    }

    public bool IsUndoCard
    {
        get { return isUndoCard; }
        set { isUndoCard = value; }
    }

    public bool IsTimeStartCard
    {
        get { return isTimeStartCard; }
        set { isTimeStartCard = value; }
    }

    public int Point
    {
        get { return point; }
        set { point = value; }
    }

    /// <summary>
    /// Starts at 1, so an unscored card multiplies by one.
    /// </summary>
    public int BonusMultiply
    {
        get { return bonusMultiply; }
        set { bonusMultiply = value; }
    }

    /// <summary>
    /// The delay of the deal animation, set by Deck.DrawSpread and Deck.DrawUndoSpread.
    /// </summary>
    public float MoveDelayTime
    {
        get { return moveDelayTime; }
        set { moveDelayTime = value; }
    }

    public CardMoveState MoveState
    {
        get { return moveState; }
        set { moveState = value; }
    }

    /// <summary>
    /// Moves the card to the bottom of its own deck.
    /// </summary>
    public void MoveToFirst()
    {
        MoveToIndex(0);
    }

    /// <summary>
    /// Moves the card to the top of its own deck.
    /// </summary>
    public void MoveToLast()
    {
        deck.Cards.Remove(this);
        deck.Cards.Add(this);
    }

    /// <summary>
    /// Takes the card out of its own deck and inserts it at index, counted after the removal.
    /// </summary>
    public void MoveToIndex(int index)
    {
        deck.Cards.Remove(this);
        deck.Cards.Insert(index, this);
    }

    /// <summary>
    /// Orders by rank, Ace first.
    /// </summary>
    public int CompareTo(Card other)
    {
        return Number.CompareTo(other.Number);
    }

    internal void OnCardSpread()
    {
        if (CardSpread != null)
        {
            CardSpread(this, EventArgs.Empty);
        }
    }

    internal void OnCardUndoSpread()
    {
        if (CardUndoSpread != null)
        {
            CardUndoSpread(this, EventArgs.Empty);
        }
    }
}
