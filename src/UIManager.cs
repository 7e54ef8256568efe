/*
 * Scene-level hub that shows the HUD for each mode and forwards buttons and game events to
 * GameWorld, GameMainUI and the result panels. Start shows the turn counter, the timer or both,
 * depending on GameMgr.self.gameType. New, retry and next-mission flows set the joker button,
 * resume the main UI, reset the turn count and then start the world. ActiveMissionExplain pauses
 * or resumes the game through Time.timeScale.
 */
using System;
using UnityEngine;

public class UIManager : MonoBehaviour 
{
	public GameMainUI mainUI;
	public ResultUI resultUI;
	public TurnCount turnCount;
	public TimeUI timeUI;
	public GameWorld gameWorld;
	public MissionResultUI missionResultUI;
	public MissionExplainUI missionExplainUI;

	void Start()
	{
		if(GameMgr.self.gameType == GameType.TimeAttack)
		{
			turnCount.gameObject.SetActive(false);
			timeUI.gameObject.SetActive(true);
		}
		else if(GameMgr.self.gameType == GameType.HighScore)
		{
			turnCount.gameObject.SetActive(true);
			timeUI.gameObject.SetActive(false);
		}
		else if(GameMgr.self.gameType == GameType.Mission)
		{
			turnCount.gameObject.SetActive(true);
			timeUI.gameObject.SetActive(true);
		}
	}
	
	public void GameResultEvent(bool isResult, int gameScore, int addScore)
	{
		NGUITools.SetActive(resultUI.gameObject, true);
		resultUI.ShowResult(isResult, gameScore, addScore);
	}

	public void AddTurn()
	{
		turnCount.AddTurn();
	}

	public int GetTurn()
	{
		return turnCount.GetTurn();
	}

	public void NewGame()
	{
		mainUI.OnResumeBtnClick();
		// Random.Range with integer bounds excludes its maximum, so this plays BGM_GamePlay01 or
		// the clip just after it.
		SoundManager.Instance.PlayAudioClip((SoundType)UnityEngine.Random.Range((int)SoundType.BGM_GamePlay01, ((int)SoundType.BGM_GamePlay01 + 2)));
		
		turnCount.InitTurnCount();
		gameWorld.NewGame();
	}

	public void RetryGame()
	{
		mainUI.OnResumeBtnClick();
		SoundManager.Instance.PlayAudioClip((SoundType)UnityEngine.Random.Range((int)SoundType.BGM_GamePlay01, ((int)SoundType.BGM_GamePlay01 + 2)));
		
		turnCount.InitTurnCount();
		gameWorld.RetryGame();
	}

	public void OnUndoBtnDown()
	{
		// The medal star sprite is refreshed only when the undo succeeded.
		if(this.gameWorld.UndoTurn())
		{
			this.mainUI.GiveMedalStarSprite();
		}
	}

	public void OnHintBtnDown()
	{
		if(this.gameWorld.OnHintBtnClick())
		{
			// A hint point is deducted only when the hint actually ran.
			gameWorld.SubtractionHintPoint();
			this.mainUI.GiveMedalStarSprite();
		}
	}
	
	public void PlayDealerCardCount(int fromCount, int toCount, float lerpTime)
	{
		mainUI.PlayDealarCardCount(fromCount, toCount, lerpTime);
	}
	
	public void InitMedalStarSprite()
	{
		mainUI.InitMedalStarSprite();
	}

	public int GetDealarCardCount()
	{
		return mainUI.cardCount;
	}

	public void OnExitWorld()
	{
		GC.Collect();

		// The state is set to Ready before ExitWorld runs and before the login scene loads.
		this.gameWorld.GameState = GameState.Ready;

		gameWorld.ExitWorld();
		SoundManager.Instance.PlayAudioClip(SoundType.GameEnd);
		Application.LoadLevel("SS_Project_Login_Scene");
	}

	//////////////////
	//PartPouchExitPopup Callback Methods
	public void OnNewGame()
	{
		if(GameMgr.self.gameType == GameType.Mission)
		{
			MissionManager.Instance.ResetBuildCount();
		}

		//TimeAttack, Mission 모드에서는 JokerCard 교체시스템 없앰.
		bool showJokerBtn = (GameMgr.self.gameType == GameType.TimeAttack || GameMgr.self.gameType == GameType.Mission) ? false : true;

		
		// New games hide the joker button in TimeAttack and Mission. OnRetryGame hides it only in
		// TimeAttack.
		NGUITools.SetActive(this.mainUI.JokerCardUseBtn.gameObject, showJokerBtn);
		NewGame();
	}

	public void OnRetryGame()
	{
		//TimeAttack 모드에서는 JokerCard 교체시스템 없앰.
		bool showJokerBtn = (GameMgr.self.gameType == GameType.TimeAttack) ? false : true;
		NGUITools.SetActive(this.mainUI.JokerCardUseBtn.gameObject, showJokerBtn);
		RetryGame();
	}
	//////////////////
	
	//Mission 모드 다음으로
	public void OnNextMissionGame()
	{
		MissionManager.Instance.ResetBuildCount();
		
		NGUITools.SetActive(this.mainUI.JokerCardUseBtn.gameObject, false);
		// Moving to the next mission shows the explanation panel with the joker button hidden.
		NGUITools.SetActive(this.missionExplainUI.gameObject, true);
		missionExplainUI.InitExplain();
		
		this.mainUI.OnResumeBtnClick();
		
		turnCount.InitTurnCount();
		gameWorld.NextMissionGame();
	}

	//////////////////////
	public void StartGameTime()
	{
		timeUI.StartGameTime();
	}
	
	public void MissionResultEvent(bool isResult, int numStar, int gameScore)
	{
		NGUITools.SetActive(missionResultUI.gameObject, true);
		missionResultUI.ShowResult(isResult, numStar, gameScore);
	}

	public void ActiveMissionExplain(bool isActive)
	{
		missionExplainUI.OnActiveUI(isActive);

		if(isActive)
		{
			// A timeScale of 0 also freezes WaitForSeconds timers such as TimeUI while the
			// explanation is open.
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}

	public void PlayAceCardOpenEvent(CardSuit suit, int aceScore)
	{
		mainUI.PlayAceCardOpenEvent(suit, aceScore);
	}

	public void PlayBuildEventUI(DeckStackType stackType, int generalScore, int comboBonus, float timeTurnBonus, int deckTotalScore, int ruleValue)
	{
		mainUI.PlayBuildEventUI(stackType, generalScore, comboBonus, timeTurnBonus, deckTotalScore, ruleValue);
	}

	public void EnableJokerCard(bool isActive)
	{
		NGUITools.SetActive(this.mainUI.JokerCardUseBtn.gameObject, isActive);
	}
}
