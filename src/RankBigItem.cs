/*
 * Fills one ranking row and handles its buttons. One of three init methods sets the row's mode:
 * match rows, medal rows with a pester count, or players with no score. The itemType, termType,
 * targetUID and score stored there drive later clicks. A click either sends a match request and
 * polls RankManager in OnMatchResponse, or opens the pester menu. Profile pictures load through
 * ImageCacheManager in a coroutine.
 */
using UnityEngine;
using System.Collections;

//! 탑 3의 전용 아이템 (탑 3의 크기가 다른아이템에 비해 크다)
public class RankBigItem : MonoBehaviour 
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
	/// Indexed by (int)termType in OnMatchResponse and OnReplayStart, so its four entries must
	/// follow RankTermType's order.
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
	
	/// <summary>
	/// Label colors for ranks 1 to 3, read as textColor[rank - 1].
	/// </summary>
	public Color[] textColor = new Color[3];
	
	public void InitItem(RankTermType type, string name, int lv, string imgUrl, string uid, int rank, int score, bool isReplay)
	{
		this.itemType = RankItemType.RankMatch;
		
		this.termType = type;
		this.targetUID = uid;
		
		this.score = score;
		
		this.nameLabel.text = name;
		this.lvLabel.text = lv.ToString();
		this.rankingLabel.text = rank.ToString();
		
		// Rank 2, for example, takes textColor[1]; rank 4 and above leave the label's current
		// color in place.
		if (rank < 4)
		{
			this.rankingLabel.color = this.textColor[rank - 1];
		}
			
		// "n0" formats with group separators and no decimals, e.g. 1234567 shows as 1,234,567
		// under an en-US culture.
		this.scoreLabel.text = score.ToString("n0");
			
		// The player's own row hides the VS button and uses bgSpriteName[1] instead of [0].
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
		
		// An empty URL skips loading, so the texture keeps whatever it showed before.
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
		// RankMedel makes OnMatchOrMedalBtnClick open the pester menu instead of sending a match
		// request.
		this.itemType = RankItemType.RankMedel;
		
		this.termType = type;
		this.targetUID = uid;
		
		this.score = score;
		
		this.nameLabel.text = name;
		this.lvLabel.text = lv.ToString();
		this.rankingLabel.text = rank.ToString();

		if (rank < 4)
		{
			this.rankingLabel.color = this.textColor[rank - 1];
		}
			
		this.scoreLabel.text = score.ToString("n0");
			
		// This flag is false only for the player's own row, which keeps the count badge hidden
		// there.
		bool isOtherUser = true;
		
		if (this.targetUID != KakaoManager.GetInstance().GetPlayerInfo().user_id)
		{
			NGUITools.SetActive(this.matchOrMedalBtn.gameObject, true);
			this.bgSprite.spriteName = bgSpriteName[0];
			// Picks the medal sprite from rank and termType, so termType must already be set.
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
		
		// Runs after the self/other split. A message block, or a count of zero or less, hides the
		// badge and button even for other players. Only the last branch stores pesterCount, which
		// SubPesterCount later counts down.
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
	/// For LastWeek, rank 1 gets medalSpriteName[0] and ranks 2-3 get [1]. YesterDay shifts those
	/// one step down, so rank 1 gets [1] and ranks 2-3 get [2]. Any other rank gets [3], and other
	/// term types leave the sprite unchanged.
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
	/// On a cache hit the texture is set in the first step without yielding. Otherwise it waits for
	/// ImageCacheManager.OnImg to finish and then reads the texture from the cache. Each load
	/// builds a new Material copied from imgMaterial.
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
		// Example: a stored count of 2 shows 1 after one call; the next call reaches 0 and hides
		// the badge and the button.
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
		// HighScore games rank by RankType.HighScore; every other game type falls back to
		// TimeAttack.
		RankType type = RankType.TimeAttack;
		if (GameMgr.self.gameType == GameType.HighScore)
		{
			type = RankType.HighScore;
		}
		
		if (this.itemType == RankItemType.RankMatch)
		{
			// The match data load and the inquiry use the same type, UID and score;
			// OnMatchResponse then waits for the inquiry's result code.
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
		// MatchErrorCode -1 means no answer yet; the loop checks it once per frame while the
		// stand-by menu is open.
		while (RankManager.GetInstance().MatchErrorCode == -1)
		{
			yield return null;
		}
		
		SubMenuManager.GetInstance().CloseStandByMenu();
		
		// Code 1 opens the match menu with true and code 2 with false; any other code only closes
		// the stand-by menu.
		if (RankManager.GetInstance().MatchErrorCode == 1)
		{
			SubMenuManager.GetInstance().OpenMatchMenu(strTerm[(int)this.termType], this.nameLabel.text, this.rankingLabel.text, true);
		}
		else if (RankManager.GetInstance().MatchErrorCode == 2)
		{
			SubMenuManager.GetInstance().OpenMatchMenu(strTerm[(int)this.termType], this.nameLabel.text, this.rankingLabel.text, false);
		}
		
		// Resetting to -1 makes the next request wait again instead of reading this result.
		RankManager.GetInstance().MatchErrorCode = -1;
	}
	
	public void OnReplayStart()
	{
		RankType type = RankType.TimeAttack;
		if (GameMgr.self.gameType == GameType.HighScore)
		{
			type = RankType.HighScore;
		}
		
		// Replay data uses the same type rule as the match button, with this row's UID and score.
		ReplayMode.GetInstance().LoadReplayData(type, this.targetUID, this.score);
		SubMenuManager.GetInstance().OpenReplayMenu(strTerm[(int)this.termType], this.nameLabel.text, this.rankingLabel.text);
	}
}
