/// <summary>
/// Three collection tiers numbered 0 to 2, from CHALLENGER up to MASTER.
/// </summary>
public enum CollectionRank
{
	CHALLENGER = 0,
	ELITE,
	MASTER,
}
