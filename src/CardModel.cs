/*
 * Drives one playing card's on-screen object: its face texture, its drag-and-drop input and its
 * animated moves between decks. Every behaviour runs as a coroutine picked by name from the
 * current CardState: assigning State starts the matching "<State>State" method, and each of those
 * loops until State changes. Mouse and trigger callbacks move the card between states; the
 * coroutines then ease its position, angle and scale each frame. Drops are passed to the outside
 * world through the CardDrag event, with the target deck chosen from trigger contacts or, failing
 * that, from distance to nearly empty decks. Deck and card lookups, rules and effects all go
 * through the GameWorld found in Awake.
 */
using UnityEngine;
using System.Collections;
using System;
using JsonFx.Json;

using System.Collections.Generic;

public delegate void CardMoveEventHandler(object sender);

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class CardModel : MonoBehaviour
{
	/// <summary>
	/// Offset the card slides toward when a drag begins, before it follows the pointer; the larger
	/// one is used when the deck holds more than one card.
	/// </summary>
	private Vector3 m_addStrickOutPos = new Vector3(0.25f, 0f, -0.3f);
	private Vector3 m_bigAddStrickOutPos = new Vector3(0.3f, 0f, -0.5f);
	private float m_moveCardPosY = 0.2f;

	/// <summary>
	/// Tint for the card currently chosen as the drop target; generalColor below restores a card to
	/// its untinted look.
	/// </summary>
	private Color colColor = new Color(70.0f / 255.0f, 200.0f / 255.0f, 1f, 1f);
	private Color generalColor = new Color(1,1,1, 1);

	/// <summary>
	/// Drop candidates gathered by the trigger callbacks while this card is dragged, and cleared
	/// after a drop onto a card.
	/// </summary>
	private List<CardModel> colCardModelList = new List<CardModel>();
	private List<DeckModel> colDeckModelList = new List<DeckModel>();

	public Vector2 v2HitPoint = new Vector2(0,0);
	
	public Vector3 stickOutPos = new Vector3(0,0,0);
	public Vector3 stickOutShadowPos = new Vector3(0,0,0);

    private Vector3 m_addMistakeDragLeftPos = new Vector3(0.08f, 0, 0);
    private Vector3 m_addMistakeDragRightPos = new Vector3(-0.08f, 0, 0);

    public Vector3 m_mistakeLeftPos = new Vector3(0, 0, 0);
    public Vector3 m_mistakeRightPos = new Vector3(0, 0, 0);

    private Vector3 scoreEffectPos = new Vector3(0, 0, 0);
	private Vector3 easingPos = new Vector3(0,0,0);
	private Vector3 easingInitPos = new Vector3(0,0,0);
	private Vector3 staticAngle = new Vector3(0,0,0);

	public float addHighYPos = 3f;
	public Vector3 turningPointPos = new Vector3(0,0,0);

	private Vector2 deltaPos = new Vector2(0, 0);
	private Vector3 dragMovePos = new Vector3(0,0,0);
	private Vector3 dragMoveAngle = new Vector3(0,0,0);

	/// <summary>
	/// Peak scale during a row-deck flight; x and z grow to double while y stays 1.
	/// </summary>
	private Vector3 destScale = new Vector3(2, 1, 2);
	private Vector3 dragDestScale = new Vector3(1.2f, 1, 1.2f);
    private Vector3 objScale = new Vector3(1, 1, 1);
    private Vector3 initScale = new Vector3(1, 1, 1);
	private Color chanceColor = new Color(200.0f/255.0f, 70.0f/255.0f, 1.0f, 1f) ;
	
	/// <summary>
	/// Parameters for the next animated move, filled in by callers before they change State; the
	/// move coroutines read them when they start and on every frame.
	/// </summary>
	public struct MoveProperty
    {
        public bool isMove;

        public Vector3 destMovePos;
        public Vector3 dest2ndMovePos;
        public float durationTime;

        public SoundType soundType;

        public float destYAngle;
        public float angleLerpTime;

        public float delayTime;
		
        /// <summary>
        /// Resets the target angle to -180 and leaves angleLerpTime and dest2ndMovePos unchanged,
        /// so callers that need the angle ease also call InitYAngle. SoundType.SoundCount means no
        /// sound is played.
        /// </summary>
        public void Init(Vector3 destPos, float duration = 0.2f, float delay = 0f, SoundType type = SoundType.SoundCount)
        {
            destMovePos = destPos;
            durationTime = duration;
            delayTime = delay;
            destYAngle = -180;
            soundType = type;
        }

        public void InitYAngle(float destAngle, float lerp = 0.05f)
        {
            destYAngle = destAngle;
            angleLerpTime = lerp;
        }

        /// <summary>
        /// Same as Init, but also stores a second destination.
        /// </summary>
        public void InitStackMove(Vector3 destPos, Vector3 dest2ndPos, float duration, float delay, SoundType type)
        {
            destMovePos = destPos;
            dest2ndMovePos = dest2ndPos;
            durationTime = duration;
            delayTime = delay;
            destYAngle = -180;
            soundType = type;
        }
	};

    public MoveProperty moveProperty;

    private Vector2 m_textureOffset;		
	
    /// <summary>
    /// Each value must have a non-public coroutine named "&lt;Value&gt;State" in this class,
    /// because NextState looks it up by reflection.
    /// </summary>
    public enum CardState
    {
        Init, 
        Stop, 
        Move, 
        Drag, 
        DragMove, 
        MistakeDrag, 
        StackMove, 
        RowDeckMove,
        UndoRowDeckMove,
        RE_Drag, 
        RE_DragMove,
		
    }

    public event CardDragEventHandler CardDrag;
    public event CardLBtnDownEventHandler CardLBtnDown;
    public GameWorld gameWorld;

    private Card card;
    /// <summary>
    /// Rewiring happens in two steps: handlers are detached from the previous card first, so
    /// assigning the same card again (as aniFlipStart_Completed does) leaves exactly one
    /// subscription per event.
    /// </summary>
    public Card Card
    {
        get { return card; }
        set 
        {            
            if (card != null)
            {
                card.VisibleChanged -= new EventHandler(card_VisibleChanged);
                card.EnableChanged -= new EventHandler(card_EnableChanged);                
                card.HighLightChanged -= new EventHandler(card_HighLightChanged);
                card.DrawChanged -= new EventHandler(card_DrawChanged);
                card.CardSpread -= new EventHandler(card_SpreadEvent);
                card.CardUndoSpread -= new EventHandler(card_UndoSpreadEvent);
            }
            card = value;
            card.VisibleChanged += new EventHandler(card_VisibleChanged);
            card.EnableChanged += new EventHandler(card_EnableChanged);            
            card.HighLightChanged += new EventHandler(card_HighLightChanged);
            card.DrawChanged += new EventHandler(card_DrawChanged);
            card.CardSpread += new EventHandler(card_SpreadEvent);
            card.CardUndoSpread += new EventHandler(card_UndoSpreadEvent);
			
            // A face-up card just plays the open animation; only a face-down card gets its
            // textures and atlas offset set here.
            if (this.Card.Visible == true)
            {
				animation.Play("CardOpen");
            }
            else
            {			
					// Picks the face from an atlas laid out in steps of 0.1. For Rank below 11,
					// each suit has a row (v 0.9, 0.8, 0.7, 0.6) and the column is Number - 1, so
					// Hearts with Number 5 gives (0.4, 0.8). Otherwise two rows (0.5, 0.4) are
					// used, with Hearts and Diamonds shifted right by 0.3, so Hearts with Number
					// 12 gives (0.4, 0.5). A Joker sits at (0.8, 0.4).
					if((int)this.Card.Rank < 11)
					{
					switch(this.Card.Suit) {
						case CardSuit.Spades : m_textureOffset.Set(0.1f * (this.Card.Number - 1), 0.9f); break;
						case CardSuit.Hearts : m_textureOffset.Set(0.1f * (this.Card.Number - 1), 0.8f); break;
						case CardSuit.Clovers : m_textureOffset.Set(0.1f * (this.Card.Number - 1), 0.7f); break;
						case CardSuit.Diamonds : m_textureOffset.Set(0.1f * (this.Card.Number - 1), 0.6f); break;
					}
				}else{
					switch(this.Card.Suit) {
					case CardSuit.Spades : m_textureOffset.Set(0.1f * (this.Card.Number - 11), 0.5f); break;
					case CardSuit.Hearts : m_textureOffset.Set(0.1f * (this.Card.Number - 11) + 0.3f, 0.5f); break;
                    case CardSuit.Clovers: m_textureOffset.Set(0.1f * (this.Card.Number - 11), 0.4f); break;
					case CardSuit.Diamonds : m_textureOffset.Set(0.1f * (this.Card.Number - 11) + 0.3f, 0.4f); break;
					case CardSuit.Joker : m_textureOffset.Set(0.8f, 0.4f); break;
					}
				}

				Material m = Resources.Load(ThemeManager.GetInstance().GetCardThemeMaterialString()) as Material;
				
				Material mBack = Resources.Load(ThemeManager.GetInstance().GetCardBackThemeMaterialString()) as Material;
				// Renderer.materials returns a copy of the array, so the edited array must be
				// assigned back for the front (slot 0) and back (slot 1) materials to change.
				Material[] copyMts = childModelObj.gameObject.renderer.materials;
				
				copyMts[0] = m;
			    copyMts[1] = mBack;	
				childModelObj.gameObject.renderer.materials = copyMts;
			   	// Renderer.material is the first slot, so the offset is applied only to the face
			   	// material.
			   	childModelObj.gameObject.renderer.material.SetTextureOffset("_MainTex", m_textureOffset);
            }
			
        }
    }

    void card_VisibleChanged(object sender, EventArgs e)
    {
        if (this.Card.Visible == true)
        {
			animation.Play("CardOpen");
        }
    }

    void card_EnableChanged(object sender, EventArgs e)
    {
    }

    void card_HighLightChanged(object sender, EventArgs e)
    {
        

    }

    /// <summary>
    /// Sends the card to its slot in its deck over 0.5 s, after the card's own delay, with the
    /// row-deck arc and scale animation.
    /// </summary>
    void card_SpreadEvent(object sender, EventArgs e)
    {
        DeckModel dm = gameWorld.GetDeckShape(this.Card.Deck);
        moveProperty.Init(dm.GetCardPosition(this.Card), 0.5f, this.Card.MoveDelayTime, SoundType.StockToTable);

        State = CardState.RowDeckMove;
    }
    
    /// <summary>
    /// Mirror of the spread handler: the card arcs back to its deck position and is turned face
    /// down during UndoRowDeckMoveState.
    /// </summary>
    void card_UndoSpreadEvent(object sender, EventArgs e)
    {
        DeckModel dm = gameWorld.GetDeckShape(this.Card.Deck);
        moveProperty.Init(dm.GetCardPosition(this.Card), 0.5f, this.Card.MoveDelayTime, SoundType.StockToTable);

        State = CardState.UndoRowDeckMove;
    }

    void card_DrawChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Runs the Card setter again on the same card, which re-applies the face or open animation.
    /// </summary>
    protected void aniFlipStart_Completed(object sender)
    {
        this.Card = this.Card;
    }

    public void Rotate(double speedRatio)
    {
        
    }

    /// <summary>
    /// The close animation plays only if the card is face up at the time of the call.
    /// </summary>
    public void CardCloseRotate()
    {
		if(card.Visible) {
		animation.Play("CardClose");
		}
    }



    private Transform m_transform;
    public Transform MyTransform
    {
        get { return m_transform; }
    }
	
    private Collider m_collider;
    public GameObject childModelObj;

    private bool m_isStickOut = false;
    private Vector3 m_oldMousePos;
    private Vector3 m_beginPos;
    private Vector2 m_beginHitPos;
    private float yVelocity = 0.0f;
    public DateTime dragStartTime;
    public DateTime dragEndTime;
    private bool isCollide = false;

    /// <summary>
    /// Takes the current local scale as the scale moves return to. A model without a card stops
    /// here, so its InitState coroutine never starts.
    /// </summary>
    void Start()
    {
        m_transform = transform;
        objScale = m_transform.localScale;
        initScale = objScale;

        if (Card == null)
            return;

        StartCoroutine(InitState());

        InitTestEffect();
    }


    /// <summary>
    /// Pointer press decides what this card will do: start a real drag, start a refusal wiggle, or
    /// raise CardLBtnDown.
    /// </summary>
    void OnMouseDown()
    {
        if (Card == null)
            return;

        // Input is ignored while the game is paused or time is frozen, during a stack or row-deck
        // flight, and during replays.
        if (gameWorld.GamePause || Time.timeScale <= 0.0f)
        {
            return;
        }
		
		if (State == CardState.StackMove || State == CardState.RowDeckMove)
		{
			return;
		}
        if(GameMgr.self.gameType == GameType.Replay)
            return;
        // In missions the hint line is cleared only when the mission is not currently showing its
        // hint.
        if(GameMgr.self.gameType == GameType.Mission)
        {
            //힌트가 없는경우에만
            if (!MissionManager.Instance.Mission.IsHintVisible())
                gameWorld.DestroyHintLine();
        }
        else
        {
            gameWorld.DestroyHintLine();
        }
        // m_collider is cleared so a target from an earlier drag cannot be dropped on; OnDrag then
        // picks a new one each frame.
        if (Card.IsDragable == true)
        {
            State = CardState.Drag;//카드 움직이기 위해서
            isMouseDown = true;//마우스 다운
            m_collider = null;
            dragStartTime = System.DateTime.Now;
        }
        else if (!gameWorld.IsCardLBtnDown(Card))
        {
            // A card that cannot be dragged still records the press; if it is face up it wiggles
            // in place via MistakeDrag, otherwise nothing moves.
            isMouseDown = true;

            if (Card.Visible == true)
            {
                State = CardState.MistakeDrag;
            }

        }            
        else
        {
            // Left for listeners when GameWorld reports the card's press as handled elsewhere.
            if (CardLBtnDown != null)
                CardLBtnDown(this);
        }
    }




    /// <summary>
    /// Looks at this card and the next two cards of its deck and puts the first draggable one into
    /// Drag. For a card at index 4 it checks indices 4, 5 and 6; it returns false at index 7 or
    /// when the deck ends first.
    /// </summary>
    private bool MouseDownLerp()
    {
        int index = Card.Deck.Cards.IndexOf(Card);


        for (int i = index; i < Card.Deck.Cards.Count; i++)
        {
            if (i >= index + 3)
            {
                return false;
            }

            Card checkCard = Card.Deck.Cards[i];
            if (checkCard.IsDragable == true)
            {
                CardModel checkCardModel = gameWorld.GetCardShape(checkCard);
                checkCardModel.State = CardState.Drag;
                checkCardModel.isMouseDown = true;
                
                return true;
            }
        }

        return false;
    }

    public bool isMouseDown = false;

    private bool isEndStack = false;
    private float easingTime;

    public float turningPointTime;
    public float turningOverTime;
    public float rowDeckMoveEnd;
    
    /// <summary>
    /// Ends a press: completes or abandons a drag and then lays the card's deck out again.
    /// </summary>
    void OnMouseUp()
    {
        isMouseDown = false;
        if (State == CardState.Drag)
        {
            m_isStickOut = false;
            if (CardDrag != null)
            {
                // A card target chosen by OnColCardDistanceCheck wins. CardDrag moves the card
                // between decks, so Card.Deck refers to the destination deck from here on.
                if (m_collider != null)
                {
                    DeckModel oldDeckModel = gameWorld.GetDeckShape(Card.Deck);
                    CardModel newDeckCard = m_collider.GetComponent<CardModel>();


                    CardDrag(this, oldDeckModel, gameWorld.GetDeckShape(newDeckCard.Card.Deck));
                    newDeckCard.childModelObj.renderer.material.color = generalColor;

                    // The source deck is re-laid out only when CardPosReadjust reports that
                    // positions changed.
                    if (oldDeckModel.CardPosReadjust() == true)
                        oldDeckModel.DeckCardsPosReadjust();
                   
                    ReplayMode.GetInstance().AddMoveCardIndex(Card);

                    colCardModelList.Clear();
                    colDeckModelList.Clear();

                    m_collider = null;
                }
                else
                {
                    colDeckModelList.Clear();
                    bool isPlaySound = false;

                    // Without a card target, the drop goes to the nearest enabled deck holding at
                    // most one card whose centre is within 0.9 units; minDist starts high enough
                    // that only that limit matters.
                    float minDist = 10000.0f;
                    DeckModel minDeckModel = null;

                    foreach (DeckModel dm in gameWorld.DeckShapes)
                    {
                        if (dm.Deck.Enabled && dm.Deck.Cards.Count <= 1)
                        {
                            float tempDist = Vector3.Distance(dm.gameObject.transform.position, this.gameObject.transform.position);
                            if (tempDist < minDist && tempDist < 0.9f)
                            {
                                minDist = tempDist;
                                minDeckModel = dm;
                                isPlaySound = true;
                            }
                        }
                    }

                    if (minDeckModel != null)
                    {
                        DeckModel oldDeckModel = gameWorld.GetDeckShape(Card.Deck);
                        CardDrag(this, gameWorld.GetDeckShape(Card.Deck), minDeckModel);
                        if (oldDeckModel.CardPosReadjust() == true)
                            oldDeckModel.DeckCardsPosReadjust();

                        ReplayMode.GetInstance().AddMoveCardIndex(Card);
                    }

                    // Without a card target, the landing failed sound plays when no fallback deck
                    // was found either.
                    if (isPlaySound == false)
                    {
                        gameWorld.GetDeckShape(Card.Deck).PlaySound(SoundType.NoLanding);
                        
                    }
                }
            }

            // Every card of the card's current deck is eased back to its slot. Cards from this one
            // upward move over 0.2 s, staggered by 0.03 s, so for this card at index 2 of 5 the
            // delays are 0, 0.03 and 0.06. Cards below it snap in 0.02 s.
            if (gameWorld.IsStackDeckShape(Card.Deck) == false)
            {
                gameWorld.GetDeckShape(Card.Deck).CardPosReadjust();
                float delay = 0;

                for (int i = 0; i < Card.Deck.Cards.Count; i++)
                {
                    CardModel tempCardModel = gameWorld.GetCardShape(Card.Deck.Cards[i]);
                    if (i >= Card.Deck.Cards.IndexOf(Card))
                    {
                        tempCardModel.moveProperty.Init(gameWorld.GetDeckShape(Card.Deck).GetCardPosition(Card.Deck.Cards[i]), 0.2f, delay, SoundType.SoundCount);
                        delay += 0.03f;
                        tempCardModel.moveProperty.InitYAngle(-180, 0.05f);
                        tempCardModel.State = CardState.Move;
                    }
                    else
                    {
                        tempCardModel.moveProperty.Init(gameWorld.GetDeckShape(Card.Deck).GetCardPosition(Card.Deck.Cards[i]), 0.02f, 0.0f, SoundType.SoundCount);
                        tempCardModel.moveProperty.InitYAngle(-180, 0.05f);
                        tempCardModel.State = CardState.Move;
                    }
                }
            }
        }
        else if (State == CardState.MistakeDrag && gameWorld.IsStackDeckShape(Card.Deck) == false)
        {
            // Same re-layout as after a drag, undoing the wiggle offsets left by OnMistakeDrag.
            gameWorld.GetDeckShape(Card.Deck).CardPosReadjust();
            float delay = 0;

            for (int i = 0; i < Card.Deck.Cards.Count; i++)
            {
                CardModel tempCardModel = gameWorld.GetCardShape(Card.Deck.Cards[i]);
                if (i >= Card.Deck.Cards.IndexOf(Card))
                {
                    tempCardModel.moveProperty.Init(gameWorld.GetDeckShape(Card.Deck).GetCardPosition(Card.Deck.Cards[i]), 0.2f, delay, SoundType.SoundCount);
                    delay += 0.03f;
					tempCardModel.moveProperty.InitYAngle(-180,0.05f);
                    tempCardModel.State = CardState.Move;
                }
                else
                {
                    tempCardModel.moveProperty.Init(gameWorld.GetDeckShape(Card.Deck).GetCardPosition(Card.Deck.Cards[i]), 0.02f, 0.0f, SoundType.SoundCount);
                    tempCardModel.moveProperty.InitYAngle(-180, 0.05f);
                    tempCardModel.State = CardState.Move;
                }
            }
        }
    }

    public bool Collide
    {
        get { return isCollide; }
        set { isCollide = value; }
    }

    /// <summary>
    /// Collects possible drop targets only while dragging. A card qualifies only if it is face up,
    /// on top of its deck, allowed by GameWorld's drop rule and not already listed.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if (State != CardState.Drag)
            return;

        CardModel colCardShape = col.GetComponent<CardModel>();
        DeckModel colDeckShape = col.GetComponent<DeckModel>();

        if (colCardShape != null)
        {
            if (colCardShape.Card.Visible == false
                || colCardShape.Card.Deck.TopCard != colCardShape.Card)
                return;

            if (gameWorld.IsDropLeagueRule(Card, colCardShape.Card)
                && colCardModelList.Find(r => r == colCardShape) == null)
            {
                colCardModelList.Add(colCardShape);
            }
        }

        if (colDeckShape != null)
        {
            colDeckModelList.Add(colDeckShape);
        }
    }

    void OnTriggerExit(Collider col)
    {
        // When not dragging, leaving a trigger clears this card's own target tint if it had one,
        // and nothing else is done.
        if (State != CardState.Drag && Collide)
        {
            GetComponent<CardModel>().childModelObj.renderer.material.color = generalColor;
            Collide = false;
            return;
        }

        if (State == CardState.Drag)
        {
            CardModel colCardShape = col.GetComponent<CardModel>();
            if (colCardShape != null)
            {
                colCardModelList.Remove(colCardShape);
            }

            DeckModel colDeckShape = col.GetComponent<DeckModel>();
            if (colDeckShape != null)
            {
                colDeckModelList.Remove(colDeckShape);
            }
        }

        
        // Losing contact with the current target also clears the target and its tint, so a release
        // will fall back to the distance search.
        if (col == m_collider)
        {
            m_collider = null;
            CardModel cm = col.GetComponent<CardModel>();
            cm.childModelObj.renderer.material.color = generalColor;
            cm.Collide = false;
        }
    }

    public bool OpenAnimation()
    {
        Card.MoveState = CardMoveState.Open;
        return true;
    }

    private CardState state;
    /// <summary>
    /// The coroutine is started only on a real change, so setting the same state twice does not
    /// start a second loop. The shadow receives the state on every assignment.
    /// </summary>
    public CardState State
    {
        get { return state; }
        set
        {
            if (state != value)
            {
                state = value;
                NextState();
            }

            if(shadow != null)
            {
                shadow.State = state;
            }
        }
    }

    public bool EndSack
    {
        get { return isEndStack; }
        set { isEndStack = value; }
    }
    
    void Awake()
    {
        gameWorld = GameObject.FindWithTag("GameWorld").GetComponent<GameWorld>();
        
    }
    
    IEnumerator InitState()
    {
        yield return null;
    }

    IEnumerator StopState()
    {
        yield return null;
    }

    /// <summary>
    /// Snapshots the start of an ease: the current position and current x/z angles with y forced to
    /// -180, and elapsed time reset to zero.
    /// </summary>
    public void InitMoveState()
    {
        staticAngle.Set(m_transform.eulerAngles.x, -180, m_transform.eulerAngles.z);
        easingInitPos = m_transform.position;
        easingTime = 0f;
    }

    /// <summary>
    /// Snaps the card to the angle saved by InitMoveState, dropping any leftover from the smoothed
    /// rotation.
    /// </summary>
    public void EndMoveState()
    {
        m_transform.eulerAngles = staticAngle;
    }

    /// <summary>
    /// Plain move: waits the configured delay, plays the sound unless it is SoundCount, then eases
    /// until OnDestMove switches State to Stop.
    /// </summary>
    IEnumerator MoveState()
    {
        InitMoveState();
        yield return new WaitForSeconds(moveProperty.delayTime);

        if (moveProperty.soundType != SoundType.SoundCount)
        {
            PlaySound(moveProperty.soundType);
        }

        while (State == CardState.Move)
        {
            // Vector3.Lerp clamps its factor to 1, so a factor of 10 sets the scale straight back
            // to initScale, undoing the enlarged drag scale.
            objScale = Vector3.Lerp(objScale, initScale, 10f);
            m_transform.localScale = objScale;
            OnDestMove();
            OnDestYAngle();
            yield return null;
        }

        EndMoveState();
        NextState();
    }

    /// <summary>
    /// Records where the pointer ray first hits the table and where the card stood; OnDrag measures
    /// the stick-out and follow movement from these. If the ray misses within 100 units, the values
    /// from an earlier gesture remain.
    /// </summary>
    IEnumerator DragState()
    {
        Ray sray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(sray, out hit, 100.0f))
        {
            m_oldMousePos = hit.point;
            m_beginHitPos = new Vector2(hit.point.x, hit.point.z);
            m_beginPos = m_transform.position;
        }

        PlaySound(SoundType.CardUp);
        yield return null;

        while (State == CardState.Drag)
        {
            OnDrag();

            yield return null;
        }

        // The State setter has already started the next state's coroutine.
    }

    /// <summary>
    /// Follower state for cards above a dragged card; UpdateDragMove chases the target that OnDrag
    /// refreshes on every frame.
    /// </summary>
    IEnumerator DragMoveState()
    {
        InitMoveState();
        yield return null;

        while (State == CardState.DragMove)
        {
            UpdateDragMove();
            yield return null;
        }

        // The State setter has already started the next state's coroutine.
    }

    /// <summary>
    /// Same pointer snapshot as DragState, without the pick-up sound, for the refusal wiggle.
    /// </summary>
    IEnumerator MistakeDragState()
    {
        Ray sray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(sray, out hit, 100.0f))
        {
            m_oldMousePos = hit.point;
            m_beginHitPos = new Vector2(hit.point.x, hit.point.z);
            m_beginPos = m_transform.position;
        }

        yield return null;

        while (State == CardState.MistakeDrag)
        {
            OnMistakeDrag();

            yield return null;
        }

        // The State setter has already started the next state's coroutine.
    }

    /// <summary>
    /// Flight onto a stack: shows the score, the stack effect and the completion sound before the
    /// move, then the end-of-stack actions after it.
    /// </summary>
    IEnumerator StackMoveState()
    {
        InitMoveState();
        yield return new WaitForSeconds(moveProperty.delayTime);

        scoreEffectPos = m_transform.position;
        // The score popup is pulled 0.8 units toward the centre near either side edge, so a card
        // at x = 3.0 shows its score at x = 2.2.
        if (scoreEffectPos.x >= 2.5f)
        {
            scoreEffectPos.x -= 0.8f;
        }
        else if (scoreEffectPos.x <= -2.5f)
        {
            scoreEffectPos.x += 0.8f;
        }

        // The popup is placed in viewport space of the camera that renders this card's layer.
        Camera worldCam = NGUITools.FindCameraForLayer(gameObject.layer);
        Score.self.PlayScore(false, Card.Point, Card.BonusMultiply, worldCam.WorldToViewportPoint(scoreEffectPos));

        DeckModel deckModel = gameWorld.GetDeckShape(Card.Deck);

        // The suit effect index is derived from the suit as an offset from SpadeStack_Effect.
        if (Card.Deck.StackType == DeckStackType.ST_SUIT)
        {
            // This assumes the suit effects are laid out in suit order from SpadeStack_Effect, and that
            // CardSuit starts at 1 with Spades.
            EffectManager.GetInstance().PlayEffect((EffectType)((int)EffectType.SpadeStack_Effect + ((int)Card.Suit - 1)), MyTransform.position);
        }
        else
        {
            // On other stacks the bottom card gets no effect. A later card gets its suit effect
            // when it matches the suit of the card beneath it, otherwise the red or black effect
            // for its colour.
            int cardIndex = Card.Deck.Cards.IndexOf(this.Card);
            if (cardIndex != 0)
            {
                if (Card.Suit == Card.Deck.Cards[cardIndex - 1].Suit)
                    EffectManager.GetInstance().PlayEffect((EffectType)((int)EffectType.SpadeStack_Effect + ((int)Card.Suit - 1)), MyTransform.position);
                else if (Card.Color == CardColor.Red)
                    EffectManager.GetInstance().PlayEffect(EffectType.RedCardStack_Effect, MyTransform.position);
                else
                    EffectManager.GetInstance().PlayEffect(EffectType.BlackCardStack_Effect, MyTransform.position);
            }
        }

        // Only the top card of a suit or colour stack plays the completion sound. A Joker on top
        // uses the bottom card's suit or colour instead of its own.
        if (Card.Deck.StackType != DeckStackType.ST_GENERAL && Card == Card.Deck.TopCard)
        {
            if (Card.Deck.StackType == DeckStackType.ST_SUIT)
            {
                if (Card.Suit == CardSuit.Joker)
                {
                    deckModel.PlaySuitMadeSound(Card.Deck.BottomCard.Suit);
                    gameWorld.PlayAllComboSuitSound(Card.Deck.BottomCard.Suit);
                }
                else
                {
                    deckModel.PlaySuitMadeSound(Card.Suit);
                    gameWorld.PlayAllComboSuitSound(Card.Suit);
                }

            }
            else
            {
                if (Card.Color == CardColor.Joker)
                {
                    deckModel.PlayColorMadeSound(Card.Deck.BottomCard.Color == CardColor.Red ? true : false);
                }
                else
                {
                    deckModel.PlayColorMadeSound(Card.Color == CardColor.Red ? true : false);
                }
            }
        }

        // The sounds and effects above fire once; the loop then eases the card until OnDestMove
        // sets Stop.
        while (State == CardState.StackMove)
        {
            OnDestMove();
            OnDestYAngle();
            yield return null;
        }

        //최상단 카드 일 때
        if (Card.Deck.StackType == DeckStackType.ST_GENERAL && Card == Card.Deck.TopCard)
        {
            gameWorld.PlayNormalSuitSound(deckModel);
        }

        // Rewards follow only when the card is top of its deck and not ending the game. Time
        // attack starts the combo gauge on suit stacks; high score starts a chance card for stack
        // types ordered at or after ST_SUIT.
        if (Card == Card.Deck.TopCard && isEndStack == false)
        {
            if(this.Card.BonusMultiply >= 2)
            {
                gameWorld.OpenBonusPointNotiUI();
            }

            if (GameMgr.self.gameType == GameType.TimeAttack)
            {
                if (Card.Deck.StackType == DeckStackType.ST_SUIT)
                {
                    gameWorld.StartComboGauge();
                }
            }
            else if (GameMgr.self.gameType == GameType.HighScore)
            {
                if (Card.Deck.StackType >= DeckStackType.ST_SUIT)
                {
                    gameWorld.StartChanceCard();
                }
            }
        }


        // When this card ends the game, GameWorld's end event follows after 0.5 s in missions and
        // 1 s otherwise, and the row decks are not re-laid out.
        if (isEndStack)
        {
            yield return new WaitForSeconds(GameMgr.self.gameType == GameType.Mission ? 0.5f : 1.0f);
            gameWorld.DoEndEvent();
        }
        else if (Card == Card.Deck.TopCard)
        {
            gameWorld.RowDecksPosReadjust();
        }

        EffectManager.GetInstance().PlayEffect(EffectType.CardStackEnd_Effect, MyTransform.position);
        Card.HighLight = false;
        isEndStack = false;
        NextState();
    }

    /// <summary>
    /// Starts the coroutine for the current State by reflection on non-public instance methods
    /// named "&lt;State&gt;State".
    /// </summary>
    protected void NextState()
    {
        string nextStateName = State.ToString() + "State";

        var method = GetType().GetMethod(nextStateName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        StartCoroutine((IEnumerator)method.Invoke(this, null));
    }


    /// <summary>
    /// Linear ease from the start snapshot to destMovePos. When elapsed time reaches durationTime,
    /// the card is snapped exactly onto the destination and set to Stop, which ends the calling
    /// loop.
    /// </summary>
    void OnDestMove()
    {
		easingTime += Time.deltaTime;
		Easing.self.Linear(ref easingPos, easingInitPos, moveProperty.destMovePos, moveProperty.durationTime, easingTime);
        m_transform.position = easingPos;

        if (easingTime >= moveProperty.durationTime)
        {
            m_transform.position = moveProperty.destMovePos;
            State = CardState.Stop;
            easingTime = 0;
        }
    }

    
    /// <summary>
    /// Restarts the ease from the destination each time a cycle completes, so the card keeps
    /// following a destination that OnDrag moves every frame.
    /// </summary>
    private void UpdateDragMove()
    {
        easingTime += Time.deltaTime;

        if (easingTime >= moveProperty.durationTime)
        {
            m_transform.position = moveProperty.destMovePos;
            easingInitPos = m_transform.position;
            easingTime = 0;
        }
		
        Easing.self.Linear(ref easingPos, easingInitPos, moveProperty.destMovePos, moveProperty.durationTime, easingTime);
		m_transform.position = easingPos;
    }

    /// <summary>
    /// The velocity is local and starts at zero on every call, so each frame damps from rest, using
    /// angleLerpTime as the smoothing time.
    /// </summary>
    void OnDestYAngle()
    {
        float tempVelocity = 0.0f;
        float newYAngle = Mathf.SmoothDampAngle(m_transform.eulerAngles.y, moveProperty.destYAngle, ref tempVelocity,
                            moveProperty.angleLerpTime, float.PositiveInfinity, Time.deltaTime);

        m_transform.eulerAngles = new Vector3(m_transform.eulerAngles.x, newYAngle, m_transform.eulerAngles.z);
    }

    /// <summary>
    /// Flight from the stock to a row deck: an arc up to a raised turning point and down to the
    /// slot, with a scale pulse. InitRowDeckMove depends on the start position recorded by
    /// InitMoveState, so their order matters.
    /// </summary>
    IEnumerator RowDeckMoveState()
    {
        InitMoveState();
        InitRowDeckMove();
        yield return new WaitForSeconds(moveProperty.delayTime);

        if (moveProperty.soundType != SoundType.SoundCount)
        {
            PlaySound(moveProperty.soundType);
        }

        while (State == CardState.RowDeckMove)
        {
            UpdateRowDeckScale();
            UpdateRowDeckMove();
			
            yield return null;
        }

        // A card flagged as the time-start card starts the time-attack clock once it lands.
        if(this.Card.IsTimeStartCard == true)
        {
            gameWorld.TimeAttackTimeStart();
        }

        NextState();
    }

    IEnumerator UndoRowDeckMoveState()
    {
        InitMoveState();
        InitRowDeckMove();
        yield return new WaitForSeconds(moveProperty.delayTime);

        //카드 닫아주고
        Card.Visible = false;
        Card.Enabled = false;
        Card.IsDragable = false;
        // The card is turned face down and locked before it starts flying back.
        animation.Play("CardClose");

        if (moveProperty.soundType != SoundType.SoundCount)
        {
            PlaySound(moveProperty.soundType);
        }

        while (State == CardState.UndoRowDeckMove)
        {
            UpdateRowDeckScale();
            UpdateRowDeckMove();

            yield return null;
        }

        // Only the card that ends up on top of its deck is re-enabled, and it also sets
        // GameWorld's undo-turn flag.
        if (Card.Deck.TopCard == Card)
        {
            Card.Enabled = true;
            gameWorld.isUndoTurn = true;
        }

        NextState();
    }

    /// <summary>
    /// The turning point sits at 15% of the duration and is raised by addHighYPos. With 0.5 s that
    /// is 0.075 s, leaving 0.425 s for the descent, and the point is 3 units above the straight
    /// line at that moment.
    /// </summary>
    private void InitRowDeckMove()
    {
        turningOverTime = 0.0f;
        turningPointTime = moveProperty.durationTime * 0.15f;
        rowDeckMoveEnd = moveProperty.durationTime - turningPointTime;

        Easing.self.Linear(ref turningPointPos, easingInitPos, moveProperty.destMovePos, moveProperty.durationTime, turningPointTime);
        turningPointPos.y += addHighYPos;
    }


    /// <summary>
    /// Before the turning point, each axis eases out toward the raised point; after it, a linear
    /// descent runs on its own clock from the turning point to the slot, then the card snaps and
    /// stops.
    /// </summary>
    private void UpdateRowDeckMove()
    {
        easingTime += Time.deltaTime;

        if (easingTime < turningPointTime)
        {
            easingPos.x = Easing.self.OutQuad(easingInitPos.x, turningPointPos.x, turningPointTime, easingTime);
            easingPos.y = Easing.self.OutQuad(easingInitPos.y, turningPointPos.y, turningPointTime, easingTime);
            easingPos.z = Easing.self.OutQuad(easingInitPos.z, turningPointPos.z, turningPointTime, easingTime);
        }
        else
        {
            turningOverTime += Time.deltaTime;
            Easing.self.Linear(ref easingPos, turningPointPos, moveProperty.destMovePos, rowDeckMoveEnd, turningOverTime);
        }

        m_transform.position = easingPos;

        if (easingTime >= moveProperty.durationTime)
        {
            m_transform.position = moveProperty.destMovePos;
            State = CardState.Stop;
            easingTime = 0;
        }
    }

    /// <summary>
    /// Runs before UpdateRowDeckMove in each frame, so it uses the previous frame's times. The x/z
    /// scale grows to destScale during the rise, then eases back to initScale over the descent.
    /// </summary>
    private void UpdateRowDeckScale()
    {
        if (easingTime < turningPointTime)
        {
            objScale.x = Easing.self.OutQuad(initScale.x, destScale.x, turningPointTime, easingTime);
            objScale.y = 1f;
            objScale.z = Easing.self.OutQuad(initScale.z, destScale.z, turningPointTime, easingTime);
        }
        else
        {
            Easing.self.OutQuart(ref objScale, destScale, initScale, rowDeckMoveEnd, turningOverTime);
        }

        m_transform.localScale = objScale;
    }

    /// <summary>
    /// Picks the nearest candidate from both lists; a deck replaces the best card only if it is
    /// strictly closer. A chosen card is tinted and becomes m_collider; a chosen deck shows its
    /// marker and clears m_collider, leaving the drop to OnMouseUp's distance fallback.
    /// </summary>
    void OnColCardDistanceCheck()
    {
        if (colCardModelList.Count == 0 && colDeckModelList.Count == 0)
        {
            return;
        }

        float minDist = 1000.0f;
        CardModel colLastCard = null;
        DeckModel colLastDeck = null;

        foreach (CardModel c in colCardModelList)
        {
            float tempDist = Vector3.Distance(c.MyTransform.position, this.MyTransform.position);

            if (tempDist < minDist)
            {
                minDist = tempDist;
                colLastCard = c;
            }
        }

        foreach (DeckModel d in colDeckModelList)
        {
            float tempDist = Vector3.Distance(d.transform.position, this.MyTransform.position);

            if (tempDist < minDist)
            {
                minDist = tempDist;
                colLastCard = null;
                colLastDeck = d;
            }
        }

        // All other card candidates lose their tint and every deck marker is hidden, so only one
        // target is shown at a time.
        if (colLastCard != null)
        {
            foreach (CardModel cm in colCardModelList)
            {
                if (cm != colLastCard)
                {
                    cm.childModelObj.renderer.material.color = generalColor;
                    cm.Collide = false;
                }
            }

            foreach (DeckModel dm in colDeckModelList)
            {
                dm.childModelObj.SetActive(false);
            }


            bool isUnableDropUI = false;
            if (isUnableDropUI == false)
            {
                colLastCard.childModelObj.renderer.material.color = colColor;
                colLastCard.Collide = true;
                m_collider = colLastCard.collider;
            }
            else
            {
                colLastCard.childModelObj.renderer.material.color = generalColor;
                colLastCard.Collide = false;
                m_collider = null;
            }
        }

        // Every card tint is cleared and only the chosen deck keeps its marker visible.
        if (colLastDeck != null)
        {
            foreach (DeckModel dm in colDeckModelList)
            {
                if (dm != colLastDeck)
                {
                    dm.childModelObj.SetActive(false);
                }
            }

            foreach (CardModel cm in colCardModelList)
            {
                cm.childModelObj.renderer.material.color = generalColor;
                cm.Collide = false;
            }

            colLastDeck.childModelObj.SetActive(true);
            m_collider = null;
        }

    }

    /// <summary>
    /// Called each frame in Drag: first slides the card run a short way out of its deck, then makes
    /// it follow the pointer.
    /// </summary>
    private void OnDrag()
    {
        float destAngle = 180;
        if (Input.GetMouseButtonDown(0) || isMouseDown == true)
        {
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit, 100.0f))
			{
				
				OnColCardDistanceCheck();
				
				// Drag progress is the pointer's distance on the table from where the drag began,
				// in units of 0.25. A move of 0.1 gives 0.4, so the card is 40% of the way to its
				// stick-out offset.
				v2HitPoint.Set(hit.point.x, hit.point.z);
				float dist = Vector3.Distance(v2HitPoint, m_beginHitPos);
				float dragRate = dist / 0.25f;
                Vector3 addStrickOutPos = m_addStrickOutPos;
                if (Card.Deck.Cards.Count > 1)
                {
                    addStrickOutPos = m_bigAddStrickOutPos;
                }
                // Once the card is fully out, m_isStickOut stays set until release, and the card
                // follows the pointer from then on.
                if (dragRate < 1.0f && m_isStickOut == false)
                {
                    stickOutPos.Set(m_beginPos.x + (addStrickOutPos.x * dragRate),
                                                             m_beginPos.y + addStrickOutPos.y,
                                                             m_beginPos.z + (addStrickOutPos.z * dragRate));
                }
                else
                {
                    stickOutPos.Set(m_beginPos.x + addStrickOutPos.x,
                                    m_beginPos.y + addStrickOutPos.y,
                                    m_beginPos.z + addStrickOutPos.z);

                    m_isStickOut = true;
                }
				
				// The per-frame pointer movement on the table, applied to the grabbed card only
				// after it has stuck out.
				Vector3 deltaPos = hit.point - m_oldMousePos;
				
				m_oldMousePos = hit.point;

                DeckModel deckModel = gameWorld.GetDeckShape(Card.Deck);
				float yOffset = 0;
				float zOffset = 0;
				float dragDelay = 0.01f;
				// Walks the grabbed card and every card above it in the deck, stepping each by the
				// deck's Y and Z spacing.
				for (int i = Card.Deck.Cards.IndexOf(this.Card); i < Card.Deck.Cards.Count; i++)
				{
					CardModel tempCardModel = gameWorld.GetCardShape(Card.Deck.Cards[i]);
                    // Vector3.Lerp's factor is clamped to 1, so every card in the run is set
                    // straight to dragDestScale.
                    objScale = Vector3.Lerp(objScale, dragDestScale, 10f);
                    tempCardModel.MyTransform.localScale = objScale;
					if (m_isStickOut == false)
					{
						dragMovePos.Set(stickOutPos.x, m_moveCardPosY + yOffset, stickOutPos.z + zOffset);
						tempCardModel.MyTransform.position = dragMovePos;
					}
					else
					{
						// The grabbed card moves by the pointer's movement directly. Cards above
						// it are retargeted to its new position plus spacing and follow through
						// DragMove.
						if (tempCardModel == this)
						{
							dragMovePos.Set(tempCardModel.MyTransform.position.x + deltaPos.x,
																	 m_moveCardPosY + yOffset,
																	 tempCardModel.MyTransform.position.z + deltaPos.z);
							tempCardModel.MyTransform.position = dragMovePos;
						}
						else
						{
							
							// The second argument of Init is the duration, so each higher follower
							// eases more slowly: 0.025 s, then 0.04 s, and so on, giving a
							// trailing run. InitMoveState restarts the ease from its current spot
							// on every frame.
							dragDelay += 0.015f;
							dragMovePos.Set(MyTransform.position.x, m_moveCardPosY + yOffset, MyTransform.position.z + zOffset);
							
							tempCardModel.moveProperty.Init(dragMovePos, dragDelay, 0, SoundType.SoundCount);
							tempCardModel.InitMoveState();
							tempCardModel.State = CardState.DragMove;
						}
					
					}
					
					yOffset += deckModel.CardSpacerY;
					zOffset += deckModel.CardSpacerZ;
					
					// The grabbed card and its followers share one smoothing velocity while they
					// turn toward 180.
					float newYAngle = Mathf.SmoothDampAngle(tempCardModel.MyTransform.eulerAngles.y, destAngle, ref yVelocity, 
					                                        0.1f, float.PositiveInfinity, Time.deltaTime);
					dragMoveAngle.Set(tempCardModel.MyTransform.eulerAngles.x, newYAngle, tempCardModel.MyTransform.eulerAngles.z);
					tempCardModel.MyTransform.eulerAngles = dragMoveAngle;
				}
			}
        }
    }

    /// <summary>
    /// Refusal wiggle for a face-up card that cannot be dragged: cards in the run alternate between
    /// small left and right offsets based on horizontal pointer travel.
    /// </summary>
    private void OnMistakeDrag()
    {
        if (Input.GetMouseButtonDown(0) || isMouseDown == true)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 100.0f))
            {
                OnColCardDistanceCheck();
                v2HitPoint.Set(hit.point.x, hit.point.z);
                // Only x travel counts, and the wiggle is full size at 0.25 units, so a travel of
                // 0.125 gives offsets of ±0.04.
                float dist = Math.Abs(v2HitPoint.x - m_beginHitPos.x);
                float dragRate = dist / 0.25f;

                // leftDrag stays true unless the pointer is at a smaller x than where the press
                // began.
                bool leftDrag = true;
                if (v2HitPoint.x < m_beginHitPos.x)
                {
                    leftDrag = false;
                }

                if (dragRate < 1.0f)
                {
                    m_mistakeLeftPos.Set(m_beginPos.x + (m_addMistakeDragLeftPos.x * dragRate),
                                         m_beginPos.y + m_addMistakeDragLeftPos.y,
                                         m_beginPos.z + (m_addMistakeDragLeftPos.z * dragRate));

                    m_mistakeRightPos.Set(m_beginPos.x + (m_addMistakeDragRightPos.x * dragRate),
                                         m_beginPos.y + m_addMistakeDragRightPos.y,
                                         m_beginPos.z + (m_addMistakeDragRightPos.z * dragRate));
                }
                else
                {
                    m_mistakeLeftPos.Set(m_beginPos.x + (m_addMistakeDragLeftPos.x),
                                         m_beginPos.y + m_addMistakeDragLeftPos.y,
                                         m_beginPos.z + (m_addMistakeDragLeftPos.z));

                    m_mistakeRightPos.Set(m_beginPos.x + (m_addMistakeDragRightPos.x),
                                         m_beginPos.y + m_addMistakeDragRightPos.y,
                                         m_beginPos.z + (m_addMistakeDragRightPos.z));
                }

                DeckModel deckModel = gameWorld.GetDeckShape(Card.Deck);

                float yOffset = 0;
                float zOffset = 0;
                int index = 0;

                //카드 끌어올 때
                for (int i = Card.Deck.Cards.IndexOf(this.Card); i < Card.Deck.Cards.Count; i++)
                {
                    CardModel tempCardModel = gameWorld.GetCardShape(Card.Deck.Cards[i]);

                    // Even-indexed cards take one offset and odd-indexed cards the other, and the
                    // pair swaps with the pointer's side. Each card keeps its own height.
                    if (index % 2 == 0)
                    {
                        if (leftDrag)
                        {
                            dragMovePos.Set(m_mistakeLeftPos.x, tempCardModel.MyTransform.position.y, m_mistakeLeftPos.z + zOffset);
                        }
                        else
                        {
                            dragMovePos.Set(m_mistakeRightPos.x, tempCardModel.MyTransform.position.y, m_mistakeRightPos.z + zOffset);
                        }
                    }
                    else
                    {
                        if (leftDrag)
                        {
                            dragMovePos.Set(m_mistakeRightPos.x, tempCardModel.MyTransform.position.y, m_mistakeRightPos.z + zOffset);
                        }
                        else
                        {
                            dragMovePos.Set(m_mistakeLeftPos.x, tempCardModel.MyTransform.position.y, m_mistakeLeftPos.z + zOffset);
                        }
                    }

                    tempCardModel.MyTransform.position = dragMovePos;

                    yOffset += deckModel.CardSpacerY;
                    zOffset += deckModel.CardSpacerZ;
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Stock-to-table moves play one of the FoundationMove_toTable clips at random, taking the enum
    /// values from _1 to _3 in order. The +1 is needed because Random.Range with ints excludes the
    /// upper bound.
    /// </summary>
    public void PlaySound(SoundType type)
    {
        if (type == SoundType.StockToTable)
        {
            SoundManager.Instance.PlayAudioClip((SoundType)UnityEngine.Random.Range((int)SoundType.FoundationMove_toTable_1, (int)SoundType.FoundationMove_toTable_3 + 1));
        }
        else
        {
            SoundManager.Instance.PlayAudioClip(type);
        }
    }

    public GameObject shadowObj;
    public CardShadow shadow;
    
    /// <summary>
    /// The shadow prefab field is replaced by its new instance, which is told to follow this card's
    /// transform.
    /// </summary>
    void InitShadow()
    {
        shadowObj = (GameObject)Instantiate(shadowObj);
        shadow = shadowObj.GetComponent<CardShadow>();
        shadow.CardTransform = transform;
    }
    
    public void DestroyShadow()
    {
    }


    public GameObject testEffectObject;

    public void InitTestEffect()
    {
    }

    public bool isReplayState = false;

    /// <summary>
    /// Replay version of a move: no sound and no scale reset, with isReplayState set for the length
    /// of the flight.
    /// </summary>
    IEnumerator RE_DragState()
    {
        isReplayState = true;
        InitMoveState();
        yield return new WaitForSeconds(moveProperty.delayTime);

        while (State == CardState.RE_Drag)
        {
            OnDestMove();
            OnDestYAngle();
            yield return null;
        }

        NextState();
        isReplayState = false;
    }

    private bool isChanceCard = false;
    private bool isColorChange = false;

    public bool IsChanceCard()
    {
        return isChanceCard;
    }

    /// <summary>
    /// Repeated calls with the same value return early, so the blink coroutine is never started
    /// twice for one activation. Turning the flag off restores both materials' colours.
    /// </summary>
    public void SetChanceCard(bool isChance)
    {
        if (isChanceCard == isChance)
            return;

        isChanceCard = isChance;
        if (isChanceCard == true)
        {
            StartCoroutine(ChanceCardEffect());
        }
        else
        {
            //해제
            childModelObj.renderer.material.color = generalColor;
            childModelObj.renderer.materials[1].color = generalColor;
        }
    }

    /// <summary>
    /// Blinks once a second while the flag is set; the flag is checked again after each wait, so
    /// the loop ends within a second of being cleared.
    /// </summary>
    IEnumerator ChanceCardEffect()
    {
        while (isChanceCard)
        {
            //1초동안 기다린다.
            yield return new WaitForSeconds(1.0f);
            //1초후에 실행
            ChangeChanceCardColor();
        }
    }

    private void ChangeChanceCardColor()
    {
        if (isChanceCard == false)
            return;
        isColorChange = !isColorChange;
        // A face-up card blinks its face material (slot 0); a face-down card blinks its back
        // material (slot 1).
        if (this.Card.Visible == true)
        {
            childModelObj.renderer.material.color = (isColorChange == true) ? chanceColor : generalColor;
        }
        else
        {
            childModelObj.renderer.materials[1].color = (isColorChange == true) ? chanceColor : generalColor;
        }
        // The alarm plays only on the tinted half of each cycle, so once every two seconds.
        if (isColorChange == true)
            SoundManager.Instance.PlayAudioClip(SoundType.ChanceCardAlarm);
    }

    /// <summary>
    /// Applies the same atlas mapping as the Card setter for the given card, which need not be this
    /// model's own card, and reloads both theme materials without checking visibility.
    /// </summary>
    public void SetChanceCardUIVisible(Card card)
    {
        if ((int)card.Rank < 11)
        {
            switch (card.Suit)
            {
                case CardSuit.Spades: m_textureOffset.Set(0.1f * (card.Number - 1), 0.9f); break;
                case CardSuit.Hearts: m_textureOffset.Set(0.1f * (card.Number - 1), 0.8f); break;
                case CardSuit.Clovers: m_textureOffset.Set(0.1f * (card.Number - 1), 0.7f); break;
                case CardSuit.Diamonds: m_textureOffset.Set(0.1f * (card.Number - 1), 0.6f); break;
            }
        }
        else
        {
            switch (card.Suit)
            {
                case CardSuit.Spades: m_textureOffset.Set(0.1f * (card.Number - 11), 0.5f); break;
                case CardSuit.Hearts: m_textureOffset.Set(0.1f * (card.Number - 11) + 0.3f, 0.5f); break;
                case CardSuit.Clovers: m_textureOffset.Set(0.1f * (card.Number - 11), 0.4f); break;
                case CardSuit.Diamonds: m_textureOffset.Set(0.1f * (card.Number - 11) + 0.3f, 0.4f); break;
                case CardSuit.Joker: m_textureOffset.Set(0.8f, 0.4f); break;
            }
        }

        Material m = Resources.Load(ThemeManager.GetInstance().GetCardThemeMaterialString()) as Material;

        Material mBack = Resources.Load(ThemeManager.GetInstance().GetCardBackThemeMaterialString()) as Material;
        Material[] copyMts = childModelObj.gameObject.renderer.materials;

        copyMts[0] = m;
        copyMts[1] = mBack;
        childModelObj.gameObject.renderer.materials = copyMts;
        childModelObj.gameObject.renderer.material.SetTextureOffset("_MainTex", m_textureOffset);
    }
}
