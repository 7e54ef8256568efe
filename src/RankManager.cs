/*
 * Keeps one persistent Unity object that runs all REST traffic with the game server: login,
 * friend, personal and global rankings, score upload, replays and matches, medal requests, and
 * medal and jewel balances. RequestLocalUserInfo must succeed first, because it stores the otp,
 * secure_key and RSA key parts that later requests put in their paths or parameters, and the
 * coroutines wait until otp is non-empty. Most requests use ExecuteAsync and report back through
 * status fields (responseType, MatchErrorCode, the medal codes) that callers poll. Rank lists are
 * per-RankType arrays kept in descending order of integer-parsed score strings, and medal amounts
 * that fail to reach the server build up in the Fail_* keys of CustomManager until a later request
 * carries them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using RestSharp;

public class RankManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake and returned by GetInstance; it stays null until then.
	/// </summary>
	static private RankManager _instance;

	/// <summary>
	/// Set to RT_CONNECT when PutRequestPlayerScore, RequestMedalSubtraction,
	/// RequestJewelSubtraction or RequestLeagueReward sends, then to RT_SUCCESS or RT_ERROR in the
	/// callback; callers read it through GetResponseType.
	/// </summary>
	private ResponseType responseType;
	/// <summary>
	/// Scratch builder shared by several methods; each one empties it before use and reads it back
	/// straight away.
	/// </summary>
	private StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Receives the error popups raised while logging in.
	/// </summary>
	public IntroMode introMode;

	/// <summary>
	/// 랭킹 사용자의 닉네임을 가지는 배열
	/// </summary>
	public string[] npcRankName;

	/// <summary>
	/// Flags set through EnableRankOverRecord; ResetEnableRankOverRecord writes indices 0 to 3 and
	/// IsPlayerRankInByScore reads 1 and 2, so the array needs at least four entries.
	/// </summary>
	public bool[] isRankOverRecord;
	
	internal RankComparer rankComparer = new RankComparer();
	internal FriendRankComparer friendRankComparer = new FriendRankComparer();
	
	/// <summary>
	/// Base client for every request; all request paths here are relative to it. The server address
	/// comes from the SS_SERVER_URL environment variable when that is set.
	/// </summary>
	RestClient client = new RestClient(Environment.GetEnvironmentVariable("SS_SERVER_URL") ?? "https://ss.game-server.example:8443/");

    /// <summary>
    /// Indexed by (int)RankType to build URL segments and parameters, so its order has to follow
    /// the enum's numbering.
    /// </summary>
    private string[] RankName = new string[2] { "highscore", "timeattack" };
	
    /// <summary>
    /// 랭킹에서 유저의 개인 랭킹 리스트 (늘 Max는 20개)
    /// </summary>
    public List<UserScoreObject>[] playerRank = new List<UserScoreObject>[(int)RankType.Count];

	/// <summary>
	/// 랭킹에서 유저의 주간 랭킹 리스트
	/// </summary>
	public List<FriendScoreObject>[] weeklyRankList = new List<FriendScoreObject>[(int)RankType.Count];
	
	/// <summary>
	/// 랭킹에서 유저의 이전 주간 랭킹 리스트
	/// </summary>
	public List<FriendScoreObject>[] lastWeeklyRankList = new List<FriendScoreObject>[(int)RankType.Count];
	
	/// <summary>
	/// 랭킹에서 유저의 일간 랭킹 리스트
	/// </summary>
	public List<FriendScoreObject>[] dailyRankList = new List<FriendScoreObject>[(int)RankType.Count];
	
	/// <summary>
	/// 랭킹에서 유저의 이전 날짜 랭킹 리스트
	/// </summary>
	public List<FriendScoreObject>[] yesterdayRankList = new List<FriendScoreObject>[(int)RankType.Count];
	
	/// <summary>
	/// 랭킹에서 유저의 전체 랭킹 리스트
	/// </summary>
	public List<TotalRankObject>[] totalRankList = new List<TotalRankObject>[(int)RankType.Count];
	
	/// <summary>
	/// 랭킹에서 유저의 각각의 랭킹 타입에 따른 클리어 게임의 갯수 리스트
	/// </summary>
	public List<int>[] clearGameCountList = new List<int>[(int)RankType.Count];
	
	/// <summary>
	/// 랭킹에서 유저의 각각의 랭킹 타입에 따른 총 점수의 합 리스트
	/// </summary>
	public List<int>[] totalScoreList = new List<int>[(int)RankType.Count];
	
	/// <summary>
	/// 메달 확인 결과 확인 값
	/// </summary>
	public int MedalReceiveConfirmErrorCode = -1;

	#region MatchRank
	/// <summary>
	/// 전체 랭킹내에서의 대전 결과 
	/// </summary>
	public int MatchErrorCode = -1;
	
	/// <summary>
	/// Set together with MatchErrorCode 2 when there is text to show; cleared when a match request
	/// starts.
	/// </summary>
	public string MatchErrorMsg = string.Empty;
	#endregion MatchRank
	
	#region MedalPester
	/// <summary>
	/// Indexed by (int)MedalType when a medal request is sent, so the first four MedalType values
	/// must follow this order.
	/// </summary>
	string[] MedalTypeString = new string[4] { "gold", "silver", "bronze", "coin" };
	/// <summary>
	/// Index 0 is sent for RankTermType.LastWeek and index 1 for every other term.
	/// </summary>
	string[] MedalTermString = new string[2] { "week", "day" };
	/// <summary>
	/// 메달조르기 결과 반환 값
	/// </summary>
	public int MedalPesterErrorCode = -1;

	/// <summary>
	/// 메달조르기 결과 반환 메세지
	/// </summary>
	public string MedalPesterErrorMsg = string.Empty;

	/// <summary>
	/// 메달 조르기 확인 결과 값
	/// </summary>
	public int MedalPesterConfirmErrorCode = -1;	
	#endregion CoinPester
		
	public static RankManager GetInstance()
	{
		return _instance;
	}
	
	public ResponseType GetResponseType()
	{
		return responseType;
	}
	
	/// <summary>
	/// The first instance initializes itself and survives scene loads. Any later copy destroys both
	/// itself and its GameObject, so only the first one answers GetInstance.
	/// </summary>
	private void Awake()
	{
		if (_instance == null)
        {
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
	
	void Init()
	{
		// Adds a process-wide .NET certificate callback that accepts a server certificate only
		// when the SSL policy check reports no errors. Init runs only for the first instance, so
		// the callback is added once.
		System.Net.ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert,
			System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) {
				return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
			};
		
		// Every per-type slot gets an empty list here, so the parse and update methods can Clear,
		// Add and Sort without null checks.
		for (int i = 0; i < (int)RankType.Count; ++i)
		{
			playerRank[i] = new List<UserScoreObject>();
			
			weeklyRankList[i] = new List<FriendScoreObject>();
			lastWeeklyRankList[i] = new List<FriendScoreObject>();
			dailyRankList[i] = new List<FriendScoreObject>();
			yesterdayRankList[i] = new List<FriendScoreObject>();
			
			totalRankList[i] = new List<TotalRankObject>();
			
			clearGameCountList[i] = new List<int>();
			totalScoreList[i] = new List<int>();
		}
	}
	
	/// <summary>
	/// Appends 20 placeholder entries to playerRank[index] and does not clear the list first;
	/// GetPlayScore empties it before calling. Levels run 80, 77, … 23. Scores start at 500000 and
	/// fall by 33050 for the first five entries, by 60050 for the next five, and by 3205 after
	/// that. This gives 500000, 466950, 433900, 400850, 367800, then 334750 … 94550, then 34500 …
	/// 5655. Elapsed minutes grow by 600 from 0.
	/// </summary>
	void InitVirtualIndividualItem(int index)
	{
		int levelCount = 80;
		int scoreCount = 500000;
		int elapsedTimeCount = 0;
		
		for (int count = 0; count < 20; ++count)
		{
			UserScoreObject obj = new UserScoreObject();
			sb.Remove(0, sb.Length);
			
			// Index 0 takes names 0 to 19 in order and any other index takes them in reverse, so
			// npcRankName needs at least 20 entries.
			if (index == 0)
			{
				sb.AppendFormat("{0}", npcRankName[count]);
			}
			else
			{
				sb.AppendFormat("{0}", npcRankName[19 - count]);
			}
			
			obj.name = sb.ToString();
			obj.lv = levelCount.ToString();
			obj.score = scoreCount.ToString();
			obj.elapsed_minutes = elapsedTimeCount.ToString();
			obj.isPlayer = false;

			levelCount -= 3;
			if (count < 5)
			{
				scoreCount -= 33050;
			}
			else if (count < 10)
			{
				scoreCount -= 60050;
			}
			else
			{
				scoreCount -= 3205;
			}
			elapsedTimeCount += 600;
			
			playerRank[index].Add(obj);
		}
	}

    /// <summary>
	/// 로비를 들어왔을 경우 로컬 정보 재설정 함수 (카카오 => SS Server 로그인)
	/// </summary>
	public void RequestLocalUserInfo()
	{
		// Uses the blocking Execute, not ExecuteAsync, so the caller waits for the login reply.
		// The path carries the user id, the hashed talk id and the fixed segment held in sb.
		KakaoUserInfo localUserInfo = KakaoManager.GetInstance().GetPlayerInfo();

		sb.Remove(0, sb.Length);
		sb.AppendFormat("and");
		RestRequest request = new RestRequest(string.Format("SS/rest/account/login/{0}/{1}/{2}", localUserInfo.user_id, localUserInfo.hashed_talk_user_id,sb.ToString()), Method.POST);
		request.AddHeader("Accept", "application/json");
		RestResponse response = (RestResponse)client.Execute(request);

		// A transport failure shows a retry-or-quit popup and returns before any user info is
		// changed.
		if (response.ErrorException != null)
		{
			introMode.ServerErrorHandle(ServerErrorType.LoadUserInfoError, ErrorPopupType.RetryAndGameEnd, string.Empty);
			return;
		}

		// A result that is neither SUCCESS nor ACCOUNT_LEAVE_WAIT falls through both branches and
		// does nothing.
		ResponseLogIn json = JsonReader.Deserialize<ResponseLogIn>(response.Content);
		if (json.result == "SUCCESS")
		{
			// The check uses only the server's Android version field. A forced update shows a
			// game-end popup and stops the login here. An advised update shows its popup,
			// continues, and raises isVersionPopupStandBy, which RequestPlayScore reads.
			ServerErrorType result = CheckClientVersion(ClientEnum.OS.ANDROID, json.ver_and);
			if (result == ServerErrorType.VersionUpdateError)
			{
				introMode.ServerErrorHandle(result, ErrorPopupType.GameEnd, string.Empty);
				return;
			}
			else if (result == ServerErrorType.VersionUpdateAdviceError)
			{
				introMode.ServerErrorHandle(result, ErrorPopupType.Advice, string.Empty);
				isVersionPopupStandBy = true;
			}

			// Later requests put otp in their paths and send secure_key. Every successful response
			// that returns a new secure_key overwrites this value, so it must be stored before any
			// other request is sent.
			ConnectionInfo.GetInstance().userInfo.otp = json.otp;
			ConnectionInfo.GetInstance().userInfo.secure_key = json.secure_key;
			
			ConnectionInfo.GetInstance().userInfo.mission_id = int.Parse(json.mission_id);
			
			// These RSA public-key parts are what PutRequestPlayerScore uses to encrypt the score
			// and the experience.
			ConnectionInfo.GetInstance().userInfo.exponent = json.exponent;
			ConnectionInfo.GetInstance().userInfo.modulus = json.modulus;
			
			CustomManager.SetString("gkey", json.gkey);
			
			// The server sends minutes and the stored value is in seconds; for example, 30 becomes
			// 1800.
			MedalManager.GetInstance().StaticRemainTime = int.Parse(json.charge_times_minute) * 60;
			
			// The mission list is emptied and refilled in server order, so a shorter reply leaves
			// no stale entries behind.
			ConnectionInfo.GetInstance().userInfo.mission_status.Clear();
			json.mission_status.ForEach(delegate(int starCount) {
				ConnectionInfo.GetInstance().userInfo.mission_status.Add(starCount);
			});
			
			MedalManager.GetInstance().MedalSlotCount = int.Parse(json.auto_charge_slot);
			
			// A deny value of 1 turns medal requests off, and any other integer turns them on. A
			// non-numeric value makes int.Parse throw, as the other parsed fields here do, and
			// everything already stored stays in place.
			ConnectionInfo.GetInstance().userInfo.isMedalPesterState = int.Parse(json.is_request_deny) == 1 ? false : true; 
			// The request and received lists are replaced only when the server sends a non-empty
			// one; an empty one leaves the old entries.
			if (json.gift_req_list.Count > 0)
			{
				ParseMedalRequestList(json.gift_req_list);
			}
			if (json.gift_received_list.Count > 0)
			{
				ParseMedalReceivedList(json.gift_received_list);
			}
			if (json.event_reward.Count > 0)
			{
				ParseConnectionReward(json.event_reward);
			}
			if (json.notices.Count > 0)
			{
				ParseNotices(json.notices);
			}	
			if (json.challenges.Count > 0)
			{
				ParseChallenges(json.challenges);
			}
			
			ExpManager.GetInstance().InitLevel(int.Parse(json.exp_time), int.Parse(json.exp_high));

			MedalManager.GetInstance().InitMedalWithJewel(int.Parse(json.gold), int.Parse(json.silver), int.Parse(json.bronze), int.Parse(json.coin), int.Parse(json.jewel));
			MedalManager.GetInstance().Medal[(int)MedalType.Ticket] = int.Parse(json.ticket);
			MedalManager.GetInstance().InitMedalRemainTime(int.Parse(json.remain_times_second));
			
			// Medal amounts left from failed balance requests are first lowered to the balances
			// the server just reported. Then they are resent with zero extra, so the request
			// carries only those stored amounts.
			if (IsMedalSubtraction())
			{
				SetMedalSubtraction(int.Parse(json.gold), int.Parse(json.silver), int.Parse(json.bronze), int.Parse(json.coin));
    			RequestMedalSubtraction(0, 0, 0, 0);
			}

    		// Passes the gkey just saved through CustomManager on to the Android side.
    		AndroidManager.GetInstance().CallJavaFunc("OnGkeySetting", new object[]{CustomManager.GetString("gkey")});
		}
		else if (json.result == "ACCOUNT_LEAVE_WAIT")
		{
			// For an account waiting to leave, the game-end popup is shown and the Android side is
			// told to block the user; nothing is stored.
			introMode.ServerErrorHandle(ServerErrorType.Account_Leave_Wait, ErrorPopupType.GameEnd, string.Empty);
			
			AndroidManager.GetInstance().CallJavaFunc("KakaoGameBlockUser");
		}
	}
	
	/// <summary>
	/// Sums the four stored failure counters and returns true when the sum is non-zero. Each key
	/// must hold an integer string, or int.Parse throws.
	/// </summary>
	bool IsMedalSubtraction()
	{
		int subtractionCount = 0;
		subtractionCount += int.Parse(CustomManager.GetString("Fail_Gold"));
		subtractionCount += int.Parse(CustomManager.GetString("Fail_Silver"));
		subtractionCount += int.Parse(CustomManager.GetString("Fail_Bronze"));
		subtractionCount += int.Parse(CustomManager.GetString("Fail_Coin"));

		return subtractionCount == 0 ? false : true;
	}
	
	/// <summary>
	/// Lowers each stored counter to the server balance when that balance is smaller and never
	/// raises it. For example, Fail_Gold 5 with a server gold of 3 becomes 3, while Fail_Gold 2
	/// with a server gold of 3 stays 2.
	/// </summary>
	void SetMedalSubtraction(int gold, int silver, int bronze, int coin)
	{
		if (gold < int.Parse(CustomManager.GetString("Fail_Gold")))
		{
			CustomManager.SetString("Fail_Gold", gold.ToString());
		}
		
		if (silver < int.Parse(CustomManager.GetString("Fail_Silver")))
		{
			CustomManager.SetString("Fail_Silver", silver.ToString());
		}
		
		if (bronze < int.Parse(CustomManager.GetString("Fail_Bronze")))
		{
			CustomManager.SetString("Fail_Bronze", bronze.ToString());
		}
		
		if (coin < int.Parse(CustomManager.GetString("Fail_Coin")))
		{
			CustomManager.SetString("Fail_Coin", coin.ToString());
		}
	}

#pragma warning disable
	/// <summary>
	/// Raised by an advised update during login, cleared by GetRequestFriendList, and read by
	/// RequestPlayScore to decide whether to set isServerConnect.
	/// </summary>
	bool isVersionPopupStandBy;
#pragma warning restore
	/// <summary>
	/// Compares dotted versions part by part, checking only the first three parts; a part counts
	/// only when the parts before it are equal. A higher server major or minor number forces an
	/// update, and a higher patch number only advises one. For example, server 1.3.0 against client
	/// 1.2.9 forces an update, 1.2.5 against 1.2.4 advises one, and 0.9.0 against 1.0.0 neither.
	/// Both strings need at least three numeric parts, or parsing throws.
	/// </summary>
	ServerErrorType CheckClientVersion(ClientEnum.OS osType, string version)
	{
		char[] sep = { '.' };

		string[] versionSep = version.Split(sep);

		// The client's own version is chosen by osType and split the same way as the server
		// string.
		string myVersion = osType == ClientEnum.OS.ANDROID ? ClientEnum.ANDROID_VERSION : ClientEnum.IOS_VERSION;
		string[] mySep = myVersion.Split(sep);

		if (versionSep.Length <= 0)
		{
			return ServerErrorType.VersionUpdateError;
		}

		if (int.Parse(versionSep[0]) > int.Parse(mySep[0]))
		{
			return ServerErrorType.VersionUpdateError;
		}
		else if (int.Parse(versionSep[0]) == int.Parse(mySep[0]) && int.Parse(versionSep[1]) > int.Parse(mySep[1]))
		{
			return ServerErrorType.VersionUpdateError;
		}
		else if (int.Parse(versionSep[0]) == int.Parse(mySep[0]) && int.Parse(versionSep[1]) == int.Parse(mySep[1]) && int.Parse(versionSep[2]) > int.Parse(mySep[2]))
		{
			return ServerErrorType.VersionUpdateAdviceError;
		}

		return ServerErrorType.None;
	}
	
	/// <summary>
	/// Fills userInfo.medalReqList afresh with the pending medal requests from friends. The idx
	/// value is kept so that a later accept can name the request.
	/// </summary>
	void ParseMedalRequestList(List<MedalRequest> jData)
	{
		// The list is cleared before the loop. If an idx or qty value fails to parse, the loop
		// stops and the list holds only the entries before it.
		ConnectionInfo.GetInstance().userInfo.medalReqList.Clear();
		for (int index = 0; index < jData.Count; ++index)
		{
			MedalRequestInfo obj = new MedalRequestInfo();
			obj.index = int.Parse(jData[index].idx);
			obj.userid = jData[index].req_kakao_id;
			obj.profileName = jData[index].req_profilename;
			obj.medalType = jData[index].medal;
			obj.medalCount = int.Parse(jData[index].qty);
			obj.date = jData[index].req_datetime;
			ConnectionInfo.GetInstance().userInfo.medalReqList.Add(obj);
		}
	}

	/// <summary>
	/// Fills the list of medals received from friends afresh. Only the sender, medal type and
	/// quantity are kept.
	/// </summary>
	void ParseMedalReceivedList(List<MedalReceive> jData)
	{
		// Received entries leave index, profileName and date at their defaults, since the reply
		// does not supply them.
		ConnectionInfo.GetInstance().userInfo.medalReceiveList.Clear();
		for (int index = 0; index < jData.Count; ++index)
		{
			MedalRequestInfo obj = new MedalRequestInfo();
			obj.userid = jData[index].res_kakao_id;
			obj.medalType = jData[index].medal;
			obj.medalCount = int.Parse(jData[index].qty);
			ConnectionInfo.GetInstance().userInfo.medalReceiveList.Add(obj);
		}
	}

	/// <summary>
	/// Marks the account's messages as read on the server. MedalReceiveConfirmErrorCode becomes 1
	/// only after the local received list has been cleared, and 0 on any failure. The method never
	/// sets it back to -1, so a caller that waits for a change has to reset it first.
	/// </summary>
	public void RequestMailEmpty()
	{
		RestRequest request = new RestRequest(string.Format("SS/rest/account/{0}/message/read", ConnectionInfo.GetInstance().userInfo.otp), Method.PUT);
		request.AddHeader("Accept", "application/json");
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				MedalReceiveConfirmErrorCode = 0; //오류
			}
			else
			{
				ResponseObject json = JsonReader.Deserialize<ResponseObject>(response.Content);
				if (json.result == "SUCCESS")
				{
					ConnectionInfo.GetInstance().RemoveAllMedalReceiveList();
					MedalReceiveConfirmErrorCode = 1;
				}
				else
				{
					MedalReceiveConfirmErrorCode = 0;
				}
			}
		});
	}

	public void GetRequestFriendList(ref List<string> friendUseridList)
	{
		// The advice flag is cleared before the coroutine starts; RequestPlayScore reads it later.
		isVersionPopupStandBy = false;
		StartCoroutine(RequestFriendList(friendUseridList));
	}
	
	/// <summary>
	/// Waits one frame at a time until login has stored an otp, then posts the friend uid list as a
	/// JSON body.
	/// </summary>
	IEnumerator RequestFriendList(List<string> friendUseridList)
	{
		while(ConnectionInfo.GetInstance().userInfo.otp.Length == 0)
		{
			yield return null;
		}
		
		RestRequest request = new RestRequest(string.Format("SS/rest/score/friends/v2/{0}", ConnectionInfo.GetInstance().userInfo.otp), Method.POST);
		request.AddHeader("Accept", "application/json");
		request.AddHeader("Content-Type", "application/json");
		request.RequestFormat = DataFormat.Json;
		request.AddBody(friendUseridList);
		// The reply must be an array of at least four elements: [0] time-attack ranks, [1]
		// high-score ranks, [2] friend assets and [3] request limits. The order of the calls
		// matters, because ParseFriendMedalPesterMaxRequest looks up uids in the yesterday and
		// last-week lists that ParseFriendRank fills.
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				return;
			}
    		FriendRankList[] json = JsonReader.Deserialize<FriendRankList[]>(response.Content);
			
    		ParseFriendRank(RankType.TimeAttack, ref json[0]);
    		ParseFriendRank(RankType.HighScore, ref json[1]);
			
			ParseFriendMedalPesterCheck(ref json[2]);
			
			ParseFriendMedalPesterMaxRequest(ref json[3]);
		});
		
		// The scene loads straight after the request is sent, without waiting for the reply; the
		// callback fills the lists whenever it arrives.
		Application.LoadLevel("SS_Project_Login_Scene");
	}
	
	/// <summary>
	/// For each uid the server reports, the remaining requests are stored as the limit minus the
	/// current count. Daily limits go to yesterdayRankList and weekly ones to lastWeeklyRankList;
	/// for example, a daily limit of 3 with current 1 leaves 2. Reported uids with no matching
	/// friend are ignored, and friends with no report keep their old count.
	/// </summary>
	void ParseFriendMedalPesterMaxRequest(ref FriendRankList jData)
	{
		int dailyPesterMaxCount = jData.daily_max_request;
		jData.daily_request_state.timeattack.ForEach(delegate(RankStateObject obj) {
			for (int index = 0; index < yesterdayRankList[(int)RankType.TimeAttack].Count; ++index)
			{
				if (obj.uid == yesterdayRankList[(int)RankType.TimeAttack][index].uid)
				{
					yesterdayRankList[(int)RankType.TimeAttack][index].medalPesterCount = dailyPesterMaxCount - int.Parse(obj.current);
					break;
				}
			}
		});
		
		jData.daily_request_state.highscore.ForEach(delegate(RankStateObject obj) {
			for (int index = 0; index < yesterdayRankList[(int)RankType.HighScore].Count; ++index)
			{
				if (obj.uid == yesterdayRankList[(int)RankType.HighScore][index].uid)
				{
					yesterdayRankList[(int)RankType.HighScore][index].medalPesterCount = dailyPesterMaxCount - int.Parse(obj.current);
					break;
				}
			}
		});
		
		int weeklyPesterMaxCount = jData.weekly_max_request;
		jData.weekly_request_state.timeattack.ForEach(delegate(RankStateObject obj) {
			for (int index = 0; index < lastWeeklyRankList[(int)RankType.TimeAttack].Count; ++index)
			{
				if (obj.uid == lastWeeklyRankList[(int)RankType.TimeAttack][index].uid)
				{
					lastWeeklyRankList[(int)RankType.TimeAttack][index].medalPesterCount = weeklyPesterMaxCount - int.Parse(obj.current);
					break;
				}
			}
		});
		
		jData.weekly_request_state.highscore.ForEach(delegate(RankStateObject obj) {
			for (int index = 0; index < lastWeeklyRankList[(int)RankType.HighScore].Count; ++index)
			{
				if (obj.uid == lastWeeklyRankList[(int)RankType.HighScore][index].uid)
				{
					lastWeeklyRankList[(int)RankType.HighScore][index].medalPesterCount = weeklyPesterMaxCount - int.Parse(obj.current);
					break;
				}
			}
		});
	}
	
	/// <summary>
	/// Rebuilds the clear-count and total-score lists of every friend except the local user, sorts
	/// them in descending order, and stores the local user's rank among them. It also passes each
	/// friend's data to KakaoManager. The deny flag is only ever set to true here; a friend whose
	/// value is not "1" keeps whatever state it had.
	/// </summary>
	void ParseFriendMedalPesterCheck(ref FriendRankList jData)
	{
		clearGameCountList[(int)RankType.HighScore].Clear();
		clearGameCountList[(int)RankType.TimeAttack].Clear();
		totalScoreList[(int)RankType.HighScore].Clear();
		totalScoreList[(int)RankType.TimeAttack].Clear();
		jData.friend_assets.ForEach(delegate(FriendAsset obj) {
			if (obj.request_deny == "1")
			{
				KakaoManager.GetInstance().SetAppFriendMedalPesterStateChange(obj.uid, true);
			}
			
			KakaoManager.GetInstance().SetAppFriendIndividualData(obj);
			
			if (obj.uid != KakaoManager.GetInstance().localUserInfo.user_id)
			{
				clearGameCountList[(int)RankType.HighScore].Add(int.Parse(obj.clear_cnt_highscore));
	    		clearGameCountList[(int)RankType.TimeAttack].Add(int.Parse(obj.clear_cnt_timeattack));
				
				totalScoreList[(int)RankType.HighScore].Add(int.Parse(obj.total_score_highscore));
				totalScoreList[(int)RankType.TimeAttack].Add(int.Parse(obj.total_score_timeattack));
			}
		});

    	IndividualListSort(ref clearGameCountList[(int)RankType.HighScore]);
    	IndividualListSort(ref clearGameCountList[(int)RankType.TimeAttack]);
    	IndividualListSort(ref totalScoreList[(int)RankType.HighScore]);
    	IndividualListSort(ref totalScoreList[(int)RankType.TimeAttack]);

    	KakaoManager.GetInstance().localUserInfo.highScore_ClearCountRank = GetIndividualRank(clearGameCountList[(int)RankType.HighScore], KakaoManager.GetInstance().localUserInfo.highScore_ClearCount);
    	KakaoManager.GetInstance().localUserInfo.timeAttack_ClearCountRank = GetIndividualRank(clearGameCountList[(int)RankType.TimeAttack], KakaoManager.GetInstance().localUserInfo.timeAttack_ClearCount);

    	KakaoManager.GetInstance().localUserInfo.highScore_TotalScoreRank = GetIndividualRank(totalScoreList[(int)RankType.HighScore], KakaoManager.GetInstance().localUserInfo.highScore_TotalScore);
    	KakaoManager.GetInstance().localUserInfo.timeAttack_TotalScoreRank = GetIndividualRank(totalScoreList[(int)RankType.TimeAttack], KakaoManager.GetInstance().localUserInfo.timeAttack_TotalScore);
	}
	
	/// <summary>
	/// Descending order, with the largest value first.
	/// </summary>
	void IndividualListSort(ref List<int> list)
	{
		list.Sort(delegate(int p1, int p2) {
			return p2.CompareTo(p1);
		});
	}

	/// <summary>
	/// Counts entries at or above playerValue, so ties count as ahead and the order of the list
	/// does not matter. For example, [50, 30, 30, 10] with 30 gives 3. Because the lists leave out
	/// the local user, the result is 0 when no friend reaches the player's value.
	/// </summary>
	int GetIndividualRank(List<int> list, int playerValue)
	{
		int playerRank = 0;
		
		for (int count = 0; count < list.Count; ++count)
		{
			if (list[count] >= playerValue)
			{
				playerRank++;
			}
		}
		
		return playerRank;
	}
	
	/// <summary>
	/// After an upload succeeds, adds one clear and the score to the local totals and recomputes
	/// both ranks against the friend lists already held. Every type other than HighScore goes to
	/// the time-attack fields.
	/// </summary>
	void PutIndividualRank(RankType rankType, int score)
	{
		if (rankType == RankType.HighScore)
		{
			KakaoManager.GetInstance().localUserInfo.highScore_ClearCount++;
			KakaoManager.GetInstance().localUserInfo.highScore_TotalScore +=  score;
			
			KakaoManager.GetInstance().localUserInfo.highScore_ClearCountRank = GetIndividualRank(clearGameCountList[(int)RankType.HighScore], KakaoManager.GetInstance().localUserInfo.highScore_ClearCount);
			KakaoManager.GetInstance().localUserInfo.highScore_TotalScoreRank = GetIndividualRank(totalScoreList[(int)RankType.HighScore], KakaoManager.GetInstance().localUserInfo.highScore_TotalScore);
		}
		else
		{
			KakaoManager.GetInstance().localUserInfo.timeAttack_ClearCount++;
			KakaoManager.GetInstance().localUserInfo.timeAttack_TotalScore += score;

			KakaoManager.GetInstance().localUserInfo.timeAttack_ClearCountRank = GetIndividualRank(clearGameCountList[(int)RankType.TimeAttack], KakaoManager.GetInstance().localUserInfo.timeAttack_ClearCount);
			KakaoManager.GetInstance().localUserInfo.timeAttack_TotalScoreRank = GetIndividualRank(totalScoreList[(int)RankType.TimeAttack], KakaoManager.GetInstance().localUserInfo.timeAttack_TotalScore);
		}
	}

	void ParseFriendRank(RankType rankType, ref FriendRankList jData)
	{		
		// The four friend lists for one type come from the reply's today, yesterday, thisweek and
		// lastweek fields, in that order.
		ParseFriendRankList(rankType == RankType.TimeAttack ? 0 : 1, ref dailyRankList[(int)rankType], jData.today);
		ParseFriendRankList(rankType == RankType.TimeAttack ? 0 : 1, ref yesterdayRankList[(int)rankType], jData.yesterday);
		
		ParseFriendRankList(rankType == RankType.TimeAttack ? 0 : 1, ref weeklyRankList[(int)rankType], jData.thisweek);
		ParseFriendRankList(rankType == RankType.TimeAttack ? 0 : 1, ref lastWeeklyRankList[(int)rankType], jData.lastweek);
	}

	/// <summary>
	/// Empties the existing list in place, so the array slot keeps the same List object. It then
	/// copies uid, score and lv from each entry and sorts by score as an integer, highest first. A
	/// non-numeric score makes the sort throw.
	/// </summary>
	void ParseFriendRankList(int rankIndex, ref List<FriendScoreObject> list, List<FriendScoreObject> jData)
	{
		for (int count = list.Count - 1; count >= 0; --count)
		{
			list.Remove(list[count]);
		}
		list.Clear();
		
		for (int index = 0; index < jData.Count; ++index)
		{
			FriendScoreObject obj = new FriendScoreObject();
			obj.uid = jData[index].uid;
			obj.score = jData[index].score;
			obj.lv = jData[index].lv;
			list.Add(obj);
		}
		
		list.Sort(delegate(FriendScoreObject p1, FriendScoreObject p2) {
			return int.Parse(p2.score).CompareTo(int.Parse(p1.score));
		});
	}
	
	/// <summary>
	/// Returns true when the uid has no entry in today's list for that type; an empty list gives
	/// true.
	/// </summary>
	public bool IsTodayNoScoreByUID(string uid, RankType rankType)
	{
		for (int index = 0; index < dailyRankList[(int)rankType].Count; ++index)
		{
			FriendScoreObject obj = dailyRankList[(int)rankType][index];
			if (obj.uid == uid)
			{
				return false;
			}
		}

		return true;
	}

	public bool IsWeeklyNoScoreByUID(string uid, RankType rankType)
	{
		for (int index = 0; index < weeklyRankList[(int)rankType].Count; ++index)
		{
			FriendScoreObject obj = weeklyRankList[(int)rankType][index];
			if (obj.uid == uid)
			{
				return false;
			}
		}

		return true;
	}

	#region Rank
	/// <summary>
	/// The arguments are not read: the result is true when flag 1 or flag 2 of isRankOverRecord is
	/// set. RequestReplaySave uses it to decide whether to upload the replay.
	/// </summary>
	public bool IsPlayerRankInByScore(RankType rankType, int score)
	{
		if (isRankOverRecord[1])
		{
			return true;
		}
		
		if (isRankOverRecord[2])
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// The threshold is the last entry, the lowest since the list is kept in descending order; an
	/// empty list uses 0. The score must be strictly higher, so a score equal to the lowest entry
	/// (for example 5655 against 5655) does not qualify.
	/// </summary>
	public bool IsPlayerIndividualRankInByScore(RankType rankType, int score)
	{
		int thresholdValue = playerRank[(int)rankType].Count == 0 ? 0 : int.Parse(playerRank[(int)rankType][playerRank[(int)rankType].Count - 1].score);
		if (thresholdValue < score)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// True when the local user has no daily entry yet, or when the new score is strictly higher
	/// than the stored one.
	/// </summary>
	public bool IsPlayerDailyRankInByScore(RankType rankType, int score)
	{
		KakaoUserInfo localUserInfo = KakaoManager.GetInstance().GetPlayerInfo();
		
		bool isExist = false;
		for (int index = 0; index < dailyRankList[(int)rankType].Count; ++index)
		{
			FriendScoreObject obj = dailyRankList[(int)rankType][index];
			if (obj.uid == localUserInfo.user_id)
			{
				isExist = true;
				if (int.Parse(obj.score) < score)
				{
					return true;
				}
				
				break;
			}
		}
		
		if (!isExist)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Same rule as the daily check, applied to the weekly list.
	/// </summary>
	public bool IsPlayerWeeklyRankInByScore(RankType rankType, int score)
	{
		KakaoUserInfo localUserInfo = KakaoManager.GetInstance().GetPlayerInfo();
		
		bool isExist = false;
		for (int index = 0; index < weeklyRankList[(int)rankType].Count; ++index)
		{
			FriendScoreObject obj = weeklyRankList[(int)rankType][index];
			if (obj.uid == localUserInfo.user_id)
			{
				isExist = true;
				if (int.Parse(obj.score) < score)
				{
					return true;
				}
				
				break;
			}
		}
		
		if (!isExist)
		{
			return true;
		}

		return false;
	}

	public void PutRequestPlayerScore(RankType rankType, int score, string rankRegName, int level, int addExp, bool isLevelUp, int times, int matchIdx)
	{
		// Callers poll responseType; it stays RT_CONNECT until the callback sets a final value.
		responseType = ResponseType.RT_CONNECT;
		
		RestRequest request = new RestRequest(string.Format("SS/rest/score/v3/{0}/{1}", RankName[(int)rankType], ConnectionInfo.GetInstance().userInfo.otp), Method.PUT);
		request.AddHeader("Accept", "application/json");
		// The score and the experience are RSA-encrypted with the key parts stored at login, and
		// the stored Fail_* medal counts travel with the score.
		System.Security.Cryptography.RSACryptoServiceProvider RsaCryptServiceProvider = CustomManager.GetRSACrypto(ConnectionInfo.GetInstance().userInfo.exponent, ConnectionInfo.GetInstance().userInfo.modulus);
		request.AddParameter("score", CustomManager.RSAEncryptToBase64(RsaCryptServiceProvider, score.ToString()));
		request.AddParameter("rankname", rankRegName);
		request.AddParameter("gold", int.Parse(CustomManager.GetString("Fail_Gold")));
		request.AddParameter("silver", int.Parse(CustomManager.GetString("Fail_Silver")));
		request.AddParameter("bronze", int.Parse(CustomManager.GetString("Fail_Bronze")));
		request.AddParameter("coin", int.Parse(CustomManager.GetString("Fail_Coin")));
    	request.AddParameter("lv", level);
    	request.AddParameter("exp", CustomManager.RSAEncryptToBase64(RsaCryptServiceProvider, addExp.ToString()));
		request.AddParameter("lvup", isLevelUp ? 1 : 0);
        request.AddParameter("times", times);
        request.AddParameter("vs_idx", matchIdx);
		request.AddParameter("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key);
		sb.Remove(0, sb.Length);
		// The signature is the MD5 of the score text, secure_key and the addExp text joined in
		// that order. For example, score 1200 with exp 35 hashes "1200", then the key, then "35".
		// It must use the same secure_key that is sent alongside it.
		sb.AppendFormat("{0}{1}{2}", score.ToString(), ConnectionInfo.GetInstance().userInfo.secure_key, addExp.ToString());
		request.AddParameter("sig", CustomManager.CreateMd5Hash(sb.ToString()));
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				// SS 연결에 대한 예외 처리
				responseType = ResponseType.RT_ERROR;
				return;
			}

			ResponsePlayerScoreRecord json = JsonReader.Deserialize<ResponsePlayerScoreRecord>(response.Content);
			if (json.result == "SUCCESS")
			{
				// On success the server has applied the carried medal amounts, so the counters go
				// back to zero and the balances come from the reply. On error the counters are
				// kept for the next request.
				ConnectionInfo.GetInstance().userInfo.secure_key = json.secure_key;
				
				MedalManager.GetInstance().InitMedal(int.Parse(json.gold), int.Parse(json.silver), int.Parse(json.bronze), int.Parse(json.coin));
				MedalManager.GetInstance().InitMedalRemainTime(int.Parse(json.remain_times_second));
				
				int zero = 0;
				CustomManager.SetString("Fail_Gold", zero.ToString());
				CustomManager.SetString("Fail_Silver", zero.ToString());
				CustomManager.SetString("Fail_Bronze", zero.ToString());
				CustomManager.SetString("Fail_Coin", zero.ToString());
				
				// The local lists are updated without refetching: personal top 20, daily, weekly,
				// total, then friend ranks. RT_SUCCESS is set only after all of them, so a poller
				// sees the lists already updated.
				if (IsPlayerIndividualRankInByScore(rankType, score))
				{
					UserScoreObject obj = new UserScoreObject();
					obj.score = score.ToString();
					obj.name = KakaoManager.GetInstance().GetPlayerInfo().nickname;
					obj.elapsed_minutes = "0";
					obj.isPlayer = true;
					obj.lv = ExpManager.GetInstance().GetLevel().ToString();
					playerRank[(int)rankType].Add(obj);
					playerRank[(int)rankType].Sort(delegate(UserScoreObject p1, UserScoreObject p2) { return int.Parse(p2.score).CompareTo(int.Parse(p1.score)); });
					// Only one entry is added per call, so removing index 20 brings the list back
					// to its limit of 20.
					if (playerRank[(int)rankType].Count > 20)
					{
						playerRank[(int)rankType].Remove(playerRank[(int)rankType][20]);
					}
				}
				PutRankPlayerScore(ref dailyRankList[(int)rankType], rankType, score);
				PutRankPlayerScore(ref weeklyRankList[(int)rankType], rankType, score);
				PutTotalRankPlayerScore(rankType, score, rankRegName);
				PutIndividualRank(rankType, score);
				responseType = ResponseType.RT_SUCCESS;
			}
			else
			{
				responseType = ResponseType.RT_ERROR;
			}
		});
	}

	public void GetRequestPlayScore()
	{
		StartCoroutine(RequestPlayScore());
	}
	
	/// <summary>
	/// Waits for login to store an otp, but the request path uses the user id.
	/// </summary>
	IEnumerator RequestPlayScore()
	{
		while(ConnectionInfo.GetInstance().userInfo.otp.Length == 0)
		{
			yield return null;
		}

		KakaoUserInfo localUserInfo = KakaoManager.GetInstance().GetPlayerInfo();
		
		RestRequest request = new RestRequest(string.Format("SS/rest/score/{0}", localUserInfo.user_id), Method.GET);
		request.AddHeader("Accept", "application/json");
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				return;
			}
			ResponsePlayerScore json = JsonReader.Deserialize<ResponsePlayerScore>(response.Content);
			
			GetPlayScore(ref playerRank[(int)RankType.TimeAttack], json.timeattack, (int)RankType.TimeAttack);
			GetPlayScore(ref playerRank[(int)RankType.HighScore], json.highscore, (int)RankType.HighScore);
		});
		
		// isServerConnect is set as soon as the request is sent, not when it answers, and only
		// when no advised-update popup is pending.
		if (!isVersionPopupStandBy)
		{
			KakaoManager.GetInstance().isServerConnect = true;
		}
	}

	/// <summary>
	/// Rebuilds the personal list from the 20 placeholder entries plus the player's own scores,
	/// sorts it, and cuts it to exactly 20. For example, player scores 450000 and 100000 land at
	/// indices 2 and 10, and the two lowest placeholders drop off. rankIndex picks the name order
	/// the placeholders use.
	/// </summary>
	void GetPlayScore(ref List<UserScoreObject> rankList, List<PlayerScoreObject> jData, int rankIndex)
	{
		KakaoUserInfo localUserInfo = KakaoManager.GetInstance().GetPlayerInfo();
		
		for (int count = rankList.Count - 1; count >= 0; --count)
		{
			rankList.Remove(rankList[count]);
		}
		rankList.Clear();
		
		InitVirtualIndividualItem(rankIndex);

		for (int index = 0; index < jData.Count; ++index)
		{
			UserScoreObject obj = new UserScoreObject();
			obj.score = jData[index].score;
			obj.elapsed_minutes = jData[index].elapsed_minutes;
			obj.lv = jData[index].lv;
			
			obj.name = localUserInfo.nickname;
			obj.isPlayer = true;
			rankList.Add(obj);
		}

		rankList.Sort(delegate(UserScoreObject p1, UserScoreObject p2) {
			return int.Parse(p2.score).CompareTo(int.Parse(p1.score));
		});
		
		if (rankList.Count > 20)
		{
			for (int count = rankList.Count - 1; count >= 20; --count)
			{
				rankList.Remove(rankList[count]);
			}
		}
	}

	/// <summary>
	/// If the local user is already listed, the stored score and level change only when the new
	/// score is at least as high. If not, a new entry is appended. The list is sorted again in both
	/// cases.
	/// </summary>
	void PutRankPlayerScore(ref List<FriendScoreObject> list, RankType type, int score)
	{
		bool isExist = false;
		for (int index = 0; index < list.Count; ++index)
		{
			FriendScoreObject obj = list[index];
			if (obj.uid == KakaoManager.GetInstance().GetPlayerInfo().user_id)
			{
				isExist = true;
				if (int.Parse(obj.score) <= score)
				{
					obj.score = score.ToString();
					obj.lv = ExpManager.GetInstance().GetLevel();
					break;
				}
			}
		}
		
		if (!isExist)
		{
			FriendScoreObject obj = new FriendScoreObject();
			obj.uid = KakaoManager.GetInstance().GetPlayerInfo().user_id;
			obj.score = score.ToString();
			obj.lv = ExpManager.GetInstance().GetLevel();
			list.Add(obj);
		}
		list.Sort(delegate(FriendScoreObject p1, FriendScoreObject p2) {
			return int.Parse(p2.score).CompareTo(int.Parse(p1.score));
		});
	}

	/// <summary>
	/// Same update as the friend lists, but the name is set to the registered rank name and the
	/// date to the current local time as text. The list is not trimmed here.
	/// </summary>
	void PutTotalRankPlayerScore(RankType type, int score, string regName)
	{
		bool isExist = false;
		for (int index = 0; index < totalRankList[(int)type].Count; ++index)
		{
			TotalRankObject obj = totalRankList[(int)type][index];
			if (obj.uid == KakaoManager.GetInstance().GetPlayerInfo().user_id)
			{
				isExist = true;
				if (int.Parse(obj.score) <= score)
				{
					obj.name = regName;
					obj.date = DateTime.Now.ToString();
					obj.score = score.ToString();
    				obj.lv = ExpManager.GetInstance().GetLevel().ToString();
					break;
				}
			}
		}
		
		if (!isExist)
		{
			TotalRankObject obj = new TotalRankObject();
			obj.uid = KakaoManager.GetInstance().GetPlayerInfo().user_id;
			obj.score = score.ToString();
			obj.name = regName;
			obj.date = DateTime.Now.ToString();
    		obj.lv = ExpManager.GetInstance().GetLevel().ToString();
			totalRankList[(int)type].Add(obj);
		}
		totalRankList[(int)type].Sort(delegate(TotalRankObject p1, TotalRankObject p2) {
			return int.Parse(p2.score).CompareTo(int.Parse(p1.score));
		});
	}

	public void RequestTotalRank()
	{
		RestRequest request = new RestRequest(string.Format("SS/rest/score/v2/wholetopscore/"), Method.GET);
		request.AddHeader("Accept", "application/json");
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				return;
			}
			// The reply must hold at least two elements: [0] time attack and [1] high score.
			ResponseTotalRank[] json = JsonReader.Deserialize<ResponseTotalRank[]>(response.Content);
			ParseTotalRank(RankType.TimeAttack, json[0]);
			ParseTotalRank(RankType.HighScore, json[1]);
		});
	}
	
	/// <summary>
	/// Replaces the global list for one type in place with the server entries, sorted by integer
	/// score, highest first.
	/// </summary>
	void ParseTotalRank(RankType rankType, ResponseTotalRank jData)
	{
		for (int count = totalRankList[(int)rankType].Count - 1; count >= 0; --count)
		{
			totalRankList[(int)rankType].Remove(totalRankList[(int)rankType][count]);
		}
		totalRankList[(int)rankType].Clear();
		
		for (int index = 0; index < jData.total.Count; ++index)
		{
			TotalRankObject obj = new TotalRankObject();
			obj.uid = jData.total[index].uid;
			obj.score = jData.total[index].score;
			obj.name = jData.total[index].name;
    		obj.lv = jData.total[index].lv;
			obj.date = jData.total[index].date;
			totalRankList[(int)rankType].Add(obj);
		}
		
		totalRankList[(int)rankType].Sort(delegate(TotalRankObject p1, TotalRankObject p2) {
			return int.Parse(p2.score).CompareTo(int.Parse(p1.score));
		});
	}

	/// <summary>
	/// Uploads only when IsPlayerRankInByScore allows it. The body is three integer lists from
	/// ReplayMode, in the order dealer cards, move index, arrival deck index. The reply is not
	/// checked.
	/// </summary>
	public void RequestReplaySave(RankType rankType, int score)
	{
		if (!IsPlayerRankInByScore(rankType, score))
		{
			return;
		}
		
		RestRequest request = new RestRequest(string.Format("SS/rest/account/save/{0}/{1}/{2}", RankName[(int)rankType], ConnectionInfo.GetInstance().userInfo.otp, score), Method.PUT);
		request.AddHeader("Accept", "application/json");
		List<int>[] dataList = new List<int>[] { ReplayMode.GetInstance().dealerCardList, ReplayMode.GetInstance().moveIndex, ReplayMode.GetInstance().arrivalDeckIndex };
		request.RequestFormat = DataFormat.Json;
		request.AddBody(dataList);
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				
			}
		});
	}

	public void RequestReplayLoad(RankType rankType, string uid, int score)
	{
		RestRequest request = new RestRequest(string.Format("SS/rest/account/load/{0}/{1}/{2}", RankName[(int)rankType], uid, score), Method.GET);
		request.AddHeader("Accept", "application/json");
		// The reply is deserialized by RestSharp into a list of integer lists and handed to
		// ReplayMode whatever the status.
		client.ExecuteAsync<List<List<int>>>(request, delegate(IRestResponse<List<List<int>>> response) {
			List<List<int>> json = response.Data;
			ReplayMode.GetInstance().SaveReplayData(ref json, uid, score.ToString());
		});
	}
	
	/// <summary>
	/// 대전정보 서버로부터 받기.
	/// </summary>
	/// <param name='rankType'>
	/// 랭킹타입
	/// </param>
	/// <param name='uid'>
	/// 상대의 uid
	/// </param>
	/// <param name='score'>
	/// 상대의 포인트
	/// </param>
	public void RequestMatchDataLoad(RankType rankType, string uid, int score)
	{
		// Both fields are reset before sending, so -1 means the reply has not been handled yet.
		MatchErrorMsg = string.Empty;
		MatchErrorCode = -1;
		RestRequest request = new RestRequest(string.Format("/SS/rest/account/load/vs/{0}/v2/{1}/{2}/{3}", ConnectionInfo.GetInstance().userInfo.otp, RankName[(int)rankType], uid, score), Method.GET);
		request.AddHeader("Accept", "application/json");
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			// 200 with a body parses the match data and gives 1; 200 without a body gives 2 with
			// the text. 403 gives 2 and parses any body, leaving the text empty here when a body
			// exists. 204 and 404 give 2 with the text, and any other status code gives 0.
			if ((int)response.StatusCode == 200)
			{
				if (response.Content == null || response.Content.Length <= 0)
				{
					MatchErrorMsg = "도전 상대의 데이터가 없어 시작할 수 없습니다.";
					MatchErrorCode = 2; // 메세지만
				}
				else
				{
					ReplayMode.GetInstance().ParseMatchData(response.Content, uid, score.ToString());
					MatchErrorCode = 1; // 대전가능
				}
			}
			else if ((int)response.StatusCode == 403)
			{
				MatchErrorCode = 2; //메세지만				
				if (response.Content == null || response.Content.Length <= 0)
				{
					MatchErrorMsg = "도전 상대의 데이터가 없어 시작할 수 없습니다.";
				}
				else
				{
					ReplayMode.GetInstance().ParseMatchData(response.Content, uid, score.ToString());
				}
			}
			else if ((int)response.StatusCode == 204 || (int)response.StatusCode == 404)
			{
				MatchErrorMsg = "도전 상대의 데이터가 없어 시작할 수 없습니다.";
				MatchErrorCode = 2; //메세지만
			}
			else
			{
				MatchErrorCode = 0; //에러
			}
		});
	}
	
	/// <summary>
	/// Resets the same match fields as RequestMatchDataLoad, so only one of the two can be polled
	/// at a time.
	/// </summary>
	public void RequestMatchInquiry(RankType rankType, string uid, int score)
	{
		MatchErrorMsg = string.Empty;
		MatchErrorCode = -1;
		RestRequest request = new RestRequest(string.Format("/SS/rest/account/inquiry/vs/{0}/{1}/{2}/{3}", ConnectionInfo.GetInstance().userInfo.otp, RankName[(int)rankType], uid, score), Method.GET);
		request.AddHeader("Accept", "application/json");
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				MatchErrorCode = 0; // 에러
				return;
			}
			MatchInQuiryObject json = JsonReader.Deserialize<MatchInQuiryObject>(response.Content);
			if (json.result == "SUCCESS")
			{
				// The returned idx is stored on ReplayMode. A count of 1 or more gives 2 (message
				// only) and 0 gives 1.
				ReplayMode.GetInstance().MatchDataIndex = int.Parse(json.idx);
				if (int.Parse(json.cnt) >= 1)
				{
					MatchErrorCode = 2; // 메세지만
				}
				else
				{
					MatchErrorCode = 1; //대전가능
				}
			}
			else
			{
				MatchErrorCode = 0; // 에러
			}
		});
	}
	
	/// <summary>
	/// Returns the name of the first, and so highest-placed, entry whose score equals the given
	/// one, or an empty string when none does.
	/// </summary>
	public string GetTotalRankName(RankType type, int score)
	{
		for (int count = 0; count < totalRankList[(int)type].Count; ++count)
		{
			if (int.Parse(totalRankList[(int)type][count].score) == score)
			{
				return totalRankList[(int)type][count].name;
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Looks only at the first player-owned entry, which is the player's best in the descending
	/// list. It returns 0 when the score reaches it and -1 when the score is lower, and 0 when the
	/// player has no entry.
	/// </summary>
	public int GetIndividualRankOverScoreToTotalRank(RankType type, int score)
	{
		for (int count = 0; count < playerRank[(int)type].Count; ++count)
		{
			if (playerRank[(int)type][count].isPlayer)
			{
				if (int.Parse(playerRank[(int)type][count].score) <= score)
				{
					return 0;
				}

				return -1;
			}
		}

		return 0;
	}
	
	/// <summary>
	/// Returns the index the score would take in the personal list, or -1 when it does not enter. A
	/// score equal to an entry goes before it. For a list under 20 entries the first entry at or
	/// below the score wins, and -1 comes back when all are higher or the list is empty. For
	/// example, with the placeholder list a score of 300000 gives 6.
	/// </summary>
	public int GetIndividualRankOverScore(RankType type, int score)
	{
		if (playerRank[(int)type].Count < 20)
		{
			for (int count = 0; count < playerRank[(int)type].Count; ++count)
			{
				if (int.Parse(playerRank[(int)type][count].score) <= score)
				{
					return count;
				}
			}

			return -1;
		}
		
		// A full list accepts the score only if it beats the lowest entry strictly.
		if (!IsPlayerIndividualRankInByScore(type, score))
		{
			return -1;
		}
		
		for (int count = 0; count < playerRank[(int)type].Count; ++count)
		{
			if (int.Parse(playerRank[(int)type][count].score) <= score)
			{
				return count;
			}
		}
		
		return playerRank[(int)type].Count;
	}

	/// <summary>
	/// Returns -1 when the score does not beat the player's own daily score, 0 for an empty list,
	/// or else the first index whose score is at or below it. The player's old entry counts; for
	/// example, [900, 700 (player), 400] with 800 gives 1.
	/// </summary>
	public int GetDailyRankOverScore(RankType type, int score)
	{
		if (!IsPlayerDailyRankInByScore(type, score))
		{
			return -1;
		}
		
		if (dailyRankList[(int)type].Count == 0)
		{
			return 0;
		}

		for (int count = 0; count < dailyRankList[(int)type].Count; ++count)
		{
			if (int.Parse(dailyRankList[(int)type][count].score) <= score)
			{
				return count;
			}
		}
		
		// All listed scores are higher, so the new score goes at the end.
		return dailyRankList[(int)type].Count;
	}
	
	public int GetWeeklyRankOverScore(RankType type, int score)
	{
		if (!IsPlayerWeeklyRankInByScore(type, score))
		{
			return -1;
		}
		
		if (weeklyRankList[(int)type].Count == 0)
		{
			return 0;
		}

		for (int count = 0; count < weeklyRankList[(int)type].Count; ++count)
		{
			if (int.Parse(weeklyRankList[(int)type][count].score) <= score)
			{
				return count;
			}
		}

		return weeklyRankList[(int)type].Count;
	}

	/// <summary>
	/// Returns 0 for an empty list and -1 when the player already holds an entry at or above this
	/// score. Otherwise it returns the first index at or below the score. When every entry is
	/// higher, it returns the end of the list, unless the list already has 100 or more entries.
	/// </summary>
	public int GetTotalRankOverScore(RankType type, int score)
	{
		if (totalRankList[(int)type].Count == 0)
		{
			return 0;
		}

        string myUID = KakaoManager.GetInstance().GetPlayerInfo().user_id;
		for (int index = 0; index < totalRankList[(int)type].Count; ++index)
		{
			if (totalRankList[(int)type][index].uid == myUID &&
					int.Parse(totalRankList[(int)type][index].score) >= score)
			{
				return -1; // 이미 랭킹에 있는 유저.
			}
		}

		for (int count = 0; count < totalRankList[(int)type].Count; ++count)
		{
			if (int.Parse(totalRankList[(int)type][count].score) <= score)
			{
				return count;
			}
		}

		if (totalRankList[(int)type].Count >= 100)
		{
			return -1;
		}

		return totalRankList[(int)type].Count;
	}
	#endregion Rank
	
	/// <summary>
	/// Sends a request for one medal to a friend. The return value is always 1, and the outcome
	/// arrives later in MedalPesterErrorCode: 1 on success, 2 when the request already exists (with
	/// MedalPesterErrorMsg set), and 0 on a transport error or an ERROR_OCCURED reply.
	/// </summary>
	public int RequestMedalPester(string targetUID, MedalType medalType, RankTermType termType, RankType rankType, string profileName)
	{
		RestRequest request = new RestRequest(string.Format("/SS/rest/community/gift/{0}/want/{1}", ConnectionInfo.GetInstance().userInfo.otp, targetUID), Method.PUT);
		request.AddHeader("Accept", "application/json");
		request.AddParameter("profilename", profileName);
		request.AddParameter("medal", MedalTypeString[(int)medalType]);
		request.AddParameter("qty", 1);
		request.AddParameter("league_name", RankName[(int)rankType]);
		string termString = termType == RankTermType.LastWeek ? MedalTermString[0] : MedalTermString[1];
		request.AddParameter("cycle", termString);
		request.AddParameter("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key);
		// A reply result other than the three handled ones leaves MedalPesterErrorCode unchanged,
		// so it stays -1 after ResetMedalPesterRequest.
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				MedalPesterErrorCode = 0; //0:에러,통신오류
			}
			else
			{
				ResponseObject json = JsonReader.Deserialize<ResponseObject>(response.Content);
				if (json.result == "SUCCESS")
				{
					MedalPesterErrorCode = 1;
					ConnectionInfo.GetInstance().userInfo.secure_key = json.secure_key;
				}
				else if (json.result == "ALREADY_EXISTS")
				{
					MedalPesterErrorMsg = json.message;
					MedalPesterErrorCode = 2;
				}
				else if (json.result == "ERROR_OCCURED")
				{
					MedalPesterErrorCode = 0;
				}
			}
		});
		return 1;
	}
	
	/// <summary>
	/// Accepts one request by the idx saved in ParseMedalRequestList, or all requests when isAllReq
	/// is set, which leaves the index off the path. On success, the same arguments remove the
	/// matching local entries.
	/// </summary>
	public void RequestMedalPesterConfirm(int reqIndex, bool isAllReq)
	{
		RestRequest request;
		if (!isAllReq)
		{
			request = new RestRequest(string.Format("/SS/rest/community/gift/{0}/accept/{1}", ConnectionInfo.GetInstance().userInfo.otp, reqIndex), Method.PUT);
		}
		else
		{
			request = new RestRequest(string.Format("/SS/rest/community/gift/{0}/accept/", ConnectionInfo.GetInstance().userInfo.otp), Method.PUT);
		}
		request.AddHeader("Accept", "application/json");
		request.AddParameter("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key);
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				MedalPesterConfirmErrorCode = 0; //에러
			}
			else
			{
				ResponseObject json = JsonReader.Deserialize<ResponseObject>(response.Content);
				if (json.result == "SUCCESS")
				{
					ConnectionInfo.GetInstance().userInfo.secure_key = json.secure_key;
					ConnectionInfo.GetInstance().RemoveMedalPesterList(reqIndex, isAllReq);
					MedalPesterConfirmErrorCode = 1;
				}
				else
				{
					MedalPesterConfirmErrorCode = 0;//에러
				}
			}
		});
	}

    /// <summary>
    /// RequestMedalPester and RequestMedalPesterConfirm never reset their codes, so call this
    /// before sending and then poll for a value other than -1. MedalReceiveConfirmErrorCode is not
    /// touched.
    /// </summary>
    public void ResetMedalPesterRequest()
    {
        MedalPesterErrorCode
            = MedalPesterConfirmErrorCode = -1;
        MedalPesterErrorMsg = string.Empty;
    }

	#region Challenge
	/// <summary>
	/// Clears indices 0 to 3, so isRankOverRecord needs at least four entries.
	/// </summary>
	public void ResetEnableRankOverRecord()
	{
		for (int index = 0; index < 4; ++index)
		{
			isRankOverRecord[index] = false;
		}
	}

	public void EnableRankOverRecord(int index, bool isEnable)
	{
		isRankOverRecord[index] = isEnable;
	}
	#endregion

	#region Jewel
	/// <summary>
	/// Sends each requested amount plus the stored failed amount; for example, goldCount 2 with
	/// Fail_Gold 3 sends 5. Login calls it with all zeros to send only the stored amounts.
	/// </summary>
	public void RequestMedalSubtraction(int goldCount, int silverCount, int bronzeCount, int coinCount)
	{
		RestRequest request = new RestRequest(string.Format("/SS/rest/score/{0}/balance/", ConnectionInfo.GetInstance().userInfo.otp), Method.PUT);
		responseType = ResponseType.RT_CONNECT;
		request.AddHeader("Accept", "application/json");
		request.AddParameter("gold", goldCount + int.Parse(CustomManager.GetString("Fail_Gold")));
		request.AddParameter("silver", silverCount + int.Parse(CustomManager.GetString("Fail_Silver")));
		request.AddParameter("bronze", bronzeCount + int.Parse(CustomManager.GetString("Fail_Bronze")));
		request.AddParameter("coin", coinCount + int.Parse(CustomManager.GetString("Fail_Coin")));
		request.AddParameter("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key);
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				// A failure adds only this call's amounts to the counters, since the stored part
				// is still there. For example, Fail_Gold 3 after a failing call with 2 becomes 5.
				SetFailMedalCount(goldCount, silverCount, bronzeCount, coinCount);
				responseType = ResponseType.RT_ERROR;
			}
			else
			{
				ResponsePlayerScoreRecord json = JsonReader.Deserialize<ResponsePlayerScoreRecord>(response.Content);
				// On success the server has taken everything sent, so the counters return to zero
				// and the balances come from the reply.
				if (json.result == "SUCCESS")
				{
					ConnectionInfo.GetInstance().userInfo.secure_key = json.secure_key;
					
					int zero = 0;
					CustomManager.SetString("Fail_Gold", zero.ToString());
					CustomManager.SetString("Fail_Silver", zero.ToString());
					CustomManager.SetString("Fail_Bronze", zero.ToString());
					CustomManager.SetString("Fail_Coin", zero.ToString());
					
					MedalManager.GetInstance().InitMedal(int.Parse(json.gold), int.Parse(json.silver), int.Parse(json.bronze), int.Parse(json.coin));
					MedalManager.GetInstance().InitMedalRemainTime(int.Parse(json.remain_times_second));
					
					responseType = ResponseType.RT_SUCCESS;
				}
				else
				{
					SetFailMedalCount(goldCount, silverCount, bronzeCount, coinCount);
					responseType = ResponseType.RT_ERROR;
				}
			}
		});
	}
	
	/// <summary>
	/// Adds the given amounts to the four stored counters; each key must already hold an integer
	/// string.
	/// </summary>
	void SetFailMedalCount(int goldCount, int silverCount, int bronzeCount, int coinCount)
	{
		CustomManager.SetString("Fail_Gold", (goldCount + int.Parse(CustomManager.GetString("Fail_Gold"))).ToString());
		CustomManager.SetString("Fail_Silver", (silverCount + int.Parse(CustomManager.GetString("Fail_Silver"))).ToString());
		CustomManager.SetString("Fail_Bronze", (bronzeCount + int.Parse(CustomManager.GetString("Fail_Bronze"))).ToString());
		CustomManager.SetString("Fail_Coin", (coinCount + int.Parse(CustomManager.GetString("Fail_Coin"))).ToString());
	}
	#endregion Jewel

	#region Mission
	/// <summary>
	/// Posts the jewel amount. On success the new secure_key and the jewel balance come from the
	/// reply, which is read as a TotalRankMatchResult.
	/// </summary>
	public void RequestJewelSubtraction(int jewelCount)
	{
		RestRequest request = new RestRequest(string.Format("SS/rest/bill/{0}/jewel/balance/", ConnectionInfo.GetInstance().userInfo.otp), Method.POST);
		responseType = ResponseType.RT_CONNECT;
		request.AddHeader("Accept", "application/json");
		request.AddParameter("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key);
		request.AddParameter("jewel", jewelCount);
		client.ExecuteAsync(request, delegate(IRestResponse response) {
            if (response.ErrorException != null)
            {
                responseType = ResponseType.RT_ERROR;
            }
            else
            {
				TotalRankMatchResult json = JsonReader.Deserialize<TotalRankMatchResult>(response.Content);
				if (json.result == "SUCCESS")
				{
					ConnectionInfo.GetInstance().userInfo.secure_key = json.secure_key;
					MedalManager.GetInstance().InitJewel(int.Parse(json.jewel));
					responseType = ResponseType.RT_SUCCESS;
				}
				else
				{
					responseType = ResponseType.RT_ERROR;
				}
			}
		});
	}
	
	/// <summary>
	/// Skips entries whose reward is null. The jewel, gold, silver and bronze counts are passed as
	/// separate Reward values; even a count of 0 is passed.
	/// </summary>
	void ParseConnectionReward(List<EventReward> jData)
	{
		for (int index = 0; index < jData.Count; ++index)
		{
			if (jData[index].reward != null)
			{
				ConnectionInfo.GetInstance().AddConnectionReward(jData[index].subject, jData[index].memo, jData[index].type,
					GetReward(jData[index].reward.jewel, MedalType.Jewel),
					GetReward(jData[index].reward.gold, MedalType.Gold),
					GetReward(jData[index].reward.silver, MedalType.Silver),
					GetReward(jData[index].reward.bronze, MedalType.Bronze),
					null);
			}
		}
	}

	Reward GetReward(int count, MedalType type)
	{
		return new Reward() { type = type, count = count };
	}
	
	/// <summary>
	/// Only notices whose view type is POPUP are stored.
	/// </summary>
	void ParseNotices(List<NoticeObject> jData)
	{
		jData.ForEach(delegate(NoticeObject obj) {
			if (obj.view_type == "POPUP")
			{
				ConnectionInfo.GetInstance().AddNotices(obj.idx, obj.subject, obj.memo);
			}
		});
	}
	
	void ParseChallenges(List<Challenge> jData)
	{
		jData.ForEach(delegate(Challenge obj) {
			ConnectionInfo.GetInstance().AddChallenge(obj);
		});
	}

	/// <summary>
	/// On success the gold, silver, bronze and jewel balances come from the reply, coin keeps its
	/// local value, and any event rewards are added. ILLEGAL_ACCESS reports RT_SUCCESS without
	/// changing secure_key or balances.
	/// </summary>
	public void RequestLeagueReward(string leagueName, string rewardName)
	{
		RestRequest request = new RestRequest(string.Format("/SS/rest/event/{0}/{1}/{2}", leagueName, ConnectionInfo.GetInstance().userInfo.otp, rewardName), Method.PUT);
		responseType = ResponseType.RT_CONNECT;
		request.AddHeader("Accept", "application/json");
		request.AddParameter("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key);
		client.ExecuteAsync(request, delegate(IRestResponse response) {
			if (response.ErrorException != null)
			{
				responseType = ResponseType.RT_ERROR;
			}
			else
			{
				MissionRewardObject json = JsonReader.Deserialize<MissionRewardObject>(response.Content);
				if (json.result == "SUCCESS")
				{
					ConnectionInfo.GetInstance().userInfo.secure_key = json.secure_key;
					MedalManager.GetInstance().InitMedalWithJewel(int.Parse(json.gold), int.Parse(json.silver), int.Parse(json.bronze), MedalManager.GetInstance().Medal[(int)MedalType.Coin], int.Parse(json.jewel));
					ParseConnectionReward(json.event_reward);
					responseType = ResponseType.RT_SUCCESS;
				}
				else if (json.result == "ILLEGAL_ACCESS")
				{ // 잘못된 보상 요청이 들어 왔을경우 정상적인 행위가 되는것을 막기 위한 처리 
					responseType = ResponseType.RT_SUCCESS;
				}
				else
				{
					responseType = ResponseType.RT_ERROR;
				}
			}
		});
	}
	#endregion Mission
	
	/// <summary>
	/// True when every personal entry belongs to the player; an empty list also gives true.
	/// </summary>
	public bool IsLeagueMaster(RankType rankType)
	{
		for (int index = 0; index < playerRank[(int)rankType].Count; ++index)
		{
			if (!playerRank[(int)rankType][index].isPlayer)
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Uses integer division: a full 20-entry list needs at least 10 player entries, a 5-entry list
	/// needs 2, and an empty list gives true.
	/// </summary>
	public bool IsLeagueHalfMaster(RankType rankType)
	{
		int rankCount = 0;
		for (int index = 0; index < playerRank[(int)rankType].Count; ++index)
		{
			if (playerRank[(int)rankType][index].isPlayer)
			{
				++rankCount;
			}
		}

		return playerRank[(int)rankType].Count / 2 <= rankCount ? true : false;
	}
}
