/*
 * Fills one ranking row and handles its buttons. It follows the same flow as RankBigItem, except
 * that the rank label keeps its color. InitItem, InitItemByMedal or InitItemByNoScore picks the
 * row's mode and stores the values later clicks use. The action button then either requests a
 * match and polls RankManager for the answer, or opens the pester menu. The pester badge counts
 * down through SubPesterCount.
 */
using UnityEngine;
using System.Collections;

public class RankItem : MonoBehaviour 
{
	RankItemType itemType;
	
	RankTermType termType = RankTermType.Daily;
	
	public string targetUID;
		
	public UILabel lvLabel;
	public UILabel nameLabel;
	public UILabel rankingLabel;
	public UILabel scoreLabel;
	
	public UISprite bgSprite;
	
	public int score;
	public int pesterCount;
	
	public UISprite matchOrMedalBtnSprite;
	public UIButton matchOrMedalBtn;
	
	public UIButton replayBtn;
	
	public Material imgMaterial;
	public UITexture profileTexture;
	public UILabel pesterCountLabel;
	public UISprite PesterBgSprite;
	
	/// <summary>
	/// Looked up with (int)termType when opening the match and replay menus, so the entries must
	/// line up with RankTermType's order.
	/// </summary>
	public static string[] strTerm = new string[]
	{
		"이번 주",
		"저번주",
		"오늘",
		"어제",
	};
	
	string vsSpriteName = "ranking_VS_btn_02";
	
	static string[] medalSpriteName = new string[]
	{
		"btn_medal_gold",
		"btn_medal_silver",
		"btn_medal_bronze",		
		"btn_medal_normal",
	};
	
	static string[] bgSpriteName = new string[]
	{
		"raking_banner_narrow",
		"raking_banner_narrow_green",		
	};
	
	public void InitItem(RankTermType type, string name, int lv, string imgUrl, string uid, int rank, int score, bool isReplay)
	{
		this.itemType = RankItemType.RankMatch;
		
		this.termType = type;
		this.targetUID = uid;
		
		this.score = score;
		
		this.nameLabel.text = name;
		this.lvLabel.text = lv.ToString();
		this.rankingLabel.text = rank.ToString();
			
		// Group separators come from the current culture, e.g. 25000 shows as 25,000 under en-US.
		this.scoreLabel.text = score.ToString("n0");
			
		// Comparing the row's UID with the logged-in player's UID hides the VS button on the
		// player's own row and gives it bgSpriteName[1].
		if (this.targetUID != KakaoManager.GetInstance().GetPlayerInfo().user_id)
		{
			NGUITools.SetActive(this.matchOrMedalBtn.gameObject, true);
			this.bgSprite.spriteName = bgSpriteName[0];
		}
		else
		{
			NGUITools.SetActive(this.matchOrMedalBtn.gameObject, false);
			this.bgSprite.spriteName = bgSpriteName[1];	
		}
		
		this.matchOrMedalBtnSprite.spriteName = this.vsSpriteName;
		
		// With an empty URL no load starts, and the texture keeps its previous image.
		if (imgUrl != string.Empty)
		{
			StartCoroutine(LoadingProfileImg(imgUrl));			
		}
		
		NGUITools.SetActive(this.pesterCountLabel.gameObject, false);
		NGUITools.SetActive(this.PesterBgSprite.gameObject, false);
		
		if (isReplay == false)
		{
			NGUITools.SetActive(this.replayBtn.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(this.replayBtn.gameObject, true);
		}
	}
	
	public void InitItemByMedal(bool isMessageBlock, RankTermType type, string name, int lv, string imgUrl, string uid, int rank, int score, int pesterCount, bool isReplay)
	{
		// This mode routes the action button to the pester menu rather than a match request.
		this.itemType = RankItemType.RankMedel;
		
		this.termType = type;
		this.targetUID = uid;
		
		this.score = score;
		
		this.nameLabel.text = name;
		this.lvLabel.text = lv.ToString();
		this.rankingLabel.text = rank.ToString();

		this.scoreLabel.text = score.ToString("n0");
			
		bool isOtherUser = true;
		
		if (this.targetUID != KakaoManager.GetInstance().GetPlayerInfo().user_id)
		{
			NGUITools.SetActive(this.matchOrMedalBtn.gameObject, true);
			this.bgSprite.spriteName = bgSpriteName[0];
			// termType is assigned above, and the medal choice depends on it.
			InitMedalBtn(rank);
		}
		else
		{
			isOtherUser = false;
			NGUITools.SetActive(this.pesterCountLabel.gameObject, false);
			NGUITools.SetActive(this.PesterBgSprite.gameObject, false);
			NGUITools.SetActive(this.matchOrMedalBtn.gameObject, false);
			this.bgSprite.spriteName = bgSpriteName[1];	
		}

		// A message block or a non-positive count hides the badge and button for everyone.
		// Otherwise only other players' rows show the count, and only then is pesterCount stored
		// for later decrements.
		if (isMessageBlock == true)
		{
			NGUITools.SetActive(this.pesterCountLabel.gameObject, false);
			NGUITools.SetActive(this.PesterBgSprite.gameObject, false);
			NGUITools.SetActive(this.matchOrMedalBtn.gameObject, false);
		}
		else if (pesterCount <= 0)
		{
			NGUITools.SetActive(this.pesterCountLabel.gameObject, false);
			NGUITools.SetActive(this.PesterBgSprite.gameObject, false);
			NGUITools.SetActive(this.matchOrMedalBtn.gameObject, false);
		}
		else if (isOtherUser == true)
		{
			NGUITools.SetActive(this.pesterCountLabel.gameObject, true);
			NGUITools.SetActive(this.PesterBgSprite.gameObject, true);
			this.pesterCount = pesterCount;
			this.pesterCountLabel.text = pesterCount.ToString();
		}

		if (imgUrl != string.Empty)
		{
			StartCoroutine(LoadingProfileImg(imgUrl));			
		}
		
		if (isReplay == false)
		{
			NGUITools.SetActive(this.replayBtn.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(this.replayBtn.gameObject, true);
		}
	}
	
	public void InitItemByNoScore(string name, string imgUrl)
	{
		this.nameLabel.text = name;
		this.lvLabel.text = string.Empty;
		this.rankingLabel.text = string.Empty;
		this.scoreLabel.text = "No Score";
		
		if (imgUrl != string.Empty)
		{
			StartCoroutine(LoadingProfileImg(imgUrl));			
		}
		
		NGUITools.SetActive(this.matchOrMedalBtn.gameObject, false);
		NGUITools.SetActive(this.replayBtn.gameObject, false);
		NGUITools.SetActive(this.pesterCountLabel.gameObject, false);
		NGUITools.SetActive(this.PesterBgSprite.gameObject, false);
	}
	
	/// <summary>
	/// Rank 1 on LastWeek gets medalSpriteName[0] and on YesterDay gets [1]. Ranks 2-3 get [1] and
	/// [2] respectively. Any other rank gets [3], and Daily or other terms keep the current sprite.
	/// </summary>
	void InitMedalBtn(int rank)
	{
		if (this.termType == RankTermType.YesterDay)
		{
			if (rank == 1)
			{
				this.matchOrMedalBtnSprite.spriteName = medalSpriteName[1];
			}
			else if (rank >= 2 && rank <= 3)
			{
				this.matchOrMedalBtnSprite.spriteName = medalSpriteName[2];
			}
			else
			{
				this.matchOrMedalBtnSprite.spriteName = medalSpriteName[3];
			}
		}
		else if (this.termType == RankTermType.LastWeek)
		{
			if (rank == 1)
			{
				this.matchOrMedalBtnSprite.spriteName = medalSpriteName[0];
			}
			else if (rank >= 2 && rank <= 3)
			{
				this.matchOrMedalBtnSprite.spriteName = medalSpriteName[1];
			}		
			else
			{
				this.matchOrMedalBtnSprite.spriteName = medalSpriteName[3];
			}	
		}
	}
		
	/// <summary>
	/// A cached image is applied at once. An uncached one waits on ImageCacheManager.OnImg and is
	/// then read back from the cache. Both paths give the texture its own copy of imgMaterial.
	/// </summary>
	IEnumerator LoadingProfileImg(string imgUrl)
	{
		if (ImageCacheManager.GetInstance().IsHasImage(imgUrl) == true)
		{
			this.profileTexture.material = new Material(imgMaterial);
			this.profileTexture.mainTexture = ImageCacheManager.GetInstance().GetTexture(imgUrl);
		}
		else
		{
			yield return StartCoroutine(ImageCacheManager.GetInstance().OnImg(imgUrl));
			this.profileTexture.material = new Material(imgMaterial);
			this.profileTexture.mainTexture = ImageCacheManager.GetInstance().GetTexture(imgUrl);
		}
	}
	
	//! 미리 메세지차단
	public void MedalPesterBlock()
	{
		NGUITools.SetActive(this.pesterCountLabel.gameObject, false);
		NGUITools.SetActive(this.PesterBgSprite.gameObject, false);
		NGUITools.SetActive(this.matchOrMedalBtn.gameObject, false);
	}
	
	//! 도발카운트 뺴기
	public void SubPesterCount()
	{
		// Each call removes one from the count stored by InitItemByMedal. At 1 → 0 the badge and
		// action button hide, and above 0 the label shows the new number.
		this.pesterCount--;
		if (this.pesterCount <= 0)
		{
			NGUITools.SetActive(this.pesterCountLabel.gameObject, false);
			NGUITools.SetActive(this.PesterBgSprite.gameObject, false);
			NGUITools.SetActive(this.matchOrMedalBtn.gameObject, false);
		}
		else
		{
			this.pesterCountLabel.text = pesterCount.ToString();
		}
	}
	
	//! 매칭 or 도발 버튼 클릭.
	public void OnMatchOrMedalBtnClick()
	{
		// Only GameType.HighScore switches the ranking to RankType.HighScore.
		RankType type = RankType.TimeAttack;
		if (GameMgr.self.gameType == GameType.HighScore)
		{
			type = RankType.HighScore;
		}
		
		if (this.itemType == RankItemType.RankMatch)
		{
			// Match data and inquiry share type, UID and score, and the coroutine below waits for
			// RankManager to post the result.
			ReplayMode.GetInstance().LoadMatchData(type, this.targetUID, this.score); 
			RankManager.GetInstance().RequestMatchInquiry(type, this.targetUID, this.score);
			StartCoroutine(OnMatchResponse());	
		}
		else 
		{
			SubMenuManager.GetInstance().OpenPesterMenu(this.termType, this.targetUID, this.nameLabel.text, this.rankingLabel.text);
		}			
	}
	
	IEnumerator OnMatchResponse()
	{		
		SubMenuManager.GetInstance().OpenStandByMenu();
		// -1 marks a pending answer and is polled once per frame behind the stand-by menu.
		while (RankManager.GetInstance().MatchErrorCode == -1)
		{
			yield return null;
		}
		
		SubMenuManager.GetInstance().CloseStandByMenu();
		
		// Result 1 opens the match menu with true, 2 with false, and any other value opens
		// nothing.
		if (RankManager.GetInstance().MatchErrorCode == 1)
		{
			SubMenuManager.GetInstance().OpenMatchMenu(strTerm[(int)this.termType], this.nameLabel.text, this.rankingLabel.text, true);
		}
		else if (RankManager.GetInstance().MatchErrorCode == 2)
		{
			SubMenuManager.GetInstance().OpenMatchMenu(strTerm[(int)this.termType], this.nameLabel.text, this.rankingLabel.text, false);
		}
		
		// Putting -1 back makes the next request's loop wait instead of exiting at once.
		RankManager.GetInstance().MatchErrorCode = -1;
	}
	
	public void OnReplayStart()
	{
		RankType type = RankType.TimeAttack;
		if (GameMgr.self.gameType == GameType.HighScore)
		{
			type = RankType.HighScore;
		}
		
		// Uses the stored UID and score, with the same HighScore/TimeAttack choice as the action
		// button.
		ReplayMode.GetInstance().LoadReplayData(type, this.targetUID, this.score);
		SubMenuManager.GetInstance().OpenReplayMenu(strTerm[(int)this.termType], this.nameLabel.text, this.rankingLabel.text);
	}
}
