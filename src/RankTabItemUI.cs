/*
 * Draws one rank tab as on or off by swapping its sprite and label color; RankTabUI selects tabs
 * by comparing Type.
 */
using UnityEngine;

public class RankTabItemUI : MonoBehaviour
{
	public UISprite tabSprite;
	public UILabel tabLabel;
	public RankTabType tabType;
	
	public RankTabType Type
	{
		get { return tabType; }
		set 
		{
			if (tabType == value) return;
			tabType = value;
		}
	}

	static string[] tabSpriteName = new string[] 
	{ 
		"tap_off",
		"tap_on",
	};
	
	static Color onTabLabelColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Off tabs use a muted label color, and on tabs use plain white.
	/// </summary>
	static Color offTabLabelColor = new Color(0.81f, 0.75f, 0.54f, 1.0f);

	public void SetSelect(bool isSelect)
	{
		if (isSelect == true)
		{
			this.tabSprite.spriteName = tabSpriteName[1];
			this.tabLabel.color = onTabLabelColor;
		}
		else
		{
			this.tabSprite.spriteName = tabSpriteName[0];
			this.tabLabel.color = offTabLabelColor;
		}
	}
}
