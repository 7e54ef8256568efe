using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The persistent managers, as the intro scene holds them: each on a GameObject named after its
/// class, with the inspector data its script dereferences. Build creates only those not already
/// there (a manager that came through an earlier scene load is kept), and reads nothing of the
/// game scene, so the intro scene can call it too and then set its own links (RankManager.introMode...).
/// </summary>
public static class Managers
{
    /// <summary>
    /// The first nine levels' goal experience as the inspector holds it; ExpManager.Init computes
    /// levels 10 to 100 from 500 on.
    /// </summary>
    public static readonly int[] FirstLevelExp = { 180, 220, 260, 300, 340, 380, 420, 460, 500 };

    public static void Build()
    {
        Make<ConnectionInfo>(null);
        Make<KakaoManager>(null);
        Make<RankManager>(delegate(RankManager rank)
        {
            rank.npcRankName = new string[20];
            for (int i = 0; i < 20; i++)
            {
                rank.npcRankName[i] = "솔리테어 고수 " + (i + 1);
            }
            rank.isRankOverRecord = new bool[4];
        });
        Make<MedalManager>(null);
        Make<ExpManager>(delegate(ExpManager exp)
        {
            exp.exp = new List<int>(FirstLevelExp);
            while (exp.exp.Count < 100)
            {
                exp.exp.Add(0);
            }
        });
        Make<CustomManager>(null);
        Make<ImageCacheManager>(null);
        Make<IabManager>(null);
        Make<ReplayMode>(null);
        Make<SoundManager>(delegate(SoundManager sound)
        {
            sound.gameObject.AddComponent<AudioSource>();
            for (int i = 0; i < sound.audioClip.Length; i++)
            {
                // Half a second of silence, named after its SoundType.
                sound.audioClip[i] = AudioClip.Create(((SoundType)i).ToString(), 22050, 1, 44100, false, false);
            }
            for (int i = 0; i < sound.musicClip.Length; i++)
            {
                sound.musicClip[i] = AudioClip.Create(((MusicType)i).ToString(), 44100 * 60, 2, 44100, false, true);
            }
        });
        Make<ThemeManager>(delegate(ThemeManager theme)
        {
            theme.CardThemeMaterial = new Material[(int)CardThemeType.Count];
            for (int i = 0; i < theme.CardThemeMaterial.Length; i++)
            {
                theme.CardThemeMaterial[i] = Asset("Materials/Card_" + (CardThemeType)i);
            }
            theme.BgThemeMaterial = new Material[(int)BgThemeType.Count];
            for (int i = 0; i < theme.BgThemeMaterial.Length; i++)
            {
                theme.BgThemeMaterial[i] = Asset("Materials/Bg_" + (BgThemeType)i);
            }
        });
        Make<EmodeManager>(null);
        Make<MissionManager>(delegate(MissionManager manager)
        {
            manager.staticExplainStr = new string[]
            {
                "스페이드 카드를 에이스까지 한 줄로 모아 보세요.",
                "하트 카드를 킹부터 에이스까지 모아 무늬 빌드를 만들어 보세요.",
                "같은 색 카드로 칼라 빌드를 만들어 보세요.",
                "카드를 모두 완성해 보세요.",
            };
            manager.ruleExplainStr = new string[]
            {
                "카드를 완성하세요.",
                "{0}번째 줄로 카드를 완성하세요.",
                "{0}턴 안에 카드를 완성하세요.",
                "{0}점 이상 얻으세요.",
                "칼라 빌드 {0}회",
                "무늬 빌드 {0}회",
                "{0}분 {1}초 안에 카드를 완성하세요.",
            };
            manager.subRuleExplainStr = new string[]
            {
                "{0} : {1}턴 안에 성공",
                "{0} : {1}점 이상",
                "{0} : {1}분 {2}초 안에 성공",
                "{0} : 칼라 빌드",
                "{0} : 무늬 빌드",
            };

            // Mission 1: six spades, one to a column; gather them from six down to the ace.
            Mission first = MissionObject(manager, 1, "미션 1 : 스페이드 모으기");
            first.gainGem = 1;
            first.rule = MissionRule.GENERAL;
            first.hintVisible = 1;
            first.initSpadeCardCount = 6;
            first.initCardTotalCount = 6;
            first.initDivideCard = 6;
            first.initCardSuit[0] = true;
            first.twoStarRule = SubMissionRule.TURN;
            first.twoStarTargetCount = 10;
            first.threeStarRule = SubMissionRule.TIME;
            first.threeStarTargetCount = 120;

            // Mission 2: three whole suits, a full triangle and a stock of eleven; a heart suit
            // build is the goal.
            Mission second = MissionObject(manager, 2, "미션 2 : 하트 무늬 빌드");
            second.gainGem = 2;
            second.rule = MissionRule.MATCH_SUIT;
            second.suitMatch[1] = true;
            second.initSpadeCardCount = 13;
            second.initHeartCardCount = 13;
            second.initCloverCardCount = 13;
            second.initCardTotalCount = 39;
            second.initDivideCard = 28;
            second.initCardSuit[0] = second.initCardSuit[1] = second.initCardSuit[3] = true;
            second.twoStarRule = SubMissionRule.SCORE;
            second.twoStarTargetCount = 100000;
            second.threeStarRule = SubMissionRule.TURN;
            second.threeStarTargetCount = 60;
        });
        Make<AndroidManager>(null);
        Make<GameMgr>(null);
    }

    /// <summary>
    /// A blank placeholder material of that name, this object's own copy.
    /// </summary>
    public static Material Asset(string name)
    {
        return new Material((Material)Resources.Load(name));
    }

    /// <summary>
    /// The manager's object is made inactive, given its component and inspector data, then
    /// activated, so its Awake sees the data as it would after scene loading.
    /// </summary>
    private static void Make<T>(Action<T> inspector) where T : MonoBehaviour
    {
        if (GameObject.Find(typeof(T).Name) != null)
        {
            return;
        }
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        if (inspector != null)
        {
            inspector(component);
        }
        SceneRoots.Add(go);
        go.SetActive(true);
    }

    private static Mission MissionObject(MissionManager manager, int level, string title)
    {
        GameObject go = new GameObject("Mission" + level);
        go.transform.parent = manager.transform;
        Mission mission = go.AddComponent<Mission>();
        mission.level = level;
        mission.strTitle = title;
        manager.MissionList.Add(mission);
        return mission;
    }
}
