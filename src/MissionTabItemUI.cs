/*
 * Shows one mission tab as selected or unselected by swapping its sprite name and label color; its
 * tab type lets the tab bar decide which item to select.
 */
using UnityEngine;

public class MissionTabItemUI : MonoBehaviour 
{
	public UISprite tabSprite = null;
	public UILabel tabLabel = null;
	
	/// <summary>
	/// Index 1 is used when the tab is selected, index 0 otherwise.
	/// </summary>
	private static string[] tabSpriteName = {"tap_off","tap_on"};
	private static Color onTabLabelColor = new Color(1f,1f,1f,1f);
	private static Color offTabLabelColor = new Color(0.81f,0.75f,0.54f,1f);
	
	public MissionTabType tabType;
	public MissionTabType Type
	{
		get { return tabType; }
		set 
		{
			if(tabType == value) return;
			tabType = value;
		}	
	}
	
	public void SetSelect(bool isSelect)
	{
		if(isSelect)
		{
			tabSprite.spriteName = tabSpriteName[1];
			tabLabel.color = onTabLabelColor;
		}
		else
		{
			tabSprite.spriteName = tabSpriteName[0];
			tabLabel.color = offTabLabelColor;
		}
	}
}
