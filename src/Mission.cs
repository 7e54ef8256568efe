/*
 * Holds one level's mission setup as a Unity component and checks play results against it. Each
 * main-rule check passes unless the mission's rule is its own, so a caller can run all of them in
 * sequence. Score, turn and time come in as arguments, while the color and suit checks read build
 * flags from MissionManager.Instance. GetSubMissionSuccessCount scores the two star rules and
 * stores each earned star in PlayerPrefs under a key built from level, which the IsSuccessBy
 * methods read back. Instances survive scene loads until a static count passes MaxLevel.
 */
using UnityEngine;

public class Mission : MonoBehaviour
{
    public int level;		//레벨
    public int gainGem;		//얻는 젬

    public string strTitle = "Mission Title";

    public MissionRule rule;	//미션조건
    public int targetCount;		//목표횟수
    public int targetCount2nd;

    public int allCardClose;	//카드 앞, 뒷면 (0, 또는 1)
    public int hintVisible;		//힌트 보임 여부 (0, 또는 1)

    /// <summary>
    /// GetInitCardTotalCount does not read this field; it returns the sum of the four per-suit
    /// counts below.
    /// </summary>
    public int initCardTotalCount;		//시작 카드 총 갯수
    public int initDivideCard;			//시작 배분해야 할 카드갯수
    public int initSpadeCardCount;		//스페이드 카드 셋팅 갯수
    public int initHeartCardCount = 0;
    public int initDiamondCardCount = 0;
    public int initCloverCardCount = 0;

    /// <summary>
    /// Index order, as MissionManager's text builders show, is spade 0, heart 1, diamond 2, clover
    /// 3; each entry is compared with MissionManager.GetSuitBuild at the same index.
    /// </summary>
    public bool[] suitMatch = new bool[4];
    public bool[] initCardSuit = new bool[4]; //초기 카드가 배포될 무늬
    /// <summary>
    /// Each entry is compared with MissionManager.GetColorBuild at the same index.
    /// </summary>
    public bool[] colorMatch = new bool[2];

    public SubMissionRule twoStarRule;
    public int twoStarTargetCount = 0;
    public int twoStarTargetCount2nd = 0;
    public bool[] twoStarsuitMatch = new bool[4];
    public bool[] twoStarcolorMatch = new bool[2];

    public SubMissionRule threeStarRule;
    public int threeStarTargetCount = 0;
    public int threeStarTargetCount2nd = 0;
    public bool[] threeStarsuitMatch = new bool[4];
    public bool[] threeStarcolorMatch = new bool[2];

    private int MaxLevel = 40;

    /// <summary>
    /// Static, so it counts every Awake of every Mission in the process and is never decremented;
    /// once MaxLevel missions have woken, each later one destroys itself even if earlier ones are
    /// gone.
    /// </summary>
    private static int MissionCount = 0;
    void Awake()
    {
        MissionCount++;
        if (MissionCount <= MaxLevel)
        { 
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
            Destroy(gameObject);
        } 
    }
    
    //미션실패조건
    public bool EnableSuccessByScore(int score)
    {
        // Any rule other than SCORE passes here, which lets MissionManager call every check in
        // turn. Under SCORE a score at or above targetCount passes: target 100 passes at 100 and
        // fails at 99.
        if(rule != MissionRule.SCORE) {
            return true;
        }

        if(targetCount > score) {
            return false;
        }

        return true;
    }

    public bool EnableSuccessByTurn(int turn)
    {
        // Under TURN the turn count must not exceed targetCount: target 20 passes at 20 and fails
        // at 21.
        if(rule != MissionRule.TURN) {
            return true;
        }

        if(targetCount < turn) {
            return false;
        }

        return true;
    }

    public bool EnableSuccessByTime(int time)
    {
        // Under TIME the same upper bound applies to time, which MissionManager's text treats as
        // seconds: target 90 fails at 91.
        if(rule != MissionRule.TIME) {
            return true;
        }

        if(targetCount < time) {
            return false;
        }

        return true;
    }

    //마칭 칼라 성공
    public bool EnableSuccessByMatchColor()
    {
        // Under MATCH_COLOR one required color that has been built is enough; if neither
        // colorMatch entry is true, the loop never returns and the check fails.
        if(rule != MissionRule.MATCH_COLOR) {
            return true;
        }

        for(int index = 0; index < 2; index++) {
            //colorMatch[2] 2번 검사해서 일치한다면 성공
            if(colorMatch[index] == true
                && MissionManager.Instance.GetColorBuild(index) == true) {
                return true;
            }
        }

        return false;
    }

    //마칭 무늬 성공
    public bool EnableSuccessByMatchSuit()
    {
        if(rule != MissionRule.MATCH_SUIT) {
            return true;
        }

        // True only when all four suits are required; it flips the test below from needing every
        // required suit built to needing any one of them.
        bool bAllSuitMatch = true;
        for(int index = 0; index < 4; ++index) {
            if(suitMatch[index] == false) {
                bAllSuitMatch = false;
            }
        }

        // When only some suits are required, the loop stops at the first one not yet built; when
        // all four are, at the first one built. If no suit is required, the result is met.
        for(int index = 0; index < 4; index++) {
            //noSuitMatch 검사 할필요없이 suitMatch[4]에 true로 표시되어있는 곳과 일치한다면 성공
            if(suitMatch[index] == true) {
                // Example: suitMatch {true, false, true, false} with only suit 0 built; index 0
                // passes quietly, index 2 is required but unbuilt, so the method returns false
                // there.
                if(MissionManager.Instance.GetSuitBuild(index) == true) {
                    if(bAllSuitMatch == true) {
                        return true;
                    }
                }
                else if(bAllSuitMatch == false) {
                    return false;
                }
            }
        }

        return bAllSuitMatch == false;
    }

    /// <summary>
    /// Returns 0, 1 or 2, one point per star rule met, and writes 1 to that star's PlayerPrefs key.
    /// Nothing here writes 0, so a recorded star stays recorded even if a later call misses it.
    /// Directions match the main checks: score at or above target, turn and time at or below.
    /// </summary>
    public int GetSubMissionSuccessCount(int score, int turn, int time)
    {
        int starCountByTwoStar = 0;
        int starCountByThreeStar = 0;

        //TwoStarCheck
        if (twoStarRule == SubMissionRule.SCORE)
        {
            if (twoStarTargetCount <= score)
            {
                starCountByTwoStar++;
            }
        }
        else if (twoStarRule == SubMissionRule.TURN)
        {
            if (twoStarTargetCount >= turn)
            {
                starCountByTwoStar++;
            }
        }
        else if (twoStarRule == SubMissionRule.TIME)
        {
            if (twoStarTargetCount >= time)
            {
                starCountByTwoStar++;
            }
        }
        else if (twoStarRule == SubMissionRule.MATCH_COLOR)
        {
            // Any required color that has been built clears the star; the loop only ever sets
            // bClear to true.
            bool bClear = false;
            for (int index = 0; index < 2; index++)
            {
                //colorMatch[2] 2번 검사해서 일치한다면 성공
                if (twoStarcolorMatch[index] == true
                    && MissionManager.Instance.GetColorBuild(index) == true)
                {

                    bClear = true;
                }
            }
            if (bClear == true)
            {
                starCountByTwoStar++;
            }
        }
        else if (twoStarRule == SubMissionRule.MATCH_SUIT)
        {
            bool bAllSuitMatch = true;
            for (int index = 0; index < 4; ++index)
            {
                if (twoStarsuitMatch[index] == false)
                {
                    bAllSuitMatch = false;
                }
            }

            // bClear starts true when only some suits are required, so if no suit is required,
            // this star is still earned; when all four are, it starts false until one is built.
            bool bClear = bAllSuitMatch == false;
            for (int index = 0; index < 4; index++)
            {
                //noSuitMatch 검사 할필요없이 suitMatch[4]에 true로 표시되어있는 곳과 일치한다면 성공
                if (twoStarsuitMatch[index] == true)
                {
                    if (MissionManager.Instance.GetSuitBuild(index) == true)
                    {
                        if (bAllSuitMatch == true)
                        {
                            bClear = true;
                            break;
                        }
                    }
                    else
                    {
                        //성공하지 못했다..
                        if (!bAllSuitMatch)
                        {
                            bClear = false;
                            break;
                        }
                    }
                }
            }
            if (bClear == true)
            {
                starCountByTwoStar++;
            }
        }
        if (starCountByTwoStar != 0)
        {
            // The key joins the level and a suffix, e.g. level 7 gives "Mission7_1"; the
            // three-star key ends in "_2".
            PlayerPrefs.SetInt("Mission" + level + "_1", 1);
        }

        // The three-star rule repeats the two-star logic with the threeStar fields and is scored
        // independently, so both, either or neither star can count.
        if (threeStarRule == SubMissionRule.SCORE)
        {
            if (threeStarTargetCount <= score)
            {
                starCountByThreeStar++;
            }
        }
        else if (threeStarRule == SubMissionRule.TURN)
        {
            if (threeStarTargetCount >= turn)
            {
                starCountByThreeStar++;
            }
        }
        else if (threeStarRule == SubMissionRule.TIME)
        {
            if (threeStarTargetCount >= time)
            {
                starCountByThreeStar++;
            }
        }
        else if (threeStarRule == SubMissionRule.MATCH_COLOR)
        {
            bool bClear = false;
            for (int index = 0; index < 2; index++)
            {
                //colorMatch[2] 2번 검사해서 일치한다면 성공
                if (threeStarcolorMatch[index] == true
                    && MissionManager.Instance.GetColorBuild(index) == true)
                {

                    bClear = true;
                }
            }
            if (bClear == true)
            {
                starCountByThreeStar++;
            }
        }
        else if (threeStarRule == SubMissionRule.MATCH_SUIT)
        {
            bool bAllSuitMatch = true;
            for (int index = 0; index < 4; ++index)
            {
                if (threeStarsuitMatch[index] == false)
                {
                    bAllSuitMatch = false;
                }
            }

            bool bClear = bAllSuitMatch == false;
            for (int index = 0; index < 4; index++)
            {
                //noSuitMatch 검사 할필요없이 suitMatch[4]에 true로 표시되어있는 곳과 일치한다면 성공
                if (threeStarsuitMatch[index] == true)
                {
                    if (MissionManager.Instance.GetSuitBuild(index) == true)
                    {
                        if (bAllSuitMatch == true)
                        {
                            bClear = true;
                            break;
                        }
                    }
                    else
                    {
                        //성공하지 못했다..
                        if (!bAllSuitMatch)
                        {
                            bClear = false;
                            break;
                        }
                    }
                }
            }
            if (bClear == true)
            {
                starCountByThreeStar++;
            }
        }
        if (starCountByThreeStar != 0)
        {
            PlayerPrefs.SetInt("Mission" + level + "_2", 1);
        }

        // Example: two-star SCORE target 500 and three-star TIME target 120, with score 600 and
        // time 150, gives 1 + 0 = 1.
        return starCountByTwoStar + starCountByThreeStar;
    }

    public bool IsSuccessByTwoStarMission()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so a star never earned reads as false.
        if (PlayerPrefs.GetInt("Mission" + level + "_1") == 1)
        {
            return true;
        }

        return false;
    }

    public bool IsSuccessByThreeStarMission()
    {
        if (PlayerPrefs.GetInt("Mission" + level + "_2") == 1)
        {
            return true;
        }

        return false;
    }

    public int GetInitCardTotalCount()
    {
        return initSpadeCardCount + initHeartCardCount + initDiamondCardCount + initCloverCardCount;
    }

    public bool IsHintVisible()
    {
        // Only exactly 1 counts as true; 0, 2 or any other value gives false. IsAllCardClose uses
        // the same rule.
        return (hintVisible == 1) ? true : false;
    }

    public bool IsAllCardClose()
    {
        return (allCardClose == 1) ? true : false;
    }

}
