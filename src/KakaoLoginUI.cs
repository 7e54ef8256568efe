/*
 * Shows or hides the login button and opens the update-check panel. It also passes loading-stage
 * text changes on to that panel.
 */
using UnityEngine;

public class KakaoLoginUI : MonoBehaviour 
{
	public UIButton kakaoLoginBtn;
	public UpdateCheckUI updateCheckUI;
	
	public void SetActiveKakaoLoginBtn(bool isActive)
	{
		NGUITools.SetActive(kakaoLoginBtn.gameObject, isActive);
	}
	
	public void OnUpdateCheck()
	{
		NGUITools.SetActive(updateCheckUI.gameObject, true);
	}
	
	public void OnLocalUserInfo()
	{
		updateCheckUI.LoadingLocalUserInfoText();
	}
	
	public void OnFriendList()
	{
		updateCheckUI.LoadingFriendListText();
	}
}
