/*
 * Switches the ranking screen among four tabs. A tab click records the tab in tabType and
 * highlights the tab item whose Type matches. It shows only the matching grid panel and lays out
 * its list, then clears that tab's record flag in RankManager and hides its new mark. InitNewMark
 * and HideAllNewMark set the marks from RankManager's flags.
 */
using UnityEngine;

public class RankTabUI : MonoBehaviour
{
	/// <summary>
	/// tabCount bounds the index loops, so gridList and newMarkSprite need at least four entries in
	/// tab order.
	/// </summary>
	const int tabCount = 4;
	public RankTabItemUI[] tabItemList = new RankTabItemUI[tabCount];
	
	public UIPanel[] gridList = new UIPanel[tabCount];

	/// <summary>
	/// Starts as Weekly, so SetAllItemPosition lays out the weekly list until another tab is
	/// clicked.
	/// </summary>
	RankTabType tabType = RankTabType.Weekly;
	
	public AddIndividualItem			individualUI;
	public AddDailyRankItem				dailyRankUI;
	public AddWeeklyRankItem			weeklyRankUI;
	public AddTotalRankItem				totalRankUI;
	
	public UISprite[]					newMarkSprite; 
	
	private void Start()
	{
	}
	
	public void SetAllItemPosition()
	{
		switch(tabType)
		{
			case RankTabType.Individual:
				this.individualUI.SetItemPosition();
			break;
			
			case RankTabType.Daily:
				this.dailyRankUI.SetItemPosition();
			break;
			
			case RankTabType.Weekly:
				this.weeklyRankUI.SetItemPosition();
			break;
			
			case RankTabType.Total:
				this.totalRankUI.SetItemPosition();
			break;	
		}
	}
	
	#region Tab Button Click Event. 
	/// <summary>
	/// Every click handler uses the indices 0 to 3, in the order Individual, Daily, Weekly, Total,
	/// for EnableRankOverRecord and newMarkSprite.
	/// </summary>
	public void OnIndividualTabClick()
	{
		tabType = RankTabType.Individual;
		OnChangeTabType(RankTabType.Individual);
		OnGridViewChange(RankTabType.Individual);
		
		//! 자신의 기록을 갱신했는데 안보고 넘어가면.
		RankManager.GetInstance().EnableRankOverRecord(0, false);
		NGUITools.SetActive(this.newMarkSprite[0].gameObject, false);
	}
	
	public void OnDailyTabClick()
	{
		tabType = RankTabType.Daily;
		OnChangeTabType(RankTabType.Daily);
		OnGridViewChange(RankTabType.Daily);
		
		//! 자신의 기록을 갱신했는데 안보고 넘어가면.
		RankManager.GetInstance().EnableRankOverRecord(1, false);
		NGUITools.SetActive(this.newMarkSprite[1].gameObject, false);
	}
	
	public void OnWeeklyTabClick()
	{
		tabType = RankTabType.Weekly;
		OnChangeTabType(RankTabType.Weekly);
		OnGridViewChange(RankTabType.Weekly);		
		
		//! 자신의 기록을 갱신했는데 안보고 넘어가면.
		RankManager.GetInstance().EnableRankOverRecord(2, false);
		NGUITools.SetActive(this.newMarkSprite[2].gameObject, false);
	}
	
	public void OnTotalTabClick()
	{
		tabType = RankTabType.Total;
		OnChangeTabType(RankTabType.Total);
		OnGridViewChange(RankTabType.Total);	
		
		//! 자신의 기록을 갱신했는데 안보고 넘어가면.
		RankManager.GetInstance().EnableRankOverRecord(3, false);
		NGUITools.SetActive(this.newMarkSprite[3].gameObject, false);		
	}
	#endregion
	
	#region Inner Function.
	private void OnChangeTabType(RankTabType onTabType)
	{
		foreach (RankTabItemUI tabItem in tabItemList)
		{
			var isSelect = false;
				
			if (tabItem.Type == onTabType)
			{
				isSelect = true;
			}
			
			tabItem.SetSelect(isSelect);
		}
	}
	
	/// <summary>
	/// Index i is compared with (int)onTabType, and indices 0 to 3 are tied to the individual,
	/// daily, weekly and total lists. RankTabType's values must run in that order for each panel to
	/// pair with its list.
	/// </summary>
	private void OnGridViewChange(RankTabType onTabType)
	{
		for (int i = 0; i < tabCount; i++)
		{
			if (i == (int)onTabType)
			{
				NGUITools.SetActive(this.gridList[i].gameObject, true);
				if (i == 0)
				{
					this.individualUI.SetItemPosition();
				}
				else if (i == 1)
				{
					this.dailyRankUI.SetItemPosition();
				}
				else if (i == 2)
				{
					this.weeklyRankUI.SetItemPosition();
				}
				else if (i == 3)
				{
					this.totalRankUI.SetItemPosition();
				}
			}
			else
			{
				NGUITools.SetActive(this.gridList[i].gameObject, false);
			}
		}
	}
	#endregion

	#region Inner Function. (New Rank Record)
	/// <summary>
	/// Only turns marks on, and each shown mark's animation is set to loop. A flag that is false
	/// leaves a shown mark as it is until a tab click or HideAllNewMark hides it.
	/// </summary>
	public void InitNewMark()
	{
		for (int i = 0; i < tabCount; i++)
		{
			if (RankManager.GetInstance().isRankOverRecord[i] == true)
			{
				NGUITools.SetActive(this.newMarkSprite[i].gameObject, true);
				this.newMarkSprite[i].animation.wrapMode = WrapMode.Loop;
			}
		}
	}
	
	public void HideAllNewMark()
	{
		foreach (var mark in this.newMarkSprite)
		{
			NGUITools.SetActive(mark.gameObject, false);
		}
	}
	#endregion
}
