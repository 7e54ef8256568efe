/*
 * Keeps the running score encrypted in a SecureValue and shows changes both as the total, through
 * TotalScoreObject, and as per-move popups taken from four object pools. Score.self is the
 * surviving instance; a later copy re-runs Init on it, which rebuilds the pools and resets the
 * score to 0, and then destroys itself. Every change reads GetScore, adds or subtracts a delta and
 * writes back under the same key, mostly followed by a repaint of the total. Popups are chosen by
 * the size of the score and whether a multiplier applies, and return to their pool through
 * PushScoreObject by ScoreType.
 */
using System;
using System.Text;
using UnityEngine;

public class Score : MonoBehaviour
{
    public static Score self = null;

    /// <summary>
    /// Each pool holds popups of one ScoreType; PushScoreObject returns objects to the pool with
    /// the matching number.
    /// </summary>
    CGameObjectPool<GameObject> scoreObject_7_Pool;
    CGameObjectPool<GameObject> scoreObject_5_Pool;
    CGameObjectPool<GameObject> scoreObject_6_Pool;
    CGameObjectPool<GameObject> scoreObject_4_Pool;

    public GameObject scoreObjectUI_7;
    public GameObject scoreObjectUI_5;
    public GameObject scoreObjectUI_6;
    public GameObject scoreObjectUI_4;

    public TotalScoreObject totalScoreScript;
    public UIPanel scorePanel;
    public Camera scoreCamera;
    private Vector3 m_addScorePos = new Vector3(0, 1f, 0);

    private SecureValue scoreValue;

    StringBuilder sb = new StringBuilder();

    void Start()
    {
        if (self == null)
        {
            self = this;

            Init();
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A second Score resets the surviving one's pools and score before removing itself.
            self.Init();
            Destroy(this);
            Destroy(gameObject);
        }
    }

    public void InitScore()
    {
        // Resets the total to 0 and redraws it; totalScoreScript must be set first, which
        // TotalScoreObject.Start does.
        scoreValue = null;
        scoreValue = new SecureValue("SL_Score_Key", 0);

        totalScoreScript.PlayTotalScore(GetScore());
    }

    public int GetScore()
    {
        // Must use the same key as every SetValue, since any other key reads as 0.
        return scoreValue.GetValue("SL_Score_Key");
    }

    void Init()
    {
        InitScoreObject(scoreObjectUI_7, ref scoreObject_7_Pool);
        InitScoreObject(scoreObjectUI_5, ref scoreObject_5_Pool);
        InitScoreObject(scoreObjectUI_6, ref scoreObject_6_Pool);
        InitScoreObject(scoreObjectUI_4, ref scoreObject_4_Pool);

        scoreValue = null;
        scoreValue = new SecureValue("SL_Score_Key", 0);
    }

    void InitScoreObject(GameObject objPrefab, ref CGameObjectPool<GameObject> objPool)
    {
        // The factory delegate makes an inactive copy of the prefab parented under scorePanel with
        // a reset local transform.
        objPool = new CGameObjectPool<GameObject>(3,
        delegate()
        {
            GameObject newObj = Instantiate(objPrefab) as GameObject;
            Transform t = newObj.transform;
            t.parent = scorePanel.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            // The layer matters: PlayScoreObject_n finds the camera that converts popup positions
            // by this layer.
            newObj.gameObject.layer = scorePanel.gameObject.layer;

            newObj.SetActive(false);
            return newObj;
        }
        );
    }

    public bool IsExtraPoint(Card card1, Card card2)
    {
        if (IsAddScoreByColor(card1, card2) || IsAddScoreBySuit(card1, card2))
            return true;
        return false;
    }

    public bool IsAddScoreBySuit(Card card1, Card card2)
    {
        // A Joker on either side counts as a match, here and in IsAddScoreByColor.
        if (card1.Suit == CardSuit.Joker || card2.Suit == CardSuit.Joker)
        {
            return true;
        }

        if (card1.Suit == card2.Suit)
        {
            return true;
        }

        return false;
    }

    public bool IsAddScoreByColor(Card card1, Card card2)
    {
        if (card1.Suit == CardSuit.Joker || card2.Suit == CardSuit.Joker)
        {
            return true;
        }

        if (card1.Color == card2.Color)
        {
            return true;
        }

        return false;
    }

    //색 맞춘거, 무늬 맞춘거 계산따로 해야함.
    public void CalculationScore(ref int refScore, Card card1, Card card2)
    {
        // A color match doubles the score, and in HighScore a suit match doubles it again; with a
        // Joker both checks pass, so 100 becomes 400 in HighScore and 200 otherwise.
        if (IsAddScoreByColor(card1, card2))
        {
            refScore = refScore * 2;
        }

        if (GameMgr.self.gameType == GameType.HighScore && IsAddScoreBySuit(card1, card2))
        {
            refScore = refScore * 2;
        }
    }

    public void PlayACardScore(int score, Vector3 pos)
    {
        // An ace's score is added directly, with an effect shown 2 units above pos.
        scoreValue.SetValue("SL_Score_Key", GetScore() + score);


        pos.y += 2f;
        EffectManager.GetInstance().PlayEffect(EffectType.CardOpen_Ace_Effect, pos);

        totalScoreScript.PlayTotalScore(GetScore());
    }

    /// <summary>
    /// With isApply false only the popup shows and the total stays. The total grows by score *
    /// multiply, e.g. 300 * 2 = 600. The popup follows abs(score): 1500 with multiply 2 uses pool
    /// 7, 1500 with 1 uses pool 5, 300 with 2 uses pool 6, 300 with 1 uses pool 4, and below 100
    /// nothing is shown.
    /// </summary>
    public void PlayScore(bool isApply, int score, int multiply, Vector3 pos)
    {
        if (isApply)
        {
            scoreValue.SetValue("SL_Score_Key", GetScore() + score * multiply);
            totalScoreScript.PlayTotalScore(GetScore());
        }

        int absScore = Math.Abs(score);

        if (absScore >= 1000 && multiply > 1)
        {
            PlayScoreObject_7(score, multiply, pos);
        }
        else if (absScore >= 1000)
        {
            PlayScoreObject_5(score, pos);
        }
        else if (absScore >= 100 && multiply > 1)
        {
            PlayScoreObject_6(score, multiply, pos);
        }
        else if (absScore >= 100)
        {
            PlayScoreObject_4(score, pos);
        }
    }

    public void PlayTotalScore(int score)
    {
        scoreValue.SetValue("SL_Score_Key", GetScore() + score);
        totalScoreScript.PlayTotalScore(GetScore());
    }

    //multiply 몇배 적용.. score * multiply
    void PlayScoreObject_7(int score, int multiply, Vector3 pos)
    {
        GameObject scoreObj = scoreObject_7_Pool.pop();
        Camera cam = NGUITools.FindCameraForLayer(scoreObj.layer);
        // pos is taken as viewport coordinates and turned into world space by the camera for the
        // popup's layer, then flattened to z 0.
        pos = cam.ViewportToWorldPoint(pos);
        pos.z = 0;
        scoreObj.transform.position = pos;
        scoreObj.SetActive(true);
        scoreObj.GetComponent<ScoreObjectUI>().PlayScore(score, multiply, ScoreType.ST_COUNT_7);
    }

    void PlayScoreObject_5(int score, Vector3 pos)
    {
        GameObject scoreObj = scoreObject_5_Pool.pop();
        Camera cam = NGUITools.FindCameraForLayer(scoreObj.layer);
        pos = cam.ViewportToWorldPoint(pos);
        pos.z = 0;
        scoreObj.transform.position = pos;
        scoreObj.SetActive(true);
        scoreObj.GetComponent<ScoreObjectUI>().PlayScore(score, 1, ScoreType.ST_COUNT_5);
    }

    void PlayScoreObject_6(int score, int multiply, Vector3 pos)
    {
        GameObject scoreObj = scoreObject_6_Pool.pop();
        Camera cam = NGUITools.FindCameraForLayer(scoreObj.layer);
        pos = cam.ViewportToWorldPoint(pos);
        pos.z = 0;
        scoreObj.transform.position = pos;
        scoreObj.SetActive(true);
        scoreObj.GetComponent<ScoreObjectUI>().PlayScore(score, multiply, ScoreType.ST_COUNT_6);
    }

    void PlayScoreObject_4(int score, Vector3 pos)
    {
        GameObject scoreObj = scoreObject_4_Pool.pop();
        Camera cam = NGUITools.FindCameraForLayer(scoreObj.layer);
        pos = cam.ViewportToWorldPoint(pos);
        pos.z = 0;
        scoreObj.transform.position = pos;
        scoreObj.SetActive(true);
        scoreObj.GetComponent<ScoreObjectUI>().PlayScore(score, 1, ScoreType.ST_COUNT_4);
    }

    public void GiveTotalScore(int score)
    {
        // Subtracts score from the total, the reverse of PlayTotalScore.
        scoreValue.SetValue("SL_Score_Key", GetScore() - score);
        totalScoreScript.PlayTotalScore(GetScore());
    }

    public void PushScoreObject(ScoreObjectUI scoreObj)
    {
        // A type outside these four is not returned to any pool.
        switch (scoreObj.type)
        {
            case ScoreType.ST_COUNT_7:
                scoreObject_7_Pool.push(scoreObj.gameObject);
                break;
            case ScoreType.ST_COUNT_6:
                scoreObject_6_Pool.push(scoreObj.gameObject);
                break;
            case ScoreType.ST_COUNT_5:
                scoreObject_5_Pool.push(scoreObj.gameObject);
                break;
            case ScoreType.ST_COUNT_4:
                scoreObject_4_Pool.push(scoreObj.gameObject);
                break;
        }
    }

    public void SetResultScore(int addScore)
    {
        // Adds to the total without redrawing it.
        scoreValue.SetValue("SL_Score_Key", GetScore() + addScore);
    }
}
