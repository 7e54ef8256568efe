using UnityEngine;

/// <summary>
/// Starts at 1, unlike CardColor, where Black is 0.
/// </summary>
public enum MissionColor
{
	BLACK = 1,
	RED,
}

/// <summary>
/// Starts at 1, the same as CardSuit, but it has no Joker entry.
/// </summary>
public enum MissionSuit
{
	SPADE = 1,
	HEART,
	DIAMOND,
	CLOVER,
}

/// <summary>
/// COUNT must stay last so it equals the number of rules.
/// </summary>
public enum MissionRule
{
	GENERAL = 0,	// Sub Mission이 아닌것중 예, 특정카드는 클릭불가(hint로)
	
	MOVE,			// SubMission 임
	TURN,			// SubMission 임
	SCORE,			// SubMission 임
	
	MATCH_COLOR,	// Mission
	MATCH_SUIT,		// Mission
	TIME,			// Mission
	
	COUNT,
}

/// <summary>
/// Values differ from MissionRule for the same names, so there is no direct cast between them.
/// </summary>
public enum SubMissionRule
{
	TURN = 0,
	SCORE,
	TIME,
	MATCH_COLOR,
	MATCH_SUIT,
	
	COUNT,
}

public enum MissionTabType
{
	Record = 0,
	MissionList
}
