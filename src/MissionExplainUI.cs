/*
 * Shows the explanation panel for the selected mission: its title, three star icons for what is
 * already achieved, and the text of the main mission and two sub missions. Start takes the mission
 * from PlayerPrefs. The start button builds the game world and hides the panel, while OnActiveUI
 * reopens it as a view-only panel with the close button in place of start.
 */
using UnityEngine;
using System.Text;

public class MissionExplainUI : MonoBehaviour 
{
	public GameWorld gameWorld;
	public UIManager uiMgr;
	public UIPanel explainPanel;
	
	public UILabel titleLabel;
	public UIButton startBtn;
	public UIButton closeBtn;
	public UISprite[] starSprite = new UISprite[3];
	public UILabel[] subMissionLabel = new UILabel[3];
	
	private StringBuilder sb = new StringBuilder();
	
	void Awake()
	{
		// The close button stays hidden until OnActiveUI shows it.
		NGUITools.SetActive(closeBtn.gameObject, false);
	}
	
	// Use this for initialization
	void Start () 
	{
		// The mission game plays the mission that PlayerPrefs "PlayMission" names (1 is the first).
		MissionManager.Instance.Mission = MissionManager.Instance.MissionList[PlayerPrefs.GetInt("PlayMission") - 1];
		
		InitTitle( MissionManager.Instance.GetMissionTitleText() );
		
		InitStarSprite();
	}
	
	public void InitExplain()
	{
		// Restores the start layout after OnActiveUI has swapped the buttons.
		NGUITools.SetActive(startBtn.gameObject, true);
		NGUITools.SetActive(closeBtn.gameObject, false);
		
		InitTitle( MissionManager.Instance.GetMissionTitleText() );				
		InitStarSprite();		
	}	
	
	private void InitTitle(string title)
	{
		sb.Remove(0, sb.Length);
		sb.AppendFormat(title);
		titleLabel.text = sb.ToString();
	}
	
	private void InitStarSprite()
	{
		int level = MissionManager.Instance.Mission.level;
		
		// The first star is lit once MissionClear reaches this mission's level. The other two read
		// flags saved as Mission<level>_1 and Mission<level>_2 and are lit only when the flag
		// equals 1.
		if(PlayerPrefs.GetInt("MissionClear") >= level)
		{
			starSprite[0].spriteName = "star_small_on";
		}
		else
		{
			starSprite[0].spriteName = "star_small_off";
		}
		
		if(PlayerPrefs.GetInt("Mission" + level + "_1" ) == 1)
		{
			starSprite[1].spriteName = "star_small_on";
		}
		else
		{
			starSprite[1].spriteName = "star_small_off";
		}
		
		if(PlayerPrefs.GetInt("Mission" + level + "_2" ) == 1)
		{
			starSprite[2].spriteName = "star_small_on";
		}
		else
		{
			starSprite[2].spriteName = "star_small_off";
		}
		
		subMissionLabel[0].text = MissionManager.Instance.GetMainMissionSimpleExplainText();
		subMissionLabel[1].text = MissionManager.Instance.GetSubMissionExplainTextByTwoStar();
		subMissionLabel[2].text = MissionManager.Instance.GetSubMissionExplainTextByThreeStar();
	}
	
	public void OnMissionStartBtnDown()
	{
		SoundManager.Instance.PlayAudioClip(SoundType.MissionStart);
		// The world is built only on this press, after the player has seen the explanation.
		gameWorld.InitWorld();
		
		NGUITools.SetActive(gameObject, false);
	}
	
	public void OnActiveUI(bool isActive)
	{
		NGUITools.SetActive(gameObject, isActive);
		NGUITools.SetActive(startBtn.gameObject, false);
		NGUITools.SetActive(closeBtn.gameObject, true);
	}
}
