/*
 * Plays the game scene through Play's text commands and UnityHost pointer and frame steps, then
 * reads the rendered screen lines, UnityHost.Log and the live GameWorld, Score and ReplayMode
 * objects. Play.Column sets a column's cards, with a name in parentheses marking a face-down card,
 * and "drag a b c" moves the cards of column a from index b onto column c. Helpers at the end
 * start a medal-paid HighScore game, the second mission, or a short recorded game that the replay
 * facts reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The table jobs of the game scene, played through the example as a player does.
/// </summary>
public class TableTests
{
    [Fact]
    public void StartDealsTheTriangleAndRunsTheTimerInTimeAttack()
    {
        foreach (string mode in new[] { "highscore", "timeattack" })
        {
            string screen = Play.Start("game " + mode);
            // Column i holds i + 1 cards with only the top face up: 28 cards on the table leave 52
            // - 28 = 24 in the stock.
            for (int i = 0; i < 7; i++)
            {
                Deck row = Play.World.rowDecks[i];
                Assert.Equal(i + 1, row.Cards.Count);
                Assert.All(row.Cards, c => Assert.Equal(c == row.TopCard, c.Visible));
            }
            Assert.Contains("stock: 24\n", screen);
            Assert.Contains("label DealerCardCount: 24\n", screen);
            Assert.Equal(GameState.Start, Play.World.GameState);
            // The turn label and the joker button appear only in HighScore, and only TimeAttack
            // prints a time line, which moves after two seconds.
            Assert.Equal(mode == "highscore", screen.Contains("label TurnLabel: 0"));
            Assert.Equal(mode == "highscore", screen.Contains("GameMainUI OpenJokerCardUseUI"));
            string time = Play.Line(screen, "time:");
            if (mode == "timeattack")
            {
                Assert.NotEqual(time, Play.Line(Play.Do("seconds 2"), "time:"));
            }
            else
            {
                Assert.Null(time);
            }
        }
    }

    [Fact]
    public void DealGivesEachColumnACardFromTheStock()
    {
        Play.Start("game highscore");

        string screen = Play.Do("deal");

        for (int i = 0; i < 7; i++)
        {
            Deck row = Play.World.rowDecks[i];
            // Each column gains one card, so 24 - 7 = 17 remain in the stock, and the deal sound
            // is logged.
            Assert.Equal(i + 2, row.Cards.Count);
            Assert.True(row.TopCard.Visible && row.TopCard.IsDragable);
        }
        Assert.Contains("stock: 17\n", screen);
        Assert.Contains("label DealerCardCount: 17\n", screen);
        Assert.Contains("play DealerClick", UnityHost.Log);
    }

    [Fact]
    public void RevealScores300AndAcesMore()
    {
        Play.Start("game highscore");
        Play.Column(0, "(7D)");
        Play.Column(1, "(AS)");
        Play.Column(2, "(AH)");

        string screen = Play.Do("open 0");
        // Revealing 7D scores 300, shown as a popup and as the total.
        Assert.Contains("c0: 7D\n", screen);
        Assert.Contains("label ScoreLabel: +300\n", screen);
        Assert.Contains("score: 300\n", screen);

        screen = Play.Do("open 1");
        // The ace of spades brings 3000 more on top of the 300 reveal, so the total goes from 300
        // to 3300.
        Assert.Contains("score: 3300\n", screen);
        Assert.Contains("label AceCardDescLabel: ♠에이스 카드 [FFEE00]+ 3000[-]점", screen);

        // Opening AH raises the total by 1500, from 3300 to 4800.
        Assert.Contains("score: 4800\n", Play.Do("open 2"));
    }

    [Fact]
    public void DragMovesACardOrARunAndRefusedDropsGlideBack()
    {
        Play.Start("game highscore");
        Play.Column(0, "TS");
        Play.Column(1, "(5C)", "9H", "8H");
        Play.Column(2);
        Play.Column(3, "(6C)", "2D");

        // 9H with 8H above it moves as a run onto TS, and 5C stays face down in column 1.
        string screen = Play.Do("drag 1 1 0");
        Assert.Contains("c0: TS 9H 8H\nc1: (5C)\n", screen);

        // The run 9H 8H goes from column 0 to the empty column 2.
        screen = Play.Do("drag 0 1 2");
        Assert.Contains("c0: TS\nc1: (5C)\nc2: 9H 8H\n", screen);

        // 2D doesn't go on TS, so it stays in column 3 and its shape ends back at its deck
        // position.
        screen = Play.Do("drag 3 1 0");
        Assert.Contains("c3: (6C) 2D\n", screen);
        Card two = Play.Find("2D");
        Assert.Equal(Play.World.GetDeckShape(two.Deck).GetCardPosition(two), Play.World.GetCardShape(two).transform.position);
        // Only the two accepted moves count, so the turn label reads 2.
        Assert.Contains("label TurnLabel: 2\n", screen);
    }

    [Fact]
    public void ReleasedCardGlidesBackOverItsWholeTime()
    {
        Play.Start("game highscore");
        // 5C may be dragged; 9H, under a card that doesn't go on it, only wobbles. The column
        // beside it takes no 5C, so the card moved over it drops nowhere.
        Play.Column(0, "9H", "5C");
        // KS under QD gives the released card nothing to drop on.
        Play.Column(1, "(KS)", "QD");
        foreach (string name in new[] { "5C", "9H" })
        {
            Transform card = Play.World.GetCardShape(Play.Find(name)).transform;
            Vector3 spot = card.position;
            // The press lands just in front of the card (z - 0.3), and the pointer moves 0.5 to
            // the right before release.
            UnityHost.PointerDown(Camera.main.WorldToScreenPoint(spot + new Vector3(0f, 0f, -0.3f)));
            UnityHost.Step(1);
            UnityHost.PointerMove(Camera.main.WorldToScreenPoint(spot + new Vector3(0.5f, 0f, -0.3f)));
            UnityHost.Step(5);
            UnityHost.PointerUp();
            // The glide back takes 0.2 s: 7 frames in, the card is still on its way.
            UnityHost.Step(7);
            Assert.NotEqual(spot, card.position);
            UnityHost.Step(6);
            // Six more frames bring the card back exactly to where it started.
            Assert.Equal(spot, card.position);
        }
    }

    [Fact]
    public void KingToAceRunGoesToAStackWithItsScore()
    {
        Play.Start("game highscore");
        // Column 0 alternates colours, column 2 is all black and column 4 all diamonds, so the
        // three aces give the three build types checked below.
        Play.Column(0, "KH", "QC", "JH", "TC", "9H", "8C", "7H", "6C", "5H", "4C", "3H", "2C");
        Play.Column(1, "AH");
        Play.Column(2, "KC", "QS", "JC", "TS", "9C", "8S", "7C", "6S", "5C", "4S", "3C", "2S");
        Play.Column(3, "AC");
        Play.Column(4, Play.Run('D', 13, 2));
        Play.Column(5, "AD");

        // AH on 2C completes king to ace; the whole column goes to stack 0 and column 0 is left
        // empty.
        string screen = Play.Do("drag 1 0 0");
        Assert.Contains("c0:\n", screen);
        Assert.Contains("stacks: KH x13 | - | - | -\n", screen);
        Assert.Contains("label BuildTypeLabel: 일반 빌드\nlabel GeneralScoreLabel: 3900\n", screen);
        Assert.Contains("label TimeTurnBonusLabel: +199%\n", screen);
        // 3900 with a +199% time and turn bonus gives 3900 × 2.99 = 11661.
        Assert.Contains("label DeckTotalScoreLabel: 11661\n", screen);

        screen = Play.Do("drag 3 0 2");
        Assert.Contains("label BuildTypeLabel: 칼라 빌드\nlabel GeneralScoreLabel: 27300\n", screen);

        screen = Play.Do("drag 5 0 4");
        Assert.Contains("stacks: KH x13 | KC x13 | KD x13 | -\n", screen);
        Assert.Contains("label BuildTypeLabel: 무늬 빌드\nlabel GeneralScoreLabel: 54300\n", screen);
        Assert.Contains("label DeckTotalScoreLabel: 161271\n", screen);
        // The running total after all three builds and their bonuses is 254286.
        Assert.Contains("score: 254286\n", screen);
    }

    [Fact]
    public void UndoTakesBackAMoveARevealAndADealForAStarOr1500()
    {
        StartWithBronzeMedal();
        Play.Column(0, "9H");
        Play.Column(1, "(5C)", "8H");
        Play.Do("drag 1 1 0");

        // The first undo is paid with the one star from the bronze medal, so the score stays
        // blank.
        string screen = Play.Do("click UIManager OnUndoBtnDown");
        Assert.Contains("c0: 9H\nc1: (5C) 8H\n", screen);
        Assert.Contains("stars: 0\n", screen);
        Assert.Contains("score: (blank)\n", screen);

        Play.Do("drag 1 1 0");
        Play.Do("open 1");
        screen = Play.Do("click UIManager OnUndoBtnDown");
        Assert.Contains("c1: (5C)\n", screen);
        // Moving again, revealing 5C (+300) and undoing turns 5C face down and costs 1500: 300 -
        // 1500 = -1200.
        Assert.Contains("score: -1200\n", screen);
        // A card turned down by an undo scores nothing when it is turned up again.
        string stock = Play.Line(Play.Do("open 1"), "stock:");
        Assert.Contains("score: -1200\n", Play.Do("show"));

        Play.Do("deal");
        screen = Play.Do("click UIManager OnUndoBtnDown");
        // Undoing the deal puts the stock back as it was and costs another 1500, -1200 to -2700,
        // while the earlier reveal of 5C stays.
        Assert.Equal(stock, Play.Line(screen, "stock:"));
        Assert.Contains("c0: 9H 8H\nc1: 5C\n", screen);
        Assert.Contains("score: -2700\n", screen);
    }

    [Fact]
    public void UndoOfTwoMissionBuildsTakesTheNewestBuildsScoreFirst()
    {
        StartMission2();
        Play.Column(0, Play.Run('H', 13, 2));
        Play.Column(1, "AH");
        Play.Column(2, "KS", "QC", "JS", "TC", "9S", "8C", "7S", "6C", "5S", "4C", "3S", "2C");
        Play.Column(3, "AS");
        Play.Do("drag 1 0 0");
        Play.Do("drag 3 0 2");
        // Both builds score, the heart build first and the colour build second, for 81600.
        Assert.Contains("score: 81600\n", Play.Do("seconds 2"));

        string screen = Play.Do("click UIManager OnUndoBtnDown");

        // The colour build (27300) is taken back, at -1500 for the undo.
        Assert.Contains("stacks: KH x13 | - | - | -\n", screen);
        // 81600 - 27300 - 1500 = 52800, and the heart stack stays.
        Assert.Contains("score: 52800\n", screen);
    }

    [Fact]
    public void UndoOfADealThatEmptiedTheMissionStockReturnsEveryDealtCard()
    {
        StartMission2();
        Play.Do("deal");
        string before = Play.Table(Play.Do("show"));
        // The second deal takes the last four cards from the stock.
        Assert.Contains("stock: 0\n", Play.Do("deal"));

        string screen = Play.Do("click UIManager OnUndoBtnDown");

        // Undoing brings all four back, and the table matches its state before that deal.
        Assert.Contains("stock: 4\n", screen);
        Assert.Equal(before, Play.Table(screen));
    }

    [Fact]
    public void HintShowsAMoveOrAFaceDownCardForAStarOr1500()
    {
        StartWithBronzeMedal();
        Play.Column(0, "9H");
        Play.Column(1, "8H");
        Play.Column(2, "KS");
        Play.Column(3, "KC");
        Play.Column(4, "KD");
        Play.Column(5, "KH");
        Play.Column(6, "(5C)");

        string screen = Play.Do("click UIManager OnHintBtnDown");
        // The first hint is paid with the star: an arrow for 8H onto 9H and the alarm sound.
        Assert.Contains("hint: arrow c1 -> c0\n", screen);
        Assert.Contains("stars: 0\n", screen);
        Assert.Contains("score: (blank)\n", screen);
        Assert.Contains("play HintAlarm", UnityHost.Log);

        // After the move the arrow is gone; the next hint marks the face-down 5C in column 6 and,
        // with no star left, costs 1500.
        Assert.DoesNotContain("hint:", Play.Do("drag 1 0 0"));
        screen = Play.Do("click UIManager OnHintBtnDown");
        Assert.Contains("hint: marker on c6\n", screen);
        Assert.Contains("score: -1500\n", screen);
    }

    [Fact]
    public void ChanceCardAfterASuitBuildDoublesTheNextBuild()
    {
        Play.Start("game highscore");
        Play.Column(0, Play.Run('S', 13, 2));
        Play.Column(1, "AS");
        Play.Do("drag 1 0 0");
        string screen = Play.Do("seconds 1");
        // A second after a suit build one card is made the chance card; its suit is the second
        // character of its name.
        Card chance = Play.World.CardShapes.Find(m => m.IsChanceCard()).Card;
        Assert.Contains("chance: " + Example.Name(chance) + "\n", screen);
        Assert.Contains("label ChanceCardTitle: 찬스 카드\n", screen);

        char suit = Example.Name(chance)[1];
        Play.Column(0, Play.Run(suit, 13, 2));
        Play.Column(1, "A" + suit);
        screen = Play.Do("drag 1 0 0");
        // Building that card's suit doubles the next build's combo bonus.
        Assert.Contains("label ComboBonusLabel: x2\n", screen);
        Assert.Contains("label NotiLabel: 찬스 카드 보너스 x2\n", Play.Do("seconds 1"));
    }

    [Fact]
    public void SuitBuildsInTimeAttackFillTheComboGaugeAndStartTheFever()
    {
        Play.Start("game timeattack");
        Play.Column(0, Play.Run('S', 13, 2));
        Play.Column(1, "AS");
        Play.Column(2, Play.Run('H', 13, 2));
        Play.Column(3, "AH");
        Play.Column(4, "(7D)");
        Play.Do("drag 1 0 0");
        string screen = Play.Do("seconds 1");
        // In TimeAttack one suit build fills the combo gauge without starting the fever.
        Assert.Contains("combo: gauge", screen);
        Assert.DoesNotContain("fever", screen);

        int score = global::Score.self.GetScore();
        Assert.Contains("label ScoreLabel: +300x2\n", Play.Do("open 4"));
        // While the gauge is up a reveal is doubled: 300 × 2 = 600.
        Assert.Equal(score + 600, global::Score.self.GetScore());

        Assert.Contains("label ComboBonusLabel: x2\n", Play.Do("drag 3 0 2"));
        screen = Play.Do("seconds 1");
        // A second suit build starts the fever at combo 2, and eleven seconds later the combo line
        // is gone.
        Assert.Contains(", fever\n", screen);
        Assert.Contains("label ComboCountLabel: 2\n", screen);
        Assert.Contains("label NotiLabel: 콤보 보너스 x2\n", screen);

        Assert.DoesNotContain("combo:", Play.Do("seconds 11"));
    }

    [Fact]
    public void MenuPausesTheGameUntilResume()
    {
        Play.Start("game timeattack");

        string screen = Play.Do("click GameMainUI OnGameMenuBtnClick");
        Assert.Contains(", paused\n", screen);
        Assert.Contains("label GeneralGameMenuTitle: 게임 메뉴\n", screen);
        Assert.DoesNotContain("MatchGameMenuTitle", screen);
        string time = Play.Line(screen, "time:");
        // While paused, a deal does nothing: the clock holds and the stock stays at 24.
        screen = Play.Do("deal");
        Assert.Equal(time, Play.Line(screen, "time:"));
        Assert.Contains("stock: 24\n", screen);

        screen = Play.Do("click GameMainUI OnResumeBtnClick");
        Assert.DoesNotContain("paused", screen);
        Assert.DoesNotContain("게임 메뉴", screen);
        Assert.NotEqual(time, Play.Line(Play.Do("seconds 2"), "time:"));
    }

    [Fact]
    public void PauseHidesTheTopCardsAndPassesOverAnEmptyColumn()
    {
        Play.Start("game highscore");
        // Column 2 is emptied so the pause has to pass over an empty column.
        Play.Column(2);

        Play.World.SettingGamePause(true);
        // Pausing shows the top of column 0 face down, and unpausing turns it up again.
        Assert.Contains("c0: (", Play.Do("show"));
        Play.World.SettingGamePause(false);
        Assert.DoesNotContain("c0: (", Play.Do("show"));
    }

    [Fact]
    public void LeagueRulesPageThroughTheModesRules()
    {
        Play.Start("game highscore");
        Play.Do("click GameMainUI OnGameMenuBtnClick");
        string screen = Play.Do("click GameMenuUI OnLeagueRuleBtnClick");
        // HighScore rules run over three pages; there is no back button on page 1 and no next
        // button on page 3.
        Assert.Contains("label LeagueTitleLabel: 하이스코어 리그\nlabel PageNumLabel: 1 / 3\n", screen);
        Assert.Contains("HighScoreRuleText1", screen);
        Assert.Contains("LeagueRule OnAfterBtnClick", screen);
        Assert.DoesNotContain("LeagueRule OnBeforeBtnClick", screen);

        Play.Do("click LeagueRule OnAfterBtnClick");
        screen = Play.Do("click LeagueRule OnAfterBtnClick");
        Assert.Contains("label PageNumLabel: 3 / 3\n", screen);
        Assert.Contains("HighScoreRuleText3", screen);
        Assert.DoesNotContain("HighScoreRuleText1", screen);
        Assert.DoesNotContain("LeagueRule OnAfterBtnClick", screen);
        // A further next click stays on page 3, and back goes to page 2.
        Assert.Contains("label PageNumLabel: 3 / 3\n", Play.Do("click LeagueRule OnAfterBtnClick"));
        Assert.Contains("label PageNumLabel: 2 / 3\n", Play.Do("click LeagueRule OnBeforeBtnClick"));
        Assert.DoesNotContain("LeagueTitleLabel", Play.Do("click GameMenuUI OnLeagueRuleCloseBtnClick"));

        Play.Start("game timeattack");
        Play.Do("click GameMainUI OnGameMenuBtnClick");
        screen = Play.Do("click GameMenuUI OnLeagueRuleBtnClick");
        // TimeAttack has its own two pages and none of the HighScore text.
        Assert.Contains("label LeagueTitleLabel: 타임어택 리그\nlabel PageNumLabel: 1 / 2\n", screen);
        Assert.Contains("TimeAttackRuleText1", screen);
        Assert.DoesNotContain("HighScoreRule", screen);
    }

    [Fact]
    public void GameRecordsItsDealAndMovesForItsReplay()
    {
        List<int>[] replay = Record();

        // Fifty-two distinct values in the dealer list record the order of the whole deck.
        Assert.Equal(52, new HashSet<int>(replay[0]).Count);
        // These move and arrival indices are what the game in Record leaves in ReplayMode.
        Assert.Equal(new[] { 0, 0, 47 }, replay[1]);
        Assert.Equal(new[] { 0, 5, 6 }, replay[2]);
    }

    [Fact]
    public void ReplayedRevealShowsItsScoreOverTheCard()
    {
        List<List<int>> replay = new List<List<int>>(Record());
        // The recorded lists are saved under a name and a score before the scene loads in Replay
        // mode.
        ReplayMode.GetInstance().SaveReplayData(ref replay, "me", "300");
        GameMgr.self.gameType = GameType.Replay;
        UnityHost.LoadScene(GameScene.Name);

        // Frames run until the replay scores or ten seconds of game time pass, whichever comes
        // first.
        do
        {
            UnityHost.Step(1);
        }
        while (global::Score.self.GetScore() == 0 && Time.time < 10f);

        ScoreObjectUI popup = global::Score.self.scorePanel.GetComponentsInChildren<ScoreObjectUI>()[0];
        Assert.Equal("+300", popup.scoreLabel.text);
        Vector3 shown = GameObject.Find("UICamera").GetComponent<Camera>().WorldToViewportPoint(popup.transform.position);
        Vector3 card = Camera.main.WorldToViewportPoint(Play.World.GetCardShape(Play.World.rowDecks[4].TopCard).transform.position);
        // The +300 popup sits within 0.01 of the viewport position of column 4's top card on both
        // axes.
        Assert.InRange(shown.x, card.x - 0.01f, card.x + 0.01f);
        Assert.InRange(shown.y, card.y - 0.01f, card.y + 0.01f);
    }

    /// <summary>
    /// A HighScore game of a deal, a reveal on column 4 and 8C moved onto 9C; what ReplayMode kept.
    /// </summary>
    private static List<int>[] Record()
    {
        // The columns are laid out after the deal, so the reveal on column 4 and the move of 8C
        // onto 9C are what the replay records next.
        Play.Start("game highscore");
        Play.Do("deal");
        Play.Column(4, "(7D)");
        Play.Column(5, "9C");
        Play.Column(6, "8C");
        Play.Do("open 4");
        Play.Do("drag 6 0 5");
        ReplayMode replay = ReplayMode.GetInstance();
        return new[] { new List<int>(replay.dealerCardList), new List<int>(replay.moveIndex), new List<int>(replay.arrivalDeckIndex) };
    }

    /// <summary>
    /// A HighScore game started from the lobby with a bronze medal spent: one star.
    /// </summary>
    private static void StartWithBronzeMedal()
    {
        // Spending the bronze medal when the game starts leaves one star for the undo and hint
        // facts.
        Play.SignIn("1001");
        Play.Do("click GameStartUI OnHighScoreBtnClick");
        Play.Do("click GameStartUI OnBronzeMedalBtnClick");
        Play.Do("seconds 3");
    }

    private static void StartMission2()
    {
        // The mission explanation must be closed with its start button, and two seconds pass
        // before play begins.
        Play.Start("game mission 2");
        Play.Do("click MissionExplainUI OnMissionStartBtnDown");
        Play.Do("seconds 2");
    }
}
