/*
 * Each tab click selects the tab item whose type matches and deselects the others, then shows only
 * the grid whose index equals that type's integer value.
 */
using UnityEngine;

public class MissionTabUI : MonoBehaviour 
{
	public MissionTabItemUI[] tabItemList = new MissionTabItemUI[2];	
	public UIGrid[] gridList = new UIGrid[2];		

	#region OnClick Event
	public void OnRecordTabClick()
	{
		OnChangeTabType(MissionTabType.Record);
		OnGridViewChange(MissionTabType.Record);
	}

	public void OnMissionListTabClick()
	{
		OnChangeTabType(MissionTabType.MissionList);		
		OnGridViewChange(MissionTabType.MissionList);
	}
	#endregion
	
	#region Private Method
	private void OnChangeTabType(MissionTabType onTabType)
	{
		foreach(MissionTabItemUI item in tabItemList)
		{			
			bool active = false;
			if(item.Type == onTabType)
			    active = true;
			item.SetSelect(active);			
		}
	}
	
	private void OnGridViewChange(MissionTabType onTabType)
	{
		// The loop is fixed at two, so gridList must hold at least two grids, ordered to match the
		// integer values of MissionTabType.
		for(int i = 0; i < 2; i++)
		{
			if(i == (int)onTabType)
			{
				NGUITools.SetActive(gridList[i].gameObject,true);
			}
			else
			{
				NGUITools.SetActive(gridList[i].gameObject,false);
			}
		}
	}
	#endregion
}
