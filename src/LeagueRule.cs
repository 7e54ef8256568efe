/*
 * Pages through the league rule panels for the current game mode with previous and next buttons.
 * pageIndex is bounded by the mode's page count: 2 for TimeAttack and 3 for any other type. Init
 * resets to the first page and sets the title. Every button press clamps the index and calls
 * OnViewRulePanel, which shows one panel and updates the buttons and the page label.
 */
using UnityEngine;
using System.Text;

public class LeagueRule : MonoBehaviour {

    public UILabel leagueTitleLabel;
    StringBuilder sb = new StringBuilder();
    /// <summary>
    /// Zero-based; the page label shows this value plus one.
    /// </summary>
    int pageIndex = 0;
	int MaxHSLPage = 3;
	int MaxTALPage = 2;

    public UIButton beforeBtn;
    public UIButton nextBtn;

    public UILabel pageNumLabel;

    public UIPanel[] highScorePanel;
    public UIPanel[] timeAttackPanel;

    public void Init() {
        pageIndex = 0;

		if(GameMgr.self.gameType == GameType.TimeAttack) {
            leagueTitleLabel.text = "타임어택 리그";
        }
        else {
            leagueTitleLabel.text = "하이스코어 리그";
        }

        OnViewRulePanel();
    }

    public void OnBeforeBtnClick() {
        pageIndex--;

        if (pageIndex < 0) {
            pageIndex = 0;
        }

        OnViewRulePanel();
    }

    public void OnAfterBtnClick() {
        pageIndex++;

        // Stays on the last page instead of wrapping; for example, in TimeAttack, pressing next at
        // index 1 leaves it at 1.
        if (pageIndex >= (GameMgr.self.gameType == GameType.TimeAttack ? MaxTALPage : MaxHSLPage )) {
			pageIndex = (GameMgr.self.gameType == GameType.TimeAttack ? MaxTALPage : MaxHSLPage ) - 1;
        }

        OnViewRulePanel();
    }

    /// <summary>
    /// Hides every panel of the other mode and shows only the panel whose array index equals
    /// pageIndex.
    /// </summary>
    private void OnViewRulePanel() {

		if(GameMgr.self.gameType == GameType.TimeAttack) {
            foreach (UIPanel panel in highScorePanel) {
                NGUITools.SetActive(panel.gameObject, false);
            }

            for (int i = 0; i < timeAttackPanel.Length; ++i) {
                NGUITools.SetActive(timeAttackPanel[i].gameObject, i == pageIndex ? true : false);
            }
        }
        else {
            foreach (UIPanel panel in timeAttackPanel) {
                NGUITools.SetActive(panel.gameObject, false);
            }

            for (int i = 0; i < highScorePanel.Length; ++i) {
                NGUITools.SetActive(highScorePanel[i].gameObject, i == pageIndex ? true : false);
            }
        }

        // The first page hides the previous button, the last page hides next, and middle pages
        // show both; for example, high score index 1 shows both.
        if (pageIndex <= 0) {
            NGUITools.SetActive(beforeBtn.gameObject, false);
            NGUITools.SetActive(nextBtn.gameObject, true);
			
        }
        else if(pageIndex + 1 >= (GameMgr.self.gameType == GameType.TimeAttack ? MaxTALPage : MaxHSLPage )) {
            NGUITools.SetActive(beforeBtn.gameObject, true);
            NGUITools.SetActive(nextBtn.gameObject, false);
            
        }
        else {
            NGUITools.SetActive(beforeBtn.gameObject, true);
            NGUITools.SetActive(nextBtn.gameObject, true);
        }
		
        sb.Remove(0, sb.Length);
		// For example, the second TimeAttack page reads 2 / 2.
		sb.AppendFormat("{0} / {1}", pageIndex + 1 , (GameMgr.self.gameType == GameType.TimeAttack ? MaxTALPage : MaxHSLPage ));
        pageNumLabel.text = sb.ToString();
    }
}
