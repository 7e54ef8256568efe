/*
 * Runs the intro scene. After a two-second wait it asks AndroidManager to run "KakaoLoginCheck".
 * When AutoLogin gets its answer, it hides the intro UI and shows either the login panel or the
 * clause panel. Later string callbacks pass login progress to kakaoLoginUI, and login errors go
 * through ServerErrorHandle, which chooses one of three error panels by popup type. Escape and the
 * iPhone back button open the game-end panel, and confirming the retry error starts the intro
 * sequence again.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

public class IntroMode : MonoBehaviour 
{
	public UIRoot introUI;
	public KakaoLoginUI kakaoLoginUI;
	public ClauseUI clauseUI;
	public GameEndUI gameEndUI;
	public LoginErrorUI retryGameEndErrorUI;
	public GameEndErrorPanel gameEndErrorUI;
	public GameAdvicePanel gameAdviceUI;

	public AudioClip logoAudioClip = new AudioClip();


	void Start () 
	{
		StartCoroutine( OnIntro() );

		Application.targetFrameRate = 60;
	}

	void Update()
	{
		UpdateInput();
	}

	void UpdateInput(){

		if(Input.GetKeyDown(KeyCode.Escape)) 
		{
			// Escape does nothing while the intro UI is shown, so the game-end panel can open only
			// after AutoLogin has hidden it.
			if( NGUITools.GetActive( introUI.gameObject ) ) 
				return; 

			NGUITools.SetActive(gameEndUI.gameObject,true);
		}
	}

	public void OnIPhoneBackBtnClick(){
		NGUITools.SetActive(gameEndUI.gameObject,true);
	}

	IEnumerator OnIntro()
	{
		// The two-second wait keeps the intro UI on screen before the login check, and
		// OnErrorConfirmBtnClick reruns this same sequence, wait included.
		yield return new WaitForSeconds(2f);


		AndroidManager.GetInstance().CallJavaFunc("KakaoLoginCheck",new object[0]);
	}

	public void OnKakaoLoginBtnClick(){
	
		AndroidManager.GetInstance().CallJavaFunc("KakaoLoginBtnClick",new object[0]);

	}

	public void OnClauseConfirmBtnClick(){
		
		NGUITools.SetActive(clauseUI.gameObject,false);
		NGUITools.SetActive(kakaoLoginUI.gameObject,true);
	
	
	}

	public void AutoLogin(string strJava){
		// Only the exact string "true" opens the login panel. Any other value, including null or
		// empty, shows the clause panel first, and its confirm button then opens the login panel.
		if(strJava == "true"){
			NGUITools.SetActive(kakaoLoginUI.gameObject,true);
		}else
		{
			NGUITools.SetActive(clauseUI.gameObject,true);
		}

		NGUITools.SetActive(introUI.gameObject,false);

	}

	public void KakaoLoginComplete(string strJave) 
	{

		// The string argument is not used; the login button is hidden before the update check
		// runs.
		kakaoLoginUI.SetActiveKakaoLoginBtn(false);

		kakaoLoginUI.OnUpdateCheck();
		
	}
	
	public void LoadingKakaoLocalUserInfo(string strJava) 
	{

		OnLocalUserInfo();

	}
	
	public void LoadingKakaoFriendList(string strJava) 
	{
		
		kakaoLoginUI.OnFriendList();
		
	}
	
	public void KakaoLoginError(string strJava)
	{
		
		// Every login error, whatever the argument, shows the retry-or-end popup with an empty
		// message.
		ServerErrorHandle( ServerErrorType.LoadUserInfoError, ErrorPopupType.RetryAndGameEnd, string.Empty );

	}
	
	void OnLocalUserInfo(){
		
	
		kakaoLoginUI.OnLocalUserInfo();

	}
	
	
	public void ServerErrorHandle(ServerErrorType error, ErrorPopupType popupType, string errorMsg)
	{
			
			// Each popup type enables its panel before passing on the error, so a type outside
			// these three cases shows nothing.
			switch(popupType)
			{
			case ErrorPopupType.RetryAndGameEnd:
				NGUITools.SetActive(retryGameEndErrorUI.gameObject, true);
				retryGameEndErrorUI.ErrorHandle(error,errorMsg);
				break;
				
			case ErrorPopupType.GameEnd:
				NGUITools.SetActive(gameEndErrorUI.gameObject,true);
				gameEndErrorUI.ErrorHandle(error,errorMsg);
				break;
				
			case ErrorPopupType.Advice:
				NGUITools.SetActive(gameAdviceUI.gameObject,true);
				gameAdviceUI.ErrorHandle(error, errorMsg);
				break;
			}
			
	}
	
	public void OnErrorConfirmBtnClick()
	{
		// Closes only the retry panel, then restarts the intro flow from its two-second wait so
		// the login check runs again.
		NGUITools.SetActive(retryGameEndErrorUI.gameObject, false);
		
		StartCoroutine(  OnIntro() );
	}
	
	public void OnLoadUserInfoAgain()
	{
		AndroidManager.GetInstance().CallJavaFunc("LoadLocalUserInfo",new object[0]);
	}

}
