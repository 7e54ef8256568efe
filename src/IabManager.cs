/*
 * Handles store purchase callbacks and in-game shop purchases by posting them to a game server
 * over REST and applying the server's reply to local state. Store callbacks arrive as '^'-joined
 * strings, and the success callbacks split them and forward the fields to a per-platform request
 * method. Every request sends the current secure_key from ConnectionInfo and, on a "SUCCESS"
 * result, stores the secure_key the server returns, so each call relies on the key the previous
 * successful call wrote back. After a success, the shop UI of the loaded scene is refreshed. The
 * medal purchase and slot extension requests also record their progress in responseType for
 * callers to poll.
 */
using UnityEngine;
using System;
using RestSharp;
using JsonFx.Json;

public class IabManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance's Awake, so GetInstance returns null before any IabManager has
	/// awoken.
	/// </summary>
	private static IabManager _instance;
	/// <summary>
	/// The base URL comes from SS_SERVER_URL when that variable is set, otherwise from the fixed
	/// fallback, and each request path is appended to it.
	/// </summary>
	RestClient client = new RestClient(Environment.GetEnvironmentVariable("SS_SERVER_URL") ?? "https://ss.server.example:8443/");
	
	/// <summary>
	/// Only RequestInGameShopMedalPurchase and RequestMedalSlotExtend write this: RT_CONNECT while
	/// the request runs, then RT_SUCCESS or RT_ERROR. The store-receipt methods leave it as it was.
	/// </summary>
	private ResponseType responseType;

	public SubMenuUI subMenuUI;
	/// <summary>
	/// Refreshed directly only when the login scene is loaded; other scenes refresh the shopUI
	/// owned by SubMenuInGameManager instead.
	/// </summary>
	public ShopUI shopUI;

	public static IabManager GetInstance()
	{
		return _instance;
	}
	
	/// <summary>
	/// Keeps one instance across scene loads, and any later copy destroys itself along with its
	/// GameObject.
	/// </summary>
	void Awake()
	{
		if (_instance == null) 
		{
			_instance = this;
			DontDestroyOnLoad (gameObject);
		} 
		else 
		{
			Destroy(this);
			Destroy(gameObject);
		}
	}
	
	public ResponseType GetResponseType()
	{
		return responseType;
	}
	
	/// <summary>
	/// Expects four '^'-separated fields: order ID, purchase data, signature and jewel count. For
	/// example, "A^B^C^10" posts a count of 10. Any other field count returns without doing
	/// anything, and the fourth field must parse as an int.
	/// </summary>
	public void OnJewelIabSuccess(string purchase)
	{
		string[] split = purchase.Split('^');
		if(split.Length != 4) return;
		
		RequestJewelPurchaseToAndroid(split[0], split[1], split[2], int.Parse(split[3]));
	}

	/// <summary>
	/// Expects "receipt^count". The success menu opens with that count once the server call
	/// returns, whatever result the server gave.
	/// </summary>
	public void OnJewelIabSuccessToIOS(string receipt)
	{
		string[] split = receipt.Split('^');
		if(split.Length != 2) return;

		RequestJewelReceiptToIOS(split[0], int.Parse(split[1]));
		
		if (Application.loadedLevelName == "SS_Project_Login_Scene")
		{
			SubMenuManager.GetInstance().OpenJewelBuySuccessMenu(int.Parse(split[1]));
		}
		else
		{
			SubMenuInGameManager.GetInstance().OpenJewelBuySuccessMenu(int.Parse(split[1]));
		}
	}
	
	/// <summary>
	/// Only the exact strings "Fail" and "Cancel" open a menu, and any other value does nothing.
	/// </summary>
	public void OnJewelIabFailToIOS(string strType)
	{
		if(strType == "Fail")
		{
			if (Application.loadedLevelName == "SS_Project_Login_Scene")
			{
				SubMenuManager.GetInstance().OpenJewelBuyFailMenu();
			}
			else
			{
				SubMenuInGameManager.GetInstance().OpenJewelBuyFailMenu();
			}
		}
		else if(strType == "Cancel")
		{
			if (Application.loadedLevelName == "SS_Project_Login_Scene")
			{
				SubMenuManager.GetInstance().OpenJewelBuyCancelMenu();
			}
			else
			{
				SubMenuInGameManager.GetInstance().OpenJewelBuyCancelMenu();
			}
		}
	}
	
	/// <summary>
	/// On a SUCCESS reply, the jewel balance is replaced with the server's total rather than
	/// increased locally, and then the Java-side "SendPaymentInfo" is called with no arguments. A
	/// transport error or any other result returns without changing state.
	/// </summary>
	void RequestJewelPurchaseToAndroid(string orderID, string purchase, string signature, int gemCount)
	{
		RestRequest request = new RestRequest(string.Format("SS/rest/bill/{0}/purchase/android", ConnectionInfo.GetInstance().userInfo.otp), Method.POST);

		request.AddHeader("Accept", "application/json");
		
		request.AddParameter ("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key, ParameterType.GetOrPost);
		request.AddParameter ("jewel", gemCount, ParameterType.GetOrPost);
		request.AddParameter ("receipt", purchase, ParameterType.GetOrPost);
		request.AddParameter ("signed_receipt", signature, ParameterType.GetOrPost);
		request.AddParameter ("tranx_id", orderID, ParameterType.GetOrPost);
		
		// Execute is synchronous, so this method returns only after the server has answered.
		RestResponse response = (RestResponse)client.Execute(request);
		
		if (response.ErrorException != null)
		{
			return;
		}
		
		// The reply's jewel field is the new total. For example, "25" makes MedalManager hold 25
		// jewels no matter what it held before.
		ResponsePlayerScoreRecord record = JsonReader.Deserialize<ResponsePlayerScoreRecord>(response.Content);
		
		if(record.result == "SUCCESS")
		{
			ConnectionInfo.GetInstance().userInfo.secure_key = record.secure_key;
			MedalManager.GetInstance().InitJewel(int.Parse(record.jewel));
			
			if (Application.loadedLevelName == "SS_Project_Login_Scene")
			{
				shopUI.InitUI();
			}
			else
			{
				SubMenuInGameManager.GetInstance().shopUI.InitUI();
			}
			
			AndroidManager.GetInstance().CallJavaFunc("SendPaymentInfo", new object[] {});
		}
	}
	
	/// <summary>
	/// Follows the same flow as the other platform's method, but sends no signature or order ID and
	/// makes no payment-info call afterwards.
	/// </summary>
	void RequestJewelReceiptToIOS(string receipt, int orderCount)
	{
		RestRequest request = new RestRequest(string.Format("SS/rest/bill/{0}/purchase/ios", ConnectionInfo.GetInstance().userInfo.otp), Method.POST);
		
		request.AddHeader("Accept", "application/json");
		
		request.AddParameter ("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key, ParameterType.GetOrPost);
		request.AddParameter ("jewel", orderCount, ParameterType.GetOrPost);
		request.AddParameter ("receipt", receipt, ParameterType.GetOrPost);
		
		RestResponse response = (RestResponse)client.Execute(request);
		
		if (response.ErrorException != null)
		{
			return;
		}
		
		ResponsePlayerScoreRecord record = JsonReader.Deserialize<ResponsePlayerScoreRecord>(response.Content);
		
		if(record.result == "SUCCESS")
		{
			ConnectionInfo.GetInstance().userInfo.secure_key = record.secure_key;
			MedalManager.GetInstance().InitJewel(int.Parse(record.jewel));
			
			if (Application.loadedLevelName == "SS_Project_Login_Scene")
			{
				shopUI.InitUI();
			}
			else
			{
				SubMenuInGameManager.GetInstance().shopUI.InitUI();
			}
		}
	}

	/// <summary>
	/// The server returns every resulting balance and the recharge time, and these overwrite the
	/// local values rather than being added to them.
	/// </summary>
	public void RequestInGameShopMedalPurchase(int jewelCount, int goldCount, int silverCount, int bronzeCount, int coinCount)
	{
		RestRequest request = new RestRequest(string.Format("/SS/rest/bill/ingameshop/purchase/medal/{0}", ConnectionInfo.GetInstance().userInfo.otp), Method.POST);
		
		responseType = ResponseType.RT_CONNECT;
		
		request.AddHeader("Accept", "application/json");
		
		request.AddParameter ("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key, ParameterType.GetOrPost);
		request.AddParameter ("jewel", jewelCount, ParameterType.GetOrPost);
		request.AddParameter ("gold", goldCount, ParameterType.GetOrPost);
		request.AddParameter ("silver", silverCount, ParameterType.GetOrPost);
		request.AddParameter ("bronze", bronzeCount, ParameterType.GetOrPost);
		request.AddParameter ("coin", coinCount, ParameterType.GetOrPost);
		
		RestResponse response = (RestResponse)client.Execute(request);
		
		if (response.ErrorException != null)
		{
			responseType = ResponseType.RT_ERROR;
			return;
		}
		
		ResponsePlayerScoreRecord record = JsonReader.Deserialize<ResponsePlayerScoreRecord>(response.Content);
		
		if(record.result == "SUCCESS")
		{
			ConnectionInfo.GetInstance().userInfo.secure_key = record.secure_key;
			MedalManager.GetInstance().InitMedalWithJewel(int.Parse(record.gold), int.Parse(record.silver), int.Parse(record.bronze), int.Parse(record.coin), int.Parse(record.jewel));
			MedalManager.GetInstance().InitMedalRemainTime(int.Parse(record.remain_times_second));

			SoundManager.Instance.PlayAudioClip(SoundType.MedalJewelBuy);

			responseType = ResponseType.RT_SUCCESS;

			if (Application.loadedLevelName == "SS_Project_Login_Scene")
			{
				// Only this path null-checks the login-scene shopUI before refreshing it.
				if(shopUI != null)
				{
					shopUI.InitUI();
				}			
			}
			else
			{
				SubMenuInGameManager.GetInstance().shopUI.InitUI();
			}
		} 
		else 
		{
			responseType = ResponseType.RT_ERROR;
		}
	}
	
	/// <summary>
	/// The path carries the current slot count and that count plus one; with 3 slots it ends in
	/// /3/4. The server's auto_charge_slot then becomes MedalSlotCount, so the next call starts
	/// from the updated count.
	/// </summary>
	public void RequestMedalSlotExtend()
	{
		responseType = ResponseType.RT_CONNECT;
		
		RestRequest request = new RestRequest(string.Format("/SS/rest/bill/ingameshop/purchase/extendslot/{0}/{1}/{2}", ConnectionInfo.GetInstance().userInfo.otp, 
		                                                    MedalManager.GetInstance().MedalSlotCount, MedalManager.GetInstance().MedalSlotCount + 1), Method.PUT);
		
		request.AddHeader("Accept", "application/json");
		
		request.AddParameter ("secure_key", ConnectionInfo.GetInstance().userInfo.secure_key, ParameterType.GetOrPost);
		
		RestResponse response = (RestResponse)client.Execute(request);
		
		if (response.ErrorException != null)
		{
			responseType = ResponseType.RT_ERROR;
			return;
		}
		
		ResponseMedalSlot medalSlot = JsonReader.Deserialize<ResponseMedalSlot>(response.Content);
		
		if(medalSlot.result == "SUCCESS")
		{
			ConnectionInfo.GetInstance().userInfo.secure_key = medalSlot.secure_key;
			MedalManager.GetInstance().InitJewel(int.Parse(medalSlot.jewel));
			MedalManager.GetInstance().MedalSlotCount = int.Parse(medalSlot.auto_charge_slot);
			
			// A successful extension zeroes the recharge time and fills the coins.
			MedalManager.GetInstance().InitMedalRemainTime(0);
			MedalManager.GetInstance().SetCoinFull();
			
			if (Application.loadedLevelName == "SS_Project_Login_Scene")
			{
				shopUI.InitUI();
			}
			else
			{
				SubMenuInGameManager.GetInstance().shopUI.InitUI();
			}
			
			responseType = ResponseType.RT_SUCCESS;
		} 
		else 
		{
			responseType = ResponseType.RT_ERROR;
		}
	}
}
