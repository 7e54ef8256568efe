using UnityEngine;
using System;
using System.Collections;
using System.Text;

/// <summary>
/// Shows how a finished stack scored: the build type, the base score, the multiplier, the
/// time or turn bonus in percent, the time or turns so far and the total. It hides itself after
/// showTime seconds.
/// </summary>
public class BuildEventPanel : MonoBehaviour
{
    public UILabel buildTypeLabel;
    public UILabel generalScoreLabel;
    public UILabel comboBonusLabel;
    public UILabel timeTurnBonusLabel;
    public UILabel ruleValueLabel;
    public UILabel deckTotalScoreLabel;
    public float showTime = 2f;

    /// <summary>
    /// Indexed by (int)DeckStackType: general, colour, suit.
    /// </summary>
    public string[] buildTypeStr = new string[] { "일반 빌드", "칼라 빌드", "무늬 빌드" };

    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// timeTurnBonus is the score rule in percent (10 for 0.1); ruleValue is the game time in
    /// seconds in TimeAttack and the turn count otherwise.
    /// </summary>
    public void PlayBuildEventUI(DeckStackType stackType, int generalScore, int comboBonus, float timeTurnBonus, int deckTotalScore, int ruleValue)
    {
        buildTypeLabel.text = buildTypeStr[(int)stackType];
        generalScoreLabel.text = generalScore.ToString();

        sb.Remove(0, sb.Length);
        sb.AppendFormat("x{0}", comboBonus);
        comboBonusLabel.text = sb.ToString();

        sb.Remove(0, sb.Length);
        sb.AppendFormat("+{0}%", (int)Math.Round(timeTurnBonus));
        timeTurnBonusLabel.text = sb.ToString();

        sb.Remove(0, sb.Length);
        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            sb.AppendFormat("{0}분 {1}초", ruleValue / 60, ruleValue % 60);
        }
        else
        {
            sb.AppendFormat("{0}턴", ruleValue);
        }
        ruleValueLabel.text = sb.ToString();

        deckTotalScoreLabel.text = deckTotalScore.ToString();

        // A new build restarts the timer of the one still showing.
        StopAllCoroutines();
        StartCoroutine(CloseBuildEventUI());
    }

    IEnumerator CloseBuildEventUI()
    {
        yield return new WaitForSeconds(showTime);

        NGUITools.SetActive(gameObject, false);
    }
}
