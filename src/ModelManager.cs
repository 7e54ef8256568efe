/*
 * Holds data classes shaped like the server's JSON replies. IabManager deserializes
 * ResponsePlayerScoreRecord and ResponseMedalSlot with JsonFx's JsonReader, which matches property
 * names to JSON keys, so the lowercase and underscore names must stay as they are. Replies that
 * inherit ResponseObject share its result, message and secure_key fields and add their own
 * payload. Many counts and balances are typed string and are turned into numbers by callers with
 * int.Parse, while others, such as challenge scores and event reward amounts, are typed int.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Callers compare result with "SUCCESS" before reading the payload, and after a success they store
/// secure_key as the key for the next request.
/// </summary>
public class ResponseObject
{
	public string type { get; set; } 
	public string result { get; set; }
	public string message { get; set; }
	public string secure_key { get; set; }
}

/// <summary>
/// Balances such as gold, silver, bronze, coin and jewel arrive as strings, while mission_status is
/// a list of ints.
/// </summary>
public class ResponseLogIn : ResponseObject
{
	public string otp { get; set; }
	public string ver { get; set; }
	public string ver_ios { get; set; }
	public string ver_and { get; set; }
	public string mission_id { get; set; }
	public List<int> mission_status { get; set; }
	public string auto_charge_slot { get; set; }
	public string gold { get; set; }
	public string silver { get; set; }
	public string bronze { get; set; }
	public string coin { get; set; }
	public string jewel { get; set; }
	public string exp_time { get; set; }
	public string exp_high { get; set; }
	public string remain_times_second { get; set; }
	
	public string is_request_deny { get; set; } 
	
	public List<MedalRequest> gift_req_list { get; set; }
	public List<MedalReceive> gift_received_list { get; set; }
	public List<EventReward> event_reward { get; set; }
	public List<NoticeObject> notices { get; set; }
	public List<Challenge> challenges { get; set; }

	public string exponent { get; set; }
	public string modulus { get; set; }
	public string gkey { get; set; }
	public string ticket { get; set; }
	public string charge_times_minute { get; set; }
}

/// <summary>
/// score and challenger_score are ints here, while times and result stay strings.
/// </summary>
public class Challenge
{
	public string league { get; set; } 
	public int score { get; set; }
	public int challenger_score { get; set; }
	public string result { get; set; }
	public string times { get; set; }
	public string rankname { get; set; }
}

public class NoticeObject
{
	public string idx				{ get; set; }
	public string subject			{ get; set; }
	public string memo				{ get; set; }
	public string view_type			{ get; set; }
	public string regdata			{ get; set; }
}

/// <summary>
/// type is an int, and reward holds amounts for each currency.
/// </summary>
public class EventReward
{
	public int type { get; set; }
	public string subject { get; set; }
	public string memo { get; set; }
	public EventRewardCatalog reward { get; set; }
}
/// <summary>
/// Unlike the balances in the top-level replies, these amounts are typed int and need no parsing.
/// </summary>
public class EventRewardCatalog
{
	public int jewel { get; set; }
	public int gold { get; set; }
	public int silver { get; set; }
	public int bronze { get; set; }
	public int coin { get; set; }
	public int ticket { get; set; }
}

/// <summary>
/// idx and qty are strings, so a caller must parse them before doing arithmetic.
/// </summary>
public class MedalRequest
{
	public string idx { get; set; }
	public string req_kakao_id { get; set; }
	public string req_profilename { get; set; }
	public string medal { get; set; }
	public string qty { get; set; }
	public string req_datetime { get; set; }
}

/// <summary>
/// qty and cycle are strings, like the other fields of this class.
/// </summary>
public class MedalReceive
{
	public string req_datetime { get; set; }
	public string res_kakao_id { get; set; }
	public string medal { get; set; }
	public string qty { get; set; }
	public string cycle { get; set; }
	public string accept_date { get; set; }
}

/// <summary>
/// score is a string while lv and medalPesterCount are ints, so the two kinds of value are handled
/// differently.
/// </summary>
public class FriendScoreObject
{
	public string uid { get; set; }
	public string score { get; set; }
	public int lv { get; set; }
	public int medalPesterCount { get; set; }
}

public class RankStateObject
{
	public string uid { get; set; }
	public string current { get; set; }
}

/// <summary>
/// Holds one list for each game mode, each entry pairing a uid with its current value.
/// </summary>
public class RequestRankState
{
	public List<RankStateObject> timeattack { get; set; }
	public List<RankStateObject> highscore { get; set; }
}

/// <summary>
/// Splits friend scores into four lists by period, and pairs each daily and weekly request state
/// with its own maximum.
/// </summary>
public class FriendRankList
{
	public string league { get; set; } 
	public List<FriendScoreObject> today { get; set; }
	public List<FriendScoreObject> yesterday { get; set; }
	public List<FriendScoreObject> thisweek { get; set; }
	public List<FriendScoreObject> lastweek { get; set; }
	public List<FriendAsset> friend_assets { get; set; }
	public int daily_max_request { get; set; }
	public RequestRankState daily_request_state { get; set; }
	public int weekly_max_request { get; set; }
	public RequestRankState weekly_request_state { get; set; }
}

/// <summary>
/// Every count and total here is typed string.
/// </summary>
public class FriendAsset
{
	public string uid { get; set; }
	public string request_deny { get; set; }
	public string clear_cnt_highscore { get; set; }
	public string clear_cnt_timeattack { get; set; }
	public string total_score_highscore { get; set; }
	public string total_score_timeattack { get; set; }
	public string win_highscore_challenge { get; set; }
	public string win_timeattack_challenge { get; set; }
	public string win_highscore_defense { get; set; }
	public string win_timeattack_defense { get; set; }
}

/// <summary>
/// Used for both store-receipt replies and the in-game medal purchase reply. Each field read there
/// goes through int.Parse, so on SUCCESS those fields must hold numeric text.
/// </summary>
public class ResponsePlayerScoreRecord : ResponseObject
{
	public string gold { get; set; }
	public string silver { get; set; }
	public string bronze { get; set; }
	public string coin { get; set; }

	public string jewel { get; set; }

	/// <summary>
	/// Passed after int.Parse to MedalManager.InitMedalRemainTime.
	/// </summary>
	public string remain_times_second { get; set; }
}	

public class PlayerScoreObject
{
	public string score { get; set; }
	public string elapsed_minutes { get; set; }
	public string lv { get; set; }
}

/// <summary>
/// score is a string while lv, rank and uv are ints.
/// </summary>
public class PlayerScoreUVObject
{
	public string score { get; set; }
	public int lv { get; set; }
	public int rank { get; set; }
	public int uv { get; set; }
}

/// <summary>
/// Holds one score record per period, plus total, for a single league.
/// </summary>
public class LeagueScore
{
	public string league { get; set; }
	public PlayerScoreUVObject total { get; set; }
	public PlayerScoreUVObject today { get; set; }
	public PlayerScoreUVObject yesterday { get; set; }
	public PlayerScoreUVObject thisweek { get; set; }
	public PlayerScoreUVObject lastweek { get; set; }
}

public class ResponsePlayerScore : ResponseObject
{
	public string rank_name { get; set; }

	public List<PlayerScoreObject> timeattack { get; set; }
	public List<PlayerScoreObject> highscore { get; set; }
	public List<LeagueScore> league_scores { get; set; }
}

public class TotalRank
{
	public string uid { get; set; }
	public string rank { get; set; }
	public string score { get; set; }
	public string name { get; set; }
	public string date { get; set; }
	public string lv { get; set; }
	public string times { get; set; }
	public string lastrank { get; set; }
}

public class ResponseTotalRank
{
	public string league { get; set; }
	public List<TotalRank> total { get; set; }
}

/// <summary>
/// jewel becomes the new jewel total and auto_charge_slot becomes MedalManager.MedalSlotCount after
/// a slot extension.
/// </summary>
public class ResponseMedalSlot : ResponseObject
{
	public string jewel { get; set; }
	public string auto_charge_slot { get; set; }
}

/// <summary>
/// Holds nested int lists in the same shape as MatchDataObject.playdata.
/// </summary>
public class ReplayObject
{
	public List<List<int>> replay { get; set; }
}

public class MissionRewardObject : ResponseObject
{
	public string jewel { get; set; }
	public string ticket { get; set; }
	public string gold { get; set; }
	public string silver { get; set; }
	public string bronze { get; set; }
	public List<EventReward> event_reward { get; set; }
}

public class TicketInviteObject : ResponseObject
{
	public string ticket { get; set; }
	public string gold { get; set; }
	public string silver { get; set; }
	public string bronze { get; set; }
	public List<EventReward> event_reward { get; set; }
}

public class MatchDataObject : ResponseObject
{
	public List<List<int>> playdata { get; set; }
}

public class TotalRankMatchResult : ResponseObject
{
	public string jewel { get; set; }
}

public class MatchInQuiryObject : ResponseObject
{
	public string cnt { get; set; }
	public string idx { get; set; }
}

/// <summary>
/// isPlayer is the only bool among these string fields.
/// </summary>
public class UserScoreObject
{
	public string name { get; set; }
	public string score { get; set; }
	public string elapsed_minutes { get; set; }
	public string lv { get; set; }
	public bool isPlayer { get; set; }
}

public class TotalRankObject
{
	public string uid { get; set; }
	public string score { get; set; }
	public string name { get; set; }
	public string lv { get; set; }
	public string date { get; set; }
}

/// <summary>
/// Has the same kind of fields as MedalRequest, but index and medalCount are typed int instead of
/// string.
/// </summary>
public class MedalRequestInfo
{
	public int index { get; set; }
	public string userid { get; set; }
	public string profileName { get; set; }
	public string medalType { get; set; }
	public int medalCount { get; set; }
	public string date { get; set; }
}

/// <summary>
/// list is an array of int lists, not a List&lt;List&lt;int&gt;&gt; as in ReplayObject.
/// </summary>
public class ReplayInfo : ResponseObject
{
	public List<int>[] list { get; set; }
}
