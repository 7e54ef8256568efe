/*
 * The confirm button quits the app after a forced collection, and the cancel button hides this
 * panel.
 */
using UnityEngine;

public class GameEndUI : MonoBehaviour
{
	public void OnConfirmBtnClick()
	{
		System.GC.Collect();
		Application.Quit();
	}
	
	public void OnCancelBtnClick()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
