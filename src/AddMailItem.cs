/*
 * Rebuilds the mailbox list from the medal requests and received medals held in ConnectionInfo's
 * user info. Start, and each confirm that returns code 1, call InitItem. InitItem destroys the
 * existing rows, creates one row per entry, refreshes the background badge and the mailbox panel,
 * and repositions the grid. Confirming all requests goes through RankManager, and a coroutine
 * polls its error code until it leaves -1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AddMailItem : MonoBehaviour {

	public BackGroundUI backGroundUI;
    public MailItem mailItem;
	public MailReceiveItem mailReceiveItem;
    public MailBoxUI mailBoxUI;

	// Use this for initialization
	void Start () {
        InitItem();
	}

    /// <summary>
    /// Rows are destroyed immediately rather than at end of frame, so the grid reposition later in
    /// InitItem no longer counts them; the object itself is skipped in case it carries one of these
    /// components.
    /// </summary>
    private void ResetItem() {
        MailItem[] mailList = base.GetComponentsInChildren<MailItem>();
        for (int i = 0; i < mailList.Length; ++i) {
            if (mailList[i].gameObject != base.gameObject) {
                DestroyImmediate(mailList[i].gameObject);
            }
        }

        MailReceiveItem[] mailReceiveList = base.GetComponentsInChildren<MailReceiveItem>();
        for (int i = 0; i < mailReceiveList.Length; ++i) {
            if (mailReceiveList[i].gameObject != base.gameObject) {
                DestroyImmediate(mailReceiveList[i].gameObject);
            }
        }
    }

    public void InitItem() {
        ResetItem();

        foreach (MedalRequestInfo info in ConnectionInfo.GetInstance().userInfo.medalReqList) {
            MailItem item = Instantiate(mailItem) as MailItem;
            item.transform.parent = base.transform;
            item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // DateTime.Parse throws if the stored date string is not in a recognized date format.
            item.InitItem(info.profileName, GetMedalTypeByString(info.medalType), info.index, DateTime.Parse(info.date));
        }

        foreach (MedalRequestInfo info in ConnectionInfo.GetInstance().userInfo.medalReceiveList) {
            MailReceiveItem item = Instantiate(mailReceiveItem) as MailReceiveItem;
            item.transform.parent = base.transform;
            item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            KakaoUserInfo user = KakaoManager.GetInstance().GetAppFriendInfoByUserID(info.userid);
            item.InitItem(user.nickname, GetMedalTypeByString(info.medalType), info.medalCount);
        }
		
		backGroundUI.InitMailInfoCount();
        mailBoxUI.Init();
        base.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Matching is exact and case-sensitive, and any other string, including an empty one, falls
    /// back to Coin.
    /// </summary>
    private MedalType GetMedalTypeByString(string medalString) {
        MedalType medalType = MedalType.Coin;

        switch (medalString) {
            case "gold":
                medalType = MedalType.Gold;
                break;
            case "silver":
                medalType = MedalType.Silver;
                break;
            case "bronze":
                medalType = MedalType.Bronze;
                break;
            case "coin":
                medalType = MedalType.Coin;
                break;
        }

        return medalType;
    }

    public void OnMedalAllReqConfirmBtnClick() {
        // Passes index -1 with the flag set, as the handler for the confirm-all button.
        RankManager.GetInstance().RequestMedalPesterConfirm(-1, true);
        StartCoroutine(MedalPesterConfirmResponse());
    }

    /// <summary>
    /// Waits one frame at a time while the code is -1. On code 1 the list is rebuilt, other codes
    /// leave it as it is, and the request state is reset in every case.
    /// </summary>
    IEnumerator MedalPesterConfirmResponse() {
        while (RankManager.GetInstance().MedalPesterConfirmErrorCode == -1) {
            yield return null;
        }

        if (RankManager.GetInstance().MedalPesterConfirmErrorCode == 1) {
            InitItem();
        }

        RankManager.GetInstance().ResetMedalPesterRequest();
    }
}
