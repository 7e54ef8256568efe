/*
 * Creates the lobby's object tree in code instead of loading a scene file. Register hands Build to
 * UnityHost under Name, and Build lays every screen under one "UI Root" object. BuildRankTabs and
 * BuildFriendTabs return their tab controllers, and Build passes them on to BuildSubMenus, which
 * runs last. That way SubMenuManager can link the rank tabs and the invite ticket panel made
 * earlier. Each list is given row prefabs with their labels, sprites and buttons already wired.
 * The weekly and total rank lists reuse objects built for the daily list rather than getting their
 * own.
 */
using UnityEngine;

/// <summary>
/// Builds SS_Project_Login_Scene, the lobby, as its scene file would: the background with the mail
/// badge, the game start, the four rank tabs (each a dragged panel holding its grid and the grid's
/// row prefabs), the friend tabs with the friends who play, the invite list and the ticket count,
/// the mailbox, the mission tabs, the shop and SubMenuManager's pop-ups. Pop-ups and hidden panels
/// start inactive; widgets a panel shows one by one are its siblings, as showing a panel shows its
/// children.
/// Rows are clones of the prefabs here, named after them with "(Clone)".
/// </summary>
public static class LobbyScene
{
    /// <summary>
    /// Online.Lines compares Application.loadedLevelName with this string to decide whether to
    /// print the lobby bar, so it must match the name the scene is registered and loaded under.
    /// </summary>
    public const string Name = "SS_Project_Login_Scene";

    /// <summary>
    /// The order matters in two places: the start buttons, and the shop's medalCountLabel slots 0
    /// to 3. For example, "Gold" gives the button "GoldMedalStartBtn", which sends
    /// OnGoldMedalBtnClick, and the label "ShopGoldCount" in slot 0.
    /// </summary>
    private static readonly string[] medals = { "Gold", "Silver", "Bronze", "Coin" };

    public static void Register()
    {
        // Build is passed as a delegate and is not called here.
        UnityHost.RegisterScene(Name, Build);
    }

    private static void Build()
    {
        SceneParts.Begin();
        Transform ui = SceneParts.Obj("UI Root", null).transform;

        // The background is built first because the mailbox links back to it below.
        BackGroundUI background = SceneParts.Add<BackGroundUI>("BackGroundUI", ui);
        // The false flag leaves the mail badge hidden at start, like the other hidden parts.
        background.mailInfoCount = SceneParts.Add<DotInfoCount>("MailInfoCount", background.transform, false);
        background.mailInfoCount.gameObject.AddComponent<Animation>();
        background.mailInfoCount.infoCountLabel = SceneParts.Label("MailInfoCountLabel", background.mailInfoCount.transform);

        // Its result is held until BuildSubMenus, which stores it on SubMenuManager.
        RankTabUI rankTab = BuildRankTabs(ui);

        GameStartUI start = SceneParts.Add<GameStartUI>("GameStartUI", ui);
        SceneParts.Button("HighScoreBtn", start.transform, "GameStartUI", "OnHighScoreBtnClick");
        SceneParts.Button("TimeAttackBtn", start.transform, "GameStartUI", "OnTimeAttackBtnClick");
        // This yields four buttons, each named from the medal word with a matching handler. For
        // example, "Silver" gives SilverMedalStartBtn, which sends OnSilverMedalBtnClick to
        // GameStartUI.
        foreach (string medal in medals)
        {
            SceneParts.Button(medal + "MedalStartBtn", start.transform, "GameStartUI", "On" + medal + "MedalBtnClick");
        }
        SceneParts.Button("MissionStartBtn", start.transform, "GameStartUI", "OnMissionStartBtnClick");

        // Only its invite ticket panel is used later, when it is handed to SubMenuManager.
        FriendTabUI friendTab = BuildFriendTabs(ui);

        AddMailItem mail = SceneParts.Add<AddMailItem>("AddMailItem", ui);
        // maxPerLine 1 on the NGUI grid stacks the mailbox rows in a single column.
        mail.gameObject.AddComponent<UIGrid>().maxPerLine = 1;
        mail.backGroundUI = background;
        mail.mailBoxUI = SceneParts.Add<MailBoxUI>("MailBoxUI", ui);
        // The field holds the label's GameObject rather than the label itself, so the "no mail"
        // text is handled as a whole object.
        mail.mailBoxUI.emptyMailObj = SceneParts.Label("EmptyMailLabel", mail.mailBoxUI.transform, "받은 메일이 없습니다").gameObject;
        mail.mailBoxUI.allReqConfirmBtn = SceneParts.Button("AllReqConfirmBtn", mail.mailBoxUI.transform, "AddMailItem", "OnMedalAllReqConfirmBtnClick");
        // Row prefabs get no parent. Each row type built in this file is also listed in
        // Online.rowTypes, which is how its active clones print as one line each.
        mail.mailItem = SceneParts.Row<MailItem>("MailItem");
        mail.mailItem.nameLabel = SceneParts.Label("NameLabel", mail.mailItem.transform);
        mail.mailItem.dateLabel = SceneParts.Label("DateLabel", mail.mailItem.transform);
        mail.mailItem.medalSprite = SceneParts.Sprite("MedalSprite", mail.mailItem.transform);
        // A row button is keyed by its name in SceneParts.RowButtons. Online.RowText looks the
        // name up there and prints, for example, "[OnAcceptBtnClick]" while the button is active.
        SceneParts.RowButton(mail.mailItem.transform, "AcceptBtn", "OnAcceptBtnClick");
        mail.mailReceiveItem = SceneParts.Row<MailReceiveItem>("MailReceiveItem");
        mail.mailReceiveItem.nameLabel = SceneParts.Label("NameLabel", mail.mailReceiveItem.transform);
        mail.mailReceiveItem.medalSprite = SceneParts.Sprite("MedalSprite", mail.mailReceiveItem.transform);
        mail.mailReceiveItem.countLabel = SceneParts.Label("CountLabel", mail.mailReceiveItem.transform);
        SceneParts.RowButton(mail.mailReceiveItem.transform, "ConfirmBtn", "OnConfirmBtnClick");

        MissionTabUI missionTab = SceneParts.Add<MissionTabUI>("MissionTabUI", ui);
        string[] missionTabs = { "Record", "MissionList" };
        // i serves as the index into missionTabs, the MissionTabType value, and the slot in both
        // MissionTabUI arrays. So the string order must follow the enum: 0 is Record, 1 is
        // MissionList.
        for (int i = 0; i < 2; i++)
        {
            MissionTabItemUI tab = SceneParts.Add<MissionTabItemUI>(missionTabs[i] + "Tab", missionTab.transform);
            tab.tabType = (MissionTabType)i;
            // Both mission tabs start with the "tap_off" sprite, unlike the friend tabs, where the
            // first starts on.
            tab.tabSprite = SceneParts.Sprite(missionTabs[i] + "TabSprite", tab.transform, "tap_off");
            tab.tabLabel = SceneParts.Label(missionTabs[i] + "TabLabel", tab.transform, i == 0 ? "기록" : "미션");
            // Tab clicks are not made with SceneParts.Button. Instead, the tab's object is mapped
            // to a "component method" string, here "MissionTabUI OnRecordTabClick" for tab 0.
            GameScene.Buttons[tab.gameObject] = "MissionTabUI On" + missionTabs[i] + "TabClick";
            // tabItemList and gridList are not allocated here, so MissionTabUI must already supply
            // arrays with at least two slots.
            missionTab.tabItemList[i] = tab;
            missionTab.gridList[i] = SceneParts.Add<UIGrid>(missionTabs[i] + "Grid", missionTab.transform, false);
        }

        // This runs last because the sub-menus need the rank tabs and the invite ticket panel
        // built above.
        BuildSubMenus(ui, rankTab, friendTab.inviteTicketPanel);
    }

    private static RankTabUI BuildRankTabs(Transform ui)
    {
        RankTabUI rankTab = SceneParts.Add<RankTabUI>("RankTabUI", ui);
        // The tab names follow the RankTabType order that the cast below relies on: 0 Individual,
        // 1 Daily, 2 Weekly, 3 Total.
        string[] tabs = { "Individual", "Daily", "Weekly", "Total" };
        string[] titles = { "개인", "일간", "주간", "통산" };
        // Unlike tabItemList and gridList, this array is allocated here, with exactly one slot per
        // tab.
        rankTab.newMarkSprite = new UISprite[4];
        for (int i = 0; i < 4; i++)
        {
            RankTabItemUI tab = SceneParts.Add<RankTabItemUI>(tabs[i] + "Tab", rankTab.transform);
            tab.tabType = (RankTabType)i;
            tab.tabSprite = SceneParts.Sprite(tabs[i] + "TabSprite", tab.transform, "tap_off");
            tab.tabLabel = SceneParts.Label(tabs[i] + "TabLabel", tab.transform, titles[i]);
            GameScene.Buttons[tab.gameObject] = "RankTabUI On" + tabs[i] + "TabClick";
            rankTab.tabItemList[i] = tab;
            // Each tab's "icon_new" mark starts hidden and gets an Animation component.
            rankTab.newMarkSprite[i] = SceneParts.Sprite(tabs[i] + "NewMark", tab.transform, "icon_new", false);
            rankTab.newMarkSprite[i].gameObject.AddComponent<Animation>();
            // Each list sits in its own draggable panel, which starts hidden; gridList holds these
            // panels, not the grids.
            rankTab.gridList[i] = SceneParts.Add<UIPanel>(tabs[i] + "Panel", rankTab.transform, false);
            rankTab.gridList[i].gameObject.AddComponent<UIDraggablePanel>();
        }

        // Index 0 is the Individual panel, so the individual grid, named "AddIndividualItem", goes
        // under "IndividualPanel".
        rankTab.individualUI = Grid<AddIndividualItem>(rankTab.gridList[0]);
        rankTab.individualUI.bigDataItem = SceneParts.Row<IndividualBigDataItem>("IndividualBigDataItem");
        Transform data = rankTab.individualUI.bigDataItem.transform;
        rankTab.individualUI.bigDataItem.playCountLabel = SceneParts.Label("PlayCountLabel", data);
        rankTab.individualUI.bigDataItem.totalScoreLabel = SceneParts.Label("TotalScoreLabel", data);
        rankTab.individualUI.bigDataItem.winChallengeCountLabel = SceneParts.Label("WinChallengeCountLabel", data);
        rankTab.individualUI.bigDataItem.winDefenceCountLabel = SceneParts.Label("WinDefenceCountLabel", data);
        IndividualItem item = SceneParts.Row<IndividualItem>("IndividualItem");
        item.bgSprite = SceneParts.Sprite("BgSprite", item.transform);
        item.rankingLabel = SceneParts.Label("RankingLabel", item.transform);
        item.nameLabel = SceneParts.Label("NameLabel", item.transform);
        item.scoreLabel = SceneParts.Label("ScoreLabel", item.transform);
        item.infoLabel = SceneParts.Label("InfoLabel", item.transform);
        rankTab.individualUI.item = item;
        // The big row carries the same labels as the small one, plus a TimeInfoBtn that sends
        // SetTimeInfo and the rank colours.
        IndividualBigItem bigItem = SceneParts.Row<IndividualBigItem>("IndividualBigItem");
        bigItem.bgSprite = SceneParts.Sprite("BgSprite", bigItem.transform);
        bigItem.rankingLabel = SceneParts.Label("RankingLabel", bigItem.transform);
        bigItem.nameLabel = SceneParts.Label("NameLabel", bigItem.transform);
        bigItem.scoreLabel = SceneParts.Label("ScoreLabel", bigItem.transform);
        bigItem.infoLabel = SceneParts.Label("InfoLabel", bigItem.transform);
        SceneParts.RowButton(bigItem.transform, "TimeInfoBtn", "SetTimeInfo");
        // RankColors builds a new array on each call, so no two rows share one colour array.
        bigItem.textColor = RankColors();
        rankTab.individualUI.bigItem = bigItem;

        rankTab.dailyRankUI = Grid<AddDailyRankItem>(rankTab.gridList[1]);
        // The daily list gets one fresh small and one fresh big friend row, plus the single
        // indicator row.
        rankTab.dailyRankUI.item = SmallRankRow();
        rankTab.dailyRankUI.bigItem = BigRankRow();
        rankTab.dailyRankUI.yesterDayIndicator = Indicator();

        rankTab.weeklyRankUI = Grid<AddWeeklyRankItem>(rankTab.gridList[2]);
        // The weekly list is given the very same prefab objects as the daily list, not copies. A
        // change made to one list's prefabs here also shows in the other.
        rankTab.weeklyRankUI.item = rankTab.dailyRankUI.item;
        rankTab.weeklyRankUI.bigItem = rankTab.dailyRankUI.bigItem;
        rankTab.weeklyRankUI.lastWeekIndicator = rankTab.dailyRankUI.yesterDayIndicator;

        rankTab.totalRankUI = Grid<AddTotalRankItem>(rankTab.gridList[3]);
        rankTab.totalRankUI.parentPanel = rankTab.gridList[3];
        // One indicator object serves the daily, weekly and total lists alike.
        rankTab.totalRankUI.lastWeekIndicator = rankTab.dailyRankUI.yesterDayIndicator;
        TotalRankItem total = SceneParts.Row<TotalRankItem>("TotalRankItem");
        total.bgSprite = SceneParts.Sprite("BgSprite", total.transform);
        total.rankingLabel = SceneParts.Label("RankingLabel", total.transform);
        total.nameLabel = SceneParts.Label("NameLabel", total.transform);
        total.scoreLabel = SceneParts.Label("ScoreLabel", total.transform);
        // Total rows send OnMatchOrMedalBtnClick, like the friend rows. Because RowButtons is
        // keyed by button name, a name used twice must keep the same message.
        total.matchBtn = SceneParts.RowButton(total.transform, "MatchBtn", "OnMatchOrMedalBtnClick");
        rankTab.totalRankUI.item = total;
        TotalRankBigItem bigTotal = SceneParts.Row<TotalRankBigItem>("TotalRankBigItem");
        bigTotal.bgSprite = SceneParts.Sprite("BgSprite", bigTotal.transform);
        bigTotal.rankingLabel = SceneParts.Label("RankingLabel", bigTotal.transform);
        bigTotal.nameLabel = SceneParts.Label("NameLabel", bigTotal.transform);
        bigTotal.scoreLabel = SceneParts.Label("ScoreLabel", bigTotal.transform);
        bigTotal.matchBtn = SceneParts.RowButton(bigTotal.transform, "MatchBtn", "OnMatchOrMedalBtnClick");
        bigTotal.textColor = RankColors();
        rankTab.totalRankUI.bigItem = bigTotal;
        return rankTab;
    }

    /// <summary>
    /// A tab's grid: one row to a line, under the tab's dragged panel.
    /// </summary>
    private static T Grid<T>(UIPanel panel) where T : Component
    {
        // The grid object is named after its type, e.g. "AddWeeklyRankItem", and hangs under the
        // tab's panel.
        T grid = SceneParts.Add<T>(typeof(T).Name, panel.transform);
        UIGrid layout = grid.gameObject.AddComponent<UIGrid>();
        layout.maxPerLine = 1;
        // Rows are spaced 110 units apart in one column, so the third row (index 2) sits 220 units
        // from the first.
        layout.cellHeight = 110f;
        return grid;
    }

    /// <summary>
    /// A friend ranking row of ranks 4 and below.
    /// </summary>
    private static RankItem SmallRankRow()
    {
        RankItem row = SceneParts.Row<RankItem>("RankItem");
        Transform t = row.transform;
        row.rankingLabel = SceneParts.Label("RankingLabel", t);
        row.nameLabel = SceneParts.Label("NameLabel", t);
        row.lvLabel = SceneParts.Label("LvLabel", t);
        row.scoreLabel = SceneParts.Label("ScoreLabel", t);
        row.bgSprite = SceneParts.Sprite("BgSprite", t);
        row.matchOrMedalBtn = SceneParts.RowButton(t, "MatchOrMedalBtn", "OnMatchOrMedalBtnClick");
        // The button's sprite is its child, so it shows and hides with the button.
        row.matchOrMedalBtnSprite = SceneParts.Sprite("MatchOrMedalBtnSprite", row.matchOrMedalBtn.transform);
        row.replayBtn = SceneParts.RowButton(t, "ReplayBtn", "OnReplayStart");
        // Managers.Asset returns a new Material built from the loaded one, so each row gets its
        // own profile material.
        row.imgMaterial = Managers.Asset("Materials/ProfileImg");
        row.profileTexture = SceneParts.Add<UITexture>("ProfileTexture", t);
        row.PesterBgSprite = SceneParts.Sprite("PesterBgSprite", t, "icon_count");
        row.pesterCountLabel = SceneParts.Label("PesterCountLabel", t);
        return row;
    }

    /// <summary>
    /// A friend ranking row of ranks 1 to 3: RankItem's widgets and the rank colours.
    /// </summary>
    private static RankBigItem BigRankRow()
    {
        RankBigItem row = SceneParts.Row<RankBigItem>("RankBigItem");
        Transform t = row.transform;
        // This builds the same widget names as SmallRankRow, so a change to one row's widgets has
        // to be made in both methods.
        row.rankingLabel = SceneParts.Label("RankingLabel", t);
        row.nameLabel = SceneParts.Label("NameLabel", t);
        row.lvLabel = SceneParts.Label("LvLabel", t);
        row.scoreLabel = SceneParts.Label("ScoreLabel", t);
        row.bgSprite = SceneParts.Sprite("BgSprite", t);
        row.matchOrMedalBtn = SceneParts.RowButton(t, "MatchOrMedalBtn", "OnMatchOrMedalBtnClick");
        row.matchOrMedalBtnSprite = SceneParts.Sprite("MatchOrMedalBtnSprite", row.matchOrMedalBtn.transform);
        row.replayBtn = SceneParts.RowButton(t, "ReplayBtn", "OnReplayStart");
        row.imgMaterial = Managers.Asset("Materials/ProfileImg");
        row.profileTexture = SceneParts.Add<UITexture>("ProfileTexture", t);
        row.PesterBgSprite = SceneParts.Sprite("PesterBgSprite", t, "icon_count");
        row.pesterCountLabel = SceneParts.Label("PesterCountLabel", t);
        row.textColor = RankColors();
        return row;
    }

    private static LastWeekIndicator Indicator()
    {
        LastWeekIndicator indicator = SceneParts.Row<LastWeekIndicator>("LastWeekIndicator");
        indicator.lastWeekLabel = SceneParts.Label("LastWeekLabel", indicator.transform);
        indicator.weekTermLabel = SceneParts.Label("WeekTermLabel", indicator.transform);
        // The extend button sends OnViewTypeChangeBtnClick to the row, and its "btn_ranking_more"
        // sprite is its child.
        indicator.extendBtn = SceneParts.RowButton(indicator.transform, "ExtendBtn", "OnViewTypeChangeBtnClick");
        indicator.extendBtnSprite = SceneParts.Sprite("ExtendBtnSprite", indicator.extendBtn.transform, "btn_ranking_more");
        return indicator;
    }

    /// <summary>
    /// Gold, silver and bronze for ranks 1 to 3.
    /// </summary>
    private static Color[] RankColors()
    {
        // These are three opaque colours, one each for ranks 1 to 3, e.g. (1, 0.84, 0, 1) for
        // first place.
        return new Color[] { new Color(1f, 0.84f, 0f, 1f), new Color(0.75f, 0.75f, 0.75f, 1f), new Color(0.8f, 0.5f, 0.2f, 1f) };
    }

    private static FriendTabUI BuildFriendTabs(Transform ui)
    {
        FriendTabUI friendTab = SceneParts.Add<FriendTabUI>("FriendTabUI", ui);
        // The order follows FriendTabType: 0 FriendView, 1 FriendInvite.
        string[] tabs = { "FriendView", "FriendInvite" };
        string[] titles = { "친구", "초대" };
        for (int i = 0; i < 2; i++)
        {
            FriendTabItemUI tab = SceneParts.Add<FriendTabItemUI>(tabs[i] + "Tab", friendTab.transform);
            tab.tabType = (FriendTabType)i;
            // Only tab 0 starts with "tap_on", and only its panel starts active (i == 0 below), so
            // the sprite and the shown panel agree at start.
            tab.tabSprite = SceneParts.Sprite(tabs[i] + "TabSprite", tab.transform, i == 0 ? "tap_on" : "tap_off");
            tab.tabLabel = SceneParts.Label(tabs[i] + "TabLabel", tab.transform, titles[i]);
            GameScene.Buttons[tab.gameObject] = "FriendTabUI On" + tabs[i] + "TabClick";
            friendTab.tabItemList[i] = tab;
            friendTab.panelList[i] = SceneParts.Add<UIPanel>(tabs[i] + "Panel", friendTab.transform, i == 0);
        }

        // The friends who play fill the FriendView panel, and the invite list fills the
        // FriendInvite panel.
        AddAppFriendItem appFriends = SceneParts.Add<AddAppFriendItem>("AddAppFriendItem", friendTab.panelList[0].transform);
        FriendGrid(appFriends);
        AppFriendItem appFriend = SceneParts.Row<AppFriendItem>("AppFriendItem");
        appFriend.userNameLabel = SceneParts.Label("UserNameLabel", appFriend.transform);
        appFriend.imgMaterial = Managers.Asset("Materials/ProfileImg");
        appFriend.profileTexture = SceneParts.Add<UITexture>("ProfileTexture", appFriend.transform);
        appFriends.appFriendItem = appFriend;

        AddFriendItem friends = SceneParts.Add<AddFriendItem>("AddFriendItem", friendTab.panelList[1].transform);
        FriendGrid(friends);
        // The invite list keeps a link to its own panel, as the total rank list does.
        friends.parentPanel = friendTab.panelList[1];
        FriendItem row = SceneParts.Row<FriendItem>("FriendItem");
        row.userNameLabel = SceneParts.Label("UserNameLabel", row.transform);
        row.imgMaterial = Managers.Asset("Materials/ProfileImg");
        row.profileTexture = SceneParts.Add<UITexture>("ProfileTexture", row.transform);
        row.inviteBtn = SceneParts.RowButton(row.transform, "InviteBtn", "OnInviteBtnClick");
        friends.friendItem = row;

        // The ticket panel belongs to the friend tabs, not to either panel, and starts hidden. The
        // same object is also given to SubMenuManager.
        friendTab.inviteTicketPanel = SceneParts.Add<InviteTicketPanel>("InviteTicketPanel", friendTab.transform, false);
        SceneParts.Label("InviteTicketTitleLabel", friendTab.inviteTicketPanel.transform, "초대 티켓");
        friendTab.inviteTicketPanel.ticketCountLabel = SceneParts.Label("TicketCountLabel", friendTab.inviteTicketPanel.transform);
        return friendTab;
    }

    /// <summary>
    /// A friend tab's grid: three rows to a line.
    /// </summary>
    private static void FriendGrid(Component friends)
    {
        UIGrid layout = friends.gameObject.AddComponent<UIGrid>();
        // With three 235-unit cells to a line, the seventh friend (index 6) starts the third line:
        // column 0, 470 units from the first line.
        layout.maxPerLine = 3;
        layout.cellWidth = 235f;
        layout.cellHeight = 235f;
    }

    private static void BuildSubMenus(Transform ui, RankTabUI rankTab, InviteTicketPanel inviteTicketPanel)
    {
        SubMenuManager menus = SceneParts.Add<SubMenuManager>("SubMenuManager", ui);
        menus.rankTabUI = rankTab;
        Transform t = menus.transform;

        // Each pop-up is a plain object made inactive under SubMenuManager, with its labels and
        // buttons as children.
        menus.standByMenu = SceneParts.Obj("StandByMenu", t, false);
        SceneParts.Label("StandByLabel", menus.standByMenu.transform, "서버와 통신 중입니다...");

        menus.matchMenu = SceneParts.Obj("MatchMenu", t, false);
        SceneParts.Label("MatchTitleLabel", menus.matchMenu.transform, "도전하기");
        menus.matchTermLabel = SceneParts.Label("MatchTermLabel", menus.matchMenu.transform);
        menus.matchNameLabel = SceneParts.Label("MatchNameLabel", menus.matchMenu.transform);
        menus.matchRankingLabel = SceneParts.Label("MatchRankingLabel", menus.matchMenu.transform);
        // Only the match pop-up keeps its start button in a field; the replay start button below
        // is not stored.
        menus.matchStartBtn = SceneParts.Button("MatchStartBtn", menus.matchMenu.transform, "SubMenuManager", "OnMatchStartBtnClick");
        // Every pop-up's close button sends the same OnCloseBtnClick to SubMenuManager.
        SceneParts.Button("MatchCloseBtn", menus.matchMenu.transform, "SubMenuManager", "OnCloseBtnClick");

        menus.replayMenu = SceneParts.Obj("ReplayMenu", t, false);
        SceneParts.Label("ReplayTitleLabel", menus.replayMenu.transform, "다시 보기");
        menus.replayTermLabel = SceneParts.Label("ReplayTermLabel", menus.replayMenu.transform);
        menus.replayNameLabel = SceneParts.Label("ReplayNameLabel", menus.replayMenu.transform);
        menus.replayRankingLabel = SceneParts.Label("ReplayRankingLabel", menus.replayMenu.transform);
        SceneParts.Button("ReplayStartBtn", menus.replayMenu.transform, "SubMenuManager", "OnReplayStartBtnClick");
        SceneParts.Button("ReplayCloseBtn", menus.replayMenu.transform, "SubMenuManager", "OnCloseBtnClick");

        menus.pesterMenu = SceneParts.Obj("PesterMenu", t, false);
        SceneParts.Label("PesterTitleLabel", menus.pesterMenu.transform, "메달 조르기");
        menus.pesterNameLabel = SceneParts.Label("PesterNameLabel", menus.pesterMenu.transform);
        menus.pesterRankingLabel = SceneParts.Label("PesterRankingLabel", menus.pesterMenu.transform);
        SceneParts.Button("PesterConfirmBtn", menus.pesterMenu.transform, "SubMenuManager", "OnPesterConfirmBtnClick");
        SceneParts.Button("PesterCloseBtn", menus.pesterMenu.transform, "SubMenuManager", "OnCloseBtnClick");

        // The confirm asks the Kakao plug-in to send the invite; it answers
        // KakaoManager.KakaoTicketInviteComplete.
        menus.inviteMenu = SceneParts.Obj("InviteMenu", t, false);
        SceneParts.Label("InviteTitleLabel", menus.inviteMenu.transform, "친구 초대");
        menus.inviteNameLabel = SceneParts.Label("InviteNameLabel", menus.inviteMenu.transform);
        SceneParts.Button("InviteConfirmBtn", menus.inviteMenu.transform, "SubMenuManager", "OnInviteConfirmBtnClick");
        SceneParts.Button("InviteCloseBtn", menus.inviteMenu.transform, "SubMenuManager", "OnCloseBtnClick");

        menus.ticketInviteMenu = SceneParts.Obj("TicketInviteMenu", t, false);
        // This is the same panel FriendTabUI holds, so both reach one ticket count label.
        menus.inviteTicketPanel = inviteTicketPanel;
        SceneParts.Label("TicketInviteLabel", menus.ticketInviteMenu.transform, "초대 메시지를 보냈습니다. 초대 보상을 받으세요.");
        SceneParts.Button("TicketInviteConfirmBtn", menus.ticketInviteMenu.transform, "SubMenuManager", "OnTicketInviteConfirmBtnClick");

        menus.errorMenu = SceneParts.Obj("ErrorMenu", t, false);
        // The error and jewel pop-ups get no fixed text; their message labels start empty.
        menus.errorMsgLabel = SceneParts.Label("ErrorMsgLabel", menus.errorMenu.transform);
        SceneParts.Button("ErrorCloseBtn", menus.errorMenu.transform, "SubMenuManager", "OnCloseBtnClick");

        menus.jewelBuyMenu = SceneParts.Obj("JewelBuyMenu", t, false);
        menus.jewelBuyMsgLabel = SceneParts.Label("JewelBuyMsgLabel", menus.jewelBuyMenu.transform);
        SceneParts.Button("JewelBuyCloseBtn", menus.jewelBuyMenu.transform, "SubMenuManager", "OnCloseBtnClick");

        // The shop hangs under the UI root, not under SubMenuManager, and starts hidden.
        ShopUI shop = SceneParts.Add<ShopUI>("ShopUI", ui, false);
        SceneParts.Label("ShopTitleLabel", shop.transform, "상점");
        shop.jewelCountLabel = SceneParts.Label("JewelCountLabel", shop.transform);
        // Slot i gets the label for medals[i], e.g. slot 3 gets "ShopCoinCount", so ShopUI must
        // supply at least four slots.
        for (int i = 0; i < 4; i++)
        {
            shop.medalCountLabel[i] = SceneParts.Label("Shop" + medals[i] + "Count", shop.transform);
        }
        shop.slotCountLabel = SceneParts.Label("SlotCountLabel", shop.transform);
        SceneParts.Button("ShopCloseBtn", shop.transform, "ShopUI", "OnCloseBtnClick");
        // IabManager (persistent, from the intro) refreshes the lobby's shop after a purchase.
        IabManager.GetInstance().shopUI = shop;
    }
}
