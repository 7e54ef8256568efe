using UnityEngine;

public class GameAdvicePanel : MonoBehaviour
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
		// Only the version-update advice closes this panel; any other error type leaves it open.
		switch(type)
		{
		case ServerErrorType.VersionUpdateAdviceError:
			KakaoManager.GetInstance().isServerConnect = true;
			NGUITools.SetActive(gameObject, false);
			break;
		}	
	}
}
