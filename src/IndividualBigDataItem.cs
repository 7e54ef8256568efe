using UnityEngine;

/// <summary>
/// The player's totals for the current mode, above the record list: games cleared, total score,
/// challenges won and defences won.
/// </summary>
public class IndividualBigDataItem : MonoBehaviour
{
    public UILabel playCountLabel;
    public UILabel totalScoreLabel;
    public UILabel winChallengeCountLabel;
    public UILabel winDefenceCountLabel;

    public void InitItem(int playCount, int totalScore, int winChallengeCount, int winDefenceCount)
    {
        playCountLabel.text = playCount.ToString("n0");
        totalScoreLabel.text = totalScore.ToString("n0");
        winChallengeCountLabel.text = winChallengeCount.ToString("n0");
        winDefenceCountLabel.text = winDefenceCount.ToString("n0");
    }
}
