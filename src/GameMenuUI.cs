/*
 * Runs the in-game pause menu. It shows the match menu or the general menu depending on the game
 * subtype, and it opens or closes the league rule panel. New game and retry both go through
 * OnGameStart and differ only in the flag passed along. Mission games start at once through the UI
 * manager. Other games open medal selection when any medals are held, and the empty-medal menu
 * when none are.
 */
using UnityEngine;

public class GameMenuUI : MonoBehaviour 
{
	public UIManager uiMgr;
	public UIPanel matchGameMenuUI;
	public UIPanel ganeralGaemMenuUI;
	public LeagueRule leagueRuleUI;
	
	public MedalSelectInGameUI medalSelectUI;
	public SubMenuInGameUI subMenuUI;
	
	public void InitUI()
	{
		if(GameMgr.self.gameSubType == GameSubType.Match)
		{
			NGUITools.SetActive(matchGameMenuUI.gameObject, true);
			NGUITools.SetActive(ganeralGaemMenuUI.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(matchGameMenuUI.gameObject, false);
			NGUITools.SetActive(ganeralGaemMenuUI.gameObject, true);
		}
	}
	
	public void MenuClose()
	{
		NGUITools.SetActive(gameObject, false);
	}
	
	public void OnNewGameBtnClick()
	{
		OnGameStart(true);
	}
	
	public void OnRetryGameBtnClick()
	{
		OnGameStart(false);
	}
	
	public void OnLeagueRuleBtnClick()
	{
		NGUITools.SetActive(leagueRuleUI.gameObject, true);
		leagueRuleUI.Init();
	}
	
	public void OnLeagueRuleCloseBtnClick()
	{
		NGUITools.SetActive(leagueRuleUI.gameObject, false);
	}
	
	public void OnGameStart(bool isNewGame)
	{
		if(GameMgr.self.gameType == GameType.Mission)
		{
			// Missions skip medal selection and ignore isNewGame.
			uiMgr.OnNewGame();
			return;
		}
		
		if(MedalManager.GetInstance().MedalTotal > 0)
		{
			NGUITools.SetActive(medalSelectUI.gameObject, true);
			// The new-game flag is passed on to medal selection, which decides what happens after
			// a medal is chosen.
			medalSelectUI.Init(isNewGame);
		}
		else
		{
			NGUITools.SetActive(subMenuUI.gameObject, true);
			subMenuUI.InitMedalEmptyMenu();
		}
	}
}
