/*
 * Holds the player's medal counts in one persistent instance, indexed by MedalType, and spends the
 * type chosen in GameSelectMedalType when a game starts. Coins recharge over time: a coroutine
 * counts RemainTimeSecond down and adds one coin per period until MedalSlotCount is reached,
 * setting isMedalChange for other code to read. The selected type also sets the experience
 * multiplier and the stars handed out during play. Per-rank flags for a day or a week are kept in
 * PlayerPrefs under keys built in a shared StringBuilder.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;

public class MedalManager : MonoBehaviour 
{
	public MedalType GameSelectMedalType = MedalType.Count;
	public int[] Medal = new int[(int)MedalType.Count];
	
	public int RemainTimeSecond;
	/// <summary>
	/// The recharge period in seconds, 20 minutes per coin.
	/// </summary>
	public int StaticRemainTime = 20 * 60;
	public bool isRemainTime = false;
	public bool isMedalChange = false;
	
	private int InGameStar;
	
	private static MedalManager _instance;
	
	private static string[] MedalString = new string[] { "gold", "silver", "bronze", "coin" };
	
	private string[] RankTypeString = new string[] { "HS", "TA" };
	
	private StringBuilder sb = new StringBuilder();
	
	public int MedalTotal { get; set; }
	
	public int MedalSlotCount { get; set; }
	
	public static MedalManager GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
			Destroy(gameObject);
		}
	}
	
	// Medal 정보 저장
	public void InitMedalWithJewel(int gold, int silver, int bronze, int coin, int jewel)
	{
		Medal[(int)MedalType.Gold] = gold;
		Medal[(int)MedalType.Silver] = silver;
		Medal[(int)MedalType.Bronze] = bronze;
		Medal[(int)MedalType.Coin] = coin;
		Medal[(int)MedalType.Jewel] = jewel;
		
		// MedalTotal counts gold, silver, bronze and coin, but not jewels.
		MedalTotal = (gold+silver+bronze+coin);
	}
	
	public void InitJewel(int jewel)
	{
		Medal[(int)MedalType.Jewel] = jewel;
	}
	
	public void InitMedal(int gold, int silver, int bronze, int coin)
	{
		Medal[(int)MedalType.Gold] = gold;
		Medal[(int)MedalType.Silver] = silver;
		Medal[(int)MedalType.Bronze] = bronze;
		Medal[(int)MedalType.Coin] = coin;
		
		MedalTotal = (gold+silver+bronze+coin);
	}
	
	// 메달 슬롯 충전 시간 저장
	public void InitMedalRemainTime(int remainSecond)
	{
		// A value of zero or less stops the recharge coroutine. A positive value starts it only if
		// none is running, so a call during a countdown leaves the current time as it is.
		if( remainSecond <= 0 )
		{
			RemainTimeSecond = remainSecond;
			isRemainTime = false;
			StopAllCoroutines();
			return;
		}
		
		if(isRemainTime == false)
		{
			isRemainTime = true;
			RemainTimeSecond = remainSecond;
			
			StartCoroutine(OnRemainMadalTime());
		}
	}
	
	// 메달 슬롯 충전시간 시작
	private IEnumerator OnRemainMadalTime()
	{
		while(true)
		{
			yield return new WaitForSeconds(1);
			RemainTimeSecond--;
			
			// Fires one tick after the count reaches zero: a start of 5 adds the coin after 6
			// seconds.
			if( RemainTimeSecond < 0 )
			{
				if( Medal[(int)MedalType.Coin] < MedalSlotCount )
				{
					Medal[(int)MedalType.Coin]++;
					MedalTotal++;
				}
				
				isMedalChange = true;
				
				// Restarts the full period while coins are below the cap. At the cap the coroutine
				// ends and isRemainTime goes false, so a later spend can start it again.
				if(Medal[(int)MedalType.Coin] < MedalSlotCount)
				{
					RemainTimeSecond = StaticRemainTime;
					isRemainTime = true;
				}
				else
				{
					isRemainTime = false;
					break;
				}
			}
		}
	}	
	
	public string GetGameMedalTypeString()
	{
		if(GameSelectMedalType >= MedalType.Count)
		{
			return string.Empty;
		}
		
		return MedalString[(int)GameSelectMedalType];
	}
	
	public bool IsMedalGameUse()
	{
		if(GameSelectMedalType >= MedalType.Count)
		{
			return false;
		}
	
		if(Medal[(int)GameSelectMedalType] <= 0)
		{
			return false;
		}
	
		return true;
	}
	
	/// <summary>
	/// Spends one of the selected type, or the match jewel count in a Match game, and adds it to
	/// the matching ref counter. Returns false with nothing changed when no type is selected or too
	/// few are held.
	/// </summary>
	public bool MedalSubtraction(ref int goldCount, ref int silverCount, ref int bronzeCount, ref int coinCount)
	{
		if(GameSelectMedalType >= MedalType.Count)
		{
			return false;
		}
		
		if(Medal[(int)GameSelectMedalType] == 0)
		{
			return false;
		}
		
		int jewelMultiPoint = 1;
		
		if( GameMgr.self.gameSubType == GameSubType.Match)
		{
			jewelMultiPoint = ReplayMode.GetInstance().GetMatchJewelCount();
		}
		
		if(Medal[(int)GameSelectMedalType] < jewelMultiPoint)
		{
			return false;
		}
		
		Medal[(int)GameSelectMedalType] -= jewelMultiPoint;
		MedalTotal -= jewelMultiPoint;
		
		switch( GameSelectMedalType )
		{
		case MedalType.Gold:
			goldCount += jewelMultiPoint;
			break;
			
		case MedalType.Silver:
			silverCount += jewelMultiPoint;
			break;
			
		case MedalType.Bronze:
			bronzeCount += jewelMultiPoint;
			break;
			
		case MedalType.Coin:
			coinCount += jewelMultiPoint;
			// Spending a coin while below the cap starts the recharge if it is not already
			// counting.
			if(isRemainTime == false)
			{
				if(Medal[(int)MedalType.Coin] < MedalSlotCount)
				{
					InitMedalRemainTime(StaticRemainTime);
				}
			}
			break;
		}
		
		return true;
	}
	
	public bool IsGameQuickStart()
	{
		// Quick start needs slots 0 to 2 to be empty and at least one coin; it then selects coin
		// and spends one.
		for(int i=0; i<3; i++)
		{
			if(Medal[i] > 0)
			{
				return false;
			}
		}
		
		if(Medal[(int)MedalType.Coin] <= 0)
		{
			return false;
		}
		
		// coin으로 시작
		GameSelectMedalType = MedalType.Coin;
		Medal[(int)GameSelectMedalType]--;
		MedalTotal--;
		
		if(isRemainTime == false)
		{
			if(Medal[(int)MedalType.Coin] < MedalSlotCount)
			{
				InitMedalRemainTime(StaticRemainTime);
			}
		}
		
		return true;
	}
	
	public int GetMedalExpMultiPoint()
	{
		int multipoint = 1;
		
		// Types after Silver get 1, gold gets 10 and silver gets 2.
		if( GameSelectMedalType > MedalType.Silver)
		{
			return multipoint;
		}
		
		switch( GameSelectMedalType )
		{
		case MedalType.Gold:
			multipoint = 10;
			break;
			
		case MedalType.Silver:
			multipoint = 2;
			break;
		}
		
		return multipoint;
	}
	
	public void SetCoinFull()
	{
		if( Medal[(int)MedalType.Coin] >= MedalSlotCount )
					return;
			
			// Example: with 3 coins and 5 slots, MedalTotal rises by 2 before the coins are
			// filled.
			MedalTotal += ( MedalSlotCount - Medal[(int)MedalType.Coin] );
			Medal[(int)MedalType.Coin]= MedalSlotCount;
	}
	
	public int GetInitStarCount()
	{
		if( GameSelectMedalType >= MedalType.Count)
		{
			return 0;
		}
		
		// The result also seeds InGameStar, which GiveStar hands out one at a time until it
		// reaches zero.
		switch( GameSelectMedalType )
		{
		case MedalType.Gold:
			InGameStar = 4;
			break;
			
		case MedalType.Silver:
			InGameStar = 2;
			break;
			
		case MedalType.Bronze:
			InGameStar = 1;
			break;
			
		default:
			InGameStar = 0;
			break;
		}
		
		return InGameStar;
	}
	
	public int GetInGameStar()
	{
		return InGameStar;
	}
	
	public bool GiveStar()
	{
		if( InGameStar <= 0)
			return false;
		
		InGameStar --;
		
		return true;
	}
	
	private void SetRestraintString(RankType rankType, RankTermType termType, int rank)
	{
		string termString = string.Empty;
		int termValue = 0;
		
		if( termType == RankTermType.YesterDay )
		{
			DateTime yesterDay = DateTime.Today.AddDays( -1 );
			
			// Yesterday as one number, year * 10000 + month * 100 + day; other term types leave
			// the term empty and the value at 0.
			termValue = yesterDay.Year * 10000 + yesterDay.Month * 100 + yesterDay.Day;
			termString = "day";
		}
		else if(termType == RankTermType.LastWeek )
		{
			DateTime today = DateTime.Now;
			System.Globalization.CalendarWeekRule rule = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
			DayOfWeek firstDay = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
			
			// Week number of the current date under the current culture's week rules, so the key
			// changes each week.
			termValue = System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear( today, rule, firstDay );
			termString = "week";
		}
		
		sb.Remove(0, sb.Length);
		// The key joins rank type, term, period value and rank with underscores. A new period
		// gives a new key, so flags from earlier periods no longer match.
		sb.AppendFormat("{0}_{1}_{2}_{3}", RankTypeString[(int)rankType], termString, termValue, rank);
	}
	
	public void SetMedalPesterRestraint(RankType rankType, RankTermType termType, int rank)
	{
		SetRestraintString(rankType, termType, rank);
		
		PlayerPrefs.SetInt(sb.ToString(), 1);
	}
	
	public bool GetMedalPesterRestraint(RankType rankType, RankTermType termType, int rank)
	{
		SetRestraintString(rankType, termType, rank);
		
		if( false == PlayerPrefs.HasKey(sb.ToString()) )
			return false;
		
		return PlayerPrefs.GetInt(sb.ToString()) == 1 ? true : false;
	}
}
