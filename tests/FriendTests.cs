/*
 * End-to-end tests that drive the game through Play's text commands. They sign in as numbered
 * users, click named UI handlers, and match the rendered screen text. Play.Day and Play.NewWeek
 * set the calendar before users play, so the ranking boards and mailboxes see scores from earlier
 * days. A later sign-in as the other user then shows what reached them.
 */
using Xunit;

/// <summary>
/// Friends: medal requests from the rankings to the mailbox and back, refusing them, the friends
/// who play, and the invite list with its ticket.
/// </summary>
public class FriendTests
{
    [Fact]
    public void MedalRequestTakesTheRowsButtonReachesTheFriendsMailboxItsAcceptTheRequesterAndARepeatIsRefused()
    {
        // A week skipped: last week's board holds only her game.
        Play.NewWeek();
        Play.NewWeek();
        string score = null;
        // User 1002 wins a high-score game seven days ago and again yesterday. score keeps the
        // last result, which the daily board must show.
        foreach (int day in new[] { -7, -1 })
        {
            Play.Day(day);
            Play.SignIn("1002");
            Play.Do("click GameStartUI OnHighScoreBtnClick");
            Play.Do("click GameStartUI OnCoinMedalBtnClick");
            score = Play.Label(Play.Win(), "ResultScoreLabel");
        }
        // Back to today, so the day -1 game belongs to yesterday's board, the YesterDay term used
        // below.
        Play.Day(0);

        Play.SignIn("1001");
        MedalManager medals = MedalManager.GetInstance();
        // Silver count taken before the request, to check the one-medal reward later.
        int silver = medals.Medal[(int)MedalType.Silver];
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        string screen = Play.Do("click RankTabUI OnDailyTabClick");
        Assert.Contains(": 1 | 서연 | ", screen);
        // The row ends with the request handler in brackets; the later assertions watch that part
        // disappear.
        Assert.Contains(" | " + score + " | 1 | picture blank.png | [OnMatchOrMedalBtnClick]\n", screen);
        string row = Play.Row(screen, "서연");
        Assert.Contains("label PesterNameLabel: 서연\n", Play.Do("click " + row + " OnMatchOrMedalBtnClick"));
        // Confirming succeeds and re-renders the row with no button, only the score and picture.
        screen = Play.Do("click SubMenuManager OnPesterConfirmBtnClick");
        Assert.DoesNotContain("ErrorMsgLabel", screen);
        Assert.Contains(" | " + score + " | picture blank.png\n", screen);
        // The restraint flag for yesterday's high-score board at rank 1 is now set. Opening the
        // menu directly for the same friend and confirming again therefore shows the error label
        // instead of sending.
        Assert.True(medals.GetMedalPesterRestraint(RankType.HighScore, RankTermType.YesterDay, 1));
        Play.Do("click SubMenuManager OpenPesterMenu YesterDay 1002 서연 1");
        Assert.Contains("label ErrorMsgLabel: 이미 메달을 조른 친구입니다.\n", Play.Do("click SubMenuManager OnPesterConfirmBtnClick"));

        // User 1002's sign-in shows one mail, the request just sent.
        screen = Play.SignIn("1002");
        Assert.Contains("label MailInfoCountLabel: 1\n", screen);
        // Signed in again in the same run, the request is still listed once.
        Play.Do("click KakaoManager KakaoLogOutComplete");
        // Three seconds pass between log-out and logging in again from the intro screen.
        Play.Do("seconds 3");
        Assert.Contains("label MailInfoCountLabel: 1\n", screen = Play.Do("click IntroMode OnKakaoLoginBtnClick"));
        Assert.Contains("row MailItem(Clone)#1: 민준 | ", screen);
        // Accepting the request leaves the mailbox empty.
        Assert.Contains("label EmptyMailLabel:", Play.Do("click MailItem(Clone)#1 OnAcceptBtnClick"));

        screen = Play.SignIn("1001");
        // User 1001's next sign-in shows a receipt row for one medal from the friend, and silver
        // has gone up by one.
        Assert.Contains("row MailReceiveItem(Clone)#1: 서연 | 1 | [OnConfirmBtnClick]\n", screen);
        Assert.Equal(silver + 1, MedalManager.GetInstance().Medal[(int)MedalType.Silver]);
        // Confirming the receipt removes its row.
        Assert.DoesNotContain("MailReceiveItem", Play.Do("click MailReceiveItem(Clone)#1 OnConfirmBtnClick"));

        // Last week's board: the weekly grid's row loses its button in the same way.
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        row = Play.Row(Play.Do("click RankTabUI OnWeeklyTabClick"), "서연");
        Play.Do("click " + row + " OnMatchOrMedalBtnClick");
        // Play.Line picks out the row's line; ending at the picture means its button is gone.
        Assert.EndsWith(" | picture blank.png", Play.Line(Play.Do("click SubMenuManager OnPesterConfirmBtnClick"), "row " + row + ":"));
        Assert.True(MedalManager.GetInstance().GetMedalPesterRestraint(RankType.HighScore, RankTermType.LastWeek, 1));
        // User 1001's next sign-in shows no receipt row.
        Assert.DoesNotContain("MailReceiveItem", Play.SignIn("1001"));
    }

    [Fact]
    public void FriendWhoRefusesRequestsShowsNoMedalButton()
    {
        Play.NewWeek();
        Play.Day(-1);
        // User 1003 plays yesterday's game, then turns medal requests off through
        // RequestMedalPesterCheck, as the user info flag confirms.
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
        // The friend's row shows the score but no request button.
        Assert.Contains(" | " + score + " | picture blank.png\n", screen);
        // Asked all the same, the server's refusal shows as an error.
        Play.Do("click SubMenuManager OpenPesterMenu YesterDay 1003 지호 1");
        Assert.Contains("label ErrorMsgLabel: 일시적인 오류가 발생했습니다. 잠시 후 다시 시도해 주세요.\n", Play.Do("click SubMenuManager OnPesterConfirmBtnClick"));
    }

    [Fact]
    public void FriendsTabListsWhoPlaysAndAnInviteSentFromItsPopupEarnsATicketOnceKeepingTheCoins()
    {
        Play.SignIn("1001");
        MedalManager medals = MedalManager.GetInstance();
        int coin = medals.Medal[(int)MedalType.Coin];
        int ticket = medals.Medal[(int)MedalType.Ticket];
        // Coin and jewel counts differ, so the coin check below cannot pass by reading the wrong
        // medal.
        Assert.NotEqual(medals.Medal[(int)MedalType.Jewel], coin);
        string screen = Play.Do("click FriendTabUI OnFriendInviteTabClick");
        // On the invite tab, only the first friend's row has an invite button.
        Assert.Contains("row FriendItem(Clone)#1: 하은 | picture blank.png | [OnInviteBtnClick]\n", screen);
        Assert.Contains("row FriendItem(Clone)#2: 도윤 | picture blank.png\n", screen);
        // Scrolled out of view and back, 도윤's row still has no invite button.
        FriendItem blocked = Online.Find("FriendItem(Clone)#2").GetComponent<FriendItem>();
        // Culling off and back on redraws the row, and the button must stay hidden.
        blocked.SetCulling(false);
        blocked.SetCulling(true);
        Assert.Contains("row FriendItem(Clone)#2: 도윤 | picture blank.png\n", Play.Do("show"));

        Assert.Contains("label InviteNameLabel: 하은\n", Play.Do("click FriendItem(Clone)#1 OnInviteBtnClick"));
        // Confirming the invite opens the ticket reward popup. Confirming that adds one ticket and
        // leaves coins unchanged.
        Assert.Contains("label TicketInviteLabel:", Play.Do("click SubMenuManager OnInviteConfirmBtnClick"));
        Assert.Contains("label TicketCountLabel: " + (ticket + 1) + "\n", Play.Do("click SubMenuManager OnTicketInviteConfirmBtnClick"));
        Assert.Equal(ticket + 1, medals.Medal[(int)MedalType.Ticket]);
        Assert.Equal(coin, medals.Medal[(int)MedalType.Coin]);
        // A second invite to the same friend is refused at the reward step with the
        // already-received error.
        Play.Do("click FriendItem(Clone)#1 OnInviteBtnClick");
        Play.Do("click SubMenuManager OnInviteConfirmBtnClick");
        Assert.Contains("label ErrorMsgLabel: 이미 받은 보상입니다.\n", Play.Do("click SubMenuManager OnTicketInviteConfirmBtnClick"));

        // The view tab lists the friends who play the game.
        screen = Play.Do("click FriendTabUI OnFriendViewTabClick");
        Assert.Contains("row AppFriendItem(Clone)#1: 서연 | picture blank.png\n", screen);
        Assert.Contains("row AppFriendItem(Clone)#2: 지호 | picture blank.png\n", screen);
    }
}
