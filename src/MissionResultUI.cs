using UnityEngine;

/// <summary>
/// The end of a mission: the main star (cleared or not), the bonus stars and the score. A clear
/// is saved in PlayerPrefs "MissionClear" and claims the mission's reward from the server once per
/// star count. Next goes on to the following mission, retry plays this one again, exit goes back
/// to the lobby.
/// </summary>
public class MissionResultUI : MonoBehaviour
{
    public UIManager uiMgr;
    public GameMainUI mainUI;

    public GameObject successTitle;
    public GameObject failTitle;
    /// <summary>
    /// Index 0 is the main star, 1 and 2 the bonus stars.
    /// </summary>
    public UISprite[] starSprite = new UISprite[3];
    public UILabel scoreLabel;
    public UIButton nextBtn;

    /// <summary>
    /// numStar is the number of bonus goals met in this game (0 to 2).
    /// </summary>
    public void ShowResult(bool isResult, int numStar, int gameScore)
    {
        Mission mission = MissionManager.Instance.Mission;

        NGUITools.SetActive(successTitle, isResult);
        NGUITools.SetActive(failTitle, !isResult);

        starSprite[0].spriteName = isResult ? "star_small_on" : "star_small_off";
        starSprite[1].spriteName = (numStar >= 1) ? "star_small_on" : "star_small_off";
        starSprite[2].spriteName = (numStar >= 2) ? "star_small_on" : "star_small_off";

        scoreLabel.text = gameScore.ToString();

        if (isResult)
        {
            SoundManager.Instance.PlayAudioClip(SoundType.MissionSuccess);

            // MissionExplainUI lights the main star of every level up to this value.
            if (PlayerPrefs.GetInt("MissionClear") < mission.level)
            {
                PlayerPrefs.SetInt("MissionClear", mission.level);
            }

            ClaimMissionReward(mission, 1 + numStar);
        }
        else
        {
            SoundManager.Instance.PlayAudioClip(SoundType.MissionFail);
        }

        // Next is offered after a clear, while a following mission exists.
        NGUITools.SetActive(nextBtn.gameObject, isResult && mission.level < MissionManager.Instance.MissionList.Count);
    }

    /// <summary>
    /// The server keeps the best star count of each mission; a reward is claimed only when this
    /// game beats it. ConnectionInfo stores the count it sends as that mission's star count.
    /// </summary>
    void ClaimMissionReward(Mission mission, int starCount)
    {
        if (mission.gainGem <= 0)
        {
            return;
        }

        if (ConnectionInfo.GetInstance().IsMissionReward(mission.level, starCount))
        {
            ConnectionInfo.GetInstance().RequestMissionReward(mission.level, starCount);
        }
    }

    /// <summary>
    /// Plays the following mission: PlayerPrefs "PlayMission" names it, MissionManager holds it.
    /// </summary>
    public void OnNextBtnClick()
    {
        int nextLevel = MissionManager.Instance.Mission.level + 1;

        PlayerPrefs.SetInt("PlayMission", nextLevel);
        MissionManager.Instance.Mission = MissionManager.Instance.MissionList[nextLevel - 1];

        NGUITools.SetActive(gameObject, false);
        uiMgr.OnNextMissionGame();
    }

    public void OnRetryBtnClick()
    {
        NGUITools.SetActive(gameObject, false);
        uiMgr.OnNewGame();
    }

    public void OnExitBtnClick()
    {
        NGUITools.SetActive(gameObject, false);
        mainUI.OnMissionExitBtnClick();
    }
}
