/*
 * Fills in a header row for a daily or weekly rank list and flips its expand button between two
 * sprites. Each flip asks the list script on the parent object to lay out its items again, so the
 * indicator must be a direct child of that list object.
 */
using UnityEngine;

public class LastWeekIndicator : MonoBehaviour
{
	public IndicatorType type;
    public UILabel lastWeekLabel;
    public UIButton extendBtn;
    public UISprite extendBtnSprite;
    public UILabel weekTermLabel;
	
	/// <summary>
	/// Starts true, so the first click switches to the expanded state and shows btnSpriteName[1].
	/// </summary>
	public bool isSimpleView = true;
	
	static string[] btnSpriteName = new string[]
	{
		"btn_ranking_more",
		"btn_ranking_fold",
	};
		
	public void InitItem(IndicatorType type, bool isBtnEnable, string title, string strTerm)
	{
		this.type = type;
		this.lastWeekLabel.text = title;
		this.weekTermLabel.text = strTerm;
		
		// With isBtnEnable false the expand button is hidden, so no toggle can be triggered for
		// this row.
		NGUITools.SetActive(this.extendBtn.gameObject, isBtnEnable);
	}
	
	public void OnViewTypeChangeBtnClick()
	{
		this.isSimpleView = !this.isSimpleView;
		
		if (this.isSimpleView == true)
		{
			this.extendBtnSprite.spriteName = btnSpriteName[0];
		}
		else
		{
			this.extendBtnSprite.spriteName  = btnSpriteName[1];
		}
	
		// Any type other than Daily is treated as weekly, so the parent must carry the
		// matching grid component or the lookup yields null.
		if (this.type == IndicatorType.Daily)
		{
			AddDailyRankItem dailyRankItemGridScript = this.transform.parent.GetComponent(typeof(AddDailyRankItem)) as AddDailyRankItem;
			dailyRankItemGridScript.SetItemPosition();
		}
		else
		{
			AddWeeklyRankItem weeklyRankItemGridScript = this.transform.parent.GetComponent(typeof(AddWeeklyRankItem)) as AddWeeklyRankItem;
			weeklyRankItemGridScript.SetItemPosition();
		}
	}
}
