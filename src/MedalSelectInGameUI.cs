using UnityEngine;

/// <summary>
/// The medal choice before a new game or a retry. Each medal button spends one medal of its kind
/// (the match's jewel count in a Match) and starts the game; the medal sets the game's stars and
/// experience bonus.
/// </summary>
public class MedalSelectInGameUI : MonoBehaviour
{
    public UIManager uiMgr;

    /// <summary>
    /// Indexed by (int)MedalType: gold, silver, bronze, coin.
    /// </summary>
    public UILabel[] medalCountLabel = new UILabel[4];

    private bool isNewGame;

    public void Init(bool isNewGame)
    {
        this.isNewGame = isNewGame;

        for (int i = 0; i < medalCountLabel.Length; i++)
        {
            medalCountLabel[i].text = MedalManager.GetInstance().Medal[i].ToString();
        }
    }

    public void OnGoldMedalBtnClick()
    {
        OnMedalSelect(MedalType.Gold);
    }

    public void OnSilverMedalBtnClick()
    {
        OnMedalSelect(MedalType.Silver);
    }

    public void OnBronzeMedalBtnClick()
    {
        OnMedalSelect(MedalType.Bronze);
    }

    public void OnCoinMedalBtnClick()
    {
        OnMedalSelect(MedalType.Coin);
    }

    public void OnCloseBtnClick()
    {
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// A kind the player has too few of starts nothing. The spent medal is taken off locally at
    /// once; RankManager keeps it as a pending deduction if the server can't be reached.
    /// </summary>
    void OnMedalSelect(MedalType medalType)
    {
        int goldCount = 0;
        int silverCount = 0;
        int bronzeCount = 0;
        int coinCount = 0;

        MedalType beforeType = MedalManager.GetInstance().GameSelectMedalType;
        MedalManager.GetInstance().GameSelectMedalType = medalType;

        // The game being played keeps its own medal (its experience bonus) when nothing is spent.
        if (MedalManager.GetInstance().MedalSubtraction(ref goldCount, ref silverCount, ref bronzeCount, ref coinCount) == false)
        {
            MedalManager.GetInstance().GameSelectMedalType = beforeType;
            return;
        }

        RankManager.GetInstance().RequestMedalSubtraction(goldCount, silverCount, bronzeCount, coinCount);

        NGUITools.SetActive(gameObject, false);

        if (isNewGame)
        {
            uiMgr.OnNewGame();
        }
        else
        {
            uiMgr.OnRetryGame();
        }
    }
}
