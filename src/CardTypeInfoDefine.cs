using UnityEngine;

/// <summary>
/// Values start at 1, so a default-initialised field (0) matches no named state.
/// </summary>
public enum CardMoveState
{
	Stop = 1,
	Move = 2,
	DragMove = 3,
	SpreadMoveReady = 4,    // 적재된 카드 옮기기
	SpreadMove = 5,    
	UndoSpreadMoveReady = 6,    // 적재된 카드 옮기기
	UndoSpreadMove = 7,    
	Open = 8,
}

public enum UndoType
{
	DealerClick = 0,
	VisibleClick = 1,
	CardMove = 2,
	CardBuild = 3,

	/// <summary>
	/// Count must stay last and equal to the number of undo kinds before it.
	/// </summary>
	Count = 4,
}


/// <summary>
/// Starts at 1, so SuitCount is 6, one more than the number of suits. Loops over suits must start
/// at 1.
/// </summary>
public enum CardSuit
{
	Spades = 1,
	Hearts,
	Diamonds,
	Clovers,
	Joker,    // Matching에서만 사용 한다.!

	/// <summary>
	/// Must stay after every suit, because its value is derived from the entries before it.
	/// </summary>
	SuitCount,
}

/// <summary>
/// Ace is 1 and King 13, so a rank cast to int is the card's number. The Joker (14) comes after
/// every rank.
/// </summary>
public enum CardRank
{
	Ace = 1,
	Deuce,
	Three,
	Four,
	Five,
	Six,
	Seven,
	Eight,
	Nine,
	Ten,
	Jack,
	Queen,
	King,
	Joker,
}

public enum CardColor
{
	Black,
	Red,
	
	Joker,    // Matching에서만 사용 한다.!
}

public enum CardThemeType
{
	Classic,
	Dark,
	Light,
	
	/// <summary>
	/// Count is the number of themes. New themes go before it.
	/// </summary>
	Count,
}

public enum BgThemeType
{
	Green,
	Blue,
	Mold,
	
	Count,
}	

// 데커의 이펙트 종류
public enum EffectType
{
	RedSuit_Build = 0,
	BlackSuit_Build,

	SpadeSuit_Build,
	HeartSuit_Build,
	DiamondSuit_Build,
	CloverSuit_Build,
	
	RedCardStack_Effect,
	BlackCardStack_Effect,

	Ace_CardTurn,

	SpadeStack_Effect,
	HeartStack_Effect,
	DiamondStack_Effect,
	CloverStack_Effect,

	CardStackEnd_Effect,
	CardOpen_Effect,
	CardOpen_Ace_Effect,

	Result_Success_Effect,
	Result_Flower_Effect,
	
	SpadeCard_Drop_Effect,
	HeartCard_Drop_Effect,
	DiamondCard_Drop_Effect,
	CloverCard_Drop_Effect,
	JokerCard_Drop_Effect,

	/// <summary>
	/// The landing blings, one a suit in CardSuit order from Spades, then the Joker's.
	/// </summary>
	Bling_Heart2,
	Bling_Heart3,
	Bling_Heart4,
	Bling_Heart5,
	Bling_Heart6,

	/// <summary>
	/// Adding an effect anywhere before this shifts every later value.
	/// </summary>
	EffectCount,
}

public enum DeckStackType
{
	ST_GENERAL,    // 테이블 해당 되지 않는 곳
	ST_COLOR,     
	ST_SUIT,    
}

/// <summary>
/// Raised when a card model is dropped. The arguments are the dragged card and the deck models it
/// left and landed on.
/// </summary>
public delegate void CardDragEventHandler(CardModel cardShape, DeckModel oldDeckShape, DeckModel newDeckShape);
public delegate void CardLBtnDownEventHandler(CardModel cardShape);
