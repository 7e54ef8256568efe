/*
 * Keeps one persistent instance, reachable through Instance, that holds the current Mission and
 * answers questions about it: per-suit starting counts, the capped starting hand and the number of
 * suits in play. It builds the main and star descriptions in one shared StringBuilder from
 * inspector format strings and fixed labels. EnableMissionSuccess and EnableSubMission run
 * Mission's checks, which read the color and suit build flags kept at the bottom; play code sets
 * those through SetColorBuild and SetSuitBuild and clears them with ResetBuildCount. Most methods
 * dereference mission unchecked, so Mission must be assigned first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using RestSharp;

using Vectrosity;
using JsonFx.Json;

public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// Read from the "PlayMission" PlayerPrefs key in Awake; a missing key gives 0.
    /// </summary>
    private int level;

    private Mission mission;

    /// <summary>
    /// Missions with level 1 to staticMission take their whole description from staticExplainStr
    /// instead of a rule format.
    /// </summary>
    public int staticMission = 4;
    public string[] staticExplainStr = new string[4];
    /// <summary>
    /// Both arrays are indexed by casting a rule value to int, so each needs one entry per value
    /// below COUNT.
    /// </summary>
    public string[] ruleExplainStr = new string[(int)MissionRule.COUNT];
    public string[] subRuleExplainStr = new string[(int)SubMissionRule.COUNT];

    private int MaxLevel = 40;

    public List<Mission> MissionList = new List<Mission>();

    //StringBuilder
    private StringBuilder sb = new StringBuilder();

    public int GetMaxMissionLevel()
    {
        return MaxLevel;
    }

    /// <summary>
    /// The setter only stores the reference and leaves the build flags alone, so flags from a
    /// previous mission stay until ResetBuildCount runs.
    /// </summary>
    public Mission Mission
    {
        get { return mission; }

        set
        {
            if (mission == value)
            {
                return;
            }
            mission = value;
        }
    }

    public static MissionManager Instance { get; private set; }

    /// <summary>
    /// The first instance becomes Instance, survives scene loads and clears the build flags; any
    /// later instance destroys itself, so Instance keeps pointing at the first.
    /// </summary>
    private void Awake()
    {
        level = PlayerPrefs.GetInt("PlayMission");

        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            //초기화
            this.ResetBuildCount();
        }
        else
        {
            Destroy(this);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A suit outside the four handled cases returns 0.
    /// </summary>
    public int GetInitCountBySuit(CardSuit suit)
    {
        switch (suit)
        {
            case CardSuit.Spades:
                return mission.initSpadeCardCount;
            case CardSuit.Hearts:
                return mission.initHeartCardCount;
            case CardSuit.Diamonds:
                return mission.initDiamondCardCount;
            case CardSuit.Clovers:
                return mission.initCloverCardCount;

            default:
                return 0;
        }
    }

    //최대 카드 갯수
    public int GetCorrectCount()
    {
        int cardCount = 0;

        // Keeps the largest per-suit starting count, e.g. 5 spades, 3 hearts and 0 of the rest
        // give 5; if every count is 0 or less the result is 0.
        cardCount = Mathf.Max(GetInitCountBySuit(CardSuit.Spades), cardCount);
        cardCount = Mathf.Max(GetInitCountBySuit(CardSuit.Hearts), cardCount);
        cardCount = Mathf.Max(GetInitCountBySuit(CardSuit.Diamonds), cardCount);
        cardCount = Mathf.Max(GetInitCountBySuit(CardSuit.Clovers), cardCount);

        return cardCount;
    }

    public int GetInitCardCount()
    {
        // Caps the starting total at 13: a total of 20 gives 13, a total of 7 gives 7.
        if(mission.GetInitCardTotalCount() < 13) {
            return mission.GetInitCardTotalCount();
        }

        return 13;
    }

    public int GetMissionSuccessStackCount()
    {
        int stackCount = 0;

        // Counts suits with a positive starting count; 4 spades and 2 clovers give 2.
        stackCount += (GetInitCountBySuit(CardSuit.Spades) > 0 ? 1 : 0);
        stackCount += (GetInitCountBySuit(CardSuit.Hearts) > 0 ? 1 : 0);
        stackCount += (GetInitCountBySuit(CardSuit.Diamonds) > 0 ? 1 : 0);
        stackCount += (GetInitCountBySuit(CardSuit.Clovers) > 0 ? 1 : 0);

        return stackCount;
    }

    public int GetDivideCardCount()
    {
        return mission.initDivideCard;
    }

    public string GetMissionTitleText()
    {
        return mission.strTitle;
    }

    /// <summary>
    /// sb is shared by every text method. Each public one clears it first and returns ToString, so
    /// a returned string is unaffected by later calls, while the private Set helpers only append
    /// and depend on that clearing.
    /// </summary>
    public string GetMissionExplainText()
    {
        sb.Remove(0, sb.Length);

        // Example: with staticMission 4, level 3 uses staticExplainStr[2]. The fixed text goes
        // through AppendFormat with no arguments.
        if (mission.level - 1 < staticMission) {
            sb.AppendFormat(staticExplainStr[mission.level - 1]);
            return sb.ToString();
        }

        switch (mission.rule)
        {
            case MissionRule.TURN:
                sb.AppendFormat(ruleExplainStr[(int)mission.rule], mission.targetCount);
                break;

            case MissionRule.SCORE:
                sb.AppendFormat(ruleExplainStr[(int)mission.rule], mission.targetCount);
                break;

            case MissionRule.MATCH_COLOR:
                // Color missions always format the count 1.
                sb.AppendFormat(ruleExplainStr[(int)mission.rule], 1);
                break;

            case MissionRule.MATCH_SUIT:
                int count = 0;
                for(int i = 0; i < 4; ++i) {
                    if(mission.suitMatch[i] == true) {
                        count++;
                    }
                }
                // With all four suits required only one must be built, so the text shows 1;
                // otherwise it shows how many suits are required, e.g. 2.
                if(count == 4) {
                    sb.AppendFormat(ruleExplainStr[(int)mission.rule], 1);
                }
                else {
                    sb.AppendFormat(ruleExplainStr[(int)mission.rule], count);
                }
                
                break;

            case MissionRule.TIME:
                // targetCount is split into minutes and seconds: 125 gives 2 and 5.
                sb.AppendFormat(ruleExplainStr[(int)mission.rule], mission.targetCount / 60, mission.targetCount % 60);
                break;

            // GENERAL and any other rule leave the text empty.
            default:
                break;
        }

        return sb.ToString();
    }

    public string GetMainMissionSimpleExplainText()
    {
        sb.Remove(0, sb.Length);

        this.SetMainMissionExplainText(mission.rule, mission.targetCount, mission.targetCount2nd);

        return sb.ToString();
    }

    /// <summary>
    /// Main-rule counterpart of SetSubMissionExplainText. TURN, SCORE and TIME reuse the sub-rule
    /// format strings with the main label as {0}, while GENERAL, color and suit text is fixed here.
    /// </summary>
    private void SetMainMissionExplainText(MissionRule rule, int targetCount, int targetCount2nd)
    {
        switch (rule)
        {
            case MissionRule.GENERAL:
                sb.AppendFormat("메인 : {0}", "카드 완성");
                break;

            case MissionRule.TURN:
                sb.AppendFormat(subRuleExplainStr[(int)SubMissionRule.TURN], "메인", targetCount);
                break;

            case MissionRule.SCORE:
                sb.AppendFormat(subRuleExplainStr[(int)SubMissionRule.SCORE], "메인", targetCount);
                break;

            case MissionRule.MATCH_COLOR:
                // Both colorMatch entries set, index 0 alone, or index 1 alone each get their own
                // label; with neither set nothing is appended.
                if (mission.colorMatch[0] == true && mission.colorMatch[1] == true)
                {
                    sb.AppendFormat("{0} 칼라 빌드 1회", "메인 : ");
                }
                else if (mission.colorMatch[0] == true && mission.colorMatch[1] == false)
                {
                    sb.AppendFormat("{0} 블랙 칼라 빌드 1회", "메인 : ");
                }
                else if (mission.colorMatch[0] == false && mission.colorMatch[1] == true)
                {
                    sb.AppendFormat("{0} 레드 칼라 빌드 1회", "메인 : ");
                }
                break;

            case MissionRule.MATCH_SUIT:
                // Symbols are listed in index order 0, 3, 1, 2, with a comma before all but the
                // first; hearts and diamonds are wrapped in color markup. Example: suitMatch
                // {true, true, false, false} gives the spade, then ", " and the marked heart. With
                // no suit set only the two labels remain.
                sb.Append("메인 :");
                int iCount = 0;
                if (mission.suitMatch[0] == true)
                {
                    sb.Append("♠");
                    iCount++;
                }
                if (mission.suitMatch[3] == true)
                {
                    // iCount only changes when the first symbol is appended; later entries just
                    // test it to decide on the comma.
                    if (iCount > 0)
                    {
                        sb.Append(", " + "♣");
                    }
                    else
                    {
                        sb.Append("♣");
                        iCount++;
                    }
                }
                if (mission.suitMatch[1] == true)
                {
                    if (iCount > 0)
                    {
                        sb.Append(", [FF0000]♥[-]");
                    }
                    else
                    {
                        sb.Append("[FF0000]♥[-]");
                        iCount++;
                    }
                }
                if (mission.suitMatch[2] == true)
                {
                    if (iCount > 0)
                    {
                        sb.Append(", [FF0000]◆[-]");
                    }
                    else
                    {
                        sb.Append("[FF0000]◆[-]");
                    }
                }
                sb.Append(" 무늬 빌드");
                break;

            case MissionRule.TIME:
                // Unlike the sub-rule TIME text, this always passes both minutes and seconds to
                // the format, e.g. 120 gives 2 and 0.
                sb.AppendFormat(subRuleExplainStr[(int)SubMissionRule.TIME], "메인", targetCount / 60, targetCount % 60);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// SetSubMissionExplainText covers TURN, SCORE and TIME; color and suit text for the two-star
    /// rule is built here with the same labels and symbol order as the main rule, using the sub
    /// label.
    /// </summary>
    public string GetSubMissionExplainTextByTwoStar()
    {
        sb.Remove(0, sb.Length);

        this.SetSubMissionExplainText(mission.twoStarRule, mission.twoStarTargetCount, mission.twoStarTargetCount2nd);

        if (mission.twoStarRule == SubMissionRule.MATCH_COLOR)
        {
            if (mission.twoStarcolorMatch[0] == true && mission.twoStarcolorMatch[1] == true)
            {
                sb.AppendFormat("{0} 칼라 빌드 1회", "서브 : ");
            }
            else if (mission.twoStarcolorMatch[0] == true && mission.twoStarcolorMatch[1] == false)
            {
                sb.AppendFormat("{0} 블랙 칼라 빌드 1회", "서브 : ");
            }
            else if (mission.twoStarcolorMatch[0] == false && mission.twoStarcolorMatch[1] == true)
            {
                sb.AppendFormat("{0} 레드 칼라 빌드 1회", "서브 : ");
            }
        }
        else if (mission.twoStarRule == SubMissionRule.MATCH_SUIT)
        {
            sb.Append("서브 :");
            int iCount = 0;
            if (mission.twoStarsuitMatch[0] == true)
            {
                sb.Append("♠");
                iCount++;
            }
            if (mission.twoStarsuitMatch[3] == true)
            {
                if (iCount > 0)
                {
                    sb.Append(", " + "♣");
                }
                else
                {
                    sb.Append("♣");
                    iCount++;
                }
            }
            if (mission.twoStarsuitMatch[1] == true)
            {
                if (iCount > 0)
                {
                    sb.Append(", [FF0000]♥[-]");
                }
                else
                {
                    sb.Append("[FF0000]♥[-]");
                    iCount++;
                }
            }
            if (mission.twoStarsuitMatch[2] == true)
            {
                if (iCount > 0)
                {
                    sb.Append(", [FF0000]◆[-]");
                }
                else
                {
                    sb.Append("[FF0000]◆[-]");
                }
            }
            sb.Append(" 무늬 빌드");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Same as the two-star version but reads the threeStar fields.
    /// </summary>
    public string GetSubMissionExplainTextByThreeStar()
    {
        sb.Remove(0, sb.Length);

        this.SetSubMissionExplainText(mission.threeStarRule, mission.threeStarTargetCount, mission.threeStarTargetCount2nd);

        if (mission.threeStarRule == SubMissionRule.MATCH_COLOR)
        {
            if (mission.threeStarcolorMatch[0] == true && mission.threeStarcolorMatch[1] == true)
            {
                sb.AppendFormat("{0} 칼라 빌드 1회", "서브 : ");
            }
            else if (mission.threeStarcolorMatch[0] == true && mission.threeStarcolorMatch[1] == false)
            {
                sb.AppendFormat("{0} 블랙 칼라 빌드 1회", "서브 : ");
            }
            else if (mission.threeStarcolorMatch[0] == false && mission.threeStarcolorMatch[1] == true)
            {
                sb.AppendFormat("{0} 레드 칼라 빌드 1회", "서브 : ");
            }
        }
        else if (mission.threeStarRule == SubMissionRule.MATCH_SUIT)
        {
            sb.Append("서브 :");
            int iCount = 0;
            if (mission.threeStarsuitMatch[0] == true)
            {
                sb.Append("♠");
                iCount++;
            }
            if (mission.threeStarsuitMatch[3] == true)
            {
                if (iCount > 0)
                {
                    sb.Append(", " + "♣");
                }
                else
                {
                    sb.Append("♣");
                    iCount++;
                }
            }
            if (mission.threeStarsuitMatch[1] == true)
            {
                if (iCount > 0)
                {
                    sb.Append(", [FF0000]♥[-]");
                }
                else
                {
                    sb.Append("[FF0000]♥[-]");
                    iCount++;
                }
            }
            if (mission.threeStarsuitMatch[2] == true)
            {
                if (iCount > 0)
                {
                    sb.Append(", [FF0000]◆[-]");
                }
                else
                {
                    sb.Append("[FF0000]◆[-]");
                }
            }
            sb.Append(" 무늬 빌드");
        }

        return sb.ToString();
    }

    private void SetSubMissionExplainText(SubMissionRule rule, int targetCount, int targetCount2nd)
    {

        switch (rule)
        {
            case SubMissionRule.TURN:
                sb.AppendFormat(subRuleExplainStr[(int)rule], "서브", targetCount);
                break;

            case SubMissionRule.SCORE:
                sb.AppendFormat(subRuleExplainStr[(int)rule], "서브", targetCount);
                break;

            case SubMissionRule.TIME:
                int minute = targetCount / 60;
                int second = targetCount % 60;
                // Picks a format by which parts are nonzero: 90 gives 1 minute 30 seconds, 120
                // gives minutes only, 45 gives seconds only, and 0 falls to the last branch as 0
                // seconds.
                if (minute > 0 && second > 0)
                {
                    sb.AppendFormat("{0} : {1}분 {2}초 안에 성공", "서브", minute, second);
                }
                else if (minute > 0 && second <= 0)
                {
                    sb.AppendFormat("{0} : {1}분 안에 성공", "서브", minute);
                }
                else
                {
                    sb.AppendFormat("{0} : {1}초 안에 성공", "서브", second);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Forces a garbage collection, plays the end sound, then loads the login scene by name.
    /// </summary>
    public void OnExitMission()
    {
        System.GC.Collect();
        SoundManager.Instance.PlayAudioClip(SoundType.GameEnd);
        Application.LoadLevel("SS_Project_Login_Scene");
    }

    public MissionRule GetMissionRule()
    {
        return mission.rule;
    }

    public int GetMissionRuleTargetCount()
    {
        return mission.targetCount;
    }

    /// <summary>
    /// Returns true when every check passes for the main rule. With no
    /// mission loaded it returns false.
    /// </summary>
    public bool EnableMissionSuccess(int score, int turn, int time)
    {
        if (mission == null)
        {
            return false;
        }

        // Each Mission check passes unless the mission's rule is its own, so only the one matching
        // check can fail here; a GENERAL mission always succeeds.
        if (mission.EnableSuccessByScore(score) == false)
        {
            return false;
        }

        if (mission.EnableSuccessByTurn(turn) == false)
        {
            return false;
        }

        if (mission.EnableSuccessByTime(time) == false)
        {
            return false;
        }

        if (mission.EnableSuccessByMatchColor() == false)
        {
            return false;
        }

        if (mission.EnableSuccessByMatchSuit() == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns 0 to 2 and, through Mission, writes each earned star flag to PlayerPrefs.
    /// </summary>
    public int EnableSubMission(int score, int turn, int time)
    {
        if (mission == null)
        {
            return 0;
        }

        return mission.GetSubMissionSuccessCount(score, turn, time);
    }

    public bool IsSuccessByTwoStarMission()
    {
        // Needs Mission assigned; the flag read is the one GetSubMissionSuccessCount stores.
        return mission.IsSuccessByTwoStarMission();
    }

    public bool IsSuccessByThreeStarMission()
    {
        return mission.IsSuccessByThreeStarMission();
    }

    public void OnMissionInit()
    {
        // Writes 0 to the "MissionClear" PlayerPrefs key; build flags and star keys are left as
        // they are.
        PlayerPrefs.SetInt("MissionClear", 0);
    }

    //----------Maching Rule
    private bool[] colorBuild = new bool[2];
    /// <summary>
    /// Build flags for the current play: colorBuild has 2 entries and suitBuild 4, indexed like
    /// Mission's colorMatch and suitMatch. The Set methods only make them true; ResetBuildCount is
    /// the only thing that clears them.
    /// </summary>
    private bool[] suitBuild = new bool[4];

    public void SetColorBuild(MissionColor color)
    {
        // Enum values are shifted down by one, so valid color values are 1 and 2; 0 or anything
        // above 2 throws IndexOutOfRangeException. SetSuitBuild likewise expects 1 to 4.
        this.colorBuild[(int)color - 1] = true;
    }

    public void SetSuitBuild(MissionSuit suit)
    {
        this.suitBuild[(int)suit - 1] = true;
    }

    public void ResetBuildCount()
    {
        for (int i = 0; i < 2; ++i)
        {
            this.colorBuild[i] = false;
        }
        for (int i = 0; i < 4; ++i)
        {
            this.suitBuild[i] = false;
        }
    }

    /// <summary>
    /// No range check here; Mission passes 0 to 1 to this method and 0 to 3 to GetSuitBuild.
    /// </summary>
    public bool GetColorBuild(int index)
    {
        return this.colorBuild[index];
    }

    public bool GetSuitBuild(int index)
    {
        return this.suitBuild[index];
    }
}
