/// <summary>
/// Ranking enums for league, term, tab and item; RankType.Count equals the two leagues.
/// </summary>
public enum RankType
{
	HighScore = 0,
	TimeAttack,
	
	Count
}

public enum RankTermType
{
	Weekly = 0,
	LastWeek,
	Daily,
	YesterDay,
}

public enum RankTabType
{
	Individual = 0,
	Daily,
	Weekly,
	Total,
}

public enum RankItemType
{
	RankMatch = 0,
	RankMedel
}
