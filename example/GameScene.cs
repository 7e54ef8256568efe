/*
 * Builds the game scene's objects in code, in the shape the scene file would give them. Register
 * hands Build to UnityHost under Name, and nothing exists until that scene loads. Build then makes
 * the cameras, the table collider and seven row points, then GameWorld with its decks, prefabs and
 * effects, then the UI tree, and wires the cross-references between them as it goes. Two pieces of
 * static state tie the helpers together: the ui field holds the UI root that most widgets are
 * parented to, and Buttons collects each button's "target method" string, which Build clears at
 * its start. `using static SceneParts` lets Obj, Add, Label, Sprite and Button be called without a
 * prefix.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneParts;

/// <summary>
/// Builds SS_Project_Game_Scene as its scene file would: the table (cameras, background collider,
/// row points), GameWorld with its decks, prefabs and effects, and the UI with every inspector
/// link the scripts dereference. Objects are named after their class (or their role), so a button's
/// message can be sent by name. UI objects sit on the UI layer, far above the table, where only the
/// UI camera sees them.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// The key under which Register hands Build to UnityHost, and so the name a scene load must
    /// use.
    /// </summary>
    public const string Name = "SS_Project_Game_Scene";

    /// <summary>
    /// The layer of the UI and the score pop-ups; the cards stay on the default layer 0.
    /// </summary>
    public const int UILayer = 5;

    /// <summary>
    /// Column i's base on the table: 1.5 apart in x, growing in z.
    /// </summary>
    public static Vector3 RowPoint(int i)
    {
        // Only x varies with i: i = 0 gives (-4.5, 0, -3.5) and i = 6 gives (4.5, 0, -3.5). That
        // places the seven columns between the JokerDeck at x -6.5 and the Dealer at x 6.5, on the
        // same z.
        return new Vector3(-4.5f + 1.5f * i, 0f, -3.5f);
    }

    /// <summary>
    /// Each button of the scene and the message it sends ("Target Method"), as its button message
    /// component holds them in the scene file.
    /// </summary>
    public static readonly Dictionary<GameObject, string> Buttons = new Dictionary<GameObject, string>();

    /// <summary>
    /// Set by Build to the UI Root's transform and reused on every later build. BuildResultUI and
    /// every Add or Label parented to ui depend on it, so it must be assigned before any of them
    /// run.
    /// </summary>
    private static Transform ui;

    public static void Register()
    {
        // Only records Build as the builder for this scene; no object is created here.
        UnityHost.RegisterScene(Name, Build);
    }

    private static void Build()
    {
        // Clears entries from an earlier build, whose objects no longer exist, before this build's
        // buttons register.
        Buttons.Clear();
        // A null GameMgr.self counts as a non-mission game, so the mission HUD and the explain
        // screen then start hidden.
        bool mission = GameMgr.self != null && GameMgr.self.gameType == GameType.Mission;

        // Table: the main camera looks down on the x/z table, the background's box lies under the
        // cards so the drag ray always hits.
        Camera main = Add<Camera>("Main Camera", null);
        main.tag = "MainCamera";
        // At height 10 and turned 90 degrees about x, the camera looks straight down onto the x/z
        // table. With orthographicSize 5, it shows 5 units above and below the centre.
        main.transform.position = new Vector3(0f, 10f, 0f);
        main.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        main.orthographicSize = 5f;
        // Every layer except the UI layer, so the widgets at height 50 never appear in the table
        // view.
        main.cullingMask = ~(1 << UILayer);
        TerrainObj terrain = Add<TerrainObj>("TerrainObj", null);
        terrain.gameObject.AddComponent<MeshRenderer>();
        // The box spans y -0.6 to -0.4 and x/z -20 to 20. That puts it under the cards at y 0 and
        // under the empty-slot boxes, across the whole visible table.
        Collider table = terrain.gameObject.AddComponent<Collider>();
        table.center = new Vector3(0f, -0.5f, 0f);
        table.size = new Vector3(40f, 0.2f, 40f);
        // Each point is tagged with its own name, RowDeckPoint0 to RowDeckPoint6, so it can be
        // looked up by tag.
        for (int i = 0; i < 7; i++)
        {
            GameObject point = Obj("RowDeckPoint" + i, null);
            point.tag = "RowDeckPoint" + i;
            point.transform.position = RowPoint(i);
        }

        GameObject uiRoot = Obj("UI Root", null);
        // The layer is set before any child is made, so every widget created under ui inherits
        // layer 5 through Obj.
        uiRoot.layer = UILayer;
        uiRoot.transform.position = new Vector3(0f, 50f, 0f);
        ui = uiRoot.transform;
        Camera uiCamera = Add<Camera>("UICamera", ui);
        // Ten units behind the root in z, looking along +z at it, with orthographicSize 1. Its
        // mask makes it draw the UI layer alone.
        uiCamera.transform.position = new Vector3(0f, 50f, -10f);
        uiCamera.orthographicSize = 1f;
        uiCamera.cullingMask = 1 << UILayer;

        // Score comes first, so its Start (which makes it Score.self) runs before TotalScoreObject's.
        Score score = Add<Score>("Score", null);
        // Score has no parent and so does not inherit the UI layer; it is set by hand here. It is
        // set before ScorePanel is added, so the panel picks the layer up from it.
        score.gameObject.layer = UILayer;
        score.transform.position = uiRoot.transform.position;
        score.scorePanel = Add<UIPanel>("ScorePanel", score.transform);
        score.scoreCamera = uiCamera;
        // One pop-up prefab for each ScoreType count, from 4 to 7.
        score.scoreObjectUI_4 = ScorePrefab("ScoreObjectUI_4", ScoreType.ST_COUNT_4);
        score.scoreObjectUI_5 = ScorePrefab("ScoreObjectUI_5", ScoreType.ST_COUNT_5);
        score.scoreObjectUI_6 = ScorePrefab("ScoreObjectUI_6", ScoreType.ST_COUNT_6);
        score.scoreObjectUI_7 = ScorePrefab("ScoreObjectUI_7", ScoreType.ST_COUNT_7);

        GameWorld world = Add<GameWorld>("GameWorld", null);
        world.tag = "GameWorld";
        UndoManager undo = Add<UndoManager>("UndoManager", null);
        // UndoManager and GameWorld hold each other; the back-link is set a few lines later.
        undo.gameWorld = world;
        EffectManager effects = Add<EffectManager>("EffectManager", null);
        // Slot i gets the prefab named after EffectType value i, so the array order follows the
        // enum order. The array's length comes from EffectManager itself.
        for (int i = 0; i < effects.effectPrefab.Length; i++)
        {
            effects.effectPrefab[i] = UnityHost.Prefab(((EffectType)i).ToString());
        }
        world.undoMgr = undo;
        // The Dealer sits at the table's right (x 6.5) and the JokerDeck at its left (x -6.5),
        // both level with the row points in z.
        world.Dealer = DeckObject("Dealer", new Vector3(6.5f, 0f, -3.5f));
        world.JokerDeck = DeckObject("JokerDeck", new Vector3(-6.5f, 0f, -3.5f));
        world.stackDeckModelList = new List<DeckModel>();
        // Four stack decks in a column at x 6.5, at z -1.5, 0, 1.5 and 3.0.
        for (int i = 0; i < 4; i++)
        {
            world.stackDeckModelList.Add(DeckObject("StackDeck" + i, new Vector3(6.5f, 0f, -1.5f + 1.5f * i)));
        }
        world.cardPrefab = CardPrefab();
        world.emptyCardPrefab = EmptySlotPrefab();
        // The hint object is made with its Animation and then hidden, so it stays inactive until
        // GameWorld shows it.
        world.HintObject = Obj("HintObject", null);
        world.HintObject.AddComponent<Animation>();
        world.HintObject.SetActive(false);
        // The chance card sits at x -6.5, z 2, above the JokerDeck. It gets its own face child,
        // like the card prefab, and is hidden.
        world.chanceCard = Add<CardModel>("ChanceCard", null);
        world.chanceCard.transform.position = new Vector3(-6.5f, 0f, 2f);
        world.chanceCard.gameObject.AddComponent<Animation>();
        world.chanceCard.childModelObj = CardFace(world.chanceCard.transform);
        world.chanceCard.gameObject.SetActive(false);
        // Parented to ui, so it lands on the UI layer, and it is created inactive.
        world.chanceCardUI = Add<ChanceCardUI>("ChanceCardUI", ui, false);
        Label("ChanceCardTitle", world.chanceCardUI.transform, "찬스 카드");
        world.notiUI = Add<BonusPointNotiUI>("BonusPointNotiUI", ui, false);
        world.notiUI.notiLabel = Label("NotiLabel", world.notiUI.transform);
        world.comboGauge = Add<UISlider>("ComboGauge", ui, false);
        world.comboCountSprite = Add<ComboCount>("ComboCount", ui, false);
        world.comboCountSprite.countLabel = Label("ComboCountLabel", world.comboCountSprite.transform);
        world.feverTimeObj = Add<FeverTimeObj>("FeverTimeObj", ui, false);
        world.feverTimeObj.gameObject.AddComponent<MeshRenderer>().material = Managers.Asset("Materials/FeverTime");
        // Fills indices 0 to 2 of the array FeverTimeObj already holds.
        for (int i = 0; i < 3; i++)
        {
            world.feverTimeObj.FeverTimeTexture[i] = Texture("FeverTime_" + i);
        }
        world.lineMaterial = Managers.Asset("Materials/HintLine");
        // Texture makes a blank 64x64 texture that carries only the given name.
        world.frontTex = Texture("HintArrow_Front");
        world.backTex = Texture("HintArrow_Back");

        // UI
        UIManager uiManager = Add<UIManager>("UIManager", ui);
        GameMainUI mainUI = Add<GameMainUI>("GameMainUI", ui);
        TimeUI timeUI = Add<TimeUI>("TimeUI", ui);
        // The four digits of the mm:ss clock all start on the same digit sprite.
        timeUI.tenMinuteSprite = Sprite("TenMinute", timeUI.transform, "imgfont_digit_turn&time_0");
        timeUI.oneMinuteSprite = Sprite("OneMinute", timeUI.transform, "imgfont_digit_turn&time_0");
        timeUI.tenSecondSprite = Sprite("TenSecond", timeUI.transform, "imgfont_digit_turn&time_0");
        timeUI.oneSecondSprite = Sprite("OneSecond", timeUI.transform, "imgfont_digit_turn&time_0");
        TurnCount turnCount = Add<TurnCount>("TurnCount", ui);
        turnCount.turnLabel = Label("TurnLabel", turnCount.transform);
        TotalScoreObject total = Add<TotalScoreObject>("TotalScoreObject", ui);
        // One digit object per scoreSize. childObjList and scoreDigitList grow in step, so index i
        // of one matches index i of the other, and each digit starts at 0.
        for (int i = 0; i < total.scoreSize; i++)
        {
            GameObject digit = Obj("Digit" + i, total.transform);
            digit.AddComponent<MeshRenderer>().material = Managers.Asset("Materials/ScoreDigit");
            total.childObjList.Add(digit);
            total.scoreDigitList.Add(0);
        }
        // Score is linked to the total only after the digits exist.
        score.totalScoreScript = total;

        // UIManager, GameWorld and GameMainUI reference one another both ways; each link is set
        // explicitly here.
        world.uiManager = uiManager;
        world.timeUI = timeUI;
        uiManager.gameWorld = world;
        uiManager.mainUI = mainUI;
        uiManager.timeUI = timeUI;
        uiManager.turnCount = turnCount;

        mainUI.gameWorld = world;
        mainUI.uiMgr = uiManager;
        mainUI.dealerCardCount = Label("DealerCardCount", mainUI.transform);
        // Registers "GameMainUI OpenJokerCardUseUI", which is delivered to the object named
        // GameMainUI.
        mainUI.JokerCardUseBtn = Button("JokerCardUseBtn", mainUI.transform, "GameMainUI", "OpenJokerCardUseUI");
        Button("MenuBtn", mainUI.transform, "GameMainUI", "OnGameMenuBtnClick");
        Button("HintBtn", mainUI.transform, "UIManager", "OnHintBtnDown");
        Button("UndoBtn", mainUI.transform, "UIManager", "OnUndoBtnDown");
        Button("MedalExplainBtn", mainUI.transform, "GameMainUI", "OnMedalExplainTextClick");
        // Four stars, each created hidden.
        mainUI.MedalStarSprite = new UISprite[4];
        for (int i = 0; i < 4; i++)
        {
            mainUI.MedalStarSprite[i] = Sprite("MedalStar" + i, mainUI.transform, "medal_star", false);
        }
        // The mission buttons belong to a mission game only.
        GameObject missionHud = Obj("MissionHUD", ui, mission);
        // This message goes to GameWorld, not to a UI script.
        Button("MissionExplainBtn", missionHud.transform, "GameWorld", "OnMissionExplainBtnDown");
        Button("MissionExitBtn", missionHud.transform, "GameMainUI", "OnMissionExitBtnClick");

        // Made under ui, beside GameMainUI rather than inside it, and hidden.
        mainUI.jokerCardUI = Obj("JokerCardUI", ui, false);
        Label("JokerCardUITitle", mainUI.jokerCardUI.transform, "조커 카드를 사용할까요? (금메달 1개)");
        Button("JokerCardUseConfirmBtn", mainUI.jokerCardUI.transform, "GameMainUI", "JokerCardUseConfirmBtnClick");
        Button("JokerCardUseCloseBtn", mainUI.jokerCardUI.transform, "GameMainUI", "CloseJokerCardUseUI");
        mainUI.medalExplainUI = Obj("MedalExplainUI", ui, false);
        Label("MedalExplainText", mainUI.medalExplainUI.transform, "메달 별 : 실행 취소와 힌트에 하나씩 쓰이고, 남은 별은 하나에 10,000점입니다.");
        Button("MedalExplainCloseBtn", mainUI.medalExplainUI.transform, "GameMainUI", "OnMedalExplainCloseBtnClick");
        // The ace-card panel and the build panel are siblings under ui. Their labels are active
        // children, so they show whenever their panel is shown.
        mainUI.aceCardPanel = Add<AceCardEventPanel>("AceCardEventPanel", ui, false);
        mainUI.aceCardPanel.gameObject.AddComponent<Animation>();
        mainUI.aceCardPanel.aceCardDescLabel = Label("AceCardDescLabel", mainUI.aceCardPanel.transform);
        BuildEventPanel build = Add<BuildEventPanel>("BuildEventPanel", ui, false);
        build.buildTypeLabel = Label("BuildTypeLabel", build.transform);
        build.generalScoreLabel = Label("GeneralScoreLabel", build.transform);
        build.comboBonusLabel = Label("ComboBonusLabel", build.transform);
        build.timeTurnBonusLabel = Label("TimeTurnBonusLabel", build.transform);
        build.ruleValueLabel = Label("RuleValueLabel", build.transform);
        build.deckTotalScoreLabel = Label("DeckTotalScoreLabel", build.transform);
        mainUI.buildEventPanel = build;

        // The in-game menus. The menu's two panels are its children; the pop-ups it opens are not,
        // since opening the menu activates all its children.
        GameMenuUI menu = Add<GameMenuUI>("GameMenuUI", ui, false);
        menu.uiMgr = uiManager;
        // Both menu panels are active children of the hidden menu, so opening the menu activates
        // both.
        menu.matchGameMenuUI = Add<UIPanel>("MatchGameMenu", menu.transform);
        Label("MatchGameMenuTitle", menu.matchGameMenuUI.transform, "대전 메뉴");
        Button("MatchResumeBtn", menu.matchGameMenuUI.transform, "GameMainUI", "OnResumeBtnClick");
        Button("MatchEndBtn", menu.matchGameMenuUI.transform, "GameMainUI", "OnGameEndBtnClick");
        menu.ganeralGaemMenuUI = Add<UIPanel>("GeneralGameMenu", menu.transform);
        Label("GeneralGameMenuTitle", menu.ganeralGaemMenuUI.transform, "게임 메뉴");
        Button("ResumeBtn", menu.ganeralGaemMenuUI.transform, "GameMainUI", "OnResumeBtnClick");
        Button("NewGameBtn", menu.ganeralGaemMenuUI.transform, "GameMenuUI", "OnNewGameBtnClick");
        Button("RetryGameBtn", menu.ganeralGaemMenuUI.transform, "GameMenuUI", "OnRetryGameBtnClick");
        Button("LeagueRuleBtn", menu.ganeralGaemMenuUI.transform, "GameMenuUI", "OnLeagueRuleBtnClick");
        Button("GameEndBtn", menu.ganeralGaemMenuUI.transform, "GameMainUI", "OnGameEndBtnClick");
        mainUI.gameMenuUI = menu;

        // Made beside the menu rather than under it, which keeps it hidden when the menu opens.
        LeagueRule rule = Add<LeagueRule>("LeagueRule", ui, false);
        rule.leagueTitleLabel = Label("LeagueTitleLabel", rule.transform);
        rule.pageNumLabel = Label("PageNumLabel", rule.transform);
        rule.beforeBtn = Button("BeforeBtn", rule.transform, "LeagueRule", "OnBeforeBtnClick");
        // The next button sends OnAfterBtnClick.
        rule.nextBtn = Button("NextBtn", rule.transform, "LeagueRule", "OnAfterBtnClick");
        Button("LeagueRuleCloseBtn", rule.transform, "GameMenuUI", "OnLeagueRuleCloseBtnClick");
        // One panel per rule text, numbered from 1: HighScoreRule1 to HighScoreRule3. The array
        // length follows the text count.
        string[] highScoreRules = { "턴이 적을수록 빌드 보너스가 커집니다.", "100턴에서 남은 턴마다 10,000점을 더합니다.", "무늬 빌드 뒤에는 찬스 카드가 나옵니다." };
        rule.highScorePanel = new UIPanel[highScoreRules.Length];
        for (int i = 0; i < highScoreRules.Length; i++)
        {
            rule.highScorePanel[i] = Add<UIPanel>("HighScoreRule" + (i + 1), rule.transform);
            Label("HighScoreRuleText" + (i + 1), rule.highScorePanel[i].transform, highScoreRules[i]);
        }
        // The same scheme with two texts: TimeAttackRule1 and TimeAttackRule2.
        string[] timeAttackRules = { "빠를수록 빌드 보너스가 커집니다. 150초에서 남은 1초마다 5,000점을 더합니다.", "10초 안에 무늬 빌드를 이어 가면 콤보가 쌓입니다." };
        rule.timeAttackPanel = new UIPanel[timeAttackRules.Length];
        for (int i = 0; i < timeAttackRules.Length; i++)
        {
            rule.timeAttackPanel[i] = Add<UIPanel>("TimeAttackRule" + (i + 1), rule.transform);
            Label("TimeAttackRuleText" + (i + 1), rule.timeAttackPanel[i].transform, timeAttackRules[i]);
        }
        menu.leagueRuleUI = rule;

        MedalSelectInGameUI medalSelect = Add<MedalSelectInGameUI>("MedalSelectInGameUI", ui, false);
        medalSelect.uiMgr = uiManager;
        Label("MedalSelectTitle", medalSelect.transform, "사용할 메달을 고르세요");
        // The same four names index medalCountLabel here and in the shop, so label i is the same
        // medal in both. Button methods are built from them, e.g. "OnGoldMedalBtnClick".
        string[] medals = { "Gold", "Silver", "Bronze", "Coin" };
        for (int i = 0; i < 4; i++)
        {
            medalSelect.medalCountLabel[i] = Label(medals[i] + "MedalCount", medalSelect.transform);
            Button(medals[i] + "MedalBtn", medalSelect.transform, "MedalSelectInGameUI", "On" + medals[i] + "MedalBtnClick");
        }
        Button("MedalSelectCloseBtn", medalSelect.transform, "MedalSelectInGameUI", "OnCloseBtnClick");
        menu.medalSelectUI = medalSelect;

        SubMenuInGameUI subMenu = Add<SubMenuInGameUI>("SubMenuInGameUI", ui, false);
        // Both sub-menu panels are active children of the hidden SubMenuInGameUI.
        subMenu.buyConfirmPanel = Obj("BuyConfirmPanel", subMenu.transform);
        subMenu.buyConfirmTitleLabel = Label("BuyConfirmTitleLabel", subMenu.buyConfirmPanel.transform);
        subMenu.buyConfirmMsgLabel = Label("BuyConfirmMsgLabel", subMenu.buyConfirmPanel.transform);
        Button("BuyConfirmShopBtn", subMenu.buyConfirmPanel.transform, "SubMenuInGameUI", "OnShopBtnClick");
        Button("BuyConfirmCloseBtn", subMenu.buyConfirmPanel.transform, "SubMenuInGameUI", "OnCloseBtnClick");
        subMenu.medalEmptyPanel = Obj("MedalEmptyPanel", subMenu.transform);
        Label("MedalEmptyText", subMenu.medalEmptyPanel.transform, "메달이 없습니다. 상점에서 메달을 구입하세요.");
        Button("MedalEmptyShopBtn", subMenu.medalEmptyPanel.transform, "SubMenuInGameUI", "OnShopBtnClick");
        Button("MedalEmptyCloseBtn", subMenu.medalEmptyPanel.transform, "SubMenuInGameUI", "OnCloseBtnClick");
        menu.subMenuUI = subMenu;
        // The menu and the main UI share one SubMenuInGameUI instance.
        mainUI.subMenuUI = subMenu;

        // The manager object stays active while the shop it points at starts hidden.
        SubMenuInGameManager subMenuManager = Add<SubMenuInGameManager>("SubMenuInGameManager", ui);
        ShopUI shop = Add<ShopUI>("ShopUI", ui, false);
        Label("ShopTitle", shop.transform, "상점");
        shop.jewelCountLabel = Label("JewelCountLabel", shop.transform);
        for (int i = 0; i < 4; i++)
        {
            shop.medalCountLabel[i] = Label("Shop" + medals[i] + "Count", shop.transform);
        }
        shop.slotCountLabel = Label("SlotCountLabel", shop.transform);
        Button("ShopCloseBtn", shop.transform, "ShopUI", "OnCloseBtnClick");
        subMenuManager.shopUI = shop;
        // The jewel purchase panel lives under ui, not inside the shop, and starts hidden.
        subMenuManager.jewelBuyPanel = Obj("JewelBuyPanel", ui, false);
        subMenuManager.jewelBuyMsgLabel = Label("JewelBuyMsgLabel", subMenuManager.jewelBuyPanel.transform);
        Button("JewelBuyCloseBtn", subMenuManager.jewelBuyPanel.transform, "SubMenuInGameManager", "OnJewelBuyCloseBtnClick");

        // Requires ui to be set already, since BuildResultUI parents everything to it.
        ResultUI result = BuildResultUI(world);
        uiManager.resultUI = result;
        mainUI.resultUI = result;

        MissionExplainUI explain = Add<MissionExplainUI>("MissionExplainUI", ui, false);
        explain.gameWorld = world;
        explain.uiMgr = uiManager;
        explain.explainPanel = Add<UIPanel>("ExplainPanel", explain.transform);
        explain.titleLabel = Label("MissionTitleLabel", explain.transform);
        explain.startBtn = Button("MissionStartBtn", explain.transform, "MissionExplainUI", "OnMissionStartBtnDown");
        // The close button goes to GameWorld, while the start button goes to MissionExplainUI
        // itself.
        explain.closeBtn = Button("MissionCloseBtn", explain.transform, "GameWorld", "OnMissionExplainCloseBtnDown");
        // Fills indices 0 to 2 of the star and goal arrays the explain script holds.
        for (int i = 0; i < 3; i++)
        {
            explain.starSprite[i] = Sprite("MissionStar" + i, explain.transform);
            explain.subMissionLabel[i] = Label("MissionGoal" + i, explain.transform);
        }
        // The explain screen opens a mission game; nothing in the scripts hides it in the others.
        explain.gameObject.SetActive(mission);
        uiManager.missionExplainUI = explain;

        MissionResultUI missionResult = Add<MissionResultUI>("MissionResultUI", ui, false);
        missionResult.uiMgr = uiManager;
        missionResult.mainUI = mainUI;
        // The success and fail titles are both active children of the hidden screen.
        missionResult.successTitle = Obj("MissionSuccessTitle", missionResult.transform);
        Label("MissionSuccessText", missionResult.successTitle.transform, "미션 성공");
        missionResult.failTitle = Obj("MissionFailTitle", missionResult.transform);
        Label("MissionFailText", missionResult.failTitle.transform, "미션 실패");
        for (int i = 0; i < 3; i++)
        {
            missionResult.starSprite[i] = Sprite("MissionResultStar" + i, missionResult.transform);
        }
        missionResult.scoreLabel = Label("MissionScoreLabel", missionResult.transform);
        missionResult.nextBtn = Button("MissionNextBtn", missionResult.transform, "MissionResultUI", "OnNextBtnClick");
        Button("MissionRetryBtn", missionResult.transform, "MissionResultUI", "OnRetryBtnClick");
        Button("MissionResultExitBtn", missionResult.transform, "MissionResultUI", "OnExitBtnClick");
        uiManager.missionResultUI = missionResult;
    }

    /// <summary>
    /// The results screen. Its widgets that the flow shows one by one are its siblings, each
    /// hidden, because showing the screen activates all of its children.
    /// </summary>
    private static ResultUI BuildResultUI(GameWorld world)
    {
        // The results root is hidden. Most of its parts below are siblings under ui, each hidden
        // on its own.
        ResultUI result = Add<ResultUI>("ResultUI", ui, false);
        result.gameWorld = world;
        result.bgSprite = Sprite("ResultBg", ui, "result_bg", false);
        result.successPanel = Add<UIPanel>("SuccessPanel", ui, false);
        // Adds the SuccessPanel script to the panel's own object and sets its label in the same
        // statement.
        result.successPanel.gameObject.AddComponent<SuccessPanel>().successDescLabel = Label("SuccessDescLabel", result.successPanel.transform, "게임 클리어!");
        result.failPanel = Add<UIPanel>("FailPanel", ui, false);
        result.resultPanel = Add<UIPanel>("ResultPanel", ui, false);
        Transform panel = result.resultPanel.transform;
        // The level and experience widgets are active children of ResultPanel, so they appear
        // together when it is shown.
        result.levelLabel = Label("LevelLabel", panel);
        result.levelLabel.gameObject.AddComponent<Animation>();
        result.winExpLabel = Label("WinExpLabel", panel);
        result.expSlider = Add<UISlider>("ExpSlider", panel);
        result.turnOrTimeDescLabel = Label("TurnOrTimeDescLabel", panel);
        result.addLvScoreDescLabel = Label("AddLvScoreDescLabel", panel);
        Button("ResultSkipBtn", panel, "ResultUI", "OnResultEventSkip");

        result.scoreLabel = Label("ResultScoreLabel", ui, "", false);
        result.scoreLabel.gameObject.AddComponent<Animation>();
        result.turnOrTimeLabel = Label("TurnOrTimeLabel", ui, "", false);
        result.addLvScoreLabel = Label("AddLvScoreLabel", ui, "", false);
        result.remainStarDescLabel_1 = Label("RemainStarDescLabel1", ui, "남은 메달 별", false);
        result.remainStarDescLabel_2 = Label("RemainStarDescLabel2", ui, "x 10,000", false);
        for (int i = 0; i < 4; i++)
        {
            result.remainStarSprite[i] = Sprite("RemainStar" + i, ui, "medal_star", false);
        }
        // One x offset per remaining-star sprite: index 0 is -40 and index 3 is 80, 40 apart.
        result.addLabelXPos = new int[] { -40, 0, 40, 80 };
        result.addRemainStarScoreLabel = Label("AddRemainStarScoreLabel", ui, "", false);
        result.remainJokerDescLabel = Label("RemainJokerDescLabel", ui, "남은 조커 카드", false);
        result.remainJokerScoreLabel = Label("RemainJokerScoreLabel", ui, "", false);
        result.jackSprite = Sprite("JackSprite", ui, "card_Jack", false);
        result.queenSprite = Sprite("QueenSprite", ui, "card_Queen", false);
        result.kingSprite = Sprite("KingSprite", ui, "card_King", false);
        result.aceSprite = Sprite("AceSprite", ui, "card_Ace", false);
        result.levelUpSprite = Sprite("LevelUpSprite", ui, "level_up", false);

        result.overRankPanel = Add<UIPanel>("OverRankPanel", ui, false);
        result.overRankTitleLabel = Label("OverRankTitleLabel", result.overRankPanel.transform);
        result.overRankDescLabel = Label("OverRankDescLabel", result.overRankPanel.transform);
        Button("OverRankConfirmBtn", result.overRankPanel.transform, "ResultUI", "OnOverRankConfirmBtnClick");

        result.totalRankRegPanel = Add<UIPanel>("TotalRankRegPanel", ui, false);
        Transform reg = result.totalRankRegPanel.transform;
        Label("TotalRankRegTitle", reg, "통산 랭킹에 등록할 이름");
        // The input gets a collider of its own, so it can receive touches.
        result.nameEditBox = Add<UIInput>("NameEditBox", reg);
        result.nameEditBox.gameObject.AddComponent<Collider>();
        result.emptyCheckBox = Add<UICheckbox>("EmptyCheckBox", reg);
        result.newNameCheckBox = Add<UICheckbox>("NewNameCheckBox", reg);
        // One button per name choice; each sends its own ResultUI handler.
        Button("EmptyNameBtn", reg, "ResultUI", "OnTotalRankCheckBoxClickByEmpty");
        Button("KakaoNameBtn", reg, "ResultUI", "OnTotalRankCheckBoxClickByKakaoNickName");
        Button("NewNameBtn", reg, "ResultUI", "OnTotalRankCheckBoxClickByNewName");
        Button("TotalRankRegConfirmBtn", reg, "ResultUI", "OnTotalRankRegConfirmBtnClick");
        Button("TotalRankRegCancelBtn", reg, "ResultUI", "OnTotalRankRegCancelBtnClick");

        // The match panel's win and lose objects are both active children of the hidden panel.
        result.matchResultPanel = Add<MatchResultPanel>("MatchResultPanel", ui, false);
        Transform match = result.matchResultPanel.transform;
        result.matchResultPanel.myScoreLabel = Label("MyScoreLabel", match);
        result.matchResultPanel.targetScoreLabel = Label("TargetScoreLabel", match);
        result.matchResultPanel.winObj = Obj("MatchWin", match);
        Label("MatchWinText", result.matchResultPanel.winObj.transform, "승리");
        result.matchResultPanel.loseObj = Obj("MatchLose", match);
        Label("MatchLoseText", result.matchResultPanel.loseObj.transform, "패배");
        Button("MatchResultCloseBtn", match, "ResultUI", "OnMatchPanelCloseBtnClick");

        result.rewardPanel = Add<MissionRewardPanel>("MissionRewardPanel", ui, false);
        Transform reward = result.rewardPanel.transform;
        result.rewardPanel.titleLabel = Label("RewardTitleLabel", reward);
        result.rewardPanel.descLabel = Label("RewardDescLabel", reward);
        // The count comes from the panel's own array. Each label is named after MedalType value i
        // followed by "RewardCount".
        for (int i = 0; i < result.rewardPanel.rewardCountLabel.Length; i++)
        {
            result.rewardPanel.rewardCountLabel[i] = Label((MedalType)i + "RewardCount", reward);
        }
        Button("RewardCloseBtn", reward, "MissionRewardPanel", "OnCloseBtnClick");

        // Hidden like the other siblings. The built screen is returned for UIManager and
        // GameMainUI to share.
        result.resultConfirmBtn = Button("ResultConfirmBtn", ui, "ResultUI", "OnResultExitBtnDown", false);
        return result;
    }

    /// <summary>
    /// A card: CardModel (with the MeshRenderer and MeshFilter it requires), the open/close
    /// Animation, a trigger box collider, and the child model whose renderer holds the front and
    /// back materials.
    /// </summary>
    private static CardModel CardPrefab()
    {
        // UnityHost.Prefab gives the asset that GameWorld clones for each card.
        GameObject card = UnityHost.Prefab("Card");
        CardModel model = card.AddComponent<CardModel>();
        card.AddComponent<Animation>();
        Collider box = card.AddComponent<Collider>();
        // A trigger box 1 wide, 0.5 high and 1.4 deep, centred on the card.
        box.isTrigger = true;
        box.size = new Vector3(1f, 0.5f, 1.4f);
        model.childModelObj = CardFace(card.transform);
        return model;
    }

    /// <summary>
    /// The face is parented to the card it renders for. Both the card prefab and the chance card
    /// use it.
    /// </summary>
    private static GameObject CardFace(Transform card)
    {
        GameObject face = Obj("CardFace", card);
        // Material 0 is the front and material 1 is the back, so code that indexes these materials
        // depends on this order.
        face.AddComponent<MeshRenderer>().materials = new Material[]
        {
            Managers.Asset("Model/Materials/Card_General"), Managers.Asset("Model/Materials/card_back"),
        };
        return face;
    }

    /// <summary>
    /// An empty column: DeckModel, a box collider lying below the cards, and the empty-slot
    /// highlight child.
    /// </summary>
    private static GameObject EmptySlotPrefab()
    {
        // The asset GameWorld clones for an empty column.
        GameObject slot = UnityHost.Prefab("EmptySlot");
        DeckModel deck = slot.AddComponent<DeckModel>();
        Collider box = slot.AddComponent<Collider>();
        // The box spans y -0.25 to -0.15: below a card at y 0, but above the table box at -0.6 to
        // -0.4.
        box.center = new Vector3(0f, -0.2f, 0f);
        box.size = new Vector3(1f, 0.1f, 1.4f);
        deck.childModelObj = Obj("SlotHighlight", slot.transform);
        deck.childModelObj.AddComponent<MeshRenderer>();
        return slot;
    }

    /// <summary>
    /// A scene deck at the given spot, with a visible child named after it, e.g. "DealerSlot".
    /// </summary>
    private static DeckModel DeckObject(string name, Vector3 position)
    {
        DeckModel deck = Add<DeckModel>(name, null);
        deck.transform.position = position;
        deck.childModelObj = Obj(name + "Slot", deck.transform);
        deck.childModelObj.AddComponent<MeshRenderer>();
        return deck;
    }

    /// <summary>
    /// The pop-up's label is a child of the prefab, so each clone carries its own label.
    /// </summary>
    private static GameObject ScorePrefab(string name, ScoreType type)
    {
        GameObject prefab = UnityHost.Prefab(name);
        ScoreObjectUI popup = prefab.AddComponent<ScoreObjectUI>();
        popup.type = type;
        popup.scoreLabel = Label("ScoreLabel", prefab.transform);
        return prefab;
    }

    /// <summary>
    /// Only the size and name are set; the pixels are left unset.
    /// </summary>
    private static Texture2D Texture(string name)
    {
        Texture2D texture = new Texture2D(64, 64);
        texture.name = name;
        return texture;
    }
}
