/*
 * Plays whole games through Play. Play.Start picks the mode, Play.Column lays cards into a column,
 * "drag" names a source column, a card position and a target column, "deal" deals from the stock,
 * and "seconds" advances time. Assertions read the rendered screen, PlayerPrefs and UnityHost's
 * log, sometimes after reaching into a manager's state directly.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs around a game: its end and results, new game and retry, and the mission flow.
/// </summary>
public class GameFlowTests
{
    [Fact]
    public void LastStackLeadsThroughTheResultsToTheirConfirmAndWritesLevelAndExp()
    {
        Play.Start("game highscore");
        // Each suit runs from king down to two in columns 0 to 3, and aces wait in columns 4 to 6.
        // The three ace drags complete three suits, and after a deal the final drag completes the
        // last stack and ends the game.
        Play.Column(0, Play.Run('S', 13, 2));
        Play.Column(1, Play.Run('H', 13, 2));
        Play.Column(2, Play.Run('D', 13, 2));
        Play.Column(3, Play.Run('C', 13, 2));
        Play.Column(4, "AS");
        Play.Column(5, "AH");
        Play.Column(6, "AD");
        Play.Do("drag 4 0 0");
        Play.Do("drag 5 0 1");
        Play.Do("drag 6 0 2");
        Play.Do("deal");
        Play.Do("drag 0 0 3");

        // Three seconds in, the clear message shows; twelve more let the results play through.
        Assert.Contains("label SuccessDescLabel: 게임 클리어!\n", Play.Do("seconds 3"));
        string screen = Play.Do("seconds 12");
        Assert.Contains("label TurnOrTimeLabel: 96턴\n", screen);
        Assert.Contains("label WinExpLabel: +100\n", screen);
        // A level-1 player with less than level 1's 180 exp sees no level-up.
        Assert.Contains("label LevelLabel: Lv. 1\n", screen);
        Assert.Null(GameObject.Find("LevelUpSprite"));
        Assert.DoesNotContain("play LevelUp_00", UnityHost.Log);
        // What the score submission would send as lvup.
        Assert.False((bool)typeof(ResultUI).GetField("isLevelUp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Play.Get<ResultUI>("ResultUI")));
        Assert.Contains("label OverRankTitleLabel: 일간 랭크\n", screen);

        // Three confirms step through the rank screens to total-rank registration, during which
        // the exit button is hidden. Cancelling brings it back, and level 1 with 100 exp is saved.
        Play.Do("click ResultUI OnOverRankConfirmBtnClick");
        Play.Do("click ResultUI OnOverRankConfirmBtnClick");
        Assert.Contains("label TotalRankRegTitle:", Play.Do("click ResultUI OnOverRankConfirmBtnClick"));
        Assert.DoesNotContain("ResultUI OnResultExitBtnDown", Play.Do("show"));
        Assert.Contains("ResultUI OnResultExitBtnDown", Play.Do("click ResultUI OnTotalRankRegCancelBtnClick"));
        Assert.Equal(1, PlayerPrefs.GetInt("HS_Level"));
        Assert.Equal(100, PlayerPrefs.GetInt("HS_Exp"));

        Play.Do("click ResultUI OnResultExitBtnDown");
        // Exiting loads the lobby scene.
        Assert.Contains("play Lobby", UnityHost.Log);
    }

    [Fact]
    public void SkipTappedInTheFrameATweenEndsLeavesNoBonusOut()
    {
        Play.Start("game highscore");
        // Spades, hearts and diamonds are complete from king to ace, clubs lacks only its ace, and
        // dragging that ace ends the game.
        Play.Column(0, Play.Run('S', 13, 1));
        Play.Column(1, Play.Run('H', 13, 1));
        Play.Column(2, Play.Run('D', 13, 1));
        Play.Column(3, Play.Run('C', 13, 2));
        Play.Column(4, "AC");
        Play.Do("drag 4 0 3");
        ResultUI result = Play.World.uiManager.resultUI;
        // Steps one second at a time until the results reach the remaining-turn tween, giving up
        // at ten seconds of game time.
        while (result.State != ResultUI.ResultState.RemainTurnOrTime && Time.time < 10f)
        {
            UnityHost.Step(1);
        }

        // The turn tween ends, its callback moving on to the turn bonus, and skip is tapped.
        result.gameObject.SendMessage("CompleteRemainTween");
        Play.Do("click ResultUI OnResultEventSkip");
        string screen = Play.Do("seconds 12");
        // The shown score must equal Score's total, formatted with thousands separators, so the
        // skip dropped no pending bonus.
        Assert.Equal(global::Score.self.GetScore().ToString("n0"), Play.Label(screen, "ResultScoreLabel"));
    }

    [Fact]
    public void LevelsGainedStopAtTheLastLevel()
    {
        Play.Start("game highscore");
        ExpManager exp = ExpManager.GetInstance();
        // At level 99 a huge gain adds just one level, reaching 100, and afterwards no further
        // level can be added.
        PlayerPrefs.SetInt("HS_Level", 99);

        Assert.Equal(1, exp.GetAddLevel(1000000000));
        exp.SetLevelUp(1000000000);
        Assert.Equal(100, exp.GetLevel());
        Assert.Equal(0, exp.GetAddLevel(0));
    }

    [Fact]
    public void NewGameAndRetryShowTheNoMedalMenuWithoutMedals()
    {
        Play.Start("game highscore");
        // With no medals, both new game and retry open the no-medal menu rather than a purchase
        // confirm.
        Play.Do("click GameMainUI OnGameMenuBtnClick");

        string screen = Play.Do("click GameMenuUI OnNewGameBtnClick");
        Assert.Contains("label MedalEmptyText:", screen);
        Assert.DoesNotContain("BuyConfirm", screen);

        // Closing it removes the menu before retry is tried.
        Assert.DoesNotContain("MedalEmptyText", Play.Do("click SubMenuInGameUI OnCloseBtnClick"));
        Assert.Contains("label MedalEmptyText:", Play.Do("click GameMenuUI OnRetryGameBtnClick"));
    }

    [Fact]
    public void RetryWithACoinDealsTheSameGameAndRestartsTheCoinRecharge()
    {
        // The starting table is kept to compare with the retried game.
        string start = Play.Table(Play.Start("game highscore"));
        // As a sign-in leaves them after a slot extension: seven coins in eight slots.
        MedalManager medals = MedalManager.GetInstance();
        medals.InitMedal(0, 0, 0, 7);
        medals.MedalSlotCount = 8;
        // A deal changes the table, so matching the start afterwards shows the retry dealt the
        // game again from its beginning.
        Play.Do("deal");
        Play.Do("click GameMainUI OnGameMenuBtnClick");

        string screen = Play.Do("click GameMenuUI OnRetryGameBtnClick");
        Assert.Contains("label CoinMedalCount: 7\n", screen);
        // Paying with a coin drops seven to six and restores the 24-card stock. With fewer coins
        // than slots, the recharge timer is running again.
        Play.Do("click MedalSelectInGameUI OnCoinMedalBtnClick");

        screen = Play.Do("seconds 3");
        Assert.Equal(start, Play.Table(screen));
        Assert.Contains("stock: 24\n", screen);
        Assert.Equal(6, medals.Medal[(int)MedalType.Coin]);
        Assert.True(medals.isRemainTime);
    }

    [Fact]
    public void NewMissionGameDealsAtOnceAndUndoesNothingOfTheOldGame()
    {
        // Mission 2 begins after its explain screen and two seconds of dealing.
        Play.Start("game mission 2");
        Play.Do("click MissionExplainUI OnMissionStartBtnDown");
        Play.Do("seconds 2");
        Play.Do("deal");
        Play.Do("click GameMainUI OnGameMenuBtnClick");

        Play.Do("click GameMenuUI OnNewGameBtnClick");
        // A new game deals at once: three seconds later the stock is back to 11 and the turn count
        // is 0.
        string screen = Play.Do("seconds 3");
        Assert.Contains("stock: 11\n", screen);
        Assert.Contains("label TurnLabel: 0\n", screen);

        // Undo right after changes nothing. The stacks stay empty, there is no joker and the score
        // stays 0, so none of the old game's moves are undone.
        string after = Play.Do("click UIManager OnUndoBtnDown");
        Assert.Equal(Play.Table(screen), Play.Table(after));
        Assert.Contains("stock: 11\nstacks: - | - | - | -\njoker: -\nscore: 0\n", after);
    }

    [Fact]
    public void GoalsOfAnySuitBuildAreMetByALaterSuitsBuildAndNotWithoutOne()
    {
        Play.Start("game mission 2");
        Play.Do("click MissionExplainUI OnMissionStartBtnDown");
        Play.Do("seconds 2");
        Mission mission = MissionManager.Instance.Mission;
        // All four suits become goals for the main, two-star and three-star checks, and both star
        // rules ask for suit builds. Before any move, neither the mission nor any sub-mission is
        // met.
        mission.suitMatch = mission.twoStarsuitMatch = mission.threeStarsuitMatch = new[] { true, true, true, true };
        mission.twoStarRule = mission.threeStarRule = SubMissionRule.MATCH_SUIT;
        Assert.False(MissionManager.Instance.EnableMissionSuccess(0, 0, 0));
        Assert.Equal(0, MissionManager.Instance.EnableSubMission(0, 0, 0));

        // Spades and clubs make colour builds; only hearts make a suit build.
        Play.Column(0, Play.Run('H', 13, 2));
        Play.Column(1, "AH");
        Play.Column(2, "KS", "QC", "JS", "TC", "9S", "8C", "7S", "6C", "5S", "4C", "3S", "2C");
        Play.Column(3, "AS");
        Play.Column(4, "KC", "QS", "JC", "TS", "9C", "8S", "7C", "6S", "5C", "4S", "3C", "2S");
        Play.Column(5, "AC");
        Play.Do("drag 3 0 2");
        Play.Do("drag 5 0 4");
        Play.Do("drag 1 0 0");
        Assert.Contains("label MissionSuccessText: 미션 성공\n", Play.Do("seconds 3"));
        // Completing the hearts run after the two colour builds meets the mission and both
        // sub-missions, so EnableSubMission returns 2.
        Assert.Equal(2, MissionManager.Instance.EnableSubMission(0, 0, 0));
    }

    [Fact]
    public void NewMissionGamesClockRunsAloneAtItsPace()
    {
        Play.Start("game mission");
        Play.Do("click MissionExplainUI OnMissionStartBtnDown");
        Play.Do("seconds 5");
        Play.Do("click GameMainUI OnGameMenuBtnClick");
        // After five seconds of the old game, the new game's clock starts from zero and counts one
        // second per second, so ten seconds shows 00:10.
        Play.Do("click GameMenuUI OnNewGameBtnClick");

        Assert.Contains("time: 00:10\n", Play.Do("seconds 10"));
    }

    [Fact]
    public void MissionShowsItsGoalsPlaysToItsResultAndGoesOnToTheNext()
    {
        string screen = Play.Start("game mission");
        Assert.Contains("label MissionTitleLabel: 미션 1 : 스페이드 모으기\n", screen);
        Assert.Contains("label MissionGoal1: 서브 : 10턴 안에 성공\n", screen);
        Assert.Contains("MissionExplainUI OnMissionStartBtnDown", screen);

        Play.Do("click MissionExplainUI OnMissionStartBtnDown");
        // Starting deals six columns of one face-up card each.
        Assert.Equal(6, Play.World.rowDecks.FindAll(d => d.Cards.Count == 1 && d.TopCard.Visible).Count);
        // The explain screen pauses the game, and closing it resumes play.
        screen = Play.Do("click GameWorld OnMissionExplainBtnDown");
        Assert.Contains(", paused\n", screen);
        Assert.Contains("GameWorld OnMissionExplainCloseBtnDown", screen);
        Assert.DoesNotContain("paused", Play.Do("click GameWorld OnMissionExplainCloseBtnDown"));

        for (int n = 5; n >= 1; n--)
        {
            // For n = 5 the 5 of spades goes onto the 6, and so on until n = 1 puts the ace onto
            // the 2. The six-card spade run then shows as one stack topped by the 6.
            Play.Do("drag " + Play.Col("A23456"[n - 1] + "S") + " 0 " + Play.Col("A23456"[n] + "S"));
        }
        screen = Play.Do("seconds 1");
        Assert.Contains("stacks: 6S x6 | - | - | -\n", screen);
        Assert.Contains("label MissionSuccessText: 미션 성공\nlabel MissionScoreLabel: 12300\n", screen);
        // Clearing saves MissionClear and Mission1_1 as 1. Next then opens mission 2, stores
        // PlayMission as 2, and its deal leaves 11 cards in the stock.
        Assert.Equal(1, PlayerPrefs.GetInt("MissionClear"));
        Assert.Equal(1, PlayerPrefs.GetInt("Mission1_1"));

        screen = Play.Do("click MissionResultUI OnNextBtnClick");
        Assert.Contains("label MissionTitleLabel: 미션 2 : 하트 무늬 빌드\n", screen);
        Assert.Equal(2, PlayerPrefs.GetInt("PlayMission"));
        Play.Do("click MissionExplainUI OnMissionStartBtnDown");
        Assert.Contains("stock: 11\n", Play.Do("seconds 2"));
    }
}
