/*
 * Drives the shop and account flows through Play's text commands after signing in a numbered
 * account, then checks MedalManager counters, ConnectionInfo responses and the rendered screen
 * text. Each fact reads the balances it needs before acting and compares deltas afterwards, so
 * none depends on an account's starting balance. NativeActivity and GameServer calls complete and
 * mark purchases, and UnityHost flags record quit requests.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Medals, jewels and the account: the joker card, jewel purchases (paid or not), medals and coin
/// slots bought with jewels, the coin recharge, notices, and leaving the account.
/// </summary>
public class ShopTests
{
    [Fact]
    public void JokerCardIsBoughtWithAGoldMedalAndPlayedOntoAColumn()
    {
        Play.SignIn("1001");
        MedalManager medals = MedalManager.GetInstance();
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Play.Do("click GameStartUI OnCoinMedalBtnClick");
        Play.Do("seconds 3");
        // Read only after the coin-medal start and the three-second wait, so these balances
        // already include whatever the start spent.
        int gold = medals.Medal[(int)MedalType.Gold];
        int coin = medals.Medal[(int)MedalType.Coin];
        Assert.True(gold > 0);

        Assert.Contains("label JokerCardUITitle:", Play.Do("click GameMainUI OpenJokerCardUseUI"));
        string screen = Play.Do("click GameMainUI JokerCardUseConfirmBtnClick");
        Assert.Contains("joker: JK\n", screen);
        Assert.DoesNotContain("GameMainUI OpenJokerCardUseUI", screen);
        Assert.Equal(gold - 1, medals.Medal[(int)MedalType.Gold]);
        // The joker costs exactly one gold medal and leaves the coin count alone.
        Assert.Equal(coin, medals.Medal[(int)MedalType.Coin]);

        // Dropping the joker empties the joker slot and puts a Joker on top of column 0.
        Assert.Contains("joker: -\n", Play.Do("drag J 0 0"));
        Assert.Equal(CardRank.Joker, Play.World.rowDecks[0].TopCard.Rank);
    }

    [Fact]
    public void UnpaidPurchaseChangesNothingAndPaidJewelsBuyMedalsAndACoinSlot()
    {
        Play.SignIn("1002");
        MedalManager medals = MedalManager.GetInstance();
        int jewel = medals.Medal[(int)MedalType.Jewel];
        int gold = medals.Medal[(int)MedalType.Gold];
        int slots = medals.MedalSlotCount;
        // A completed purchase the server never marked as paid leaves the jewel count unchanged,
        // even after two frames.
        NativeActivity.CompletePaidPurchase(20);
        Play.Do("frames 2");
        Assert.Equal(jewel, medals.Medal[(int)MedalType.Jewel]);

        // MarkPaid takes what CompletePaidPurchase returns, so this one purchase is both completed
        // and paid: 20 jewels arrive and one payment report goes out.
        GameServer.MarkPaid(NativeActivity.CompletePaidPurchase(20));
        Play.Do("frames 2");
        Assert.Equal(jewel + 20, medals.Medal[(int)MedalType.Jewel]);
        Assert.Equal(1, NativeActivity.Kept.payments_sent);

        // Traced from jewel+20 to jewel+15, this gold medal costs 5 jewels.
        Play.Do("click IabManager RequestInGameShopMedalPurchase 5 1 0 0 0");
        Assert.Equal(jewel + 15, medals.Medal[(int)MedalType.Jewel]);
        Assert.Equal(gold + 1, medals.Medal[(int)MedalType.Gold]);
        // The slot extension costs 10 jewels (jewel+15 to jewel+5), and the coin display shows the
        // new slot count as both current and maximum.
        string screen = Play.Do("click IabManager RequestMedalSlotExtend");
        Assert.Equal(jewel + 5, medals.Medal[(int)MedalType.Jewel]);
        Assert.Contains(" coin " + (slots + 1) + "/" + (slots + 1) + " ", screen);
    }

    [Fact]
    public void SpentCoinComesBackWhenTheRechargeTimerRunsOut()
    {
        Play.NewWeek();
        Play.SignIn("1001");
        Play.Do("click GameStartUI OnCoinMedalBtnClick");
        Play.Do("seconds 3");
        string screen = Play.Do("click GameMainUI OnGameEndBtnClick");
        MedalManager medals = MedalManager.GetInstance();
        int coin = medals.Medal[(int)MedalType.Coin];
        int remain = medals.RemainTimeSecond;
        Assert.InRange(remain, 1100, 1199);
        // The countdown prints as minutes and zero-padded seconds, so 1150 seconds shows as 19:10.
        Assert.Contains(" coin " + coin + "/5 (next coin in " + remain / 60 + ":" + (remain % 60).ToString("00") + ")", screen);
        Play.Do("seconds 60");
        // Sixty seconds of play take 60 to 70 seconds off the countdown.
        Assert.InRange(medals.RemainTimeSecond, remain - 70, remain - 60);
        // Waiting one second past the remaining time adds one coin, still out of 5.
        Assert.Contains(" coin " + (coin + 1) + "/5 ", Play.Do("seconds " + (medals.RemainTimeSecond + 1)));
    }

    [Fact]
    public void NoticeClosedIsNotShownAtTheNextSignIn()
    {
        Play.Server.AddNotice("점검 안내", "새벽 4시에 점검합니다.", "POPUP");
        Play.SignIn("1003");
        NoticeObject notice = ConnectionInfo.GetInstance().noticesList.Find(n => n.subject == "점검 안내");
        // Closing goes by the notice's idx, looked up by subject from the list loaded at sign-in.
        Play.Do("click ConnectionInfo RequestNoticeClose " + notice.idx);
        Assert.Equal(ResponseType.RT_SUCCESS, ConnectionInfo.GetInstance().GetResponseType());

        // Signing in again reloads noticesList, and the closed notice is absent.
        Play.SignIn("1003");
        Assert.DoesNotContain(ConnectionInfo.GetInstance().noticesList, n => n.subject == "점검 안내");
    }

    [Fact]
    public void LeavingTheAccountQuitsAndTheNextSignInIsRefused()
    {
        // One device id is kept for both sign-ins, so the refused sign-in presents the same device
        // as the one that left.
        string device = Play.Device();
        Play.SignIn("1005", device);
        Play.Do("click ConnectionInfo RequestGameLeave");
        Assert.Equal(ResponseType.RT_SUCCESS, ConnectionInfo.GetInstance().GetResponseType());
        // The Kakao leave completion is what asks the host to quit.
        Play.Do("click KakaoManager KakaoGameLeaveComplete");
        Assert.True(UnityHost.QuitRequested);

        string screen = Play.SignIn("1005", device);
        Assert.Contains("label GameEndErrorDescLabel: 게임 탈퇴된 계정입니다.\n", screen);
        Assert.DoesNotContain("lobby: ", screen);
        // The refusal shows the error panel without reaching the lobby and marks the game blocked;
        // confirming the error quits again.
        Assert.True(NativeActivity.Kept.game_blocked);
        Play.Do("click GameEndErrorPanel OnErrorConfirmBtnClick");
        Assert.True(UnityHost.QuitRequested);
    }
}
