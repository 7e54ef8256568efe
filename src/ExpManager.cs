/*
 * Tracks level and experience for each game type (time attack or high score) in PlayerPrefs, using
 * a table where exp[level - 1] is the experience needed to leave that level. The stored experience
 * is the amount gained within the current level: levelling subtracts the goal and carries the rest
 * over. SetLevelUp saves the result, GetAddLevel only predicts it, and InitLevel rebuilds both
 * modes from total experience.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ExpManager : MonoBehaviour 
{
	public List<int> exp = new List<int>();
	
	private static ExpManager _instance;
	
	private int MinLevel = 1;
	private int MaxLevel = 100;
	private int MaxAddExp = 100;
	private int generalExp = 50;
	
	public static ExpManager GetInstance()
	{
		return _instance;
	}
	
	void Awake()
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

	public int GetMaxLevel()
	{
		return MaxLevel;
	}
	
	/// <summary>
	/// Fills entries 9 to 99 by repeated growth from a base of 500, so exp must already hold at
	/// least 100 entries; entries 0 to 8 are left as they are. Example: exp[9] = round(500 * 1.1) =
	/// 550, and each later entry multiplies the previous unrounded value.
	/// </summary>
	private void Init()
	{		
		float prevExp = 500;
		double currExp = 0;
		
		for(int i=9; i<10; i++)
		{
			currExp = prevExp * 1.1f;
			exp[i] = (int)Math.Round(currExp);
			prevExp = (float)currExp;
		}
		
		for(int i=10; i<12; i++)
		{
			currExp = prevExp * 1.09f;
			exp[i] = (int)Math.Round(currExp);
			prevExp = (float)currExp;
		}
		
		for(int i=12; i<90; i++)
		{
			currExp = prevExp * 1.085f;
			exp[i] = (int)Math.Round(currExp);
			prevExp = (float)currExp;
		}
		
		for(int i=90; i<92; i++)
		{
			currExp = prevExp * 1.3f;
			exp[i] = (int)Math.Round(currExp);
			prevExp = (float)currExp;
		}
		
		for(int i=92; i<95; i++)
		{
			currExp = prevExp * 1.1f;
			exp[i] = (int)Math.Round(currExp);
			prevExp = (float)currExp;
		}
		
		currExp = prevExp * 1.2f;
		exp[95] = (int)Math.Round(currExp);
		prevExp = (float)currExp;
		
		currExp = prevExp * 1.3f;
		exp[96] = (int)Math.Round(currExp);
		prevExp = (float)currExp;

		currExp = prevExp * 1.4f;
		exp[97] = (int)Math.Round(currExp);
		prevExp = (float)currExp;

		currExp = prevExp * 1.5f;
		exp[98] = (int)Math.Round(currExp);
		prevExp = (float)currExp;

		currExp = prevExp * 2.0f;
		exp[99] = (int)Math.Round(currExp);
	}

	public void SetLevelUp(int addExp)
	{
		int level = 0;
		int totalExp = 0;
		
		if( GameMgr.self.gameType == GameType.TimeAttack )
		{
			level = PlayerPrefs.GetInt( "TA_Level");
			totalExp = PlayerPrefs.GetInt("TA_Exp");
		}
		else
		{
			level = PlayerPrefs.GetInt( "HS_Level");
			totalExp = PlayerPrefs.GetInt("HS_Exp");
		}
		
		int remainExp = addExp;
		
		
		// Example: at level 3 with 100 stored and exp[2] = 120, adding 50 passes the goal, so 30
		// carries into level 4 and the loop then tests exp[3] against it.
		while( exp[level - 1 ] <= totalExp + remainExp )
		{
			remainExp -= ( exp[level - 1 ] - totalExp );
			totalExp = 0;
			
			level++;
			if( level >= MaxLevel )
			{
				level = MaxLevel;
				break;
			}
		}
		
		// At the cap the stored experience equals the last goal, so GetExpGaugeValue returns 1
		// there.
		if( level >= MaxLevel )
		{
			totalExp = exp[MaxLevel - 1];
		}
		else
		{
			totalExp += remainExp;
		}
	
		if( GameMgr.self.gameType == GameType.TimeAttack )
		{
			PlayerPrefs.SetInt( "TA_Level", level);
			PlayerPrefs.SetInt( "TA_Exp", totalExp);
		}
		else
		{
			PlayerPrefs.SetInt( "HS_Level", level);
			PlayerPrefs.SetInt( "HS_Exp", totalExp);
		}
	}
	
	public int GetLevel()
	{
		if( GameMgr.self.gameType == GameType.TimeAttack )
		{
			return PlayerPrefs.GetInt("TA_Level");
		}
		else
		{
			return PlayerPrefs.GetInt("HS_Level");
		}
	}
	
	public int GetExp()
	{
		if( GameMgr.self.gameType == GameType.TimeAttack )
		{
			return PlayerPrefs.GetInt("TA_Exp");
		}
		else
		{
			return PlayerPrefs.GetInt("HS_Exp");
		}
	}
	
	public int GetGoalExpByLevel(int level)
	{
		if( (level < MinLevel) || (level >= MaxLevel) )
			return 0;
		
		return exp[level -1];
	}
	
	public float GetExpGaugeValue()
	{
		int level = 0;
		int totalExp = 0;
		
		if( GameMgr.self.gameType == GameType.TimeAttack )
		{
			level = PlayerPrefs.GetInt( "TA_Level");
			totalExp = PlayerPrefs.GetInt("TA_Exp");
		}
		else
		{
			level = PlayerPrefs.GetInt( "HS_Level");
			totalExp = PlayerPrefs.GetInt("HS_Exp");
		}
		
		return (float)totalExp / (float)exp[level - 1];
	}
	
	public int GetWinExp(int gameScore)
	{
		if( GetLevel() >= MaxLevel)
			return 0;
		
		// Uses integer division: a score of 600000 gives 50 + 30 = 80, capped at 100, then
		// multiplied by the medal factor (10 for gold, 2 for silver, otherwise 1).
		int winExp = generalExp + (gameScore / 2 / 10000);
		
		if(winExp > MaxAddExp)
			winExp = MaxAddExp;
		
		int multipoint = MedalManager.GetInstance().GetMedalExpMultiPoint();
		
		return winExp * multipoint;
	}
	
	public int GetAddLevel(int addExp)
	{
		int level = 0;
		int totalExp = 0;
		
		if( GameMgr.self.gameType == GameType.TimeAttack )
		{
			level = PlayerPrefs.GetInt( "TA_Level");
			totalExp = PlayerPrefs.GetInt("TA_Exp");
		}
		else
		{
			level = PlayerPrefs.GetInt( "HS_Level");
			totalExp = PlayerPrefs.GetInt("HS_Exp");
		}
		
		int addLevel = 0;		
		int remainExp = addExp;
		
		// The same carry-over as SetLevelUp, but nothing is saved and counting stops at MaxLevel,
		// so the result is the number of levels a gain would add.
		while( level < MaxLevel && exp[level - 1 ] <= totalExp + remainExp )
		{
			remainExp -= ( exp[level - 1 ] - totalExp );
			totalExp = 0;
			
			addLevel++;
			level++;
		}
		
		return addLevel;
	}	
	
	public void InitLevel(int taTotalExp, int hlTotalExp)
	{
		int taLevel = 1;
		int hlLevel = 1;
		
		SetLevelExp( ref taLevel, ref taTotalExp );
		SetLevelExp( ref hlLevel, ref hlTotalExp );
		
		PlayerPrefs.SetInt("TA_Level", taLevel);
		PlayerPrefs.SetInt("TA_Exp", taTotalExp);
		PlayerPrefs.SetInt("HS_Level", hlLevel);
		PlayerPrefs.SetInt("HS_Exp", hlTotalExp);
	}
	
	/// <summary>
	/// Turns a total into a level and a remainder by subtracting each goal from the starting level
	/// onward; at MaxLevel the remainder becomes the last goal.
	/// </summary>
	private void SetLevelExp( ref int level, ref int exp )
	{
		int totalExp = exp;
		
		while( this.exp[level - 1 ] <= totalExp )
		{
			totalExp -= this.exp[level - 1];
			
			level++;
			
			if( level >= MaxLevel )
			{
				level = MaxLevel;
				break;
			}
		}
		
		if(level == MaxLevel)
		{
			exp = this.exp[ MaxLevel - 1 ];
		}
		else
		{
			exp = totalExp;
		}
	}
}
