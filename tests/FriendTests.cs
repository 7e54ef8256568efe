using Xunit;

/// <summary>
/// Friends: medal requests from the rankings to the mailbox and back, refusing them, and the
/// invite list with its ticket.
/// </summary>
public class FriendTests
{
    [Fact]
    public void MedalRequestReachesTheFriendsMailboxItsAcceptTheRequesterAndARepeatIsRefused()
    {
        Play.NewWeek();
        Play.Day(-1);
        Play.SignIn("1002");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Play.Do("click GameStartUI OnCoinMedalBtnClick");
        string score = Play.Label(Play.Win(), "ResultScoreLabel");
        Play.Day(0);

        Play.SignIn("1001");
        int silver = MedalManager.GetInstance().Medal[(int)MedalType.Silver];
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        string screen = Play.Do("click RankTabUI OnDailyTabClick");
        Assert.Contains(": 1 | 서연 | ", screen);
        Assert.Contains(" | " + score + " | 1 | picture blank.png | [OnMatchOrMedalBtnClick]\n", screen);
        string row = Play.Row(screen, "서연");
        Assert.Contains("label PesterNameLabel: 서연\n", Play.Do("click " + row + " OnMatchOrMedalBtnClick"));
        Assert.DoesNotContain("ErrorMsgLabel", Play.Do("click SubMenuManager OnPesterConfirmBtnClick"));
        Play.Do("click " + row + " OnMatchOrMedalBtnClick");
        Play.Do("click SubMenuManager OnPesterConfirmBtnClick");
        // The refusal's message is set just after its code, on the answer's thread, so only the
        // error pop-up itself is certain to show.
        Assert.True(Play.Get<SubMenuManager>("SubMenuManager").errorMenu.activeSelf);

        screen = Play.SignIn("1002");
        Assert.Contains("label MailInfoCountLabel: 1\n", screen);
        Assert.Contains("label EmptyMailLabel:", Play.Do("click " + Play.Row(screen, "민준") + " OnAcceptBtnClick"));

        screen = Play.SignIn("1001");
        Assert.Contains("row MailReceiveItem(Clone)#1: 서연 | 1 | [OnConfirmBtnClick]\n", screen);
        Assert.Equal(silver + 1, MedalManager.GetInstance().Medal[(int)MedalType.Silver]);
        Assert.DoesNotContain("MailReceiveItem", Play.Do("click MailReceiveItem(Clone)#1 OnConfirmBtnClick"));
        Assert.DoesNotContain("MailReceiveItem", Play.SignIn("1001"));
    }

    [Fact]
    public void FriendWhoRefusesRequestsShowsNoMedalButton()
    {
        Play.NewWeek();
        Play.Day(-1);
        Play.SignIn("1003");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Play.Do("click GameStartUI OnCoinMedalBtnClick");
        string score = Play.Label(Play.Win(), "ResultScoreLabel");
        Play.Do("click ResultUI OnResultExitBtnDown");
        Play.Do("click ConnectionInfo RequestMedalPesterCheck");
        Assert.False(ConnectionInfo.GetInstance().userInfo.isMedalPesterState);
        Play.Day(0);

        Play.SignIn("1001");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        string screen;
        Assert.Contains(" | 지호 | ", screen = Play.Do("click RankTabUI OnDailyTabClick"));
        Assert.Contains(" | " + score + " | picture blank.png\n", screen);
    }

    [Fact]
    public void FriendsListInvitesAllButBlockedFriendsAndAnInviteEarnsATicketKeepingTheCoins()
    {
        Play.SignIn("1001");
        MedalManager medals = MedalManager.GetInstance();
        int coin = medals.Medal[(int)MedalType.Coin];
        int ticket = medals.Medal[(int)MedalType.Ticket];
        Assert.NotEqual(medals.Medal[(int)MedalType.Jewel], coin);
        string screen = Play.Do("click FriendTabUI OnFriendInviteTabClick");
        Assert.Contains("row FriendItem(Clone)#1: 하은 | picture blank.png | [OnInviteBtnClick]\n", screen);
        Assert.Contains("row FriendItem(Clone)#2: 도윤 | picture blank.png\n", screen);

        Assert.Contains("label InviteNameLabel: 하은\n", Play.Do("click FriendItem(Clone)#1 OnInviteBtnClick"));
        Play.Do("click KakaoManager KakaoTicketInviteComplete");
        Play.Do("click SubMenuManager OnTicketInviteConfirmBtnClick");
        Assert.Equal(ticket + 1, medals.Medal[(int)MedalType.Ticket]);
        Assert.Equal(coin, medals.Medal[(int)MedalType.Coin]);
        Assert.Contains("label TicketCountLabel: " + (ticket + 1) + "\n", Play.Do("click FriendTabUI OnFriendInviteTabClick"));
    }
}
