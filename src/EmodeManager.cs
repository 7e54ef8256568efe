/*
 * Keeps one persistent instance that uses the saved level of the current game type to choose an
 * assist mode and roll an intervention percentage for it. InitEMode must run first for
 * GetInterVentionPercent to return a level-based value; until then it returns the field's starting
 * value.
 */
using UnityEngine;

public class EmodeManager : MonoBehaviour 
{
	private static EmodeManager _instance;
	
	private EmodeType type = EmodeType.C_Mode;
	
	private int interventionPercent = 30;
	
	// Mode별 개입확률 : A-70~90%, B-50~90%, C-30~90%수준 조정
	
	public static EmodeManager GetInstance()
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
	
	public int GetInterVentionPercent()
	{
		return interventionPercent;
	}
	
	/// <summary>
	/// With no saved level (a missing key reads 0), the mode and percentage keep their current
	/// values, which start as C_Mode and 30.
	/// </summary>
	public void InitEMode()
	{
		int level = 0;
		if( GameMgr.self.gameType == GameType.HighScore )
		{	
			level = PlayerPrefs.GetInt( "HS_Level");
		}
		else
		{
			level = PlayerPrefs.GetInt( "TA_Level");
		}
		
		if(level <= 0)
			return;
				
		SettingEmodeByLevel(level);
		
		CheckEasyModeExercise();
		
		SettingInterventionPercent();
	}
	
	private void SettingEmodeByLevel( int level )
	{
		if( level <= 2 )
		{
			type = EmodeType.EasyMode;
		}
		else if( level <= 3)
		{
			type = EmodeType.A_Mode;
		}
		else if( level <= 5 )
		{
			type = EmodeType.B_Mode;				
		}
		else
		{
			type = EmodeType.C_Mode;
		}
	}
	
	private void CheckEasyModeExercise()
	{
		// Random.Range with ints excludes the upper bound, so this draws 1 to 120 and forces
		// EasyMode about once in 120 calls, whatever the level.
		int easyModeSecretNumber = Random.Range(1, 121);
		
		if(easyModeSecretNumber == 33)
		{
			type = EmodeType.EasyMode;
		}
	}
	
	private void SettingInterventionPercent()
	{
		switch (type) 
		{
		case EmodeType.A_Mode:
			// The upper bound 91 is exclusive, which gives 70 to 90 inclusive; the B and C cases
			// work the same way.
			interventionPercent = Random.Range(70, 91);
			break;
		case EmodeType.B_Mode:
			interventionPercent = Random.Range(50, 91);
			break;
		case EmodeType.C_Mode:
			interventionPercent = Random.Range(30, 91);
			break;
		case EmodeType.EasyMode:
			interventionPercent = 90;
			break;
		}
	}
	
	private enum EmodeType
	{
		EasyMode = 0,
		A_Mode = 1,
		B_Mode = 2,
		C_Mode = 3,
	}
}
