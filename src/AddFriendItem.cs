/*
 * Builds a scrolling list of friend items from the friend list, creating up to twelve up front and
 * adding or toggling more as the parent panel scrolls. Items sit three per grid row, each row
 * itemHeight units tall, and moveIndex tracks the topmost row kept visible. FixedUpdate compares
 * the panel's clip offset with row boundaries, hides rows that scroll off, creates or reshows rows
 * ahead, and repositions the grid after each change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AddFriendItem : MonoBehaviour
{
	public FriendItem friendItem;
	public UIPanel parentPanel;
	
	private int viewCount = 12;
	private int itemHeight = 235;
	
	private int MaxIndex;
	private int moveIndex;
	private int maxMoveIndex;
		
	private List<FriendItem> itemList = new List<FriendItem>();
	
		
	void Start() 
	{
		InitItem();
	}
	
	void InitItem()
	{
		// With fewer than twelve friends, only that many items are built, and FixedUpdate then
		// returns at once because MaxIndex no longer exceeds viewCount.
		viewCount = Math.Min(viewCount, KakaoManager.GetInstance().friendList.Count);
		MaxIndex = KakaoManager.GetInstance().friendList.Count;
		// Counts full rows of three; for example 40 friends give 13 rows, and the clamps below
		// keep moveIndex at 11 or less.
		maxMoveIndex = MaxIndex / 3;
		
		for(int i = 0; i < viewCount; i++)
		{
			FriendItem item = Instantiate(friendItem) as FriendItem;
			item.transform.parent = this.transform;
			item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			KakaoUserInfo info = KakaoManager.GetInstance().friendList[i];
			item.InitItem(info);
			
			itemList.Add(item);
		}
		
		GetComponent<UIGrid>().Reposition();
	}
	
	void FixedUpdate()
	{
		if(MaxIndex <= viewCount)
			return;
		
		
		// The clip range's y goes negative as the list scrolls down, so this fires once the view
		// passes the bottom of row moveIndex; from row 0 that is 235 units.
		if(-parentPanel.clipRange.y >= itemHeight * (moveIndex + 1))
		{
			// Hides the three items of the row that just scrolled out, because SetCulling(false)
			// deactivates an item's parts.
			for(int i = moveIndex * 3; i < moveIndex * 3 + 3; i++)
			{
				if(i >= itemList.Count || i < 0)
					break;
				
				itemList[i].SetCulling(false);
			}
			
			moveIndex ++;
			
			if(moveIndex + 2 >= maxMoveIndex)
			{
				moveIndex = maxMoveIndex - 2;
			}
		
			// This is the first index of the row three below the new top row; for example
			// moveIndex 1 gives 12, which equals the count after the initial twelve, so items 12
			// to 17 are created.
			int addIndex = (moveIndex + 3) * 3;
			
			if(addIndex >= itemList.Count)
			{
				// Creates up to two rows, stopping at the end of the friend list; each new item is
				// appended to itemList and filled from friend index i.
				for(int i = addIndex; i < addIndex + 6; i++)
				{
					if(i >= MaxIndex)
						break;
					
					FriendItem item = Instantiate(friendItem) as FriendItem;
					item.transform.parent = this.transform;
					item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
											
					KakaoUserInfo info = KakaoManager.GetInstance().friendList[i];
					item.InitItem(info);
					
					itemList.Add(item);
				}
			}
			else
			{
				// Items already exist at addIndex, so the row above it and the row at it are shown
				// again instead.
				for(int i = addIndex - 3; i < addIndex + 3; i ++)
				{
					if(i >= itemList.Count)
						continue;
					
					itemList[i].SetCulling(true);
				}
			}
		
			GetComponent<UIGrid>().Reposition();
		}
		else if(-parentPanel.clipRange.y <= itemHeight * (moveIndex - 1))
		{
			// Scrolling back above the previous row boundary moves the top row up by one, and it
			// never drops below zero.
			moveIndex --;
			
			if(moveIndex <= 0)
			{
				moveIndex = 0;
			}
			
			// Shows the new top row and the two rows above it again, skipping negative indices, so
			// from moveIndex 1 this covers items 0 to 5.
			for(int i = (moveIndex - 2) * 3; i < moveIndex * 3 + 3; i++)
			{
				if(i >= itemList.Count || i < 0)
					continue;
				
				itemList[i].SetCulling(true);
			}
			
			// The row three below the new top row is created if it is still missing, otherwise it
			// is hidden again.
			int addIndex = (moveIndex + 3) * 3;
			
			if(addIndex >= itemList.Count)
			{
				for(int i = addIndex; i < addIndex + 3; i++)
				{
					if(i >= MaxIndex || i < 0)
						break;
					
					FriendItem item = Instantiate(friendItem) as FriendItem;
					item.transform.parent = this.transform;
					item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
											
					KakaoUserInfo info = KakaoManager.GetInstance().friendList[i];
					item.InitItem(info);
					
					itemList.Add(item);
				}
			}
			else
			{
				for(int i = addIndex; i < addIndex + 3; i ++)
				{
					if(i >= itemList.Count || i < 0)
						break;
					
					itemList[i].SetCulling(false);
				}
			}
		
			GetComponent<UIGrid>().Reposition();
		}
			
	}
}
