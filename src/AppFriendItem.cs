/*
 * Shows one friend's nickname and profile picture, and loads the picture through the shared image
 * cache. The load waits for a download when the URL is not cached yet. SetCulling(true) shows the
 * name and picture, and false hides them.
 */
using UnityEngine;
using System.Collections;

public class AppFriendItem : MonoBehaviour
{
	public UILabel userNameLabel;
	
	public Material imgMaterial;
	public UITexture profileTexture;
	
	private string friendUID;
	
	public void InitItem(KakaoUserInfo userInfo)
	{
		friendUID = userInfo.user_id;
		userNameLabel.text = userInfo.nickname;
			
		// An empty profile URL skips loading, so the texture keeps its default.
		if(userInfo.profile_image_url != string.Empty)
		{
			StartCoroutine(LoadingProfileImg(userInfo.profile_image_url));
		}
	}
	
	IEnumerator LoadingProfileImg(string imgUrl)
	{
		if(ImageCacheManager.GetInstance().IsHasImage(imgUrl))
		{
			profileTexture.material = new Material(imgMaterial);
			profileTexture.mainTexture = ImageCacheManager.GetInstance().GetTexture(imgUrl);
		}
		else
		{
			// Waits for the cache's download coroutine to finish, then reads the texture from the
			// cache the same way as a cache hit.
			yield return StartCoroutine(ImageCacheManager.GetInstance().OnImg(imgUrl));
			
			profileTexture.material = new Material(imgMaterial);
			profileTexture.mainTexture = ImageCacheManager.GetInstance().GetTexture(imgUrl);
		}
	}
	
	public void OnPresentBtnClick()
	{
	}
	
	public void SetCulling(bool isCulling)
	{
		NGUITools.SetActive(userNameLabel.gameObject, isCulling);
		NGUITools.SetActive(profileTexture.gameObject, isCulling);
	}
}
