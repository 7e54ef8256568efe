/*
 * Drives the in-game HUD. It shows the dealer's card count through a tween, the medal stars, and
 * the joker card button and its confirm flow. It also handles the pause menu and the ace and build
 * event panels. Pausing sets Time.timeScale to 0, and the resume, joker-close and successful joker
 * paths set it back to 1. The joker purchase sends a medal subtraction request and polls the rank
 * manager each frame until the reply leaves the connecting state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// 기본 게임 UI
public class GameMainUI : MonoBehaviour 
{
	public UILabel dealerCardCount;
	public int cardCount;
	 
	public UIButton JokerCardUseBtn;
	public GameObject jokerCardUI;
	
	public UIManager uiMgr;
	
	public GameWorld	gameWorld;
	public SubMenuInGameUI subMenuUI;
	public ResultUI		resultUI;
	public GameMenuUI	gameMenuUI;
	
	public UISprite[] MedalStarSprite;
	
	public AceCardEventPanel aceCardPanel;
	public BuildEventPanel	 buildEventPanel;
	
	public GameObject medalExplainUI;
	
	void Awake()
	{
		cardCount = 0;
		
		// The joker button is hidden in time-attack and mission games and shown in every other
		// game type.
		bool active = (GameMgr.self.gameType == GameType.TimeAttack) ? false : true;
		
		if(GameMgr.self.gameType == GameType.Mission)
			active = false;
		
		NGUITools.SetActive(JokerCardUseBtn.gameObject, active);
		
		// This Java call also runs on every resume in OnApplicationPause; its result is handled
		// outside this class.
		AndroidManager.GetInstance().CallJavaFunc("IsRootingFlag");
	}
	
	void OnApplicationPause(bool isPause)
	{
		if(isPause)
		{
			// Opens the pause menu only when neither the joker panel nor the result panel is
			// showing, so the menu never opens over them.
			if(NGUITools.GetActive(jokerCardUI.gameObject) == false && NGUITools.GetActive(resultUI.gameObject) == false)
			{
				Time.timeScale = 0;
				NGUITools.SetActive(gameMenuUI.gameObject, true);
				gameMenuUI.InitUI();
				gameWorld.DestroyHintLine();
			}
		}
		
		// Resuming the app does not restore timeScale; time stays frozen until the player presses
		// resume in the menu.
		if(isPause == false)
		{
			AndroidManager.GetInstance().CallJavaFunc("IsRootingFlag");
		}
	}
	
	public void InitCardCount(int to, float lerpTime)
	{
		cardCount = to;
		// The tween starts from 0 every time, and each update writes cardCount again, so the value
		// set just above is only kept until the first tick.
		PlayDealarCardCount(0, to, lerpTime);
	}
	
	public void PlayDealarCardCount(int from, int to, float lerpTime)
	{
		// iTween calls ChangeDealerCardCount by name on this object with each interpolated value,
		// so renaming that method breaks the count display.
		Hashtable param = iTween.Hash("from", from, "to", to, "time", lerpTime, "onupdate", "ChangeDealerCardCount");
		iTween.ValueTo(gameObject, param);
	}
		
	public void ChangeDealerCardCount(int newValue)
	{
		// A count of zero clears the label instead of showing "0".
		if(newValue != 0)
			dealerCardCount.text = newValue.ToString();
		else
			dealerCardCount.text = "";
		
		cardCount = newValue;
	}
	
	public void OnMissionExitBtnClick()
	{
		gameWorld.DestroyHintLine();
		
		MissionManager.Instance.OnExitMission();
	}
	
	public void OnGameMenuBtnClick()
	{
		// The menu opens only while the game is in the Start state.
		if(gameWorld.GameState != GameState.Start)
			return;
		
		Time.timeScale = 0;
		NGUITools.SetActive(gameMenuUI.gameObject, true);
		gameMenuUI.InitUI();
		gameWorld.DestroyHintLine();
	}
	
	public void OnResumeBtnClick()
	{
		gameMenuUI.MenuClose();
		Time.timeScale = 1;
	}
	
	public void OnGameEndBtnClick()
	{
		// Time.timeScale carries over across scene loads, so it is reset before the login scene
		// loads.
		Time.timeScale = 1;
		
		ReplayMode.GetInstance().ResetReplay();
		
		System.GC.Collect();
		
		gameWorld.GameState = GameState.Ready;
		gameWorld.ExitWorld();
		
		Application.LoadLevel("SS_Project_Login_Scene");
	}
	
	public void InitMedalStarSprite()
	{
		// 미션 중에는 메달이 없기에 메달 스타를 준비하지 않는다.
		if(GameMgr.self.gameType == GameType.Mission)
			return;
	
		// The first count sprites out of four are shown; for example a count of 2 shows sprites 0
		// and 1 and hides 2 and 3, and a count above 4 shows all of them. MedalStarSprite needs at
		// least four entries.
		int count = MedalManager.GetInstance().GetInitStarCount();
		
		for(int i = 0; i < 4; i ++)
		{
			if(i < count)
				NGUITools.SetActive(MedalStarSprite[i].gameObject, true);
			else
				NGUITools.SetActive(MedalStarSprite[i].gameObject, false);
		}
	}
	
	public void GiveMedalStarSprite()
	{
		// 미션일 경우 메달이 없기 때문에 미션에서 요청이 들어오면
		// 아무것도 하지 않음.
		if(GameMgr.self.gameType == GameType.Mission)
			return;
		
		// Uses the same show-first-count rule as InitMedalStarSprite, but takes the star count
		// earned during play.
		int count = MedalManager.GetInstance().GetInGameStar();
		
		for(int i = 0; i < 4; i ++)
		{
			if(i < count)
				NGUITools.SetActive(MedalStarSprite[i].gameObject, true);
			else
				NGUITools.SetActive(MedalStarSprite[i].gameObject, false);
		}
		
	}
	
	public void OpenJokerCardUseUI()
	{
		if(gameWorld.GameState != GameState.Start)
			return;
		
		// Freezing time here does not stop the reply coroutine, because a yield of null still
		// resumes every frame while timeScale is 0.
		Time.timeScale = 0;
		NGUITools.SetActive(jokerCardUI.gameObject, true);
		gameWorld.DestroyHintLine();
	}
	
	public void CloseJokerCardUseUI()
	{
		Time.timeScale = 1;
		NGUITools.SetActive(jokerCardUI.gameObject, false);
	}
	
	public void JokerCardUseConfirmBtnClick()
	{
		// The request is sent only when at least one gold medal is held; otherwise a
		// medal-shortage message opens in the sub menu.
		if(MedalManager.GetInstance().Medal[(int)MedalType.Gold] > 0)
		{
			RankManager.GetInstance().RequestMedalSubtraction(1, 0, 0, 0);
			StartCoroutine(JokerCardUseGoldMedalSubtraction());
		}
		else
		{
			NGUITools.SetActive(subMenuUI.gameObject, true);
			subMenuUI.OpenBuyConfirmPanel("메달 부족", "메달이 부족합니다");
		}
	}
	
	IEnumerator JokerCardUseGoldMedalSubtraction()
	{
		// Polls once per frame until the request is no longer connecting.
		while(RankManager.GetInstance().GetResponseType() == ResponseType.RT_CONNECT)
			yield return null;
		
		// On success the joker button is hidden and time resumes; on an error reply nothing
		// changes, so the joker panel stays open and time stays frozen.
		if(RankManager.GetInstance().GetResponseType() == ResponseType.RT_SUCCESS)
		{
			Time.timeScale = 1;
			NGUITools.SetActive(jokerCardUI.gameObject, false);
			NGUITools.SetActive(JokerCardUseBtn.gameObject, false);
			gameWorld.InitJokerCard();
		}
		else if(RankManager.GetInstance().GetResponseType() == ResponseType.RT_ERROR)
		{
			
		}
	}
	
	public void PlayAceCardOpenEvent(CardSuit suit, int aceScore)
	{
		// The panel is activated before its event is played, so its animation runs on an active
		// object.
		NGUITools.SetActive(aceCardPanel.gameObject, true);
		aceCardPanel.PlayAceCardOpenEvent(suit, aceScore);
	}
	
	public void PlayBuildEventUI(DeckStackType stackType, int generalScore, int comboBonus, float timeTurnBonus, int deckTotalScore, int ruleValue)
	{
		NGUITools.SetActive(buildEventPanel.gameObject, true);
		buildEventPanel.PlayBuildEventUI(stackType, generalScore, comboBonus, timeTurnBonus, deckTotalScore, ruleValue);
	}
	
	public void OnMedalExplainTextClick()
	{
		NGUITools.SetActive(medalExplainUI.gameObject, true);
	}
	
	public void OnMedalExplainCloseBtnClick()
	{
		NGUITools.SetActive(medalExplainUI.gameObject, false);
	}
	
}
