/// <summary>
/// Count must stay last and equal the number of kinds.
/// </summary>
public enum MedalType
{
	Gold = 0,
	Silver,
	Bronze,
	Coin,
	Jewel,
	Ticket,

	Count
}

public enum ServerErrorType
{
	None = 0,
	LoadUserInfoError,	// 메인 페이지로 나감
	CheckOutError,		// 메인 페이지로 나감
	VersionUpdateError, // 메인 페이지로 나감
	VersionUpdateAdviceError, // 메인 페이지로 나감
	Account_Leave_Wait,
}
