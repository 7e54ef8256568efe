using UnityEngine;

/// <summary>
/// The friends tab's list: one AppFriendItem row per friend who plays (KakaoManager.appFriendList),
/// made like AddFriendItem's rows.
/// </summary>
public class AddAppFriendItem : MonoBehaviour
{
	public AppFriendItem appFriendItem;
	
	void Start()
	{
		InitItem();
	}
	
	void InitItem()
	{
		for(int i = 0; i < KakaoManager.GetInstance().appFriendList.Count; i++)
		{
			AppFriendItem item = Instantiate(appFriendItem) as AppFriendItem;
			item.transform.parent = this.transform;
			item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			KakaoUserInfo info = KakaoManager.GetInstance().appFriendList[i];
			item.InitItem(info);
		}
		
		GetComponent<UIGrid>().Reposition();
	}
}
