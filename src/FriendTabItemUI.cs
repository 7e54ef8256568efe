/*
 * Marks one friend tab as selected or not by swapping its sprite and label color. Type exposes
 * which tab this item stands for.
 */
using UnityEngine;

public class FriendTabItemUI : MonoBehaviour
{
	public UISprite tabSprite;
	public UILabel tabLabel;
	public FriendTabType tabType;
	
	public FriendTabType Type
	{
		get
		{
			return tabType;
		}
		set
		{
			// Assigning the same value returns early and leaves the field unchanged.
			if(tabType == value)
				return;
		
			tabType = value;
		}
	}
	
	/// <summary>
	/// Index 0 is the unselected sprite and index 1 is the selected one; the label turns white when
	/// selected and a fixed dimmer color otherwise.
	/// </summary>
	private static string[] tabSpriteName = {"tap_off", "tap_on"};
	private static Color onTabLabelColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private static Color offTabLabelColor = new Color(0.81f, 0.75f, 0.54f, 1.0f);
	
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
