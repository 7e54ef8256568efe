/*
 * Lays out the cards of one Deck as a stack, with Z as the overlap axis and Y as the height axis,
 * using smaller Z gaps after face-down cards. It also answers where any single card should sit.
 * Like the card shadow, it runs a state machine whose coroutines are found by name through
 * reflection. Setting State to Stack scores the finished deck: it measures suit and color runs to
 * pick the stack type and sounds, animates every card into place, adds up points with multipliers,
 * reports the total and records it for undo, and then returns to Init. For missions it can shrink
 * the Z spacing so the top card stays under a limit from the game world.
 */
using UnityEngine;
using System;
using System.Collections;

public class DeckModel : MonoBehaviour
{
    public enum DeckState
    {
        Init,
        Stack
    }

    public GameWorld gameWorld;
	
    private float cardSpacerZ;//display's spacing value between cards
    private float hideCardSpacerZ;//display's spacing value between cards that face is down
    private float hideCardSpacerX;//display's spacing value hide card + x

    private float cardSpacerY;//display's spacing value between Y cards
    private int maxCardsSpace; // max cards space

    private float nextCardZ; // next spacing value between cards
    private float nextCardY; // next spacing value between Y cards
	
	private Deck deck;

    public GameObject childModelObj;

	private DeckState state;
	private bool isEndStack = false;
	
    /// <summary>
    /// These are set only in Awake. The baseline spacings feed GetCardVirtualPosition and
    /// CardPosReadjust, which shrinks the live spacings starting from them.
    /// </summary>
    public float InitCardSpacerZ
    {
        get;
        private set;

    }
    
     public float InitHideCardSpacerZ
    {
        get;
        private set;

    }
    

    public float CardSpacerZ
    {
        get { return cardSpacerZ; }
        set { cardSpacerZ = value; }
    }

    public float HideCardSpacerZ
    {
        get { return hideCardSpacerZ; }
        set { hideCardSpacerZ = value; }
    }

    public float HideCardSpacerX
    {
        get { return hideCardSpacerX; }
        set { hideCardSpacerX = value; }
    }
	
	public float CardSpacerY
    {
        get { return cardSpacerY; }
        set { cardSpacerY = value; }
    }

    public int MaxCardsSpace
    {
        get { return maxCardsSpace; }
        set { maxCardsSpace = value; }
    }
	
	public float NextCardZ
    {
        get { return nextCardZ; }
        set { nextCardZ = value; }
    }
	public float NextCardY
    {
        get { return nextCardY; }
        set { nextCardY = value; }
    }

    public Deck Deck
    {
        get { return deck; }
        set
        {
            deck = value;
            if (value != null)
            {
                UpdateCardShapes();
            }
        }
    }
	
	/// <summary>
	/// Returns the current offsets and then advances them, so successive calls hand out stacked
	/// slots. UpdateCardShapes resets both offsets and leaves them just past the last card.
	/// </summary>
	public Vector2 GetNextCardPosition()
	{
		// Z축이 카드가 겹쳐지는 축
		// Y축이 카드가 높이가 쌓이는 축	
		Vector2 v2Tmp = new Vector2(NextCardZ, NextCardY);
		NextCardZ += CardSpacerZ;
		NextCardY += CardSpacerY;
		return v2Tmp;
	}
	
	/// <summary>
	/// Walks up from the bottom card at index 0. It adds HideCardSpacerZ after each face-down card,
	/// CardSpacerZ after each face-up one, and CardSpacerY after every card. With a face-down card
	/// and then a face-up card below the target, the Z offset is HideCardSpacerZ + CardSpacerZ and
	/// the Y offset is 2 × CardSpacerY. X is not offset, and a card not in the deck gives
	/// Vector3.zero.
	/// </summary>
	public Vector3 GetCardPosition(Card card)
	{
        float tmpYPos = 0;
        float tmpZPos = 0;
        Vector3 cardTmpPos = new Vector3(0, 0, 0);

        for (int i = 0; i < Deck.Cards.Count; i++)
        {
            cardTmpPos.Set(gameObject.transform.position.x, gameObject.transform.position.y + tmpYPos,
                         gameObject.transform.position.z + tmpZPos);

            if (Deck.Cards[i] == card)
            {
                return cardTmpPos;
            }
            else
            {
                
                if (!Deck.Cards[i].Visible)
                {
                    tmpZPos += HideCardSpacerZ;
                }
                else
                {
                    tmpZPos += CardSpacerZ;
                }
                
                tmpYPos += CardSpacerY;
            }
        }
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// Uses the same walk as GetCardPosition but with the Init spacings. It gives where a card
	/// would sit before any shrinking by CardPosReadjust.
	/// </summary>
	public Vector3 GetCardVirtualPosition(Card card)
	{
        float tmpYPos = 0;
        float tmpZPos = 0;
        Vector3 cardTmpPos = new Vector3(0, 0, 0);

        for (int i = 0; i < Deck.Cards.Count; i++)
        {
            cardTmpPos.Set(gameObject.transform.position.x, gameObject.transform.position.y + tmpYPos,
                         gameObject.transform.position.z + tmpZPos);

            if (Deck.Cards[i] == card)
            {
                return cardTmpPos;
            }
            else
            {
                
                if (!Deck.Cards[i].Visible)
                {
                    tmpZPos += InitHideCardSpacerZ;
                }
                else
                {
                    tmpZPos += InitCardSpacerZ;
                }
                
                tmpYPos += CardSpacerY;
            }
        }
		
		return Vector3.zero;
	}

    /// <summary>
    /// Recomputes every card's world position from scratch, moves its shape there and snaps its
    /// shadow.
    /// </summary>
    public void UpdateCardShapes()
	{
		NextCardZ = 0;
		NextCardY = 0;
		// X starts at one HideCardSpacerX step, so the first card already sits one step to the
		// side and each later card one step more.
		float dealHideX = HideCardSpacerX;
		float cardsSpaceY = CardSpacerY;
		//카드가 한덱에 8장 이상 쌓이면 카드 레이어 간격을 티나지 않게 좁힌다.
        float cardsSpaceZ = CardSpacerZ;
		// For a deck larger than MaxCardsSpace, the Y step is scaled by MaxCardsSpace / count:
		// CardSpacerY 0.1, MaxCardsSpace 10 and 20 cards give 0.05. A MaxCardsSpace of 0 or less
		// turns this off.
		if (MaxCardsSpace > 0)
		{
            if (Deck.Cards.Count > MaxCardsSpace)
			{
                cardsSpaceZ = CardSpacerZ * MaxCardsSpace / Deck.Cards.Count;
                cardsSpaceY = CardSpacerY * MaxCardsSpace / Deck.Cards.Count;
            }
		}
		      
		for (int i = 0; i < Deck.Cards.Count; i++)
		{
			CardModel cardShape = gameWorld.GetCardShape(Deck.Cards[i]);
			Vector3 pos = new Vector3(gameObject.transform.position.x+dealHideX, gameObject.transform.position.y + NextCardY, 
			     gameObject.transform.position.z + NextCardZ);
	        cardShape.transform.position = pos;

            if (cardShape.shadow != null)
            {
                // Setting CardTransform snaps the shadow beneath the card's new position.
                cardShape.shadow.CardTransform = cardShape.transform;

            }
            
            // The Z gap added after a card depends on that card's own face: HideCardSpacerZ when
            // face-down, CardSpacerZ when face-up.
            if (!Deck.Cards[i].Visible)
            {
                cardsSpaceZ = HideCardSpacerZ;
            }
            else
            {
                cardsSpaceZ = CardSpacerZ;
            }

			dealHideX += HideCardSpacerX;
			
		    NextCardY += cardsSpaceY;
            NextCardZ += cardsSpaceZ;
		}
	}

    void Start()
    {
    }
    
	public void PlaySound(SoundType type)
	{
		// Both landing kinds play as Landing2nd; every other type plays as given.
		if(type == SoundType.Landing || type == SoundType.NoLanding)
		{
			SoundManager.Instance.PlayAudioClip(SoundType.Landing2nd);
			
			return;
		}
		
		SoundManager.Instance.PlayAudioClip(type);
	}
	
    public DeckState State
    {
        get { return state; }
        set
        {
            // A change starts the coroutine named after the new state through NextState; assigning
            // the same value is ignored.
            if (state != value)
            {
                state = value;
                NextState();
            }
        }
    }

	public bool EndStack
	{
		get { return isEndStack; }
		set { isEndStack = value; }	
	}

    // Use this for initialization
    void Awake()
    {
        // The field already holds Init, the enum's zero value, so this assignment starts no
        // coroutine.
        State = DeckState.Init;
        gameWorld = GameObject.FindWithTag("GameWorld").GetComponent<GameWorld>();
        // These are the baseline spacings, and CardPosReadjust restores the live spacings to the
        // same numbers.
        InitCardSpacerZ = 0.58f;
        InitHideCardSpacerZ = 0.2f;

    }

	void OnTriggerExit(Collider col)
	{
        // Any collider leaving the trigger hides the child model.
        childModelObj.gameObject.SetActive(false);
	}


    IEnumerator InitState()
    {
        yield return null;
        yield return null;
    }

    /// <summary>
    /// The first pass sets the stack type and plays the build sounds, the second pass moves and
    /// scores every card, and at the end the deck goes back to Init.
    /// </summary>
    IEnumerator StackState()
    {
        yield return null;

        Deck.enableCount = 0;
        Deck.StackType = DeckStackType.ST_GENERAL;
        // Each run counter starts at 1 for the bottom card, and the chance multiplier starts at 1.
        int cardColorAddPoint = 1;
        int cardSuitAddPoint = 1;
        
        int chanceCardAddPoint = 1;
        GameType gameType = GameMgr.self.gameType;

        for (int i = 0; i < Deck.Cards.Count; i++)
        {
            // Any chance card in the deck raises the multiplier to 2 for all cards. The check
            // happens before ResetChanceCard below.
            if (gameWorld.GetCardShape(Deck.Cards[i]).IsChanceCard())
            {
                chanceCardAddPoint = 2;
            }
            
            if (i != 0)
            {
                if(Score.self.IsAddScoreByColor(Deck.Cards[i], Deck.Cards[i - 1]))
                {
                    // A Joker is looked through here. When a card matches the Joker below it and a
                    // card exists two below, the run continues only if the card also matches that
                    // lower card.
                    if(Deck.Cards[i-1].Suit == CardSuit.Joker && i-2 >= 0)
                    {
                        if(Score.self.IsAddScoreByColor(Deck.Cards[i], Deck.Cards[i - 2]))
                        {
                            cardColorAddPoint++;
                        }
                        else
                        {
                            cardColorAddPoint = 1;
                        }
                    }
                    else
                    {
                        cardColorAddPoint++;
                    }
                }
                else
                {
                    cardColorAddPoint = 1;
                }
                
                
                if(Score.self.IsAddScoreBySuit(Deck.Cards[i], Deck.Cards[i - 1]))
                {
                    if(Deck.Cards[i-1].Suit == CardSuit.Joker && i-2 >= 0)
                    {
                        if(Score.self.IsAddScoreBySuit(Deck.Cards[i], Deck.Cards[i - 2]))
                        {
                            cardSuitAddPoint++;
                        }
                        else
                        {
                            cardSuitAddPoint = 1;
                        }
                    }
                    else
                    {
                        cardSuitAddPoint++;
                    }
                }
                else
                {
                    cardSuitAddPoint = 1;
                }
            }
        }  
        // 역가 성공시 역가 이펙트
        if (gameType == GameType.Mission)
        {
            // With fewer than 13 mission cards, one build sound is queued per card, alternating
            // Pattern_01 and Pattern_02 and ending with Pattern_Last: 4 cards queue 01, 02, 01,
            // Last. With 13 or more, LastLanding plays instead.
            if (MissionManager.Instance.GetInitCardCount() < 13)
            {
                for (int i = 0; i < MissionManager.Instance.GetInitCardCount(); i++)
                {
                    if (i != MissionManager.Instance.GetInitCardCount() - 1)
                    {
                        SoundManager.Instance.PlayAudioClipByQueue(i % 2 == 0 ? SoundType.Build_Pattern_01 : SoundType.Build_Pattern_02);
                    }
                    else
                    {
                        SoundManager.Instance.PlayAudioClipByQueue(SoundType.Build_Pattern_Last);
                    }
                }
            }
            else
            {
                SoundManager.Instance.PlayAudioClip(SoundType.LastLanding);
            }
            // A run covering every mission card marks the stack type. Suit wins when both runs
            // qualify, and the top card's suit or color is passed to the mission.
            if (cardSuitAddPoint == MissionManager.Instance.GetInitCardCount() || cardColorAddPoint == MissionManager.Instance.GetInitCardCount())
            {
                if (cardSuitAddPoint == MissionManager.Instance.GetInitCardCount())
                {
                    Deck.StackType = DeckStackType.ST_SUIT;
                    MissionManager.Instance.SetSuitBuild((MissionSuit)Deck.TopCard.Suit);
                }
                else
                {
                    Deck.StackType = DeckStackType.ST_COLOR;
                    MissionManager.Instance.SetColorBuild(Deck.TopCard.Color == CardColor.Red ? MissionColor.RED : MissionColor.BLACK);
                }    
            }
        }
        else
        {
            SoundManager.Instance.PlayAudioClip(SoundType.LastLanding);
            // Outside missions, a run of 13 is needed.
            if (cardSuitAddPoint == 13 || cardColorAddPoint == 13)
            {
                if (cardSuitAddPoint == 13)
                {
                    Deck.StackType = DeckStackType.ST_SUIT;
                }
                else
                {
                    Deck.StackType = DeckStackType.ST_COLOR;
                }
            }
        } 
        
        gameWorld.ResetChanceCard();
        cardColorAddPoint = 1;
        cardSuitAddPoint = 1;
        int basicScore = 0;
        int bonusComboMulti = 1;
        int generalScore = 0;
        int deckTotalScore = 0;
        int refScore = 300;
		float delayTime = 0;
        // Each card is sent to its slot over 0.3 s and turned to -180 on Y, starting 0.1 s later
        // than the card below it.
        for (int i = 0; i < Deck.Cards.Count; i++)
        {
        	refScore = 300;
            Card card = Deck.Cards[i];
            CardModel cardShape = gameWorld.GetCardShape(card);
    		cardShape.moveProperty.Init(GetCardPosition(card), 0.3f, delayTime, SoundType.SoundCount);
            cardShape.moveProperty.InitYAngle(-180, 0.05f);
            cardShape.State = CardModel.CardState.StackMove;
            delayTime += 0.1f;
                
            if (i != 0)
            {                
                // Scoring looks only at the card directly below, with no Joker look-through. A
                // suit match grows both counters and takes the larger of 300 × color and 600 ×
                // suit. A color-only match resets suit and multiplies 300 by color. From the
                // bottom, a same-suit card scores 1200 (suit 2, color 2). Next, a same-color card
                // of another suit scores 900 (color 3). Then a same-suit card scores 1200, the
                // larger of 1200 and 1200.
                if(Score.self.IsAddScoreBySuit(card, Deck.Cards[i - 1]))
                {
                    cardSuitAddPoint++;
                    cardColorAddPoint++;
                    int colorPoint = refScore * cardColorAddPoint;
                    int suitPoint = refScore * (cardSuitAddPoint * 2);
                    refScore = Math.Max(colorPoint, suitPoint);
                }
                else
                {
                	cardSuitAddPoint = 1;
                    if(Score.self.IsAddScoreByColor(card, Deck.Cards[i - 1]))
                    {
						cardColorAddPoint++;
                    	refScore *= cardColorAddPoint;
                	}
                	else
                	{
                		cardColorAddPoint = 1;
                	}
            	}
            }
            
            card.Point = refScore;

            if (gameType == GameType.TimeAttack)
            {
                // Time attack uses the world's combo count as the multiplier. Other modes use 1,
                // or 2 when a chance card was found.
                card.BonusMultiply = gameWorld.GetTimeAttackComboCount();
            }
            else
            {
                card.BonusMultiply = chanceCardAddPoint;
            }

            // Ends holding the top card's multiplier, which is what the build UI receives.
            bonusComboMulti = card.BonusMultiply;
            basicScore += refScore;
            generalScore += refScore * card.BonusMultiply;

            if (Deck.TopCard == card && EndStack)
            {
                gameWorld.GetCardShape(card).EndSack = true;
            }
        }

        // The bonus is the multiplied sum scaled by the world's rule and rounded by Math.Round,
        // which sends .5 to the even integer. Missions get no bonus.
        int bonusScore = (int)Math.Round(generalScore * gameWorld.GetAddScoreRule());
        if (gameType == GameType.Mission) {
            bonusScore = 0;
        }
        deckTotalScore = generalScore + bonusScore;
        
        Score.self.PlayTotalScore(deckTotalScore);
        gameWorld.undoMgr.AddUndoCardBuildScore(deckTotalScore);
		

        if (gameType == GameType.TimeAttack || gameType == GameType.HighScore)
        {
            gameWorld.PlayBuildEventUI(basicScore, deckTotalScore, Deck.StackType, bonusComboMulti, gameWorld.GetAddScoreRule()*100);
        }

        // Going back to Init lets a later assignment of Stack count as a change and run StackState
        // again.
        State = DeckState.Init;
        EndStack = false;
        NextState();
    }
	
	/// <summary>
	/// Any other suit, such as Joker, plays nothing.
	/// </summary>
	public void PlaySuitMadeSound(CardSuit suit)
	{
		if (suit == CardSuit.Spades)
        {
            SoundManager.Instance.PlayAudioClip(SoundType.SpadeColumn_SuitMade);
            EffectManager.GetInstance().PlayEffect(EffectType.SpadeSuit_Build);
        }
        else if (suit == CardSuit.Hearts)
        {
            SoundManager.Instance.PlayAudioClip(SoundType.HeartColumn_SuitMade);
            EffectManager.GetInstance().PlayEffect(EffectType.HeartSuit_Build);
        }
        else if (suit == CardSuit.Diamonds)
        {
            SoundManager.Instance.PlayAudioClip(SoundType.DiamondColumn_SuitMade);
            EffectManager.GetInstance().PlayEffect(EffectType.DiamondSuit_Build);
        }
        else if (suit == CardSuit.Clovers)
        {
            SoundManager.Instance.PlayAudioClip(SoundType.CloverColumn_SuitMade);
            EffectManager.GetInstance().PlayEffect(EffectType.CloverSuit_Build);
        }
	}

    public void PlayColorMadeSound(bool isRed)
    {
        if (isRed)
        {
            SoundManager.Instance.PlayAudioClip(SoundType.RedColorMade);
            EffectManager.GetInstance().PlayEffect(EffectType.RedSuit_Build, new Vector3(0, 0, 0));
        }
        else
        {
            SoundManager.Instance.PlayAudioClip(SoundType.BlackColorMade);
            EffectManager.GetInstance().PlayEffect(EffectType.BlackSuit_Build, new Vector3(0, 0, 0));
        }
    }

    protected void NextState()
    {
        string methodName = State.ToString() + "State";
        System.Reflection.MethodInfo info = GetType().GetMethod(methodName,
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        StartCoroutine((IEnumerator)info.Invoke(this, null));
    }
	
	// Mission 역가카드 종료 후 deck 위치 재 설정
	public bool CardPosReadjust()
	{
		// Returns whether the spacings changed; an empty deck changes nothing.
		if (Deck.Cards.Count <= 0)
			return false;
		Vector3 topPos = GetCardVirtualPosition(Deck.TopCard);
		float chanceCardPos = gameWorld.GetChanceCardPosReadJust(this);
		// If the top card, laid out with Init spacings, reaches the world's limit Z, both Z
		// spacings shrink by the overshoot spread over all cards. A top at 5.0, a limit of 4.0 and
		// 10 cards give 0.1, so the spacings become 0.48 and 0.1.
		if (topPos.z >= chanceCardPos)
		{
            float devZ = topPos.z - chanceCardPos;
			devZ = devZ / Deck.Cards.Count;
			
			CardSpacerZ = InitCardSpacerZ - devZ;
			HideCardSpacerZ = InitHideCardSpacerZ - devZ;
			return true;
		}
        else
        {
            // Below the limit the Awake values come back, and a change is reported only if
            // CardSpacerZ differed.
            if (CardSpacerZ != 0.58f)
            {
                CardSpacerZ = 0.58f;
                HideCardSpacerZ = 0.2f;
                return true;
            }
            else
            {
                return false;
            }
        }
	}
	// Mission 역가카드 종료 후 deck 의 카드 위치를 재 설정하기
	public void DeckCardsPosReadjust()
	{
		// Sends each card to its slot taken from the deck shape the world holds for this deck,
		// over 0.02 s with no delay, turned to -180 on Y.
		CardModel tmpCard = null;
		for (int i = 0; i < Deck.Cards.Count; i++)
		{
			tmpCard = gameWorld.GetCardShape(Deck.Cards[i]);
			tmpCard.moveProperty.Init(gameWorld.GetDeckShape(Deck).GetCardPosition(Deck.Cards[i]), 0.02f, 0, SoundType.SoundCount);
			tmpCard.moveProperty.InitYAngle(-180, 0.05f);
			tmpCard.State = CardModel.CardState.Move;
		}
	}
    
    /// <summary>
    /// Places cards on half an ellipse around (0, 1, 2.6) with x radius 1.4 and z radius 1.0. As
    /// index goes from 0 to count - 1, positions run from +x through z 1.6 to -x, each one 0.01
    /// higher. count must be at least 2, because with 1 the divisor is zero.
    /// </summary>
    private Vector3 GetStackEventPos(int index, int count)
    {
        Vector3 retPos = new Vector3(0, 1 + 0.01f * index, 2.6f);
        retPos.x = Mathf.Cos(Mathf.PI * 2 * -1.0f * index / (count*2 - 2)) * 1.4f;
        retPos.z += Mathf.Sin(Mathf.PI * 2 * -1.0f * index / (count*2 - 2)) * 1.0f;

        return retPos;
    }

    /// <summary>
    /// Fans angles out from -180 in steps of -15 per index away from the middle: count 5 gives
    /// -210, -195, -180, -165, -150. Even counts skip -180, so count 4 gives -210, -195, -165,
    /// -150.
    /// </summary>
    private float GetStackEventAngle(int index, int count)
    {
        float ret = -180;
        float delta = -15;
        int h_count = count / 2;
        int div = count % 2;

        if (div > 0)
        {
            ret += (h_count - index) * delta;
        }
        else
        {
            if (index <= h_count - 1)
            {
                ret += (h_count - index) * delta;
            }
            else
            {
                ret += (h_count - 1 - index) * delta;
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the lowest card with this suit and rank, or null.
    /// </summary>
    public Card FindCard(CardSuit suit, CardRank rank)
    {
        for (int i = 0; i < Deck.Cards.Count; i++)
        {
            if (Deck.Cards[i].Suit == suit && Deck.Cards[i].Rank == rank)
            {
                return Deck.Cards[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Searches from the top, so with duplicates it returns the highest match.
    /// </summary>
    public Card FindCardToTail(CardSuit suit, CardRank rank)
    {
        for (int i = Deck.Cards.Count-1; i >= 0; i--)
        {
            if (Deck.Cards[i].Suit == suit && Deck.Cards[i].Rank == rank)
            {
                return Deck.Cards[i];
            }
        }

        return null;
    }
}
