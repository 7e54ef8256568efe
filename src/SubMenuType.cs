/// <summary>
/// Sub-menu and message kinds numbered from 0 in declared order, so inserting one shifts every
/// later value.
/// </summary>
public enum SubMenuType
{
	Replay = 0,
	Match,
	TotalMatch,
	Medal,
	MedalIsMessageBlocked,
	AppInvite,
	AppTicketInvite,
	Error,
	MedalBuy,
	MedalSlotBuy,
	MedalSlotOverBuy,
	Logout,
	GameLeave,
	Quit,
	MedalPesterStateChange,
	AppRecommend,
	JewelBuySuccess,
	JewelBuyFail,
	Invite_Chat_Limit,
	Invite_Message_Blocked,
	Invite_Daily_Limit,
	DEFAULT_ERROR_MSG
}
