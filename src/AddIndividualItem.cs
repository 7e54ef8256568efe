/*
 * Builds the individual ranking rows once from the two player rank lists, then shows only the
 * league that matches the current game type each time SetItemPosition runs. InitItem creates one
 * summary item plus a row per ranked player, with a taller row type for the top three. The first
 * SetItemPosition call triggers that build. Every call then toggles the rows and lets the grid lay
 * them out. It also fills the summary from the local user's totals for that league and nudges the
 * visible rows vertically.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddIndividualItem : MonoBehaviour
{
	/// <summary>
	/// Guards the one-time build; rows are never rebuilt, so they show the rank lists as they were
	/// on the first SetItemPosition call.
	/// </summary>
	bool isStart = false;

	public IndividualBigDataItem bigDataItem;
	public IndividualItem item;
	public IndividualBigItem bigItem;

	IndividualBigDataItem bigDataItemInst = null;


	/// <summary>
	/// Slots 0 and 1 are indexed by the RankType value cast to int, so those enum values must match
	/// the order of the playerRank lists.
	/// </summary>
	List<IndividualItem>[] leagueItemList = new List<IndividualItem>[2];
	List<IndividualBigItem>[] leagueBigItemList = new List<IndividualBigItem>[2];

	void InitItem()
	{
		bigDataItemInst = Instantiate(bigDataItem) as IndividualBigDataItem;
		bigDataItemInst.transform.parent = gameObject.transform;
		bigDataItemInst.transform.localScale = new Vector3(1f, 1f, 1f);


		for (int rankType = 0; rankType < 2; ++rankType)
		{
			leagueItemList[rankType] = new List<IndividualItem>();
			leagueBigItemList[rankType] = new List<IndividualBigItem>();

			for (int listCount = 0; listCount < RankManager.GetInstance().playerRank[rankType].Count; ++listCount)
			{
				UserScoreObject userInfo = RankManager.GetInstance().playerRank[rankType][listCount];
				
				// Entries 0 to 2 become big rows and the rest small rows; the shown rank is the
				// list position plus one, so the fourth entry is rank 4.
				if (listCount >= 3)
				{
					IndividualItem addItem;
					addItem = Instantiate(item) as IndividualItem;
					addItem.transform.parent = gameObject.transform;
					addItem.transform.localScale = new Vector3(1f, 1f, 1f);

					// elapsed_minutes and score must be whole-number text, since int.Parse throws
					// otherwise and the build stops partway.
					System.DateTime rankTime = SetRankTime(int.Parse(userInfo.elapsed_minutes));
					addItem.InitItem(listCount + 1, userInfo.name, int.Parse(userInfo.score), rankTime, false);

					leagueItemList[rankType].Add(addItem);
				}
				else
				{
					IndividualBigItem bigAddItem;
					bigAddItem = Instantiate(bigItem) as IndividualBigItem;
					bigAddItem.transform.parent = gameObject.transform;
					bigAddItem.transform.localScale = new Vector3(1f, 1f, 1f);

					System.DateTime rankTime = SetRankTime(int.Parse(userInfo.elapsed_minutes));
					bigAddItem.InitItem(listCount + 1, userInfo.name, int.Parse(userInfo.score), rankTime, false);

					leagueBigItemList[rankType].Add(bigAddItem);
				}
			}
		}
	}

	public void SetItemPosition()
	{
		if (isStart == false)
		{
			InitItem();
			isStart = true;
		}

		RankType curLeagueType = RankType.TimeAttack;
		if (GameMgr.self.gameType == GameType.HighScore)
		{
			curLeagueType = RankType.HighScore;
		}


		for (int leagueIndex = 0; leagueIndex < 2; ++leagueIndex)
		{
			bool isActive = leagueIndex == (int)curLeagueType ? true : false;

			foreach (IndividualItem subItem in leagueItemList[leagueIndex])
			{
				NGUITools.SetActive(subItem.gameObject, isActive);
			}
			foreach (IndividualBigItem subBigItem in leagueBigItemList[leagueIndex])
			{
				NGUITools.SetActive(subBigItem.gameObject, isActive);
			}
		}

		// Reposition runs after the toggling so the grid lays out only the active rows, and the
		// offsets below are added on top of that layout.
		GetComponent<UIGrid>().Reposition();
		SetIndividualData(curLeagueType);


		for (int leagueIndex = 0; leagueIndex < 2; ++leagueIndex)
		{

			int itemCount = 0;
			bool isActive = leagueIndex == (int)curLeagueType ? true : false;

			if (isActive == true)
			{

				foreach (IndividualBigItem subBigItem in leagueBigItemList[leagueIndex])
				{
					Vector3 setPos = subBigItem.gameObject.transform.position;
					setPos.y -= 0.09f;
					subBigItem.gameObject.transform.position = setPos;

					++itemCount;
				}
				itemCount = 0;
				foreach (IndividualItem subItem in leagueItemList[leagueIndex])
				{
					Vector3 setPos = subItem.gameObject.transform.position;
					// Small row i moves by -0.06 + 0.06 * i, so the first drops 0.06, the second
					// stays put and the third rises 0.06.
					setPos.y += -0.06f + 0.06f * itemCount;
					subItem.gameObject.transform.position = setPos;

					++itemCount;
				}
			}
		}
	}

	/// <summary>
	/// Turns an age in minutes into a point in time measured from now, e.g. 90 gives the current
	/// time minus an hour and a half.
	/// </summary>
	public System.DateTime SetRankTime(int elapsedMinutes)
	{
		return System.DateTime.Now.AddMinutes(-elapsedMinutes);
	}

	void SetIndividualData(RankType rankType)
	{
		// HighScore reads the highScore_ totals and any other type reads the timeAttack_ totals.
		int playCount = rankType == RankType.HighScore ? KakaoManager.GetInstance().localUserInfo.highScore_ClearCount : KakaoManager.GetInstance().localUserInfo.timeAttack_ClearCount;
		int totalScore = rankType == RankType.HighScore ? KakaoManager.GetInstance().localUserInfo.highScore_TotalScore : KakaoManager.GetInstance().localUserInfo.timeAttack_TotalScore;
		int winChallengeCount = rankType == RankType.HighScore ? KakaoManager.GetInstance().localUserInfo.highScore_WinCount_Challenge : KakaoManager.GetInstance().localUserInfo.timeAttack_WinCount_Challenge;
		int winDefenceCount = rankType == RankType.HighScore ? KakaoManager.GetInstance().localUserInfo.highScore_WinCount_Defense : KakaoManager.GetInstance().localUserInfo.timeAttack_WinCount_Defense;

		// bigDataItemInst exists only after InitItem, which SetItemPosition runs before this call.
		bigDataItemInst.InitItem(playCount, totalScore, winChallengeCount, winDefenceCount);
	}

}
