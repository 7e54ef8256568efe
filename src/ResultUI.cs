/*
 * Runs the end-of-game result screen as a chain of coroutine states. The states count the score up
 * through each bonus, fill the experience bar, announce rank entries, claim league rewards and
 * finally show the confirm button. ShowResult computes the bonuses and, after a three-second
 * success display, sets State to Score and calls NextState, which starts the private coroutine
 * named after the current state. Each animated state starts iTween value tweens and polls State; a
 * tween completion callback or OnResultEventSkip changes State. The coroutine then stops the
 * tweens, writes the final value into the label, adds any bonus to gameScore and calls NextState.
 * From Exp onward the coroutines set State themselves and wait on panels that the button handlers
 * close, while gameScore is the running total that the rank checks and OnPlayScoreRecord use.
 */
using UnityEngine;

using System.Text;
using System;
using System.Collections;
using System.Reflection;

public class ResultUI : MonoBehaviour
{
    /// <summary>
    /// Order matters here: NextState maps each value to a non-public method named value plus
    /// "State", and OnResultEventSkip advances with State++, so every value needs a matching
    /// coroutine and reordering values changes where a skip lands.
    /// </summary>
    public enum ResultState
    {
        None = 0,

        Score,
        RemainTurnOrTime,
        AddScore,
        AddLvScore,
        RemainStarScore,
        RemainJokerCard,
        Exp,

        MatchResult,
        IndividualRank,
        DailyRank,
        WeeklyRank,
        TotalRank,
        LeagueReward,

        End
    }

    /// <summary>
    /// Shared formatting buffer; every method that uses it clears it with Remove(0, Length) before
    /// appending.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    // Score
    int gameScore = 0;
    /// <summary>
    /// Experience won, shown by ResultWinExp; ExpState drains it to zero while animating the bar
    /// and then restores the full amount, because OnPlayScoreRecord sends it.
    /// </summary>
    int addExp = 0;
    /// <summary>
    /// Bonus passed into ShowResult, added to gameScore at the end of AddScoreState.
    /// </summary>
    int addScore = 0;
    /// <summary>
    /// Computed once in ShowResult; for example level 10 with 100,000 score and 20,000 bonus gives
    /// 120,000 × 0.05 = 6,000.
    /// </summary>
    int addScoreByLevel = 0;
    int totalTurnOrTime = 0;    // 총 턴(시간) 수
    /// <summary>
    /// Clamped to zero by InitRemainTurnOrTime, so the count-down never goes below zero.
    /// </summary>
    int remainTurnOrTime = 0;   // 남은 턴(시간) 수

    /// <summary>
    /// Lets the high-score sound in OpenRankPanel play only for the first rank popup of a result;
    /// cleared in EndState.
    /// </summary>
    bool isRankSound = false;

    public UIButton resultConfirmBtn = null;
    public UILabel scoreLabel = null;

    public UILabel turnOrTimeLabel = null;
    public UILabel turnOrTimeDescLabel = null;
    public UISprite jackSprite = null;
    public UISprite queenSprite = null;
    public UISprite kingSprite = null;
    public UISprite aceSprite = null;

    public UILabel levelLabel = null;
    public UILabel winExpLabel = null;
    public UISlider expSlider = null;
    public UISprite levelUpSprite = null;

    public UIPanel overRankPanel = null;
    public UILabel overRankTitleLabel = null;
    public UILabel overRankDescLabel = null;

    public UIPanel totalRankRegPanel = null;
    public UICheckbox emptyCheckBox = null;
    public UICheckbox newNameCheckBox = null;
    public UIInput nameEditBox = null;

    public UIPanel resultPanel = null;
    public UIPanel successPanel = null;
    public UIPanel failPanel = null;

    public UISprite bgSprite = null;

    public UILabel addLvScoreDescLabel = null;
    public UILabel addLvScoreLabel = null;

    public UILabel remainStarDescLabel_1 = null;
    public UILabel remainStarDescLabel_2 = null;
    public UILabel addRemainStarScoreLabel = null;
    /// <summary>
    /// Star bonus held in a SecureValue under the key "Remain_Star_Score"; each read uses the same
    /// key it was created with.
    /// </summary>
    SecureValue addRemainStarValue = null;

    public UILabel remainJokerDescLabel = null;
    public UILabel remainJokerScoreLabel = null;
    /// <summary>
    /// Joker bonus held in a SecureValue under the key "Remain_Joker_Score", read back with that
    /// same key.
    /// </summary>
    SecureValue addRemainJokerValue = null;

    public GameWorld gameWorld = null;

    /// <summary>
    /// Current step of the flow; each state coroutine polls it, so changing it is what ends that
    /// coroutine's wait.
    /// </summary>
    ResultState resultState = ResultState.None;
    // The state whose coroutine NextState started last.
    ResultState runningState = ResultState.None;

    /// <summary>
    /// Set when ExpState crosses a level goal; sent with the score by OnPlayScoreRecord and cleared
    /// in EndState.
    /// </summary>
    bool isLevelUp = false;

    public MatchResultPanel matchResultPanel = null;
    /// <summary>
    /// True only when the individual record check returns place 0; LeagueRewardState uses it to
    /// request the top-record reward.
    /// </summary>
    private bool isIndividualRank = false;
    /// <summary>
    /// Indexed by the in-game star count in RemainStarScoreState: sprites 0 to count - 1 are shown
    /// and addLabelXPos[count - 1] places the second label, so both arrays need at least as many
    /// entries as there can be stars.
    /// </summary>
    public UISprite[] remainStarSprite = new UISprite[4];
    public int[] addLabelXPos = new int[4];
    Vector3 remainDescPos = new Vector3(0f, -182f, 0f);

    public MissionRewardPanel rewardPanel = null;

    /// <summary>
    /// Indexed by (int)RankType in OpenRankPanel, so its order has to match the integer values of
    /// RankType.
    /// </summary>
    string[] rankName = new string[] { "하이스코어", "타임어택" };
    /// <summary>
    /// Titles for the four rank checks, indexed 0 to 3 in the same order as the isRankOverRecord
    /// flags set by the matching states.
    /// </summary>
    string[] overRankTitile = new string[] { "개인 기록", "일간 랭크", "주간 랭크", "통산 랭크" };

    /// <summary>
    /// Returns at once when isShow is false; otherwise it stores the totals, plays the success
    /// effects and sounds, and schedules OnResultPanel, which begins the state chain.
    /// </summary>
    public void ShowResult(bool isShow, int score, int addScore)
    {
        if (isShow == false)
            return;

        AndroidManager.GetInstance().CallJavaFunc("IsRootingFlag");

        NGUITools.SetActive(bgSprite.gameObject, true);
        gameScore = score;

        // 점수 및 경험치를 계산할 값들을 초기화한다.
        this.addScore = addScore;

        // 유저 레벨에 따른 추가 점수 계산
        float level = ExpManager.GetInstance().GetLevel();
        // Level × 0.005 is a fraction of score plus bonus, the same rate AddLvScoreState shows as
        // level × 0.5 percent; the cast truncates, so level 1 on 150 points gives (int)0.75 = 0.
        this.addScoreByLevel = (int)((this.gameScore + this.addScore) * (level * 0.005f));

        // GameSuccessPanel 이펙트 보여주기
        EffectManager.GetInstance().PlayEffect(EffectType.Result_Success_Effect);
        EffectManager.GetInstance().PlayEffect(EffectType.Result_Flower_Effect);

        // 실패, 클리어에 관한 음악 나오게 하자.
        SoundManager.Instance.PlayAudioClip(SoundType.SuccessFlower);
        SoundManager.Instance.StopMusic();

        NGUITools.SetActive(successPanel.gameObject, true);

        // The int overload of Random.Range excludes its upper bound, so Jingle_04 itself is never
        // picked.
        SoundManager.Instance.PlayAudioClip((SoundType)UnityEngine.Random.Range((int)SoundType.Jingle_00, (int)SoundType.Jingle_04));

        SetGameTypeResultUI();

        InitExpStateUI();
        StartCoroutine(OnResultPanel());
    }

    void SetGameTypeResultUI()
    {
        sb.Remove(0, sb.Length);

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            sb.AppendFormat("시간 보너스");
        }
        else
        {
            sb.AppendFormat("턴 보너스");
        }

        turnOrTimeDescLabel.text = sb.ToString();
    }

    /// <summary>
    /// Waits three seconds while the success panel shows, swaps it for the result panel, then
    /// starts the first state.
    /// </summary>
    IEnumerator OnResultPanel()
    {
        yield return new WaitForSeconds(3f);

        NGUITools.SetActive(resultPanel.gameObject, true);
        NGUITools.SetActive(successPanel.gameObject, false);

        State = ResultState.Score;

        NextState();
    }

    /// <summary>
    /// Resets replay data, forces a garbage collection, switches to lobby music and loads the login
    /// scene by name.
    /// </summary>
    public void OnResultExitBtnDown()
    {
        ReplayMode.GetInstance().ResetReplay();

        System.GC.Collect();

        SoundManager.Instance.PlayMusic(MusicType.Lobby);

        Application.LoadLevel("SS_Project_Login_Scene");
    }

    #region private functions
    public ResultState State
    {
        get { return resultState; }

        // Setting the same value does nothing; any change ends the polling loop of the coroutine
        // for the previous state.
        set
        {
            if (resultState != value)
            {
                resultState = value;
            }
        }
    }

    /// <summary>
    /// GetMethod returns null when no non-public instance method has that name, and Invoke then
    /// throws, so renaming a state coroutine stops the flow at that step. runningState records
    /// which state the new coroutine belongs to, so OnResultEventSkip can tell whether State still
    /// matches it.
    /// </summary>
    protected void NextState()
    {
        string methodName = State.ToString() + "State";
        runningState = State;
        MethodInfo nextStateMethod = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
        StartCoroutine((IEnumerator)nextStateMethod.Invoke(this, null));
    }

    /// <summary>
    /// Gives NextState a method to find for the None value.
    /// </summary>
    IEnumerator NoneState()
    {
        yield return null;

        yield return null;
    }

    /// <summary>
    /// Clears the per-result flags and shows the confirm button; it does not call NextState, so the
    /// chain stops here.
    /// </summary>
    IEnumerator EndState()
    {
        isLevelUp = false;
        isRankSound = false;

        NGUITools.SetActive(resultConfirmBtn.gameObject, true);

        yield return null;

        yield return null;
    }

    // 점수 Tween 애니
    IEnumerator ScoreState()
    {
        NGUITools.SetActive(scoreLabel.gameObject, true);

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.ScoreRoll);

        // Counts scoreLabel up from zero over 1.5 seconds; iTween calls ResultScoreTween by name
        // on each update and CompleteScoreTween at the end, which moves State on.
        Hashtable ht = iTween.Hash("from", 0, "to", this.gameScore, "time", 1.5f, "onupdate", "ResultScoreTween", "oncomplete", "CompleteScoreTween");
        iTween.ValueTo(gameObject, ht);

        yield return null;
        
        // Waits until CompleteScoreTween or a skip changes State.
        while( State == ResultState.Score )
        {
            // Skip
            yield return null;
        }

        // iTween.Stop with no arguments stops every tween, and the label is then set to the exact
        // final value, so a finished tween and a skipped one leave the same text.
        iTween.Stop();
        ResultScoreTween(this.gameScore);
        NextState();
    }

    // 턴(시간) 표시 Tween 애니
    IEnumerator RemainTurnOrTimeState()
    {
        // Fills totalTurnOrTime and remainTurnOrTime before the tween below reads them.
        InitRemainTurnOrTime();

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.ScoreRoll);

        // Counts down from the total to what was left; in time attack with 95 seconds played, that
        // is 150 down to 55.
        Hashtable ht = iTween.Hash("from", this.totalTurnOrTime, "to", this.remainTurnOrTime, "time", 1.5f, "onupdate", "RemainTurnOrTimeTween", "oncomplete", "CompleteRemainTween");
        iTween.ValueTo(gameObject, ht);

        yield return null;
        
        while( State == ResultState.RemainTurnOrTime )
        {
            // Skip
            yield return null;
        }

        iTween.Stop();
        RemainTurnOrTimeTween(this.remainTurnOrTime);
        NextState();
    }

    // 점수 Tween 애니
    IEnumerator AddScoreState()
    {
        NGUITools.SetActive(scoreLabel.gameObject, true);

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.ScoreRoll);

        // The label runs from gameScore to gameScore + addScore, but gameScore itself is only
        // increased after the wait, so both the callback path and a skip add the bonus once.
        Hashtable ht = iTween.Hash("from", this.gameScore, "to", this.gameScore + this.addScore, "time", 1.5f, "onupdate", "ResultScoreTween", "oncomplete", "CompleteAddScoreFinalTween");
        iTween.ValueTo(gameObject, ht);

        yield return null;

        while (State == ResultState.AddScore)
        {
            // Skip
            yield return null;
        }

        iTween.Stop();
        ResultScoreTween(this.gameScore + this.addScore);
        
        this.gameScore += this.addScore;
        NextState();
    }

    // 레벨 보너스 Tween 애니
    IEnumerator AddLvScoreState()
    {
        sb.Remove(0, sb.Length);

        // The shown percent is level × 0.5; for example level 7 shows "3.5%", matching the level ×
        // 0.005 factor in ShowResult.
        float levelBonus = ExpManager.GetInstance().GetLevel() * 0.5f;
        sb.AppendFormat("레벨 보너스 [FFFF00]{0}%[-]", levelBonus.ToString("0.0"));

        addLvScoreDescLabel.text = sb.ToString();
        NGUITools.SetActive(addLvScoreLabel.gameObject, true);
        yield return null;

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.ScoreRoll);

        // First of two tweens: this one fills the bonus label, CompleteAddLvScoreTween chains a
        // second one on the total, and only that one's callback advances State, so the loop below
        // waits through both.
        Hashtable ht = iTween.Hash("from", 0, "to", this.addScoreByLevel, "time", 1.5f, "onupdate", "AddLvScoreTween", "oncomplete", "CompleteAddLvScoreTween");
        iTween.ValueTo(gameObject, ht);

        while (State == ResultState.AddLvScore)
        {
            // Skip
            yield return null;
        }

        iTween.Stop();
        // Writes the total with the level bonus before adding it, so the label ends correct even
        // when the chain is skipped midway.
        ResultScoreTween(this.gameScore + this.addScoreByLevel);
        this.gameScore += this.addScoreByLevel;
        NextState();
    }

    /// <summary>
    /// onupdate target for the level bonus label; n0 adds group separators, so 6000 shows as "+
    /// 6,000".
    /// </summary>
    void AddLvScoreTween(int newValue)
    {
        sb.Remove(0, sb.Length);
        sb.AppendFormat("+ {0}", newValue.ToString("n0"));
        addLvScoreLabel.text = sb.ToString();
    }

    /// <summary>
    /// Stops the finished first tween and starts the second, which moves the total from gameScore
    /// to gameScore + addScoreByLevel over one second.
    /// </summary>
    void CompleteAddLvScoreTween()
    {
        iTween.Stop();

        Hashtable ht = iTween.Hash("from", this.gameScore, "to", this.gameScore + this.addScoreByLevel, "time", 1.0f, "onupdate", "ResultScoreTween", "oncomplete", "CompleteAddLvScoreFinalTween");
        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Plays the score finish animation and sets State to RemainStarScore, which releases
    /// AddLvScoreState's wait.
    /// </summary>
    void CompleteAddLvScoreFinalTween()
    {
        scoreLabel.animation.Play("ResultScoreFinal");

        State = ResultState.RemainStarScore;

        levelLabel.animation.Play("ResultLevelLabel");

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.ExpRoll);
    }

    // 남은 득점 Star 점수
    IEnumerator RemainStarScoreState()
    {
        // With no stars the state advances at once, the loop below exits on its first check and no
        // bonus is added.
        if (MedalManager.GetInstance().GetInGameStar() <= 0)
        {
            State = ResultState.RemainJokerCard;
        }
        else
        {
            NGUITools.SetActive(remainStarDescLabel_1.gameObject, true);

            // Shows one sprite per star, from index 0 to count - 1.
            for (int i = 0; i < MedalManager.GetInstance().GetInGameStar(); ++i)
            {
                NGUITools.SetActive(remainStarSprite[i].gameObject, true);
            }

            NGUITools.SetActive(remainStarDescLabel_2.gameObject, true);
            // Places the second label after the last shown star using the x position for that
            // count; two stars use addLabelXPos[1].
            this.remainDescPos.x = this.addLabelXPos[MedalManager.GetInstance().GetInGameStar() - 1];
            remainStarDescLabel_2.transform.position = this.remainDescPos;

            yield return null;


            addRemainStarValue = null;
            // Each star is worth 10,000, so three stars add 30,000; tweened in two stages like the
            // level bonus.
            addRemainStarValue = new SecureValue("Remain_Star_Score", MedalManager.GetInstance().GetInGameStar() * 10000);
            NGUITools.SetActive(addRemainStarScoreLabel.gameObject, true);

            // 사운드 추가.
            SoundManager.Instance.PlayAudioClip(SoundType.ScoreRoll);

            Hashtable ht = iTween.Hash("from", 0, "to", addRemainStarValue.GetValue("Remain_Star_Score"),
                "time", 1.5f, "onupdate", "AddRemainStarScoreTween", "oncomplete", "CompleteAddRemainStarScoreTween");
            iTween.ValueTo(gameObject, ht);
        }

        yield return null;

        while (State == ResultState.RemainStarScore)
        {
            // Skip
            yield return null;
        }

        iTween.Stop();

        if (MedalManager.GetInstance().GetInGameStar() > 0)
        {
            // Rebuilt from the star count after the wait, so the bonus added does not depend on
            // how far the tweens ran.
            addRemainStarValue = null;
            addRemainStarValue = new SecureValue("Remain_Star_Score", MedalManager.GetInstance().GetInGameStar() * 10000);

            ResultScoreTween(this.gameScore + addRemainStarValue.GetValue("Remain_Star_Score"));
            this.gameScore += addRemainStarValue.GetValue("Remain_Star_Score");

            // Reports the star bonus to Score.self; OnPlayScoreRecord later records only if
            // gameScore equals Score.self.GetScore().
            Score.self.SetResultScore(addRemainStarValue.GetValue("Remain_Star_Score"));
        }

        NextState();
    }

    void AddRemainStarScoreTween(int newValue)
    {
        sb.Remove(0, sb.Length);
        sb.AppendFormat("+ {0}", newValue.ToString("n0"));
        addRemainStarScoreLabel.text = sb.ToString();
    }

    /// <summary>
    /// Second stage of the star bonus: moves the total from gameScore up by the star value over one
    /// second.
    /// </summary>
    void CompleteAddRemainStarScoreTween()
    {
        iTween.Stop();

        Hashtable ht = iTween.Hash("from", this.gameScore, "to", this.gameScore + addRemainStarValue.GetValue("Remain_Star_Score"), "time", 1.0f, "onupdate", "ResultScoreTween", "oncomplete", "CompleteAddRemainStarScoreFinalTween");
        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Sets State to RemainJokerCard, which releases RemainStarScoreState's wait.
    /// </summary>
    void CompleteAddRemainStarScoreFinalTween()
    {
        scoreLabel.animation.Play("ResultScoreFinal");

        State = ResultState.RemainJokerCard;

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.ExpRoll);
    }

    // 남은 조커 카드
    IEnumerator RemainJokerCardState()
    {
        // With no joker left there is no joker bonus: in a Match, beating the replayed opponent's
        // score goes to Exp, and anything else, including missing replay data, goes to
        // MatchResult; other modes go to Exp.
        if (gameWorld.IsRemainJokerCard() == false)
        {
            if (GameMgr.self.gameSubType == GameSubType.Match)
            {
                ReplayDataInfo dataInfo = ReplayMode.GetInstance().replayDataInfo;

                if (dataInfo != null && int.Parse(dataInfo.score) < this.gameScore)
                {
                    State = ResultState.Exp;
                }
                else
                {
                    State = ResultState.MatchResult;
                }
            }
            else
            {
                State = ResultState.Exp;
            }
        }
        else
        {
            NGUITools.SetActive(remainJokerDescLabel.gameObject, true);

            addRemainJokerValue = null;
            // A remaining joker gives a fixed 40,000, tweened in two stages like the star bonus.
            addRemainJokerValue = new SecureValue("Remain_Joker_Score", 40000);

            yield return null;

            NGUITools.SetActive(remainJokerScoreLabel.gameObject, true);

            Hashtable ht = iTween.Hash("from", 0, "to", addRemainJokerValue.GetValue("Remain_Joker_Score"), "time", 1.5f, "onupdate", "AddRemainJokerScoreTween", "oncomplete", "CompleteAddRemainJokerScoreTween");
            iTween.ValueTo(gameObject, ht);
        }

        yield return null;

        while (State == ResultState.RemainJokerCard)
        {
            // Skip
            yield return null;
        }

        iTween.Stop();

        // The joker bonus is added to gameScore and reported to Score.self only here, after the
        // wait.
        if (gameWorld.IsRemainJokerCard() == true)
        {
            addRemainJokerValue = null;
            addRemainJokerValue = new SecureValue("Remain_Joker_Score", 40000);

            ResultScoreTween(this.gameScore + addRemainJokerValue.GetValue("Remain_Joker_Score"));
            this.gameScore += addRemainJokerValue.GetValue("Remain_Joker_Score");

            Score.self.SetResultScore(addRemainJokerValue.GetValue("Remain_Joker_Score"));
        }

        NextState();
    }

    void AddRemainJokerScoreTween(int newValue)
    {
        sb.Remove(0, sb.Length);
        sb.AppendFormat("+ {0}", newValue.ToString("n0"));
        remainJokerScoreLabel.text = sb.ToString();
    }

    /// <summary>
    /// Second stage of the joker bonus: moves the total up by 40,000 over one second.
    /// </summary>
    void CompleteAddRemainJokerScoreTween()
    {
        iTween.Stop();

        Hashtable ht = iTween.Hash("from", this.gameScore, "to", this.gameScore + addRemainJokerValue.GetValue("Remain_Joker_Score"), "time", 1.0f, "onupdate", "ResultScoreTween", "oncomplete", "CompleteAddRemainJokerScoreFinalTween");
        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Uses the same Match rule as RemainJokerCardState's no-joker branch to choose Exp or
    /// MatchResult.
    /// </summary>
    void CompleteAddRemainJokerScoreFinalTween()
    {
        scoreLabel.animation.Play("ResultScoreFinal");

        if (GameMgr.self.gameSubType == GameSubType.Match)
        {
            ReplayDataInfo dataInfo = ReplayMode.GetInstance().replayDataInfo;

            if (dataInfo != null && int.Parse(dataInfo.score) < this.gameScore)
            {
                State = ResultState.Exp;
            }
            else
            {
                State = ResultState.MatchResult;
            }
        }
        else
        {
            State = ResultState.Exp;
        }

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.ExpRoll);
    }

    IEnumerator ExpState()
    {
        // The loop works on these local copies; ExpManager is only updated after the loop, through
        // SetLevelUp.
        int level = ExpManager.GetInstance().GetLevel();
        int exp = ExpManager.GetInstance().GetExp();
        int goalExp = ExpManager.GetInstance().GetGoalExpByLevel(level);
        addExp = ExpManager.GetInstance().GetWinExp(this.gameScore);

        // At max level the bar does not move: State goes straight to MatchResult for matches or
        // IndividualRank otherwise, and the loop is skipped.
        if (level >= ExpManager.GetInstance().GetMaxLevel())
        {
            State = GameMgr.self.gameSubType == GameSubType.Match ? ResultState.MatchResult : ResultState.IndividualRank;
        }
        else
        {
            SoundManager.Instance.PlayAudioClipLoop(SoundType.ExpBarUp);
        }

        ResultWinExp(this.addExp);

        // The bar fills by 5 experience per frame, less on the last step.
        int sliderSpeed = 5;

        yield return null;
        // 경험치 Tween 애니
        while (State == ResultState.Exp)
        {
            // Trace: exp 90, goal 100, addExp 12. Frame one gives exp 95, addExp 7. Frame two
            // reaches 100, so the level rises, exp resets to 0 and takes the 5, leaving addExp 2.
            // Frame three steps by 2 to exp 7 and addExp 0, and State moves on.
            if (this.addExp < sliderSpeed)
                sliderSpeed = this.addExp;

            this.addExp -= sliderSpeed;

            if ((exp + sliderSpeed) >= goalExp)
            {
                level++;
                exp = 0;
                goalExp = ExpManager.GetInstance().GetGoalExpByLevel(level);

                LevelUpEvent(level);

                this.isLevelUp = true;

                // Pauses the bar for half a second on each level-up, before the level-up sound.
                yield return new WaitForSeconds(0.5f);

                SoundManager.Instance.PlayAudioClip((SoundType)UnityEngine.Random.Range((int)SoundType.LevelUpA_00, (int)SoundType.LevelUpB_00));
            }

            // Reaching max level mid-fill pins the bar full and leaves the state even if
            // experience remains.
            if (level >= ExpManager.GetInstance().GetMaxLevel())
            {
                expSlider.sliderValue = 1f;
                State = GameMgr.self.gameSubType == GameSubType.Match ? ResultState.MatchResult : ResultState.IndividualRank;
            }
            else
            {
                exp += sliderSpeed;
                expSlider.sliderValue = exp / (float)goalExp;
            }

            if (addExp <= 0)
            {
                State = GameMgr.self.gameSubType == GameSubType.Match ? ResultState.MatchResult : ResultState.IndividualRank;
            }

            yield return null;
        }

        SoundManager.Instance.StopAudioClipLoop(SoundType.ExpBarUp);

        // The loop drained addExp to zero; it is restored to the full win amount because
        // OnPlayScoreRecord sends it.
        this.addExp = ExpManager.GetInstance().GetWinExp(this.gameScore);
        // Commits the experience to ExpManager once, after the animation, from the same
        // GetWinExp(gameScore) value.
        ExpManager.GetInstance().SetLevelUp(ExpManager.GetInstance().GetWinExp(this.gameScore));
        // Reports the start and level bonuses to Score.self, which AddScoreState and
        // AddLvScoreState added only to gameScore.
        Score.self.SetResultScore(this.addScore + this.addScoreByLevel);

        NextState();
    }

    IEnumerator MatchResultState()
    {
        NGUITools.SetActive(matchResultPanel.gameObject, true);

        ReplayDataInfo dataInfo = ReplayMode.GetInstance().replayDataInfo;

        // Not beating the opponent submits the score here with an empty name and ends the flow,
        // skipping the rank announcements; the start and level bonuses that Exp reports on a win
        // are reported first, with no experience. A win goes on to the rank checks and records the
        // challenge.
        if (dataInfo == null || int.Parse(dataInfo.score) >= this.gameScore)
        {
            Score.self.SetResultScore(this.addScore + this.addScoreByLevel);
            OnPlayScoreRecord(string.Empty);
            State = ResultState.End;
        }
        else
        {
            State = ResultState.IndividualRank;
            KakaoManager.GetInstance().AddIndividualChallengeData(GameMgr.self.gameType);
        }

        // Fills the match panel with the final score and waits until OnMatchPanelCloseBtnClick
        // hides it; State was set above, so NextState then starts the chosen state.
        matchResultPanel.Init(this.gameScore);
        yield return StartCoroutine(MatchUIClose());

        NextState();
    }

    /// <summary>
    /// The do-while always yields at least one frame before checking, then waits until the panel is
    /// deactivated.
    /// </summary>
    IEnumerator MatchUIClose()
    {
        do
        {
            yield return null;
        } while (NGUITools.GetActive(matchResultPanel.gameObject));
    }

    public void OnMatchPanelCloseBtnClick()
    {
        NGUITools.SetActive(matchResultPanel.gameObject, false);
    }

    IEnumerator IndividualRankState()
    {
        // -1 means the score enters no rank; any other value is a zero-based place, so 0 is first.
        int overRank = -1;
        this.isIndividualRank = false;

        RankType rankType = RankType.HighScore;

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            rankType = RankType.TimeAttack;
        }

        overRank = RankManager.GetInstance().GetIndividualRankOverScore(rankType, this.gameScore);

        if (overRank != -1)
        {
            if (overRank == 0)
            {
                this.isIndividualRank = true;
            }

            // Shows the jack card, waits for the rank popup to close, then sets the individual
            // record flag at index 0.
            NGUITools.SetActive(jackSprite.gameObject, true);
            yield return StartCoroutine(OpenRankPanel(this.overRankTitile[0], overRank));
            RankManager.GetInstance().isRankOverRecord[0] = true;
        }

        State = ResultState.DailyRank;
        NextState();
    }

    IEnumerator DailyRankState()
    {
        int overRank = -1;

        RankType rankType = RankType.HighScore;

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            rankType = RankType.TimeAttack;
        }

        overRank = RankManager.GetInstance().GetDailyRankOverScore(rankType, this.gameScore);

        if (overRank != -1)
        {
            // Shows the queen card for a daily rank entry and sets flag index 1 once the popup
            // closes.
            NGUITools.SetActive(queenSprite.gameObject, true);
            yield return StartCoroutine(OpenRankPanel(this.overRankTitile[1], overRank));
            RankManager.GetInstance().isRankOverRecord[1] = true;
        }

        State = ResultState.WeeklyRank;
        NextState();
    }

    IEnumerator WeeklyRankState()
    {
        int overRank = -1;

        RankType rankType = RankType.HighScore;

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            rankType = RankType.TimeAttack;
        }

        overRank = RankManager.GetInstance().GetWeeklyRankOverScore(rankType, this.gameScore);

        if (overRank != -1)
        {
            // Shows the king card for a weekly rank entry and sets flag index 2 once the popup
            // closes.
            NGUITools.SetActive(kingSprite.gameObject, true);
            yield return StartCoroutine(OpenRankPanel(this.overRankTitile[2], overRank));
            RankManager.GetInstance().isRankOverRecord[2] = true;
        }

        State = ResultState.TotalRank;
        NextState();
    }

    IEnumerator TotalRankState()
    {
        int overRank = -1;

        RankType rankType = RankType.HighScore;

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            rankType = RankType.TimeAttack;
        }

        overRank = RankManager.GetInstance().GetTotalRankOverScore(rankType, this.gameScore);

        if (overRank != -1)
        {
            // First place in the total ranking swaps the ace card's sprite for the joker sprite.
            if (overRank == 0)
            {
                aceSprite.spriteName = "card_Joker";
            }
            NGUITools.SetActive(aceSprite.gameObject, true);
            yield return StartCoroutine(OpenRankPanel(this.overRankTitile[3], overRank));
            // After the rank popup, the name entry panel opens; the score is recorded only if its
            // confirm button calls OnPlayScoreRecord, and cancel just closes it.
            yield return StartCoroutine(OpenTotalRankRegPanel());
            RankManager.GetInstance().isRankOverRecord[3] = true;
        }
        else
        {
            // A score that enters no total rank is still recorded, with an empty name.
            OnPlayScoreRecord(string.Empty);
        }

        State = ResultState.LeagueReward;
        NextState();
    }

    IEnumerator LeagueRewardState()
    {
        // 바로 에러가 떠버리기때문에 레지 정보 정상받았을때까지 기다린후에 리그 정보 받도록 합니다
        while (RankManager.GetInstance().GetResponseType() == ResponseType.RT_CONNECT)
        {
            yield return null;
        }

        RankType rankType = RankType.HighScore;
        // League flags are strings, kept separately for high score and time attack; master and
        // half-master rewards are requested only while their flag reads "false", and
        // LeagueMasterResponse sets it to "true" on success.
        string isMaster = CustomManager.GetString("HS_LeagueMaster");
        string isHalfMaster = CustomManager.GetString("HS_Half_Master");

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            rankType = RankType.TimeAttack;
            isMaster = CustomManager.GetString("TA_LeagueMaster");
            isHalfMaster = CustomManager.GetString("TA_Half_Master");
        }

        if (RankManager.GetInstance().IsLeagueMaster(rankType) && isMaster == "false")
        {
            RankManager.GetInstance().RequestLeagueReward((rankType == RankType.TimeAttack ? "timeattack" : "highscore"), "master");
            yield return StartCoroutine(LeagueMasterResponse(rankType, "master"));
        }
        else if (isMaster == "true" && this.isIndividualRank == true)
        {
            // A player who is already master and set a new individual first place requests the
            // top-record reward instead; no flag is stored for it.
            RankManager.GetInstance().RequestLeagueReward((rankType == RankType.TimeAttack ? "timeattack" : "highscore"), "top_record_renewal");
            yield return StartCoroutine(LeagueMasterResponse(rankType, "top_record_renewal"));
        }

        if (RankManager.GetInstance().IsLeagueHalfMaster(rankType) && isHalfMaster == "false")
        {
            RankManager.GetInstance().RequestLeagueReward((rankType == RankType.TimeAttack ? "timeattack" : "highscore"), "half_master");
            yield return StartCoroutine(LeagueMasterResponse(rankType, "half_master"));
        }

        State = ResultState.End;
        NextState();
    }

    /// <summary>
    /// Waits for the pending request. On success it stores the flag for master or half_master and
    /// shows each queued reward in turn; an error response does nothing and the flow continues.
    /// </summary>
    IEnumerator LeagueMasterResponse(RankType rankType, string strType)
    {
        while (RankManager.GetInstance().GetResponseType() == ResponseType.RT_CONNECT)
        {
            yield return null;
        }

        if (RankManager.GetInstance().GetResponseType() == ResponseType.RT_SUCCESS)
        {
            if (rankType == RankType.TimeAttack)
            {
                if (strType == "master")
                {
                    CustomManager.SetString("TA_LeagueMaster", "true");
                }
                else if (strType == "half_master")
                {
                    CustomManager.SetString("TA_Half_Master", "true");
                }
            }
            else
            {
                if (strType == "master")
                {
                    CustomManager.SetString("HS_LeagueMaster", "true");
                }
                else if (strType == "half_master")
                {
                    CustomManager.SetString("HS_Half_Master", "true");
                }
            }

            if (ConnectionInfo.GetInstance().GetConnectionRewardCount() > 0)
            {
                NGUITools.SetActive(rewardPanel.gameObject, true);
            }

            // The loop runs until the reward queue is empty. OpenLeagueReward removes each reward
            // when it shows it.
            while (ConnectionInfo.GetInstance().GetConnectionRewardCount() > 0)
            {
                yield return StartCoroutine(OpenLeagueReward());
            }
        }
        else if (RankManager.GetInstance().GetResponseType() == ResponseType.RT_ERROR)
        {
        }
    }

    IEnumerator OpenLeagueReward()
    {
        // Shows the next queued reward and removes it before waiting, so the caller's count drops;
        // with no reward the do-while ends after one frame.
        RewardObject obj = ConnectionInfo.GetInstance().GetConnectionReward();

        if (obj != null)
        {
            NGUITools.SetActive(rewardPanel.gameObject, true);
            rewardPanel.Init(obj);
            ConnectionInfo.GetInstance().RemoveConnectionReward();
        }

        do
        {
            yield return null;
        } while (NGUITools.GetActive(rewardPanel.gameObject) && obj != null);
    }

    //Over Rank Event Popup
    IEnumerator OpenRankPanel(string title, int overRank)
    {
        // The high-score sound plays only for the first rank popup of a result; the rank-entry
        // sound plays for each.
        if (this.isRankSound == false)
        {
            SoundManager.Instance.PlayAudioClip((SoundType)UnityEngine.Random.Range((int)SoundType.HighScore_00, (int)SoundType.HighScore_02));
            this.isRankSound = true;
        }

        // 랭킹 등록 성공 팝업 효과 추가
        SoundManager.Instance.PlayAudioClip((SoundType)UnityEngine.Random.Range((int)SoundType.RankEntry_00, (int)SoundType.RankEntry_03));

        yield return new WaitForSeconds(0.5f);

        NGUITools.SetActive(overRankPanel.gameObject, true);

        overRankTitleLabel.text = title;

        RankType rankType = RankType.HighScore;

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            rankType = RankType.TimeAttack;
        }
        sb.Remove(0, sb.Length);
        // overRank is zero-based, so 0 shows as place 1; the league name is picked by game type.
        sb.AppendFormat(" 이번 게임 결과가 {0} 리그에서 {1} {2}위에 등록됩니다", this.rankName[(int)rankType], title, overRank + 1);
        overRankDescLabel.text = sb.ToString();

        // 랭킹 등록 성공 팝업 효과 추가
        SoundManager.Instance.PlayAudioClip(SoundType.RankUp_PopUp);

        // Waits until OnOverRankConfirmBtnClick hides the popup.
        do
        {
            yield return null;
        } while (NGUITools.GetActive(overRankPanel.gameObject));
    }

    IEnumerator OpenTotalRankRegPanel()
    {
        yield return new WaitForSeconds(0.5f);
        NGUITools.SetActive(totalRankRegPanel.gameObject, true);
        // Pre-fills the name box with the last saved name; the wait ends when the confirm or
        // cancel button hides the panel.
        nameEditBox.text = PlayerPrefs.GetString("RankRegName");

        do
        {
            yield return null;
        } while (NGUITools.GetActive(totalRankRegPanel.gameObject));
    }

    /// <summary>
    /// onupdate target for every total-score tween and for the final snap in each state; n0 adds
    /// the current culture's group separators, so 1234567 shows as 1,234,567.
    /// </summary>
    void ResultScoreTween(int newValue)
    {        
        scoreLabel.text = newValue.ToString("n0");
    }

    void ResultWinExp(int addExp)
    {
        sb.Remove(0, sb.Length);
        sb.AppendFormat("+{0}", addExp);
        winExpLabel.text = sb.ToString();
    }

    /// <summary>
    /// Time attack values are seconds: 75 shows as 1분 15초, 5 as 05초, and 0 as 0초; other modes show
    /// the number followed by 턴.
    /// </summary>
    void RemainTurnOrTimeTween(int newValue)
    {
        sb.Remove(0, sb.Length);

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            if (newValue == 0)
            {
                sb.AppendFormat("0초");
            }
            else
            {
                int min = newValue / 60;
                int sec = newValue % 60;

                if (min > 0)
                {
                    sb.AppendFormat("{0}분 {1}초", min.ToString(), sec.ToString("00"));
                }
                else
                {
                    sb.AppendFormat("{0}초", sec.ToString("00"));
                }
            }
        }
        else
        {
            sb.AppendFormat("{0}턴", newValue);
        }

        turnOrTimeLabel.text = sb.ToString();
    }

    /// <summary>
    /// Completion callback of ScoreState's tween; changing State releases its wait.
    /// </summary>
    void CompleteScoreTween()
    {
        scoreLabel.animation.Play("ResultScoreFinal");
        State = ResultState.RemainTurnOrTime;
    }

    /// <summary>
    /// Ends the count-down step; unlike the score steps it plays no finish animation or sound.
    /// </summary>
    void CompleteRemainTween()
    {
        State = ResultState.AddScore;
    }

    void CompleteAddScoreFinalTween()
    {
        scoreLabel.animation.Play("ResultScoreFinal");
        State = ResultState.AddLvScore;

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.ExpRoll);
    }

    void InitRemainTurnOrTime()
    {
        NGUITools.SetActive(turnOrTimeLabel.gameObject, true);

        // Time attack assumes 150 seconds and turn mode 100 turns; the label starts at that full
        // value before the count-down.
        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            turnOrTimeLabel.text = "2분 30초";
            this.totalTurnOrTime = 150;
            this.remainTurnOrTime = this.totalTurnOrTime - gameWorld.timeUI.GetGameTime();
        }
        else
        {
            gameWorld.uiManager.GetTurn();
            turnOrTimeLabel.text = "100턴";
            this.totalTurnOrTime = 100;
            this.remainTurnOrTime = this.totalTurnOrTime - gameWorld.uiManager.GetTurn();
        }

        // Going past the limit would give a negative remainder, so it is clamped to zero.
        if (this.remainTurnOrTime <= 0)
        {
            this.remainTurnOrTime = 0;
        }
    }

    /// <summary>
    /// Shows the level and gauge as they were before this game, the starting point for ExpState's
    /// animation.
    /// </summary>
    void InitExpStateUI()
    {
        sb.Remove(0, sb.Length);
        sb.AppendFormat("Lv. {0}", ExpManager.GetInstance().GetLevel());
        levelLabel.text = sb.ToString();
        expSlider.sliderValue = ExpManager.GetInstance().GetExpGaugeValue();
    }

    /// <summary>
    /// Called by ExpState for each level gained, with the new level.
    /// </summary>
    void LevelUpEvent(int level)
    {
        sb.Remove(0, sb.Length);
        sb.AppendFormat("Lv. {0}", level);
        levelLabel.text = sb.ToString();
        levelLabel.animation.Play("ResultLevelLabel");

        NGUITools.SetActive(levelUpSprite.gameObject, true);

        // 사운드 추가.
        SoundManager.Instance.PlayAudioClip(SoundType.LevelUp_00);
    }

    public void OnResultEventSkip()
    {
        // Skipping only advances the state by one, and only before Exp. Each state coroutine polls
        // State and, once it changes, stops iTween, snaps the label to the final value and moves
        // on. So a skip ends the current animation early. It does not jump straight to the end,
        // and does nothing once a tween's end has already moved State past the running state.
        if (State < ResultState.Exp && State == runningState)
        {
            State++;
        }
    }

    public void OnOverRankConfirmBtnClick()
    {
        NGUITools.SetActive(overRankPanel.gameObject, false);
    }

    public void OnTotalRankRegCancelBtnClick()
    {
        NGUITools.SetActive(totalRankRegPanel.gameObject, false);
    }

    public void OnTotalRankRegConfirmBtnClick()
    {
        // Uses the default name unless the new-name box is checked; only then is the typed name
        // saved to PlayerPrefs for next time. Either way the score is recorded and the panel
        // closes.
        string rankRegName = "익명";

        if (newNameCheckBox.isChecked == true)
        {
            PlayerPrefs.SetString("RankRegName", nameEditBox.text);
            rankRegName = nameEditBox.text;
        }

        OnPlayScoreRecord(rankRegName);

        OnTotalRankRegCancelBtnClick();
    }

    public void OnTotalRankCheckBoxClickByEmpty()
    {
        // Hides the name box; confirming then uses the default name.
        NGUITools.SetActive(nameEditBox.gameObject, false);
    }

    public void OnTotalRankCheckBoxClickByKakaoNickName()
    {
        NGUITools.SetActive(nameEditBox.gameObject, true);
        nameEditBox.text = PlayerPrefs.GetString("RankRegName");
        // Shows the saved name but disables the input's collider so it cannot be edited.
        nameEditBox.collider.enabled = false;
    }

    public void OnTotalRankCheckBoxClickByNewName()
    {
        NGUITools.SetActive(nameEditBox.gameObject, true);
        nameEditBox.text = PlayerPrefs.GetString("RankRegName");
        // Shows the saved name with the collider enabled so the player can type a new one.
        nameEditBox.collider.enabled = true;
    }

    /// <summary>
    /// Sends the score through RankManager with name, level, experience, level-up flag and turns or
    /// time, then asks it to save the replay; replay games return without recording.
    /// </summary>
    private void OnPlayScoreRecord(string rankRegName)
    {
        if (GameMgr.self.gameType == GameType.Replay)
        {
            return;
        }

        RankType rankType = RankType.HighScore;

        // Turn mode records the turn count; time attack replaces it with the game time.
        int turnOrTime = gameWorld.uiManager.GetTurn();

        if (GameMgr.self.gameType == GameType.TimeAttack)
        {
            rankType = RankType.TimeAttack;
            turnOrTime = gameWorld.timeUI.GetGameTime();
        }

        // Records only when the total built up by the states equals Score.self.GetScore(); on a
        // mismatch nothing is sent.
        if (this.gameScore == Score.self.GetScore())
        {
            int level = ExpManager.GetInstance().GetLevel();
            int matchDataIndex;

            // Only Match games pass the replay's match index; other games send 0.
            if (GameMgr.self.gameSubType == GameSubType.Match)
            {
                matchDataIndex = ReplayMode.GetInstance().MatchDataIndex;
            }
            else
            {
                matchDataIndex = 0;
            }

            RankManager.GetInstance().PutRequestPlayerScore(rankType, this.gameScore, rankRegName, level, addExp, isLevelUp, turnOrTime, matchDataIndex);
            RankManager.GetInstance().RequestReplaySave(rankType, this.gameScore);

            // Counts recorded games in the App_Recommend preference.
            PlayerPrefs.SetInt("App_Recommend", PlayerPrefs.GetInt("App_Recommend") + 1);
        }
    }
    #endregion
}
