/*
 * A persistent singleton holds the local player's session state and makes blocking REST calls to
 * the game server. Each Request method first sets responseType to RT_CONNECT. It then builds a
 * request with the player's otp in the path and, except for RequestNoticeClose, secure_key as a
 * parameter, runs it synchronously, and ends with RT_SUCCESS or RT_ERROR. Callers read that
 * outcome afterwards through GetResponseType and GetResponseMsg. Several successful responses
 * replace userInfo.secure_key with the key the server returns, update MedalManager counts, and
 * queue event rewards. GetConnectionReward and RemoveConnectionReward take those rewards from the
 * front of the queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RestSharp;
using JsonFx.Json;

public class ConnectionInfo : MonoBehaviour 
{
	/// <summary>
	/// Read once when the class loads: the environment variable if it is set, otherwise the
	/// built-in default.
	/// </summary>
	static readonly string REST_ADDRESS = Environment.GetEnvironmentVariable("SS_SERVER_URL") ?? "https://ss.example:8443/";

	/// <summary>
	/// Assigned by the first Awake, so GetInstance returns null until that has run.
	/// </summary>
	static ConnectionInfo _instance;
	/// <summary>
	/// Holds the outcome of the latest request; every Request method sets it before and after its
	/// blocking call.
	/// </summary>
	ResponseType responseType;
	/// <summary>
	/// Only RequestTicketInvite writes this, and nothing clears it, so it can still hold a message
	/// from an earlier call.
	/// </summary>
	string responseMsg = string.Empty;
	
	public LocalUserInfo userInfo  = new LocalUserInfo();
	/// <summary>
	/// One client, built from REST_ADDRESS when the field is initialised, is shared by every
	/// request.
	/// </summary>
	RestClient client = new RestClient (REST_ADDRESS);

	//보상 리스트
	List<RewardObject> rewardList  = new List<RewardObject>();
	/// <summary>
	/// AddNotices appends to this list; no code here removes entries.
	/// </summary>
	public List<NoticeObject> noticesList  = new List<NoticeObject>();
	public List<Challenge> chanllengeList = new List<Challenge>();
	
	public static ConnectionInfo GetInstance()
	{
		return _instance;
	}

	public ResponseType GetResponseType()
	{
		return responseType;
	}

	public string GetResponseMsg()
	{
		return responseMsg;
	}

	void Awake()
	{
		if(_instance == null)
		{
			// The first instance initialises userInfo before registering itself and persisting
			// across scene loads.
			Init();
			
			_instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			//최초 존재한 컴포넌트 외에 다른 객체의 컴포넌트들을 다 날려버림
			Destroy(this);
			
			// Duplicates lose their whole GameObject, including any other components on it, so
			// only the first instance survives.
			Destroy(this.gameObject);
		}
	}

	void Init()
	{
		userInfo.otp  =  string.Empty;
	}

	/// <summary>
	/// With isAllReq the list is emptied first, so the index search then finds nothing. Otherwise
	/// only the first entry whose index equals reqIndex is removed. For example, indices [3,5,5]
	/// with reqIndex 5 leave [3,5].
	/// </summary>
	public void RemoveMedalPesterList(int reqIndex, bool isAllReq)
	{
		if(isAllReq == true)
		{
			for(int i = userInfo.medalReqList.Count - 1; i >= 0; i--)
			{
				userInfo.medalReqList.Remove(userInfo.medalReqList[i]);
			}
			
			userInfo.medalReqList.Clear();
		}

		for(int i = 0; i < userInfo.medalReqList.Count; i++)
		{
			MedalRequestInfo info = userInfo.medalReqList[i];

			if(info.index == reqIndex)
			{
				userInfo.medalReqList.Remove(info);
				break;
			}
		}
	}

	public void RemoveAllMedalReceiveList()
	{
		// Removes entries from last to first and then calls Clear, which leaves medalReceiveList
		// empty.
		for(int i = userInfo.medalReceiveList.Count - 1; i >= 0; i--)
		{
			userInfo.medalReceiveList.Remove(userInfo.medalReceiveList[i]);
		}

		userInfo.medalReceiveList.Clear();
	}

	public void RequestGameLeave()
	{
		responseType  = ResponseType.RT_CONNECT;
		
		// Unlike the other PUT requests, a successful reply here does not update secure_key.
		RestRequest request  = new RestRequest(string.Format("/SS/rest/account/leave/{0}", userInfo.otp), Method.PUT);
		request.AddHeader("Accept", "application/json");
		request.AddParameter ("secure_key", userInfo.secure_key);
		RestResponse response  = (RestResponse)client.Execute(request);
		
		// A transport failure sets ErrorException, and the body is then not parsed.
		if(response.ErrorException != null)
		{
			responseType  = ResponseType.RT_ERROR;
		}
		else
		{
			// Any result other than "SUCCESS" counts as an error.
			ResponseObject obj  = JsonReader.Deserialize<ResponseObject>(response.Content);
			
			if(obj.result == "SUCCESS")
			{
				responseType  = ResponseType.RT_SUCCESS;
			}
			else
			{
				responseType  = ResponseType.RT_ERROR;
			}
		}
	}

	public void RequestMedalPesterCheck()
	{
		responseType  = ResponseType.RT_CONNECT;
		
		RestRequest request  = new RestRequest(string.Format("/SS/rest/account/{0}/request/deny", userInfo.otp), Method.PUT);
		request.AddHeader("Accept", "application/json");
		request.AddParameter ("secure_key", userInfo.secure_key);
		RestResponse response  = (RestResponse)client.Execute(request);
		
		if(response.ErrorException != null)
		{
			responseType  = ResponseType.RT_ERROR;
		}
		else
		{
			ResponseObject obj  = JsonReader.Deserialize<ResponseObject>(response.Content);
			
			if(obj.result == "SUCCESS")
			{
				userInfo.secure_key = obj.secure_key;
				// The flag is flipped locally instead of being read from the reply, so two
				// successful calls restore the original value.
				userInfo.isMedalPesterState = !userInfo.isMedalPesterState;
				responseType  = ResponseType.RT_SUCCESS;
			}
			else
			{
				responseType  = ResponseType.RT_ERROR;
			}
		}
	}

	public void AddConnectionReward(string title, string desc, int type,
					      		    Reward jewel , Reward gold , Reward silver , Reward bronze, Reward ticket)
	{
		RewardObject obj = new RewardObject();
		obj.title = title;
		obj.desc  = desc;
		obj.type  = type;
		// Jewel, gold, silver and bronze are always added in that order, and ticket is added only
		// when it is non-null. ParseConnectionReward always passes a ticket, so its entries hold
		// five rewards.
		obj.rewardList.Add(jewel);
		obj.rewardList.Add(gold);
		obj.rewardList.Add(silver);
		obj.rewardList.Add(bronze);

		if(ticket != null)
		{
			obj.rewardList.Add(ticket);
		}
		// New rewards go to the end, and the Get/Remove pair reads from index 0, so rewards come
		// out first-in, first-out.
		rewardList.Add(obj);
	}
	
	//보상목록을 갯수를 반환함
	public int GetConnectionRewardCount()
	{
		return rewardList.Count;
	}

	//보상목록에 든 첫번째 아이템을 제거함
	public void RemoveConnectionReward()
	{	
		if(rewardList.Count  <=  0)
		{
			return;
		}

		// The inner list is cleared before removal, so a RewardObject previously returned by
		// GetConnectionReward becomes empty too.
		rewardList[0].rewardList.Clear();
		rewardList.RemoveAt(0);
	}

	//보상목록에 든 첫번째 아이템 정보를 리턴함.
	public RewardObject GetConnectionReward()
	{
		if(rewardList.Count  <=  0)
		{
			return null;
		}
		
		// Only peeks; RemoveConnectionReward must be called to advance to the next reward.
		return rewardList[0];
	}

	/// <summary>
	/// missionIndex is 1-based, and mission_status[i-1] holds the stars for mission i. The result
	/// is true when the recorded stars are below starCount, or when the mission is the next
	/// unrecorded one. For example, with [3,1]: mission 2 with 2 stars gives true, mission 3 gives
	/// true (Count 2 equals 3-1), and mission 4 gives false.
	/// </summary>
	public bool IsMissionReward(int missionIndex, int starCount)
	{
		if(userInfo.mission_status.Count >= missionIndex)
		{
			if(userInfo.mission_status[missionIndex - 1] < starCount)
			{
				return true;
			}
		}
		else if(userInfo.mission_status.Count == missionIndex - 1)
		{
			return true;
		}
		
		return false;
	}

	private void AddMissionReward(int missionIndex, int starCount)
	{
		// Overwrites an existing entry or appends one. Appending stores the stars at
		// missionIndex-1 only when missionIndex is Count+1, the one new index IsMissionReward
		// accepts.
		if(missionIndex <= userInfo.mission_status.Count)
		{
			userInfo.mission_status[missionIndex - 1] = starCount;
		}
		else
		{
			userInfo.mission_status.Add(starCount);
		}
	}
	
	public void RequestMissionReward(int missionIndex, int jewelCount)
	{
		responseType  = ResponseType.RT_CONNECT;
		
		// jewelCount goes into the path, and on success it is also stored as the mission's star
		// count by AddMissionReward.
		RestRequest request  = new RestRequest(string.Format("/SS/rest/account/mission/reward/{0}/{1}/{2}/", userInfo.otp, missionIndex, jewelCount), Method.PUT);
		
		request.AddHeader("Accept", "application/json");
		request.AddParameter("secure_key", userInfo.secure_key);
		RestResponse response  = (RestResponse)client.Execute(request);
		
		if(response.ErrorException != null)
		{
			responseType  = ResponseType.RT_ERROR;
		}
		else
		{
			MissionRewardObject obj  = JsonReader.Deserialize<MissionRewardObject>(response.Content);
			
			if(obj.result == "SUCCESS")
			{
				userInfo.secure_key = obj.secure_key;
				
				// The server returns counts as strings. The current Coin count is passed back
				// unchanged, so only gold, silver, bronze and jewel take server values.
				MedalManager.GetInstance().InitMedalWithJewel(int.Parse(obj.gold), int.Parse(obj.silver), int.Parse(obj.bronze), MedalManager.GetInstance().Medal[(int)MedalType.Coin], int.Parse(obj.jewel));
				MedalManager.GetInstance().Medal[(int)MedalType.Ticket]	= int.Parse(obj.ticket);

				ParseConnectionReward(obj.event_reward);

				AddMissionReward(missionIndex, jewelCount);

				responseType  = ResponseType.RT_SUCCESS;
			}
			else if(obj.result == "ALREADY_EXISTS")
			{
				responseType  = ResponseType.RT_SUCCESS;
			}
			else
			{
				responseType  = ResponseType.RT_ERROR;
			}
		}
	}

	/// <summary>
	/// Each EventReward becomes one queued RewardObject on the singleton, which is this object once
	/// Awake has run.
	/// </summary>
	private void ParseConnectionReward(List<EventReward> jData)
	{
		for(int i  = 0; i < jData.Count; i++)
		{
			GetInstance().AddConnectionReward(jData[i].subject, jData[i].memo, jData[i].type, GetReward(jData[i].reward.jewel , MedalType.Jewel),
			                                  GetReward(jData[i].reward.gold  , MedalType.Gold ),
			                                  GetReward(jData[i].reward.silver, MedalType.Silver),
			                                  GetReward(jData[i].reward.bronze, MedalType.Bronze),
			                                  GetReward(jData[i].reward.ticket, MedalType.Ticket));
		}
	}

	private Reward GetReward(int count, MedalType type)
	{
		Reward obj = new Reward ();
		obj.type = type;
		obj.count = count;

		return obj;
	}

	public void RequestTicketInvite(string inviteId)
	{
		responseType  = ResponseType.RT_CONNECT;
		
		RestRequest request  = new RestRequest(string.Format("/SS/rest/community/{0}/invite/{1}", userInfo.otp, inviteId), Method.PUT);
		request.AddHeader("Accept", "application/json");
		request.AddParameter ("secure_key", userInfo.secure_key);
		RestResponse response  = (RestResponse)client.Execute(request);
		
		
		if(response.ErrorException != null)
		{
			responseType  = ResponseType.RT_ERROR;
		}
		else
		{
			TicketInviteObject obj  = JsonReader.Deserialize<TicketInviteObject>(response.Content);
			
			if(obj.result == "SUCCESS")
			{
				userInfo.secure_key = obj.secure_key;

				// Same update as a mission reward, without jewels: InitMedal takes no jewel count.
				MedalManager.GetInstance().InitMedal(int.Parse(obj.gold), int.Parse(obj.silver), int.Parse(obj.bronze), MedalManager.GetInstance().Medal[(int)MedalType.Coin]);
				MedalManager.GetInstance().Medal[(int)MedalType.Ticket]	= int.Parse(obj.ticket);

				ParseConnectionReward(obj.event_reward);

				responseType  = ResponseType.RT_SUCCESS;
			}
			else if(obj.result == "ALREADY_EXISTS" ||
			        obj.result == "ILLEGAL_ACCESS" ||
			        obj.result == "ERROR_OCCURED")
			{
				// The server message is kept only for these three results; other failures leave
				// responseMsg as it was.
				responseMsg = obj.message;
				responseType  = ResponseType.RT_ERROR;
			}
			else
			{
				responseType  = ResponseType.RT_ERROR;
			}
		}
	}

	public void RequestAppRecommend()
	{
		responseType  = ResponseType.RT_CONNECT;
		
		// The event name is fixed in the path. On success, medals and jewels are updated, but the
		// ticket count and event rewards are not touched, unlike the mission reward.
		RestRequest request  = new RestRequest(string.Format("/SS/rest/event/{0}/{1}", userInfo.otp, "reviewer"), Method.PUT);
		
		request.AddHeader("Accept", "application/json");
		request.AddParameter("secure_key", userInfo.secure_key);
		RestResponse response  = (RestResponse)client.Execute(request);
		
		if(response.ErrorException != null)
		{
			responseType  = ResponseType.RT_ERROR;
		}
		else
		{
			MissionRewardObject obj  = JsonReader.Deserialize<MissionRewardObject>(response.Content);
			
			if(obj.result == "SUCCESS")
			{
				userInfo.secure_key = obj.secure_key;
				MedalManager.GetInstance().InitMedalWithJewel(int.Parse(obj.gold), int.Parse(obj.silver), int.Parse(obj.bronze), MedalManager.GetInstance().Medal[(int)MedalType.Coin], int.Parse(obj.jewel));
				responseType  = ResponseType.RT_SUCCESS;
			}
			else
			{
				responseType  = ResponseType.RT_ERROR;
			}
		}
	}

	public void AddNotices(string index, string title, string desc)
	{
		NoticeObject obj = new NoticeObject();
		obj.idx = index;
		obj.subject  = title;
		obj.memo  = desc;
		
		noticesList.Add(obj);
	}

	public void RequestNoticeClose(string index)
	{
		responseType  = ResponseType.RT_CONNECT;
		
		// A GET without secure_key; success means only that the transport worked, because the body
		// is never inspected.
		RestRequest request  = new RestRequest(string.Format("/SS/rest/account/{0}/notice/read/{1}", userInfo.otp, index), Method.GET);
		request.AddHeader("Accept", "application/json");
		RestResponse response  = (RestResponse)client.Execute(request);
		
		if(response.ErrorException != null)
		{
			responseType  = ResponseType.RT_ERROR;
		}
		else
		{
			responseType  = ResponseType.RT_SUCCESS;
		}
	}


	public void  AddChallenge(Challenge challenge)
	{
		// Stores a copy of the listed fields, so later changes to the argument do not affect the
		// entry in chanllengeList.
		Challenge obj = new Challenge();
		obj.league = challenge.league;
		obj.score = challenge.score;
		obj.challenger_score = challenge.challenger_score;
		obj.result = challenge.result;
		obj.times = challenge.times;
		obj.rankname = challenge.rankname;
		
		chanllengeList.Add(obj);
	}

}
