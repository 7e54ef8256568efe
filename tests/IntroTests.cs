/*
 * Drives the example through its intro screen and checks each step through the screen text that
 * Play.Do returns and through the game's singletons. Each test begins with Play.Start or
 * Play.SignIn, which give it fresh PlayerPrefs and a fresh engine. The device file passed after
 * the user id holds the native sign-in state, and reusing it is how a returning user skips the
 * terms. Online starts talk to the one GameServer that Play keeps for the whole run, so any static
 * a test changes on it is set back before the test ends.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The intro's jobs, signed in to the server stand-in through the native stand-in: the terms,
/// the Kakao and server sign-in into the lobby, a returning user, the error popups, the update
/// check and the back key.
/// </summary>
public class IntroTests
{
    [Fact]
    public void NewUserAcceptsTheTermsAndSignsInToTheLobbyWithTheServersAccount()
    {
        // A new device file means nobody has signed in yet, so the terms show once the
        // three-second splash is over.
        string screen = Play.Start("intro 1004 " + Play.Device());
        Assert.Contains("label IntroLogoLabel:", screen);
        screen = Play.Do("seconds 3");
        Assert.Contains("check ClauseCheckBox: off", screen);
        // The confirm button is missing with no box checked, and still missing with one box
        // checked; it appears only once both boxes are on.
        Assert.DoesNotContain("OnClauseConfirmBtnClick", screen);
        Assert.DoesNotContain("OnClauseConfirmBtnClick", Play.Do("check ClauseCheckBox"));
        Assert.Contains("IntroMode OnClauseConfirmBtnClick", Play.Do("check InfoCheckBox"));
        Assert.Contains("IntroMode OnKakaoLoginBtnClick", Play.Do("click IntroMode OnClauseConfirmBtnClick"));
        // The update label is found by name before the click, while the login UI is still on
        // screen, so its text can be read after sign-in has moved on to the lobby.
        UILabel loading = Play.Get<KakaoLoginUI>("KakaoLoginUI").updateCheckUI.updateLogLabel;

        screen = Play.Do("click IntroMode OnKakaoLoginBtnClick");
        Assert.Equal("친구 목록을 로딩중...", loading.text);
        // A brand-new account from GameServer: level 1 with no exp in both leagues, the medal
        // counts shown and 5 of 5 coins.
        Assert.Contains("lobby: TimeAttack | HS Lv. 1 exp 0 | TA Lv. 1 exp 0 | gold 1 silver 2 bronze 3 coin 5/5 | jewel 0 ticket 0\n", screen);
        Assert.NotEqual("", ConnectionInfo.GetInstance().userInfo.otp);
        Assert.True(ConnectionInfo.GetInstance().userInfo.isMedalPesterState);
        KakaoManager kakao = KakaoManager.GetInstance();
        Assert.Equal("하은", kakao.localUserInfo.nickname);
        // The app friends come back in user-id order, and the signed-in user 1004 is among them.
        Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, kakao.appFriendList.ConvertAll(f => f.user_id));
        Assert.Equal("도윤", kakao.friendList[0].nickname);
        Assert.NotNull(NativeActivity.Kept.gkey);
    }

    [Fact]
    public void ReturningUserSkipsTheTermsAndLogoutGoesBackToTheIntro()
    {
        string device = Play.Device();
        // Signs 1001 in on a device that is kept, then logs out, which returns the game to the
        // intro logo.
        Play.SignIn("1001", device);
        Assert.Contains("label IntroLogoLabel:", Play.Do("click KakaoManager KakaoLogOutComplete"));
        string screen = Play.Do("seconds 3");
        Assert.DoesNotContain("ClauseCheckBox", screen);
        Assert.Contains("IntroMode OnKakaoLoginBtnClick", screen);
        Assert.Contains("lobby: ", Play.Do("click IntroMode OnKakaoLoginBtnClick"));
        // The friends' totals that the player's friend ranks count are loaded afresh: 서연 and 지호.
        Assert.Equal(2, RankManager.GetInstance().totalScoreList[0].Count);
        Assert.Equal(2, RankManager.GetInstance().clearGameCountList[1].Count);

        // Play.Start deletes the old PlayerPrefs, so only the device file carries over here. The
        // skipped terms therefore come from the native state, not from prefs.
        Play.Start("intro 1001 " + device);
        screen = Play.Do("seconds 3");
        Assert.DoesNotContain("ClauseCheckBox", screen);
        Assert.Contains("lobby: ", Play.Do("click IntroMode OnKakaoLoginBtnClick"));
    }

    [Fact]
    public void SignInErrorsShowTheRetryPopupWhoseRetrySignsInOnceTheServerAnswers()
    {
        // DeadServer is a local port nothing listens on, so the account request fails at once.
        Play.Start("intro 1001 " + Play.Device(), Play.DeadServer);
        Play.Do("seconds 3");
        Play.Do("check ClauseCheckBox");
        Play.Do("check InfoCheckBox");
        Play.Do("click IntroMode OnClauseConfirmBtnClick");
        string screen = Play.Do("click IntroMode OnKakaoLoginBtnClick");
        Assert.Contains("label LoginErrorDescLabel: 계정 정보를 불러오는데 실패했습니다\n", screen);
        Assert.Contains("buttons: LoginErrorUI OnErrorConfirmBtnClick | LoginErrorUI OnErrorCancelBtnClick", screen);
        // No "error: " line means the failure showed as the popup and was not left unhandled.
        Assert.DoesNotContain("error: ", screen);
        // Starts a GameServer on the dead port only for the retry click; disposing it afterwards
        // makes that port fail again for later tests.
        using (GameServer.Start(new System.Uri(Play.DeadServer).Port))
        {
            screen = Play.Do("click LoginErrorUI OnErrorConfirmBtnClick");
        }
        Assert.Contains("lobby: TimeAttack | HS Lv. 1 exp 0 | TA Lv. 1 exp 0 | gold 1 silver 2 bronze 3 coin 5/5 | jewel 0 ticket 0\n", screen);

        Play.Start("intro 1001 " + Play.Device());
        Play.Do("seconds 3");
        // This time the server is up and only the native login fails, once; the retry from the
        // same popup then reaches the lobby.
        NativeActivity.FailNextLogin = true;
        screen = Play.Do("click IntroMode OnKakaoLoginBtnClick");
        Assert.Contains("label LoginErrorDescLabel: 계정 정보를 불러오는데 실패했습니다\n", screen);
        Assert.DoesNotContain("lobby: ", screen);
        Assert.Contains("lobby: ", Play.Do("click LoginErrorUI OnErrorConfirmBtnClick"));
    }

    [Fact]
    public void ForcedUpdateEndsTheSignInAndAnAdvisedOneWaitsForItsConfirm()
    {
        try
        {
            // The shared server reports 1.1.0, which gives the forced-update popup. Its confirm
            // opens the market url, which UnityHost logs, and the sign-in never goes on to the
            // lobby.
            GameServer.Version = "1.1.0";
            string screen = Play.SignIn("1001");
            Assert.Contains("label GameEndErrorDescLabel: 중요 업데이트가 있습니다. 최신 버전으로 업데이트를 해주세요\n", screen);
            Play.Do("click GameEndErrorPanel OnErrorConfirmBtnClick");
            Assert.Contains(UnityHost.Log, line => line.StartsWith("open url market://details?id="));
            Assert.DoesNotContain("lobby: ", Play.Do("seconds 3"));

            // With 1.0.1 only the advice popup shows. Sign-in goes on behind it (the update label
            // loads friends), but the lobby waits for the confirm.
            GameServer.Version = "1.0.1";
            screen = Play.SignIn("1001");
            Assert.Contains("label GameAdviceDescLabel: 새로운 업데이트 버전이 있습니다.", screen);
            Assert.Contains("label UpdateLogLabel: 친구 목록을 로딩중...\n", Play.Do("seconds 3"));
            Assert.Contains("lobby: ", Play.Do("click GameAdvicePanel OnErrorConfirmBtnClick"));

            // An older server with a higher minor number asks for nothing.
            GameServer.Version = "0.9.0";
            Assert.Contains("lobby: ", Play.SignIn("1001"));
        }
        finally
        {
            // The server is shared by every test in the run, so without this restore a failed
            // assert would leave all later sign-ins facing the update popups.
            GameServer.Version = "1.0.0";
        }
    }

    [Fact]
    public void BackKeyOpensTheQuitDialogOnceTheSplashIsGone()
    {
        Play.Start("intro 1001 " + Play.Device());
        // During the splash the back key does nothing.
        Assert.DoesNotContain("GameEndLabel", Play.Do("key escape"));
        Play.Do("seconds 3");
        Assert.Contains("label GameEndLabel: 게임을 종료하시겠습니까?\n", Play.Do("key escape"));
        Assert.DoesNotContain("GameEndLabel", Play.Do("click GameEndUI OnCancelBtnClick"));
        // A frame that runs no fixed step (here with time stopped) still sees the key.
        Time.timeScale = 0f;
        Assert.Contains("label GameEndLabel: ", Play.Do("key escape"));
        // Set back at once so that the confirm and the later tests run at normal time.
        Time.timeScale = 1f;
        Play.Do("click GameEndUI OnConfirmBtnClick");
        // The confirm button's quit request is recorded in UnityHost.QuitRequested.
        Assert.True(UnityHost.QuitRequested);
    }

    [Fact]
    public void UnknownCheckAnswerShowsTheTermsAndAGameWithTheServerDownKeepsItsMedalPending()
    {
        Play.Start("intro 1001 " + Play.Device());
        // "yes" is not an answer the intro knows, so it falls back to the terms screen.
        Play.Do("click IntroMode AutoLogin yes");
        Assert.Contains("check ClauseCheckBox", Play.Do("show"));

        // In a game with the server down, the joker's gold medal stays pending for the next request.
        Play.Start("game highscore");
        // One gold medal is given so that the joker use has a medal to spend.
        MedalManager.GetInstance().Medal[(int)MedalType.Gold] = 1;
        Play.Do("click GameMainUI OpenJokerCardUseUI");
        Play.Do("click GameMainUI JokerCardUseConfirmBtnClick");
        // Polls up to 500 times at 10 ms each, about 5 seconds, while the request is still
        // connecting; against the dead port it ends in RT_ERROR.
        for (int i = 0; i < 500 && RankManager.GetInstance().GetResponseType() == ResponseType.RT_CONNECT; i++)
        {
            System.Threading.Thread.Sleep(10);
        }
        Assert.Equal(ResponseType.RT_ERROR, RankManager.GetInstance().GetResponseType());
        // The pending medal is stored under the Fail_Gold key as the string "1".
        Assert.Equal("1", CustomManager.GetString("Fail_Gold"));
    }
}
