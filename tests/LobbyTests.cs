/*
 * Runs lobby flows end to end against the shared GameServer and checks what the rank tabs, result
 * screens and singletons show. Most tests call Play.NewWeek first, so the server's boards hold
 * only that test's games. They then sign one or more of the users 1001 to 1004 in and win a game
 * with Play.Win, which lays out the same table every time. Because of that, expected rank rows are
 * built from the result screen's own labels rather than from fixed numbers. Each further sign-in
 * restarts the engine, so whatever shows afterwards came back from the server.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby's jobs against the server stand-in: the rank tabs, games started from the lobby and
/// what their end sends and shows, replays and matches, and the rewards.
/// </summary>
public class LobbyTests
{
    [Fact]
    public void RankTabsShowTheStoredScoresLevelsAndPicturesOfThePlayerAndFriends()
    {
        Play.NewWeek();
        Play.SignIn("1002");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Play.Do("click GameStartUI OnCoinMedalBtnClick");
        // The friend, 1002, plays first, so that 1001's boards later hold both games.
        string friend = Play.Win();
        Play.SignIn("1001");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Play.Do("click GameStartUI OnCoinMedalBtnClick");
        string mine = Play.Win();
        // Substring(4) drops the level label's first four characters and keeps the part that the
        // rank rows show.
        string friendRow = " | 서연 | " + Play.Label(friend, "LevelLabel").Substring(4) + " | " + Play.Label(friend, "ResultScoreLabel") + " | picture blank.png";
        string myRow = " | 민준 | " + Play.Label(mine, "LevelLabel").Substring(4) + " | " + Play.Label(mine, "ResultScoreLabel") + " | picture blank.png\n";

        Play.SignIn("1001");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        // The individual tab lists the player's own games by score.
        Assert.Contains(" | 민준 | " + Play.Label(mine, "ResultScoreLabel") + " |", Play.Do("click RankTabUI OnIndividualTabClick"));
        string screen = Play.Do("click RankTabUI OnDailyTabClick");
        // A friend's row ends with the match-or-medal button; the player's own row has none.
        Assert.Contains(friendRow + " | [OnMatchOrMedalBtnClick]\n", screen);
        Assert.Contains(myRow, screen);
        Assert.Contains(myRow, Play.Do("click RankTabUI OnWeeklyTabClick"));
        screen = Play.Do("click RankTabUI OnTotalTabClick");
        // The total tab shows both games under the anonymous name, since Win was called without a
        // rank name.
        Assert.Contains(" | 익명 | " + Play.Label(friend, "ResultScoreLabel") + " | [OnMatchOrMedalBtnClick]\n", screen);
        Assert.Contains(" | 익명 | " + Play.Label(mine, "ResultScoreLabel") + "\n", screen);
    }

    [Fact]
    public void TotalRankScrollsToTheEndOfAListShorterThanAHundred()
    {
        Play.SignIn("1001");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        // Both counts are under a hundred, so the whole list is shown and the last row is the
        // list's end.
        foreach (int count in new[] { 14, 15 })
        {
            // The list is refilled in place before the tab opens, so the tab builds its rows from
            // these entries, with scores falling from 10000.
            List<TotalRankObject> list = RankManager.GetInstance().totalRankList[(int)RankType.HighScore];
            list.Clear();
            for (int i = 0; i < count; i++)
            {
                list.Add(new TotalRankObject { uid = "9" + i, name = "n" + i, score = (10000 - i).ToString(), lv = "1" });
            }
            Play.Do("click RankTabUI OnTotalTabClick");
            AddTotalRankItem total = Play.Get<AddTotalRankItem>("AddTotalRankItem");
            Vector4 clip = total.parentPanel.clipRange;
            // Setting the clip range's y to -3000 moves the panel's view far past the end, so the
            // item has to lay out rows up to the last one.
            total.parentPanel.clipRange = new Vector4(clip.x, -3000f, clip.z, clip.w);
            string screen = Play.Do("frames 30");
            Assert.DoesNotContain("error: ", screen);
            // The last row carries the count as its rank and the last name; with 14 entries it
            // reads ": 14 | n13 | ".
            Assert.Contains(": " + count + " | n" + (count - 1) + " | ", screen);
        }
    }

    [Fact]
    public void HighScoreGameSpendsItsMedalAndEndsWithRankPopupsANamedTotalRankAndItsSubmission()
    {
        Play.NewWeek();
        Play.SignIn("1002");
        // Read after sign-in, so this is the count the server gave.
        int bronze = MedalManager.GetInstance().Medal[(int)MedalType.Bronze];
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Assert.Contains("mode: HighScore", Play.Do("click GameStartUI OnBronzeMedalBtnClick"));
        Assert.Equal(bronze - 1, MedalManager.GetInstance().Medal[(int)MedalType.Bronze]);

        // Win registers the total rank under the given name rather than anonymously.
        string screen = Play.Win("챔피언");
        Assert.Contains("stars: 1\n", screen);
        // The personal records are all of the player's; the week's boards hold only this game.
        Assert.Matches("label OverRankDescLabel:  이번 게임 결과가 하이스코어 리그에서 개인 기록 [0-9]+위에 등록됩니다\n", screen);
        foreach (string rank in new[] { "일간 랭크", "주간 랭크", "통산 랭크" })
        {
            Assert.Contains("label OverRankDescLabel:  이번 게임 결과가 하이스코어 리그에서 " + rank + " 1위에 등록됩니다\n", screen);
        }
        // The first row of the big total list: rank 1, the registered name and the score from the
        // result label.
        string row = "row TotalRankBigItem(Clone)#1: 1 | 챔피언 | " + Play.Label(screen, "ResultScoreLabel") + "\n";
        Play.Do("click ResultUI OnResultExitBtnDown");
        Assert.Contains(row, Play.Do("click RankTabUI OnTotalTabClick"));
        // After a fresh sign-in the same row shows, so both the name and the score were kept on
        // the server.
        Play.SignIn("1002");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Assert.Contains(row, Play.Do("click RankTabUI OnTotalTabClick"));
    }

    [Fact]
    public void TimeAttackGameFromTheLobbyAddsExpAndTheLevelIsKeptAtTheNextSignIn()
    {
        Play.NewWeek();
        Play.SignIn("1003");
        int silver = MedalManager.GetInstance().Medal[(int)MedalType.Silver];
        Play.Do("click GameStartUI OnTimeAttackBtnClick");
        Assert.Contains("mode: TimeAttack", Play.Do("click GameStartUI OnSilverMedalBtnClick"));
        Assert.Equal(silver - 1, MedalManager.GetInstance().Medal[(int)MedalType.Silver]);
        Assert.Contains("이번 게임 결과가 타임어택 리그에서 일간 랭크 1위에 등록됩니다", Play.Win());
        string lobby = Play.Do("click ResultUI OnResultExitBtnDown");
        // Cuts the lobby line from "TA Lv." up to " | gold". A new account reads "TA Lv. 1 exp 0",
        // so any other text means exp was gained.
        string level = lobby.Substring(lobby.IndexOf("TA Lv."), lobby.IndexOf(" | gold") - lobby.IndexOf("TA Lv."));
        Assert.NotEqual("TA Lv. 1 exp 0", level);

        // A fresh sign-in shows the same level text, so the server kept the exp.
        Assert.Contains(level + " |", Play.SignIn("1003"));
    }

    [Fact]
    public void MissionFromTheLobbyAndTheAppReviewGiveJewelsAndKeepTheCoins()
    {
        Play.SignIn("1003");
        MedalManager medals = MedalManager.GetInstance();
        int coin = medals.Medal[(int)MedalType.Coin];
        int jewel = medals.Medal[(int)MedalType.Jewel];
        Assert.NotEqual(jewel, coin);
        Assert.Contains("label MissionTitleLabel: 미션 1 : 스페이드 모으기\n", Play.Do("click GameStartUI OnMissionStartBtnClick"));
        Play.Do("click MissionExplainUI OnMissionStartBtnDown");
        // Drags the spades down from n=5 to n=1. Each step takes card "A23456"[n-1] onto the
        // column of "A23456"[n]: first 5S onto 6S, and last AS onto 2S. Play.Col looks each column
        // up by the card that lies in it.
        for (int n = 5; n >= 1; n--)
        {
            Play.Do("drag " + Play.Col("A23456"[n - 1] + "S") + " 0 " + Play.Col("A23456"[n] + "S"));
        }
        Assert.Contains("label MissionSuccessText: 미션 성공\n", Play.Do("seconds 1"));
        // The mission is over and the lobby's coin count is the same as before it.
        Assert.Contains(" coin " + coin + "/", Play.Do("click MissionResultUI OnExitBtnClick"));
        // The mission gives 3 jewels; the app recommendation then adds 5 more, for 8 in all.
        Assert.Equal(jewel + 3, medals.Medal[(int)MedalType.Jewel]);

        Assert.Contains(" coin " + coin + "/", Play.Do("click ConnectionInfo RequestAppRecommend"));
        Assert.Equal(jewel + 8, medals.Medal[(int)MedalType.Jewel]);
    }

    [Fact]
    public void LoginRewardAndLeagueRewardsAreAllShownAfterTheGame()
    {
        Play.NewWeek();
        // The attendance reward is queued on the server for 1002 before sign-in and shows among
        // the pop-ups after the game.
        Play.Server.AddEventReward("1002", "출석 보상", "매일 접속 보상", 1, 0, 0, 0, 0, 0);
        Play.SignIn("1002");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Play.Do("click GameStartUI OnCoinMedalBtnClick");
        // A player whose records fill the whole personal list is the league's master.
        foreach (UserScoreObject record in RankManager.GetInstance().playerRank[(int)RankType.HighScore])
        {
            // Every record is marked as the player's, so both the master and the half-master
            // rewards show.
            record.isPlayer = true;
        }

        string screen = Play.Win();
        Assert.Contains("label RewardTitleLabel: 출석 보상\n", screen);
        Assert.Contains("label RewardDescLabel: highscore master\n", screen);
        Assert.Contains("label RewardDescLabel: highscore half_master\n", screen);
    }

    [Fact]
    public void ReplayOfAFriendsGameLoadsAsSavedAndALostMatchAgainstItIsRecordedAndNotOfferedAgain()
    {
        Play.NewWeek();
        Play.SignIn("1002");
        Play.Do("click GameStartUI OnTimeAttackBtnClick");
        Play.Do("click GameStartUI OnCoinMedalBtnClick");
        // The commas are removed so the score can be compared with the target label of the later
        // match.
        string score = Play.Label(Play.Win(), "ResultScoreLabel").Replace(",", "");
        ReplayMode replay = ReplayMode.GetInstance();
        // Copies of the dealer, move and arrival lists are taken, because the next sign-in
        // restarts the engine.
        List<int>[] saved = { new List<int>(replay.dealerCardList), new List<int>(replay.moveIndex), new List<int>(replay.arrivalDeckIndex) };

        Play.SignIn("1001");
        Play.Do("click GameStartUI OnTimeAttackBtnClick");
        string row = Play.Row(Play.Do("click RankTabUI OnDailyTabClick"), "서연");
        Assert.Contains("label ReplayNameLabel: 서연\n", Play.Do("click " + row + " OnReplayStart"));
        // The replay loaded from the server equals the three saved lists, element by element.
        Assert.Equal(saved, ReplayMode.GetInstance().replayDataInfo.replayData);
        Assert.Contains("mode: Replay", Play.Do("click SubMenuManager OnReplayStartBtnClick"));

        // Ends the replay and returns to the lobby so that a match can be asked.
        Play.Do("click GameMainUI OnGameEndBtnClick");
        Play.Do("click GameStartUI OnTimeAttackBtnClick");
        row = Play.Row(Play.Do("click RankTabUI OnDailyTabClick"), "서연");
        Assert.Contains("label MatchNameLabel: 서연\n", Play.Do("click " + row + " OnMatchOrMedalBtnClick"));
        Play.Do("click SubMenuManager OnMatchStartBtnClick");
        Assert.Equal(GameSubType.Match, GameMgr.self.gameSubType);
        // A minute gone on the clock costs far more than the same game can make up.
        Play.Do("seconds 60");
        string screen = Play.Win();
        // The match's target is the friend's score from the first game.
        Assert.Equal(score, Play.Label(screen, "TargetScoreLabel"));
        Assert.Contains("label MatchLoseText: 패배\n", screen);

        Play.Do("click ResultUI OnResultExitBtnDown");
        Play.Do("click GameStartUI OnTimeAttackBtnClick");
        string board = Play.Do("click RankTabUI OnDailyTabClick");
        // The player's daily row now shows the lost match's score; the pipes are escaped for the
        // regex.
        Assert.Matches(" \\| 민준 \\| [0-9]+ \\| " + Play.Label(screen, "ResultScoreLabel") + " \\| picture blank.png\n", board);
        screen = Play.Do("click " + Play.Row(board, "서연") + " OnMatchOrMedalBtnClick");
        Assert.Contains("label MatchNameLabel: 서연\n", screen);
        // Without the start button, the lost match against the same game cannot be played again.
        Assert.DoesNotContain("OnMatchStartBtnClick", screen);
    }

    [Fact]
    public void KeptReplayStillHoldsItsMovesAfterAMatchIsAsked()
    {
        Play.Start("game highscore");
        ReplayMode replay = ReplayMode.GetInstance();
        // A replay for 1002 at score 300, kept in the list, whose move list holds just 0.
        ReplayDataInfo kept = new ReplayDataInfo { uid = "1002", score = "300" };
        kept.replayData = new[] { new List<int> { 7 }, new List<int> { 0 }, new List<int> { 5 } };
        replay.replayDataList.Add(kept);

        // Loads the replay, asks for a match on the same game, then loads the replay again. The
        // assert checks that the match request left the kept entry's moves as they were.
        replay.LoadReplayData(RankType.HighScore, "1002", 300);
        replay.LoadMatchData(RankType.HighScore, "1002", 300);
        replay.LoadReplayData(RankType.HighScore, "1002", 300);
        Assert.Equal(new[] { 0 }, replay.replayDataInfo.replayData[1]);
    }

    [Fact]
    public void ReplaysOfWonGamesWhoseRunsMixColoursStackThemAndReachTheResults()
    {
        Play.NewWeek();
        foreach (string league in new[] { "TimeAttack", "HighScore" })
        {
            Play.SignIn("1002");
            Play.Do("click GameStartUI On" + league + "BtnClick");
            Play.Do("click GameStartUI OnCoinMedalBtnClick");
            string score = Play.Label(Play.Win(), "ResultScoreLabel").Replace(",", "");
            // Replaces the game's replay on the server with one whose runs mix colours, under this
            // league and the score just won.
            Play.SaveMixedRunsReplay((RankType)System.Enum.Parse(typeof(RankType), league), int.Parse(score));

            Play.SignIn("1001");
            Play.Do("click GameStartUI On" + league + "BtnClick");
            Play.Do("click " + Play.Row(Play.Do("click RankTabUI OnDailyTabClick"), "서연") + " OnReplayStart");
            Play.Do("click SubMenuManager OnReplayStartBtnClick");
            // A hundred seconds lets the replay play all its moves, ending with each king's
            // 13-card stack and the results.
            string screen = Play.Do("seconds 100");
            Assert.Contains("stacks: KS x13 | KH x13 | KD x13 | KC x13\n", screen);
            Assert.Contains("label ResultScoreLabel: ", screen);
        }
    }
}
