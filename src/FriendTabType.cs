/// <summary>
/// Friend screen tabs: viewing friends is 0 and inviting them is 1.
/// </summary>
public enum FriendTabType
{
	FriendView = 0,
	FriendInvite,
}
