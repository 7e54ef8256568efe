using UnityEngine;

/// <summary>
/// The mailbox frame around AddMailItem's rows: the "no mail" text when both lists are empty, and
/// the accept-all button while friends' medal requests wait.
/// </summary>
public class MailBoxUI : MonoBehaviour
{
    public GameObject emptyMailObj;
    public UIButton allReqConfirmBtn;

    public void Init()
    {
        int reqCount = ConnectionInfo.GetInstance().userInfo.medalReqList.Count;
        int receiveCount = ConnectionInfo.GetInstance().userInfo.medalReceiveList.Count;

        NGUITools.SetActive(emptyMailObj, reqCount + receiveCount == 0);
        NGUITools.SetActive(allReqConfirmBtn.gameObject, reqCount > 0);
    }
}
