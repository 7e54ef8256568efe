/*
 * Player session data built on ResponseObject, from which it inherits secure_key, plus mission
 * progress and medal request lists.
 */
using System.Collections.Generic;

public class LocalUserInfo : ResponseObject
{
	/// <summary>
	/// Index i holds the star count recorded for mission i+1.
	/// </summary>
	public List<int> mission_status = new List<int>();
	public List<MedalRequestInfo> medalReqList = new List<MedalRequestInfo>();
	public List<MedalRequestInfo> medalReceiveList = new List<MedalRequestInfo>();

	public string otp { get; set; }
	public int mission_id { get; set; }
	public bool isMedalPesterState { get; set; }
	public string exponent { get; set; }
	public string modulus { get; set; }
	public string inviteTicket { get; set; }
}
