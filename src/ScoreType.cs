/// <summary>
/// Score kinds numbered 0 to 3, each named for a count from 4 to 7.
/// </summary>
public enum ScoreType
{
	ST_COUNT_4 = 0,
	ST_COUNT_5,
	ST_COUNT_6,
	ST_COUNT_7
}
