/*
 * Shows one total-ranking row and, when its match button is clicked, asks for a match against that
 * row's player. InitItem stores the uid and score that the click handler later sends to ReplayMode
 * and RankManager. The coroutine polls RankManager.MatchErrorCode until it leaves -1, opens the
 * match menu for codes 1 or 2, then sets it back to -1.
 */
using UnityEngine;
using System.Collections;
using System;

public class TotalRankBigItem : MonoBehaviour
{
	System.Text.StringBuilder sb = new System.Text.StringBuilder();

	public Color[] textColor = new Color[3];
	DateTime rankTime;
	public UISprite bgSprite;
	public UILabel rankingLabel,scoreLabel,nameLabel;
	public UIButton matchBtn;
	string targetUID;
	int score;

	public void InitItem(int rank,string name,int score,bool isPlayer,string uid)
	{
		targetUID = uid;
		this.score = score;

		if(isPlayer)
		{bgSprite.spriteName = "raking_banner_narrow_green";}
		else
		{bgSprite.spriteName = "raking_banner_narrow";}

		// The player's own row has no match button.
		NGUITools.SetActive(matchBtn.gameObject,!isPlayer);

		rankingLabel.text = rank.ToString();

		nameLabel.text = name;

		// Ranks 1 to 3 take textColor[0..2], so rank 2 uses textColor[1].
		if(rank<4)
		{rankingLabel.color = textColor[rank-1];}
		// "n0" adds group separators and drops decimals, so 1234567 shows as 1,234,567 in English
		// cultures.
		scoreLabel.text =score.ToString("n0");
	}

	public void OnMatchOrMedalBtnClick()
	{
		RankType type = RankType.TimeAttack;
		if(GameMgr.self.gameType == GameType.HighScore)
		{type = RankType.HighScore;}

		ReplayMode.GetInstance().LoadMatchData(type,targetUID,score);
		
		RankManager.GetInstance().RequestMatchInquiry(type,targetUID,score);
		
		StartCoroutine(OnMatchResponse());
	}
	
	IEnumerator OnMatchResponse() 
	{
		SubMenuManager.GetInstance().OpenStandByMenu();
		
		while(RankManager.GetInstance().MatchErrorCode == -1)
		{
			yield return null;
		}
		
		SubMenuManager.GetInstance().CloseStandByMenu();
		
		if(RankManager.GetInstance().MatchErrorCode == 1)
		{
			SubMenuManager.GetInstance().OpenTotalRankMatchMenu(nameLabel.text,
				rankingLabel.text,true);
		}
		else if(RankManager.GetInstance().MatchErrorCode==2)
		{
			SubMenuManager.GetInstance().OpenTotalRankMatchMenu(nameLabel.text,
				rankingLabel.text,false);
		}
		
		RankManager.GetInstance().MatchErrorCode = -1;
	}
}
