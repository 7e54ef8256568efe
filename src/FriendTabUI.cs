/*
 * Switches between the friend-view and friend-invite tabs. Each click highlights the matching tab
 * item and shows only that tab's panel. The invite tab also shows the ticket panel and refreshes
 * its count.
 */
using UnityEngine;

public class FriendTabUI : MonoBehaviour
{
	public InviteTicketPanel inviteTicketPanel;
	
	public FriendTabItemUI[] tabItemList = new FriendTabItemUI[2];
	public UIPanel[] panelList = new UIPanel[2];
	
	public void OnFriendViewTabClick()
	{
		NGUITools.SetActive(inviteTicketPanel.gameObject, false);
		
		OnChangeTabType(FriendTabType.FriendView);
		OnGridViewChange(FriendTabType.FriendView);
	}

	public void OnFriendInviteTabClick()
	{
		NGUITools.SetActive(inviteTicketPanel.gameObject, true);
		// The ticket panel is activated before its count is set up, so the refresh runs on an
		// active object.
		inviteTicketPanel.InitTickeCount();
		
		OnChangeTabType(FriendTabType.FriendInvite);
		OnGridViewChange(FriendTabType.FriendInvite);
	}
	
	void OnChangeTabType(FriendTabType onTabType)
	{
		foreach(FriendTabItemUI item in tabItemList)
		{
			bool isSelect = false;
			
			if(item.Type == onTabType)
				isSelect = true;
		
			item.SetSelect(isSelect);
		}	
	}
	
	/// <summary>
	/// panelList is indexed by the tab type's integer value, so the panel order must match the enum
	/// values, and the loop assumes exactly two panels.
	/// </summary>
	void OnGridViewChange(FriendTabType onTabType)
	{
		for(int i = 0; i < 2; i ++)
		{
			if(i == (int)onTabType)
				NGUITools.SetActive(panelList[i].gameObject, true);
			else
				NGUITools.SetActive(panelList[i].gameObject, false);
		}
	}
}
