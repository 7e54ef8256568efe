/*
 * Shows a friend's nickname and profile picture with an invite button, and hides that button for
 * friends who block messages. The picture loads through the image cache and waits for a download
 * if needed. The invite click passes the stored user id to the sub menu. SetCulling shows or hides
 * the item's parts while the list scrolls.
 */
using UnityEngine;
using System.Collections;

public class FriendItem : MonoBehaviour
{
	public UILabel userNameLabel;
	
	public Material imgMaterial;
	public UITexture profileTexture;
	public UIButton inviteBtn;
	
	private string friendUID;
	private string profile_image_url;
	private bool isMessageBlocked;
	
	public void InitItem(KakaoUserInfo userInfo)
	{
		
		friendUID = userInfo.user_id;
		userNameLabel.text = userInfo.nickname;
		isMessageBlocked = userInfo.isKakaoMessageBlocked;
	
		// Hides the invite button at setup time; isMessageBlocked is stored so that SetCulling
		// keeps it hidden later.
		if(userInfo.isKakaoMessageBlocked)
		{
			NGUITools.SetActive(inviteBtn.gameObject, false);
		}
		
		profile_image_url = userInfo.profile_image_url;
		
		// An empty profile URL skips loading, leaving the texture unchanged.
		if(userInfo.profile_image_url != string.Empty)
		{
			StartCoroutine(LoadingProfileImg(userInfo.profile_image_url));
		}
	}
	
	IEnumerator LoadingProfileImg(string imgUrl)
	{
		if(ImageCacheManager.GetInstance().IsHasImage(imgUrl))
		{
			// Each load assigns a fresh copy of imgMaterial, so this item's texture does not
			// change other items that share the template material.
			profileTexture.material = new Material(imgMaterial);
			profileTexture.mainTexture = ImageCacheManager.GetInstance().GetTexture(imgUrl);
		}
		else
		{
			yield return StartCoroutine(ImageCacheManager.GetInstance().OnImg(imgUrl));

			profileTexture.material = new Material(imgMaterial);
			profileTexture.mainTexture = ImageCacheManager.GetInstance().GetTexture(imgUrl);
		}
	}
	
	public void OnInviteBtnClick()
	{
		SubMenuManager.GetInstance().OpenInviteMenu(friendUID);
	}
	
	public void SetCulling(bool isCulling)
	{
		NGUITools.SetActive(userNameLabel.gameObject, isCulling);
		NGUITools.SetActive(profileTexture.gameObject, isCulling);
		// Friends who block messages keep their invite button hidden.
		NGUITools.SetActive(inviteBtn.gameObject, isCulling && !isMessageBlocked);
	}
}
