using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds SS_Project_Intro_Scene as its scene file would: the persistent managers (Managers.Build)
/// and IntroMode with its panels, each hidden until the intro shows it. A first load also links
/// RankManager to this IntroMode; a later load (after a logout) finds the managers already there
/// and leaves them as they are, as the scene's own copies would destroy themselves.
/// </summary>
public static class IntroScene
{
    public const string Name = "SS_Project_Intro_Scene";

    public static void Register()
    {
        UnityHost.RegisterScene(Name, Build);
    }

    private static void Build()
    {
        SceneParts.Begin();
        bool firstLoad = RankManager.GetInstance() == null;
        Managers.Build();
        Transform ui = SceneParts.Obj("UI Root", null).transform;

        IntroMode intro = SceneParts.Add<IntroMode>("IntroMode", null);
        if (firstLoad)
        {
            GameObject.Find("RankManager").GetComponent<RankManager>().introMode = intro;
        }

        intro.introUI = SceneParts.Add<UIRoot>("IntroUI", ui);
        intro.introUI.gameObject.AddComponent<IntroUI>();
        SceneParts.Label("IntroLogoLabel", intro.introUI.transform, "SOLITAIRE LEAGUE");
        SceneParts.Button("IPhoneBackBtn", ui, "IntroMode", "OnIPhoneBackBtnClick").gameObject.AddComponent<IPhoneCloseBtn>();

        ClauseUI clause = SceneParts.Add<ClauseUI>("ClauseUI", ui, false);
        SceneParts.Label("ClauseTitleLabel", clause.transform, "이용약관 및 개인정보 수집 동의");
        clause.clauseCheckBox = SceneParts.Checkbox("ClauseCheckBox", clause.transform, "ClauseUI", "OnClauseCheckBoxClick");
        SceneParts.Label("ClauseCheckLabel", clause.transform, "이용약관에 동의합니다");
        clause.infoCheckBox = SceneParts.Checkbox("InfoCheckBox", clause.transform, "ClauseUI", "OnClauseCheckBoxClick");
        SceneParts.Label("InfoCheckLabel", clause.transform, "개인정보 수집 및 이용에 동의합니다");
        clause.confirmBtn = SceneParts.Button("ClauseConfirmBtn", clause.transform, "IntroMode", "OnClauseConfirmBtnClick");
        intro.clauseUI = clause;

        KakaoLoginUI login = SceneParts.Add<KakaoLoginUI>("KakaoLoginUI", ui, false);
        SceneParts.Label("KakaoLoginTitleLabel", login.transform, "카카오 계정으로 시작하기");
        login.kakaoLoginBtn = SceneParts.Button("KakaoLoginBtn", login.transform, "IntroMode", "OnKakaoLoginBtnClick");
        // Beside the login panel, not under it: showing that panel shows its children.
        login.updateCheckUI = SceneParts.Add<UpdateCheckUI>("UpdateCheckUI", ui, false);
        login.updateCheckUI.updateLogLabel = SceneParts.Label("UpdateLogLabel", login.updateCheckUI.transform, "업데이트 확인 중...");
        intro.kakaoLoginUI = login;

        GameEndUI gameEnd = SceneParts.Add<GameEndUI>("GameEndUI", ui, false);
        SceneParts.Label("GameEndLabel", gameEnd.transform, "게임을 종료하시겠습니까?");
        SceneParts.Button("GameEndConfirmBtn", gameEnd.transform, "GameEndUI", "OnConfirmBtnClick");
        SceneParts.Button("GameEndCancelBtn", gameEnd.transform, "GameEndUI", "OnCancelBtnClick");
        intro.gameEndUI = gameEnd;

        // The retry reloads the device user's profile (IntroMode.OnLoadUserInfoAgain), which logs
        // in to the server again.
        LoginErrorUI retry = SceneParts.Add<LoginErrorUI>("LoginErrorUI", ui, false);
        retry.introMode = intro;
        retry.errorDescLabel = SceneParts.Label("LoginErrorDescLabel", retry.transform);
        SceneParts.Button("LoginErrorRetryBtn", retry.transform, "LoginErrorUI", "OnErrorConfirmBtnClick");
        SceneParts.Button("LoginErrorQuitBtn", retry.transform, "LoginErrorUI", "OnErrorCancelBtnClick");
        intro.retryGameEndErrorUI = retry;

        GameEndErrorPanel endError = SceneParts.Add<GameEndErrorPanel>("GameEndErrorPanel", ui, false);
        endError.errorDescLabel = SceneParts.Label("GameEndErrorDescLabel", endError.transform);
        SceneParts.Button("GameEndErrorConfirmBtn", endError.transform, "GameEndErrorPanel", "OnErrorConfirmBtnClick");
        intro.gameEndErrorUI = endError;

        GameAdvicePanel advice = SceneParts.Add<GameAdvicePanel>("GameAdvicePanel", ui, false);
        advice.errorDescLabel = SceneParts.Label("GameAdviceDescLabel", advice.transform);
        SceneParts.Button("GameAdviceConfirmBtn", advice.transform, "GameAdvicePanel", "OnErrorConfirmBtnClick");
        intro.gameAdviceUI = advice;
    }
}

/// <summary>
/// The pieces the intro and lobby builders make their objects of, and what the screen shows of
/// them: the buttons (with the message each sends, in GameScene.Buttons) and the checkboxes (with
/// the message a tick sends).
/// </summary>
public static class SceneParts
{
    /// <summary>
    /// Each checkbox of the scene and the message its tick sends ("Target Method").
    /// </summary>
    public static readonly Dictionary<GameObject, string> Checkboxes = new Dictionary<GameObject, string>();

    /// <summary>
    /// The message each row button (by its name) sends to its row.
    /// </summary>
    public static readonly Dictionary<string, string> RowButtons = new Dictionary<string, string>();

    public static void Begin()
    {
        GameScene.Buttons.Clear();
        Checkboxes.Clear();
    }

    /// <summary>
    /// A new object under parent (a scene root when null), on the parent's layer.
    /// </summary>
    public static GameObject Obj(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
            go.layer = parent.gameObject.layer;
        }
        else
        {
            SceneRoots.Add(go);
        }
        if (!active)
        {
            go.SetActive(false);
        }
        return go;
    }

    public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static UILabel Label(string name, Transform parent, string text = "", bool active = true)
    {
        UILabel label = Add<UILabel>(name, parent, active);
        label.text = text;
        return label;
    }

    public static UISprite Sprite(string name, Transform parent, string spriteName = "", bool active = true)
    {
        UISprite sprite = Add<UISprite>(name, parent, active);
        sprite.spriteName = spriteName;
        return sprite;
    }

    public static UIButton Button(string name, Transform parent, string target, string method, bool active = true)
    {
        UIButton button = Add<UIButton>(name, parent, active);
        GameScene.Buttons[button.gameObject] = target + " " + method;
        return button;
    }

    /// <summary>
    /// A list row prefab: an asset only cloned by Instantiate.
    /// </summary>
    public static T Row<T>(string name) where T : Component
    {
        return UnityHost.Prefab(name).AddComponent<T>();
    }

    /// <summary>
    /// A button of a row prefab; its message goes to the row's own script, so the screen names it
    /// with the row (RowButtons, by button name).
    /// </summary>
    public static UIButton RowButton(Transform row, string name, string method)
    {
        RowButtons[name] = method;
        return Add<UIButton>(name, row);
    }

    public static UICheckbox Checkbox(string name, Transform parent, string target, string method)
    {
        UICheckbox box = Add<UICheckbox>(name, parent);
        Checkboxes[box.gameObject] = target + " " + method;
        return box;
    }
}
