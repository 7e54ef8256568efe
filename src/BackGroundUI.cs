/*
 * Shows a dot badge with the combined count of medal requests and received medals. Start only
 * turns the badge on when the count is positive, while InitMailInfoCount also hides it at zero,
 * and CloseUI hides it.
 */
using UnityEngine;

public class BackGroundUI : MonoBehaviour {
	
	public DotInfoCount mailInfoCount;
	
	// Use this for initialization
	void Start () {
		int mailCount = ConnectionInfo.GetInstance().userInfo.medalReqList.Count;
        mailCount += ConnectionInfo.GetInstance().userInfo.medalReceiveList.Count;
        if (mailCount > 0) {
            NGUITools.SetActive(mailInfoCount.gameObject, true);
            mailInfoCount.InitInfoCount(mailCount);
        }
	}
	
	public void CloseUI () {
		NGUITools.SetActive(mailInfoCount.gameObject, false);
	}
	
	public void  InitMailInfoCount() {
		int mailCount = ConnectionInfo.GetInstance().userInfo.medalReqList.Count;
        mailCount += ConnectionInfo.GetInstance().userInfo.medalReceiveList.Count;
        if (mailCount > 0) {
            NGUITools.SetActive(mailInfoCount.gameObject, true);
            mailInfoCount.InitInfoCount(mailCount);
        }
        else {
			NGUITools.SetActive(mailInfoCount.gameObject, false);
		}
	}
}
