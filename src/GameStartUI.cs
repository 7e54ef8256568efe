using UnityEngine;

/// <summary>
/// The lobby's start of a game. The mode buttons choose the league (the rank tabs show its boards
/// when opened); a medal button spends that medal the way the in-game medal choice does and starts
/// a game of that league (HighScore when GameMgr holds it, else TimeAttack, as the rank tabs read
/// it). Missions start without a medal, at the first one not cleared yet.
/// </summary>
public class GameStartUI : MonoBehaviour
{
	void Start()
	{
		// ResultUI asks for a league master reward only while its flag reads "false"; an unset
		// flag reads "0", so the first lobby sets them.
		string[] leagueFlags = { "HS_LeagueMaster", "HS_Half_Master", "TA_LeagueMaster", "TA_Half_Master" };
		foreach (string flag in leagueFlags)
		{
			if (CustomManager.GetString(flag) == "0")
			{
				CustomManager.SetString(flag, "false");
			}
		}
	}

	public void OnHighScoreBtnClick()
	{
		GameMgr.self.gameType = GameType.HighScore;
	}

	public void OnTimeAttackBtnClick()
	{
		GameMgr.self.gameType = GameType.TimeAttack;
	}

	public void OnGoldMedalBtnClick()
	{
		OnMedalSelect(MedalType.Gold);
	}

	public void OnSilverMedalBtnClick()
	{
		OnMedalSelect(MedalType.Silver);
	}

	public void OnBronzeMedalBtnClick()
	{
		OnMedalSelect(MedalType.Bronze);
	}

	public void OnCoinMedalBtnClick()
	{
		OnMedalSelect(MedalType.Coin);
	}

	public void OnMissionStartBtnClick()
	{
		GameMgr.self.gameType = GameType.Mission;
		GameMgr.self.gameSubType = GameSubType.None;
		// The mission after the last one cleared (PlayerPrefs "MissionClear"), the last one once all are.
		int level = PlayerPrefs.GetInt("MissionClear") + 1;
		if (level > MissionManager.Instance.MissionList.Count)
		{
			level = MissionManager.Instance.MissionList.Count;
		}
		PlayerPrefs.SetInt("PlayMission", level);

		Application.LoadLevel("SS_Project_Game_Scene");
	}

	/// <summary>
	/// A medal the player has none of starts nothing. The spent medal is taken off locally at once;
	/// RankManager keeps it as a pending deduction if the server can't be reached.
	/// </summary>
	void OnMedalSelect(MedalType medalType)
	{
		int goldCount = 0;
		int silverCount = 0;
		int bronzeCount = 0;
		int coinCount = 0;

		GameMgr.self.gameType = GameMgr.self.gameType == GameType.HighScore ? GameType.HighScore : GameType.TimeAttack;
		GameMgr.self.gameSubType = GameSubType.None;
		MedalManager.GetInstance().GameSelectMedalType = medalType;

		if (MedalManager.GetInstance().MedalSubtraction(ref goldCount, ref silverCount, ref bronzeCount, ref coinCount) == false)
		{
			return;
		}

		RankManager.GetInstance().RequestMedalSubtraction(goldCount, silverCount, bronzeCount, coinCount);

		Application.LoadLevel("SS_Project_Game_Scene");
	}
}
