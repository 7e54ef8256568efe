/*
 * Music and sound-effect identifiers. Values are implicit and start at 0, so each member's number
 * is its position, and adding or reordering members shifts every later value. Each enum ends with
 * a count member that equals the number of entries before it.
 */
using UnityEngine;
using System.Collections;

public enum MusicType
{
	Login = 0,
	Lobby,
	MainGame,
	Mission,
	
	/// <summary>
	/// Equals 4, one past Mission, so it can size an array with one slot per music track.
	/// </summary>
	MusicCount,
};

public enum SoundType
{
	LoginBtn = 0,
	GameStartBtn,
	GameSpread,
	General_BtnDown,
	DealerClick,
	GameEnd,

	MissionStart,
	MissionSuccess,
	MissionFail,
	
	/// <summary>
	/// Four suit column sounds in the same suit order as CardSuit: spades, hearts, diamonds,
	/// clovers.
	/// </summary>
	SpadeColumn_SuitMade,
	HeartColumn_SuitMade,
	DiamondColumn_SuitMade,
	CloverColumn_SuitMade,
	
	Oh_Interjection,
	Eya01_Interjection,
	Wow01_Interjection,
	Wow02_Interjection,
	Eya02_Interjection,
	
	RedColorMade,
	BlackColorMade,
	
	GameRank_01,
	GameRank_02,
	
	MissionSolitaire,
	TimeAttackLeague,
	HighScoreLeague,
	
	LevelUp_01,
	LevelUp_02,
	
	GameStart_01,
	GameStart_02,
	
	SuccessFlower,
	GoodJob,
	VeryGood,
	Excellent,
	Fine,
	Nice,
	
	Build_Pattern_01,
	Build_Pattern_02,
	Build_Pattern_Last,
	
	Success_01,
	Success_02,
	Success_03,
	Success_04,
	
	StackSuit_01,
	StackSuit_02,
	StackSuit_03,
	StackSuit_04,

	StarMarking,
	CardComingAndGoing,
	CardAllComboSpread,
	CardStackSizeUp,
	ScoreRoll,
	ExpRoll,
	
	LastLanding_Color,

	Build_Event,
	CardAceOpen,
	Card_Pattern_Landing,
	LastLanding_Color_Shot,

	CardOpen,
	CardOpen2nd,
	StockToTable,
	StockToTable2nd,

	CardUp,
	CardMove_Loop_00,
	CardMove_Loop_01,
	CardMove_Loop_02,

	Landing,
	NoLanding,
	Stack,
	Landing2nd,
	LastLanding,
	SuitOrColorLanding,
	SuitAndColorLanding,
	JokerCardLading,

	RankUp_PopUp,
	RankUp_CardSprite_00,
	RankUp_CardSprite_01,
	RankUp_CardSprite_02,

	HintAlarm,

	BonusPointNotiUIOpen,
	BonusPointNotiUIEffect,

	ChanceCardAlarm,
	ChanceCardSubtractionAlarm,
	ChanceCardCloseAlarm,

	ComboStarLoop_01,
	ComboStarLoop_02,

	LevelUp_00,
	ExpBarUp,

	MedalJewelBuy,
	LoginRewardPopup,
	MedalSub,
	MedalAdd,

	FoundationMove_toTable_1,
	FoundationMove_toTable_2,
	FoundationMove_toTable_3,

	/// <summary>
	/// One sound a stack deck, in stack order.
	/// </summary>
	Club,
	Club2,
	Club3,
	Club4,

	Yeah01_Interjection,
	Yeah02_Interjection,

	Jingle_00,
	Jingle_01,
	Jingle_02,
	Jingle_03,
	Jingle_04,

	LevelUpA_00,
	LevelUpB_00,

	HighScore_00,
	HighScore_01,
	HighScore_02,

	RankEntry_00,
	RankEntry_01,
	RankEntry_02,
	RankEntry_03,

	BGM_GamePlay01,
	BGM_GamePlay02,
	
	/// <summary>
	/// Not a sound: its value is the number of sound entries declared above, since numbering starts
	/// at 0 without gaps.
	/// </summary>
	SoundCount
};
