/// <summary>
/// Buff kinds from BUFF_NONE at 0; BUFFCOUNT, 8, follows the seven real buffs.
/// </summary>
public enum CollectionBuffType
{
	BUFF_NONE = 0,
	TIMINIG,
	HINT_VIEW,
	AUTO_COMPLETE,
	CARD_SUMMON,
	ADD_SCORE,
	TURN_SAVING,
	SUIT_SWAP,
	BUFFCOUNT
}
