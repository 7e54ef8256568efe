/*
 * Holds the local user's and friends' profile and score data in one object that persists across
 * scenes. Awake makes the first instance the shared one that GetInstance returns, and later copies
 * destroy themselves. String callbacks carry JSON that is deserialized into KakaoUserInfoJson and
 * copied into KakaoUserInfo. GetLocalUserInfo fills localUserInfo, and GetFriendList fills
 * friendList. GetAppFriendList fills appFriendList, appends the local user, and waits for
 * isServerConnect before asking RankManager for friend scores and the total rank. FriendAsset
 * score data is parsed into the entries whose user_id matches, and the lookup methods search the
 * lists by user_id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Shape of one user object in the incoming JSON. JsonReader fills these properties by name, and
/// message_blocked stays a string that is later compared with "True".
/// </summary>
public class KakaoUserInfoJson 
{
	public string user_id {get;set;}
	public string nickname {get;set;}
	public string profile_image_url {get;set;}
	public string message_blocked {get;set;}
	public string hashed_talk_user_id {get;set;}
}

/// <summary>
/// Record used for the local user and for both friend lists. Profile fields come from JSON, while
/// the highScore_ and timeAttack_ counters are parsed from FriendAsset or incremented locally.
/// </summary>
public class KakaoUserInfo
{
	public string user_id {get;set;}
	public string nickname {get;set;}
	public string profile_image_url {get;set;}
	public string hashed_talk_user_id {get;set;}
	/// <summary>
	/// isKakaoMessageBlocked mirrors message_blocked from the JSON. isMessageBlocked starts false
	/// and is changed only by SetAppFriendMedalPesterStateChange.
	/// </summary>
	public bool isMessageBlocked {get;set;}
	public bool isKakaoMessageBlocked {get;set;}

	public int highScore_ClearCount { get; set; }
	public int timeAttack_ClearCount { get; set; }
	public int highScore_TotalScore { get; set; }
	public int timeAttack_TotalScore { get; set; }
	public int highScore_WinCount_Challenge { get; set; }
	public int timeAttack_WinCount_Challenge { get; set; }
	public int highScore_WinCount_Defense { get; set; }
	public int timeAttack_WinCount_Defense { get; set; }
	public int highScore_ClearCountRank { get; set; }
	public int timeAttack_ClearCountRank { get; set; }
	public int highScore_TotalScoreRank { get; set; }
	public int timeAttack_TotalScoreRank { get; set; }
}



public class KakaoManager : MonoBehaviour 
{
	private static KakaoManager _instance;
	
	public KakaoUserInfo localUserInfo;
	
	public bool isLoadLocalUserInfo = false;
	
	/// <summary>
	/// GetRequestFriendScoreList polls this flag once a second and sends its requests only after
	/// the flag becomes true; nothing in this class sets it.
	/// </summary>
	public bool isServerConnect = false;

	public List<KakaoUserInfo> friendList;

	/// <summary>
	/// Holds the friends from GetAppFriendList plus the localUserInfo object itself as the last
	/// entry.
	/// </summary>
	public List<KakaoUserInfo> appFriendList;

	/// <summary>
	/// Set by GetInviteFriendInfoByUserID when a match is found.
	/// </summary>
	public KakaoUserInfo inviteMsgFriend;

	/// <summary>
	/// Set by SetMedalPesterByUserID when a match is found.
	/// </summary>
	public KakaoUserInfo medalPesterMsgFriend;
	
	
	/// <summary>
	/// Returns null until some instance has run Awake.
	/// </summary>
	public static KakaoManager GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		// The first instance to wake becomes the singleton and survives scene loads. Any later
		// instance destroys its component and its GameObject.
		if (_instance == null)
		{
			// Init runs before _instance is set, so the lists exist before GetInstance can return
			// this object.
			Init();
			
			_instance = this;
			
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
			Destroy(gameObject);
		}
	}

	public void Init()
	{
		localUserInfo = new KakaoUserInfo();
		friendList    = new List<KakaoUserInfo>();
		appFriendList = new List<KakaoUserInfo>();
	}

	public KakaoUserInfo GetPlayerInfo()
	{
		return localUserInfo;
	}

	public void GetLocalUserInfo(string strJava)
	{

		// The existing localUserInfo object is updated rather than replaced, so its score counters
		// and its place in appFriendList are kept.
		KakaoUserInfoJson tempUserInfo = JsonReader.Deserialize<KakaoUserInfoJson>(strJava);

		localUserInfo.user_id           = tempUserInfo.user_id;
		localUserInfo.nickname          = tempUserInfo.nickname;
		localUserInfo.profile_image_url = tempUserInfo.profile_image_url;
		localUserInfo.hashed_talk_user_id = tempUserInfo.hashed_talk_user_id;
		localUserInfo.isMessageBlocked = false;
		// The string must equal "True" exactly, so "true" or "1" gives false.
		localUserInfo.isKakaoMessageBlocked = (tempUserInfo.message_blocked.ToString() == "True") ? true : false;
	}

	/// <summary>
	/// The argument is ignored; this callback only starts RankManager's requests for the local
	/// user's info and play score.
	/// </summary>
	public void GetAccessToken(string strJava)
	{
		RankManager.GetInstance().RequestLocalUserInfo();
		RankManager.GetInstance().GetRequestPlayScore();
	}

	public void GetAppFriendList(string strJava)
	{
		for(int i=appFriendList.Count-1 ; i>=0 ; i--)
		{
			appFriendList.Remove(appFriendList[i]);
		}
		
		appFriendList.Clear();
		
		KakaoUserInfoJson[] friendInfoList = JsonReader.Deserialize<KakaoUserInfoJson[]>(strJava);
		
		List<string> friendUseridList = new List<string>();
		
		for(int i=0 ; i<friendInfoList.Length ; i++)
		{
			KakaoUserInfo info = new KakaoUserInfo();
			info.user_id           = friendInfoList[i].user_id;
			info.nickname          = friendInfoList[i].nickname;
			info.profile_image_url = friendInfoList[i].profile_image_url;
			info.hashed_talk_user_id = friendInfoList[i].hashed_talk_user_id;
			info.isKakaoMessageBlocked = (friendInfoList[i].message_blocked.ToString() == "True") ? true : false;
			info.isMessageBlocked = false;

			friendUseridList.Add(info.user_id);

			appFriendList.Add(info);
		}
		
		// The local user's id joins the request list, and the localUserInfo object itself joins
		// appFriendList, so score updates reach it both ways. For example, with two friends the
		// ids become [f1, f2, local] and appFriendList has three entries.
		friendUseridList.Add(localUserInfo.user_id);
		
		appFriendList.Add(localUserInfo);
		
		StartCoroutine( GetRequestFriendScoreList(friendUseridList));
	}
	
	IEnumerator GetRequestFriendScoreList(List<string> friendUseridList)
	{
		// If the flag never becomes true, the coroutine keeps waiting and no score or rank request
		// is sent.
		while(!isServerConnect)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		RankManager.GetInstance().GetRequestFriendList(ref friendUseridList);
		RankManager.GetInstance().RequestTotalRank();
	}

	/// <summary>
	/// Rebuilds friendList from a JSON array. Unlike appFriendList it does not include the local
	/// user, and isMessageBlocked keeps its default false.
	/// </summary>
	public void GetFriendList(string strJava)
	{
		for(int i=friendList.Count-1 ; i>=0 ; i--)
		{
			friendList.Remove(friendList[i]);
		}
		
		friendList.Clear();
		
		KakaoUserInfoJson[] friendInfoList = JsonReader.Deserialize<KakaoUserInfoJson[]>(strJava);
		
		for(int i=0 ; i<friendInfoList.Length ; i++)
		{
			KakaoUserInfo info = new KakaoUserInfo();
			info.user_id           = friendInfoList[i].user_id;
			info.nickname          = friendInfoList[i].nickname;
			info.profile_image_url = friendInfoList[i].profile_image_url;
			info.hashed_talk_user_id = friendInfoList[i].hashed_talk_user_id;
			info.isKakaoMessageBlocked = (friendInfoList[i].message_blocked.ToString() == "True") ? true : false;
			
			friendList.Add(info);
		}
	}

	
	public void KakaoTicketInviteComplete(string strJava)
	{
		SubMenuManager.GetInstance().OpenTicketInviteComplete();
	}
	
	public void KakaoLogOutComplete()
	{
		Application.LoadLevel("SS_Project_Intro_Scene");
	}
	
	public void KakaoGameLeaveComplete()
	{
		System.GC.Collect();
		Application.Quit();
	}
	
	public void KakaoErrorMsg(string strError)
	{
		// Maps known error codes to error menus; any other string is ignored.
		if(strError == "INVITE_CHAT_LIMIT")
		{
			SubMenuManager.GetInstance().OpenErrorMenu(SubMenuType.Invite_Chat_Limit);
		}else if(strError == "INVITE_MESSAGE_BLOCKED")
		{
			SubMenuManager.GetInstance().OpenErrorMenu(SubMenuType.Invite_Message_Blocked);
		}else if(strError == "INVITE_DAILY_LIMIT")
		{
			SubMenuManager.GetInstance().OpenErrorMenu(SubMenuType.Invite_Daily_Limit);
		}else if(strError == "DEFAULT_ERROR_MSG")
		{
			SubMenuManager.GetInstance().OpenErrorMenu(SubMenuType.DEFAULT_ERROR_MSG);	
		}
	}
	
	public void AddIndividualChallengeData(GameType gameType)
	{
		// Any type other than GameType.HighScore counts as time attack.
		if(gameType == GameType.HighScore)
		{
			localUserInfo.highScore_WinCount_Challenge++;
		}else
		{
			localUserInfo.timeAttack_WinCount_Challenge++;
		}
	}

	public void SetAppFriendIndividualData(FriendAsset asset)
	{
		// After GetAppFriendList, appFriendList holds the same localUserInfo object, so the local
		// user's data may be written twice with the same values.
		if(asset.uid == localUserInfo.user_id)
		{
			SetIndividualData(localUserInfo, asset);
		}

		for(int i = 0; i < appFriendList.Count; i++)
		{
			if(appFriendList[i].user_id == asset.uid)
			{
				SetIndividualData(appFriendList[i], asset);
			}
		}
	}

	/// <summary>
	/// Each field goes through int.Parse, so a null, empty or non-numeric string throws and leaves
	/// the fields after it unchanged.
	/// </summary>
	void SetIndividualData(KakaoUserInfo info, FriendAsset asset)
	{
		info.highScore_ClearCount = int.Parse(asset.clear_cnt_highscore);
		info.highScore_TotalScore = int.Parse(asset.total_score_highscore);
		info.highScore_WinCount_Challenge = int.Parse(asset.win_highscore_challenge);
		info.highScore_WinCount_Defense = int.Parse(asset.win_highscore_defense);

		info.timeAttack_ClearCount = int.Parse(asset.clear_cnt_timeattack);
		info.timeAttack_TotalScore = int.Parse(asset.total_score_timeattack);
		info.timeAttack_WinCount_Challenge = int.Parse(asset.win_timeattack_challenge);
		info.timeAttack_WinCount_Defense = int.Parse(asset.win_timeattack_defense);
	}

	/// <summary>
	/// Sets isMessageBlocked on every entry with that uid, not only the first.
	/// </summary>
	public void SetAppFriendMedalPesterStateChange(string uid, bool isMedalPester)
	{
		for(int i = 0; i < appFriendList.Count; i++)
		{
			if(appFriendList[i].user_id == uid)
			{
				appFriendList[i].isMessageBlocked = isMedalPester;
			}
		}
	}

	/// <summary>
	/// Returns the first match or null. Once GetAppFriendList has run, the local user can be found
	/// here too.
	/// </summary>
	public KakaoUserInfo GetAppFriendInfoByUserID(string uid)
	{
		for(int i = 0; i < appFriendList.Count; i++)
		{
			KakaoUserInfo info = appFriendList[i];

			if(info.user_id == uid)
			{
				return info;
			}
		}

		return null;
	}

	/// <summary>
	/// Stores the first matching app friend as medalPesterMsgFriend and returns true. With no
	/// match, false is returned and the previous value stays.
	/// </summary>
	public bool SetMedalPesterByUserID(string uid)
	{
		for(int i = 0; i < appFriendList.Count; i++)
		{
			KakaoUserInfo info = appFriendList[i];
			
			if(info.user_id == uid)
			{
				medalPesterMsgFriend = info;
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Searches friendList, not appFriendList. A match also becomes inviteMsgFriend, while a miss
	/// returns null and leaves inviteMsgFriend unchanged.
	/// </summary>
	public KakaoUserInfo GetInviteFriendInfoByUserID(string uid)
	{
		for(int i = 0; i < friendList.Count; i++)
		{
			KakaoUserInfo info = friendList[i];
			
			if(info.user_id == uid)
			{
				inviteMsgFriend = info;
				return inviteMsgFriend;
			}
		}
		
		return null;
	}
}
