using UnityEngine;
using System.Collections;

/// <summary>
/// Small row of the total ranking (rank 4 and below); AddTotalRankItem recycles it while
/// scrolling. Same as TotalRankBigItem without the rank colours.
/// </summary>
public class TotalRankItem : MonoBehaviour
{
    /// <summary>
    /// The 1-based rank the row shows.
    /// </summary>
    public int rankIndex;

    public UISprite bgSprite;
    public UILabel rankingLabel;
    public UILabel nameLabel;
    public UILabel scoreLabel;
    public UIButton matchBtn;

    string targetUID;
    int score;

    public void InitItem(int rank, string name, int score, bool isPlayer, string uid)
    {
        rankIndex = rank;
        targetUID = uid;
        this.score = score;

        if (isPlayer)
        {
            bgSprite.spriteName = "raking_banner_narrow_green";
        }
        else
        {
            bgSprite.spriteName = "raking_banner_narrow";
        }

        // The player's own row cannot be challenged.
        NGUITools.SetActive(matchBtn.gameObject, !isPlayer);

        rankingLabel.text = rank.ToString();
        nameLabel.text = name;
        scoreLabel.text = score.ToString("n0");
    }

    public void OnMatchOrMedalBtnClick()
    {
        RankType type = RankType.TimeAttack;
        if (GameMgr.self.gameType == GameType.HighScore)
        {
            type = RankType.HighScore;
        }

        ReplayMode.GetInstance().LoadMatchData(type, targetUID, score);
        RankManager.GetInstance().RequestMatchInquiry(type, targetUID, score);
        StartCoroutine(OnMatchResponse());
    }

    /// <summary>
    /// -1 means no reply yet; it is reset afterwards so the next request waits for its own reply.
    /// </summary>
    IEnumerator OnMatchResponse()
    {
        SubMenuManager.GetInstance().OpenStandByMenu();

        while (RankManager.GetInstance().MatchErrorCode == -1)
        {
            yield return null;
        }

        SubMenuManager.GetInstance().CloseStandByMenu();

        if (RankManager.GetInstance().MatchErrorCode == 1)
        {
            SubMenuManager.GetInstance().OpenTotalRankMatchMenu(nameLabel.text, rankingLabel.text, true);
        }
        else if (RankManager.GetInstance().MatchErrorCode == 2)
        {
            SubMenuManager.GetInstance().OpenTotalRankMatchMenu(nameLabel.text, rankingLabel.text, false);
        }

        RankManager.GetInstance().MatchErrorCode = -1;
    }
}
