/*
 * Shows a server error message, and on confirm either quits the app or opens a store page,
 * depending on the stored error type. Other types do nothing on confirm.
 */
using UnityEngine;

public class GameEndErrorPanel : MonoBehaviour
{
	private ServerErrorType type;
	public UILabel errorDescLabel;
	
	public void ErrorHandle(ServerErrorType errorType, string errorMsg)
	{
		type = errorType;
		
		// An empty message falls back to the default text for the error type, which is also the
		// table index.
		if(errorMsg.Length == 0)
			errorDescLabel.text = ErrorTextCls.errorText[(int)errorType];
		else
			errorDescLabel.text = errorMsg;
	}
	
	public void OnErrorConfirmBtnClick()
	{
		switch(type)
		{
		case ServerErrorType.Account_Leave_Wait:
		{	
			// Forces a collection and then quits when the account is waiting to leave.
			System.GC.Collect();
			Application.Quit();
			break;
		}
		
		case ServerErrorType.VersionUpdateError:
		{
			Application.OpenURL("market://details?id=com.zalvero.SolitaireLeague");
			break;
		}
		}
	}
}
