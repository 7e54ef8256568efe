using UnityEngine;

/// <summary>
/// The outcome of a match: the player's score against the opponent's replay score. Beating it
/// wins; an equal score or no opponent loses, as in ResultUI. Its confirm button calls
/// ResultUI.OnMatchPanelCloseBtnClick, which hides it and lets the results go on.
/// </summary>
public class MatchResultPanel : MonoBehaviour
{
    public UILabel myScoreLabel;
    public UILabel targetScoreLabel;
    public GameObject winObj;
    public GameObject loseObj;

    public void Init(int myScore)
    {
        ReplayDataInfo dataInfo = ReplayMode.GetInstance().replayDataInfo;
        bool isWin = false;

        myScoreLabel.text = myScore.ToString();
        targetScoreLabel.text = string.Empty;

        if (dataInfo != null)
        {
            targetScoreLabel.text = dataInfo.score;
            isWin = int.Parse(dataInfo.score) < myScore;
        }

        NGUITools.SetActive(winObj, isWin);
        NGUITools.SetActive(loseObj, !isWin);
    }
}
