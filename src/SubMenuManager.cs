using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// The lobby's pop-up manager. Each Open... shows its pop-up with the text it is given; the
/// pop-ups' buttons call the On...BtnClick methods here. Confirming a match or replay starts the
/// game scene, confirming a medal request sends it, and confirming a finished ticket invite claims
/// its reward. The game scene has SubMenuInGameManager instead.
/// </summary>
public class SubMenuManager : MonoBehaviour
{
    private static SubMenuManager _instance;

    public GameObject standByMenu;

    /// <summary>
    /// The challenge pop-up of the friend and total rankings; the total ranking has no term.
    /// </summary>
    public GameObject matchMenu;
    public UILabel matchTermLabel;
    public UILabel matchNameLabel;
    public UILabel matchRankingLabel;
    public UIButton matchStartBtn;

    public GameObject replayMenu;
    public UILabel replayTermLabel;
    public UILabel replayNameLabel;
    public UILabel replayRankingLabel;

    public GameObject pesterMenu;
    public UILabel pesterNameLabel;
    public UILabel pesterRankingLabel;

    public GameObject inviteMenu;
    public UILabel inviteNameLabel;

    public GameObject ticketInviteMenu;

    /// <summary>
    /// The invite tab's ticket count, refreshed when an invite's reward is given.
    /// </summary>
    public InviteTicketPanel inviteTicketPanel;

    public GameObject errorMenu;
    public UILabel errorMsgLabel;

    public GameObject jewelBuyMenu;
    public UILabel jewelBuyMsgLabel;

    /// <summary>
    /// The lobby's rank grids, whose row of a friend just asked for a medal loses its button.
    /// </summary>
    public RankTabUI rankTabUI;

    RankTermType pesterTermType;
    int pesterRank;

    StringBuilder sb = new StringBuilder();

    public static SubMenuManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    public void OpenStandByMenu()
    {
        NGUITools.SetActive(standByMenu, true);
    }

    public void CloseStandByMenu()
    {
        NGUITools.SetActive(standByMenu, false);
    }

    /// <summary>
    /// The target is the one ReplayMode.LoadMatchData stored. isStart is false when the inquiry
    /// found the challenge already played: the pop-up then has no start button.
    /// </summary>
    public void OpenMatchMenu(string term, string name, string ranking, bool isStart)
    {
        NGUITools.SetActive(matchTermLabel.gameObject, true);
        matchTermLabel.text = term;

        OpenMatch(name, ranking, isStart);
    }

    public void OpenTotalRankMatchMenu(string name, string ranking, bool isStart)
    {
        OpenMatch(name, ranking, isStart);

        NGUITools.SetActive(matchTermLabel.gameObject, false);
    }

    void OpenMatch(string name, string ranking, bool isStart)
    {
        NGUITools.SetActive(matchMenu, true);

        matchNameLabel.text = name;
        matchRankingLabel.text = ranking;
        NGUITools.SetActive(matchStartBtn.gameObject, isStart);
    }

    /// <summary>
    /// Loads the opponent's deal; the game scene plays it as a match once it is there.
    /// </summary>
    public void OnMatchStartBtnClick()
    {
        NGUITools.SetActive(matchMenu, false);

        ReplayMode replayMode = ReplayMode.GetInstance();
        RankManager.GetInstance().RequestMatchDataLoad(replayMode.matchRankType, replayMode.matchTargetUID, replayMode.matchTargetScore);
        StartCoroutine(MatchDataLoadResponse());
    }

    /// <summary>
    /// MatchErrorCode -1 means no reply yet: 1 starts the match, 2 shows RankManager's message, 0
    /// is an error. It is reset to -1 afterwards, as the rank rows do.
    /// </summary>
    IEnumerator MatchDataLoadResponse()
    {
        OpenStandByMenu();

        while (RankManager.GetInstance().MatchErrorCode == -1)
        {
            yield return null;
        }

        CloseStandByMenu();

        int errorCode = RankManager.GetInstance().MatchErrorCode;
        RankManager.GetInstance().MatchErrorCode = -1;

        if (errorCode == 1)
        {
            GameMgr.self.gameSubType = GameSubType.Match;
            Application.LoadLevel("SS_Project_Game_Scene");
        }
        else if (errorCode == 2)
        {
            OpenErrorMsg(RankManager.GetInstance().MatchErrorMsg);
        }
        else
        {
            OpenErrorMenu(SubMenuType.DEFAULT_ERROR_MSG);
        }
    }

    /// <summary>
    /// The replay is the one ReplayMode.LoadReplayData loaded.
    /// </summary>
    public void OpenReplayMenu(string term, string name, string ranking)
    {
        NGUITools.SetActive(replayMenu, true);

        replayTermLabel.text = term;
        replayNameLabel.text = name;
        replayRankingLabel.text = ranking;
    }

    public void OnReplayStartBtnClick()
    {
        NGUITools.SetActive(replayMenu, false);

        GameMgr.self.gameType = GameType.Replay;
        Application.LoadLevel("SS_Project_Game_Scene");
    }

    /// <summary>
    /// A medal request to a friend of yesterday's or last week's ranking; the friend is kept as
    /// KakaoManager.medalPesterMsgFriend.
    /// </summary>
    public void OpenPesterMenu(RankTermType termType, string targetUID, string name, string ranking)
    {
        pesterTermType = termType;
        pesterRank = int.Parse(ranking);
        KakaoManager.GetInstance().SetMedalPesterByUserID(targetUID);

        NGUITools.SetActive(pesterMenu, true);

        pesterNameLabel.text = name;
        pesterRankingLabel.text = ranking;
    }

    public void OnPesterConfirmBtnClick()
    {
        NGUITools.SetActive(pesterMenu, false);

        RankType rankType = RankType.TimeAttack;
        if (GameMgr.self.gameType == GameType.HighScore)
        {
            rankType = RankType.HighScore;
        }

        string targetUID = KakaoManager.GetInstance().medalPesterMsgFriend.user_id;
        RankManager.GetInstance().RequestMedalPester(targetUID, GetPesterMedalType(),
            pesterTermType, rankType, KakaoManager.GetInstance().GetPlayerInfo().nickname);
        StartCoroutine(MedalPesterResponse(rankType, targetUID));
    }

    /// <summary>
    /// The medal the rank rows show on the button: yesterday 1st silver, 2nd-3rd bronze; last week
    /// 1st gold, 2nd-3rd silver; any other rank a coin.
    /// </summary>
    MedalType GetPesterMedalType()
    {
        if (pesterTermType == RankTermType.YesterDay)
        {
            if (pesterRank == 1)
            {
                return MedalType.Silver;
            }
            else if (pesterRank >= 2 && pesterRank <= 3)
            {
                return MedalType.Bronze;
            }
        }
        else if (pesterTermType == RankTermType.LastWeek)
        {
            if (pesterRank == 1)
            {
                return MedalType.Gold;
            }
            else if (pesterRank >= 2 && pesterRank <= 3)
            {
                return MedalType.Silver;
            }
        }

        return MedalType.Coin;
    }

    /// <summary>
    /// MedalPesterErrorCode -1 means no reply yet: 1 is sent (the rank is kept as asked and the
    /// friend's row of yesterday's or last week's grid loses its button), 2 shows the server's
    /// message, 0 is an error.
    /// </summary>
    IEnumerator MedalPesterResponse(RankType rankType, string targetUID)
    {
        OpenStandByMenu();

        while (RankManager.GetInstance().MedalPesterErrorCode == -1)
        {
            yield return null;
        }

        CloseStandByMenu();

        if (RankManager.GetInstance().MedalPesterErrorCode == 1)
        {
            MedalManager.GetInstance().SetMedalPesterRestraint(rankType, pesterTermType, pesterRank);
            if (pesterTermType == RankTermType.LastWeek)
            {
                rankTabUI.weeklyRankUI.RefreshRankItem(rankType, targetUID);
            }
            else
            {
                rankTabUI.dailyRankUI.RefreshRankItem(rankType, targetUID);
            }
        }
        else if (RankManager.GetInstance().MedalPesterErrorCode == 2)
        {
            OpenErrorMsg(RankManager.GetInstance().MedalPesterErrorMsg);
        }
        else if (RankManager.GetInstance().MedalPesterErrorCode == 0)
        {
            OpenErrorMenu(SubMenuType.DEFAULT_ERROR_MSG);
        }

        RankManager.GetInstance().ResetMedalPesterRequest();
    }

    /// <summary>
    /// The friend is kept as KakaoManager.inviteMsgFriend for the ticket reward that follows the
    /// invite.
    /// </summary>
    public void OpenInviteMenu(string friendUID)
    {
        KakaoUserInfo info = KakaoManager.GetInstance().GetInviteFriendInfoByUserID(friendUID);

        NGUITools.SetActive(inviteMenu, true);

        inviteNameLabel.text = info.nickname;
    }

    /// <summary>
    /// Sends the Kakao invite message to the friend; the native side answers with
    /// KakaoManager.KakaoTicketInviteComplete, or KakaoErrorMsg when Kakao refuses.
    /// </summary>
    public void OnInviteConfirmBtnClick()
    {
        NGUITools.SetActive(inviteMenu, false);

        AndroidManager.GetInstance().CallJavaFunc("KakaoInviteBtnClick", new object[] { KakaoManager.GetInstance().inviteMsgFriend.user_id });
    }

    public void OpenTicketInviteComplete()
    {
        NGUITools.SetActive(ticketInviteMenu, true);
    }

    /// <summary>
    /// Claims the invite's reward for the friend invited last, which the invite tab's count shows;
    /// the server's message shows when it refuses.
    /// </summary>
    public void OnTicketInviteConfirmBtnClick()
    {
        NGUITools.SetActive(ticketInviteMenu, false);

        ConnectionInfo.GetInstance().RequestTicketInvite(KakaoManager.GetInstance().inviteMsgFriend.user_id);

        if (ConnectionInfo.GetInstance().GetResponseType() == ResponseType.RT_ERROR)
        {
            OpenErrorMsg(ConnectionInfo.GetInstance().GetResponseMsg());
        }
        else
        {
            inviteTicketPanel.InitTickeCount();
        }
    }

    public void OpenErrorMenu(SubMenuType type)
    {
        switch (type)
        {
        case SubMenuType.Invite_Chat_Limit:
            OpenErrorMsg("이 친구에게는 더 이상 초대 메시지를 보낼 수 없습니다.");
            break;

        case SubMenuType.Invite_Message_Blocked:
            OpenErrorMsg("메시지 수신을 거부한 친구입니다.");
            break;

        case SubMenuType.Invite_Daily_Limit:
            OpenErrorMsg("오늘은 더 이상 초대 메시지를 보낼 수 없습니다.");
            break;

        default:
            OpenErrorMsg("일시적인 오류가 발생했습니다. 잠시 후 다시 시도해 주세요.");
            break;
        }
    }

    void OpenErrorMsg(string msg)
    {
        NGUITools.SetActive(errorMenu, true);
        errorMsgLabel.text = msg;
    }

    public void OpenJewelBuySuccessMenu(int jewelCount)
    {
        sb.Remove(0, sb.Length);
        sb.AppendFormat("보석 {0}개를 구매하였습니다.", jewelCount);

        OpenJewelBuyMenu(sb.ToString());
    }

    public void OpenJewelBuyFailMenu()
    {
        OpenJewelBuyMenu("보석 구매에 실패하였습니다.");
    }

    public void OpenJewelBuyCancelMenu()
    {
        OpenJewelBuyMenu("보석 구매를 취소하였습니다.");
    }

    void OpenJewelBuyMenu(string msg)
    {
        NGUITools.SetActive(jewelBuyMenu, true);
        jewelBuyMsgLabel.text = msg;
    }

    /// <summary>
    /// Every pop-up's close or cancel button: hides the pop-ups (one shows at a time).
    /// </summary>
    public void OnCloseBtnClick()
    {
        NGUITools.SetActive(matchMenu, false);
        NGUITools.SetActive(replayMenu, false);
        NGUITools.SetActive(pesterMenu, false);
        NGUITools.SetActive(inviteMenu, false);
        NGUITools.SetActive(ticketInviteMenu, false);
        NGUITools.SetActive(errorMenu, false);
        NGUITools.SetActive(jewelBuyMenu, false);
    }
}
