/*
 * Keeps the confirm button hidden until both agreement checkboxes are checked, and checks both
 * boxes again on each click.
 */
using UnityEngine;

public class ClauseUI : MonoBehaviour
{
	public UICheckbox clauseCheckBox;
	public UICheckbox infoCheckBox;
	public UIButton confirmBtn;
	
	void Awake()
	{
		// The button starts hidden, because no box has been checked yet at this point.
		NGUITools.SetActive(confirmBtn.gameObject, false);
	}
	
	public void OnClauseCheckBoxClick()
	{
		if(clauseCheckBox.isChecked && infoCheckBox.isChecked)
		{	
			NGUITools.SetActive(confirmBtn.gameObject, true);
		}
		else
		{
			NGUITools.SetActive(confirmBtn.gameObject, false);
		}
	}
}
