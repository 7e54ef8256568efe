/*
 * Shows a login error message and handles its confirm and cancel buttons; ErrorHandle must run
 * first because it stores the error type that the confirm button acts on.
 */
using UnityEngine;
using System;

#region Error Define

public class ErrorTextCls {
    /// <summary>
    /// Indexed by the ServerErrorType value cast to int, so a value past the last entry throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static string[] errorText = { "None"
                                       , "계정 정보를 불러오는데 실패했습니다"
                                       , "서버 점검중입니다"
                                       , "중요 업데이트가 있습니다. 최신 버전으로 업데이트를 해주세요"
                                       , "새로운 업데이트 버전이 있습니다. 되도록이면 업데이트 후 진행해 주십시오."
                                       , "게임 탈퇴된 계정입니다." 
                                       }; // 0 None; 1 LoadUserInfoError; 2 서버 점검 중;  3 중요 업데이트 4 우선순위 낮은 업데이트
}
#endregion

public class LoginErrorUI : MonoBehaviour {

    public IntroMode introMode;
    public UILabel errorDescLabel;

    private ServerErrorType type;

    public void ErrorHandle(ServerErrorType errorType, string errorMsg) {
        type = errorType;

        // An empty message falls back to the default text for the type; a null message throws at
        // the Length check.
        if (errorMsg.Length == 0) {
            errorDescLabel.text = ErrorTextCls.errorText[(int)errorType];
        }
        else {
            errorDescLabel.text = errorMsg;
        }
    }

    public void OnErrorConfirmBtnClick() {
        // Only LoadUserInfoError hides this panel and reloads user info; every other type leaves
        // the panel open.
        switch (type) {
            case ServerErrorType.LoadUserInfoError:
                NGUITools.SetActive(this.gameObject, false);
                introMode.OnLoadUserInfoAgain();
                break;
            default:
                break;
        }
    }

    public void OnErrorCancelBtnClick() {
        
        GC.Collect();
        Application.Quit();
    }
}
