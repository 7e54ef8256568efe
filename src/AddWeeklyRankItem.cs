/*
 * Lays out the weekly friend ranking for the current league as two sections, last week's results
 * and this week's standings, each headed by an indicator row. InitItem runs once per object and
 * builds both sections for both leagues. It resolves each entry to friend info and skips entries
 * it cannot resolve. SetItemPosition chooses the league from the game type, toggles every
 * section's rows, lets the grid lay them out and then adds fixed vertical offsets. RefreshRankItem
 * marks one last-week row, found by user id, as blocked and lowers its count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class AddWeeklyRankItem : MonoBehaviour
{
	bool isStart = false;
	public RankItem item;
	public RankBigItem bigItem;
    public LastWeekIndicator lastWeekIndicator;


    /// <summary>
    /// indicatorList holds the last-week header per league and stays null for a league with no
    /// last-week entries; leagueIndicatorList holds the this-week header, which is always created.
    /// </summary>
    public LastWeekIndicator[] indicatorList = new LastWeekIndicator[2];
    public LastWeekIndicator[] leagueIndicatorList = new LastWeekIndicator[2];
    /// <summary>
    /// All four list arrays are indexed by the RankType value as int and filled only in InitItem,
    /// so RefreshRankItem needs SetItemPosition to have run first.
    /// </summary>
    public List<RankItem>[] lastWeekleagueItemList = new List<RankItem>[2];
    public List<RankBigItem>[] lastWeekleagueBigItemList = new List<RankBigItem>[2];

    public List<RankItem>[] leagueItemList = new List<RankItem>[2];
    public List<RankBigItem>[] leagueBigItemList = new List<RankBigItem>[2];

    StringBuilder sb = new StringBuilder();

    void Start()
    {
    }

	void InitItem()
	{
        for (int rankType = 0; rankType < 2; ++rankType)
        {
            lastWeekleagueItemList[rankType] = new List<RankItem>();
            lastWeekleagueBigItemList[rankType] = new List<RankBigItem>();

            leagueItemList[rankType] = new List<RankItem>();
            leagueBigItemList[rankType] = new List<RankBigItem>();

			bool isReplay = false;

            if (RankManager.GetInstance().lastWeeklyRankList[rankType].Count > 0)
            {
                LastWeekIndicator lastWeek = Instantiate(lastWeekIndicator) as LastWeekIndicator;
                lastWeek.transform.parent = gameObject.transform;
                lastWeek.transform.localScale = new Vector3(1f, 1f, 1f);


                // Going back seven days and applying the same Sunday-to-Saturday math gives last
                // week's range: on a Wednesday, the Sunday 10 days ago through the Saturday 4 days
                // ago.
                System.DateTime curDate = System.DateTime.Today.AddDays(-7);
                int weekOfDay = (int)curDate.DayOfWeek;
                System.DateTime saturdayLastWeek = curDate.AddDays(6 - weekOfDay);
                System.DateTime sundayLastWeek = curDate.AddDays(0 - weekOfDay);

                sb.Remove(0, sb.Length);
                sb.AppendFormat("{0}월 {1}일 - {2}월 {3}일", sundayLastWeek.Month, sundayLastWeek.Day, saturdayLastWeek.Month, saturdayLastWeek.Day);

				bool isBtnEnable = false;
				if(RankManager.GetInstance().lastWeeklyRankList[rankType].Count <= 3)
				{
					isBtnEnable = false;
				}

                lastWeek.InitItem(IndicatorType.Weekly, isBtnEnable, "지난주", sb.ToString());

                indicatorList[rankType] = lastWeek;
            }

            // index counts only resolved friends, so ranks stay gapless: if the second entry has
            // no friend info, the third entry is shown as rank 2.
            int index = 1;

            for (int listCount = 0; listCount < RankManager.GetInstance().lastWeeklyRankList[rankType].Count; ++listCount)
            {
                FriendScoreObject userInfo = RankManager.GetInstance().lastWeeklyRankList[rankType][listCount];
                KakaoUserInfo kakaoInfo = KakaoManager.GetInstance().GetAppFriendInfoByUserID(userInfo.uid);
				if(kakaoInfo != null)
				{
					bool isMessageBlocked = false;
					// A row is blocked when the friend has blocked messages or the medal restraint
					// applies to this league, last week and this rank position.
					if(kakaoInfo.isMessageBlocked || MedalManager.GetInstance().GetMedalPesterRestraint((RankType)rankType, RankTermType.LastWeek, index))
					{
						isMessageBlocked = true;
					}

					// Ranks 1 to 3 take big rows and later ranks small rows, so each big list
					// holds at most three.
					if (index >= 4)
					{
						RankItem addItem;
						addItem = Instantiate(item) as RankItem;
						addItem.transform.parent = gameObject.transform;
						addItem.transform.localScale = new Vector3(1f, 1f, 1f);

						// score must be whole-number text or int.Parse throws and the build stops
						// partway.
						addItem.InitItemByMedal(isMessageBlocked, RankTermType.LastWeek, kakaoInfo.nickname, userInfo.lv, kakaoInfo.profile_image_url, kakaoInfo.user_id, index, int.Parse(userInfo.score), userInfo.medalPesterCount, isReplay);

						lastWeekleagueItemList[rankType].Add(addItem);
					}
					else
					{
						RankBigItem bigAddItem;
						bigAddItem = Instantiate(bigItem) as RankBigItem;
						bigAddItem.transform.parent = gameObject.transform;
						bigAddItem.transform.localScale = new Vector3(1f, 1f, 1f);

						bigAddItem.InitItemByMedal(isMessageBlocked, RankTermType.LastWeek, kakaoInfo.nickname, userInfo.lv, kakaoInfo.profile_image_url, kakaoInfo.user_id, index, int.Parse(userInfo.score), userInfo.medalPesterCount, isReplay);

						lastWeekleagueBigItemList[rankType].Add(bigAddItem);
					}
					++index;
				}
            }

            LastWeekIndicator thisWeek = Instantiate(lastWeekIndicator) as LastWeekIndicator;
            thisWeek.transform.parent = gameObject.transform;
            thisWeek.transform.localScale = new Vector3(1f, 1f, 1f);

            int todayWeekOfDay = (int)System.DateTime.Today.DayOfWeek;
            // Counts down to the coming Sunday at midnight. On a Wednesday that is today plus 4
            // days, on a Sunday today plus 7.
            System.DateTime sunday = System.DateTime.Today.AddDays(7 - todayWeekOfDay);
            // Subtracting Now keeps the current time of day, so at Saturday 18:30 this gives 5
            // hours 30 minutes.
            System.TimeSpan resultTime = sunday - System.DateTime.Now;

            thisWeek.InitItem(IndicatorType.Weekly, false, "이번주", GetOddTimeString(resultTime));

            leagueIndicatorList[rankType] = thisWeek;

            index = 1;
            
            for (int listCount = 0; listCount < RankManager.GetInstance().weeklyRankList[rankType].Count; ++listCount)
            {
                FriendScoreObject userInfo = RankManager.GetInstance().weeklyRankList[rankType][listCount];
                KakaoUserInfo kakaoInfo = KakaoManager.GetInstance().GetAppFriendInfoByUserID(userInfo.uid);
				if(kakaoInfo != null)
				{
					if (index >= 4)
					{
						RankItem addItem;
						addItem = Instantiate(item) as RankItem;
						addItem.transform.parent = gameObject.transform;
						addItem.transform.localScale = new Vector3(1f, 1f, 1f);

						addItem.InitItem(RankTermType.Weekly, kakaoInfo.nickname, userInfo.lv, kakaoInfo.profile_image_url, kakaoInfo.user_id, index, int.Parse(userInfo.score), isReplay);

						leagueItemList[rankType].Add(addItem);
					}
					else
					{
						RankBigItem bigAddItem;
						bigAddItem = Instantiate(bigItem) as RankBigItem;
						bigAddItem.transform.parent = gameObject.transform;
						bigAddItem.transform.localScale = new Vector3(1f, 1f, 1f);

						bigAddItem.InitItem(RankTermType.Weekly, kakaoInfo.nickname, userInfo.lv, kakaoInfo.profile_image_url, kakaoInfo.user_id, index, int.Parse(userInfo.score), isReplay);

						leagueBigItemList[rankType].Add(bigAddItem);
					}
					++index;
				}
            }
		}
	}

    /// <summary>
    /// Chooses the largest non-zero unit and adds the smaller ones: 2 days 3 hours 15 minutes keeps
    /// all three parts, 3 hours 5 minutes drops days, and under an hour only minutes show; leftover
    /// seconds are dropped, so 40 seconds shows as 0 minutes.
    /// </summary>
    string GetOddTimeString(System.TimeSpan resultTime)
    {
        // sb is shared with InitItem's date text, so it is cleared before use and its text
        // returned as a new string.
        sb.Remove(0, sb.Length);

        if (resultTime.Days > 0)
        {
            sb.AppendFormat("{0}일 {1}시간 {2}분 남았습니다", resultTime.Days, resultTime.Hours, resultTime.Minutes);
        }
        else if (resultTime.Hours > 0)
        {
            sb.AppendFormat("{0}시간 {1}분 남았습니다", resultTime.Hours, resultTime.Minutes);
        }
        else
        {
            sb.AppendFormat("{0}분 남았습니다", resultTime.Minutes);
        }

        return sb.ToString();
    }

	public void SetItemPosition()
	{
        if (isStart == false)
        {
            isStart = true;

            InitItem();
        }
		
        RankType curLeagueType = RankType.TimeAttack;
        if (GameMgr.self.gameType == GameType.HighScore)
        {
            curLeagueType = RankType.HighScore;
        }

        for (int leagueIndex = 0; leagueIndex < 2; ++leagueIndex)
		{
            bool isActive = leagueIndex == (int)curLeagueType ? true : false;

            if (indicatorList[leagueIndex] != null)
            {
                // Simple view caps the shown big rows at three, otherwise all big rows count; the
                // cap is then clamped to how many big rows exist.
                int leagueCount = indicatorList[leagueIndex].isSimpleView ? 3 : lastWeekleagueBigItemList[leagueIndex].Count;

                if (leagueCount > lastWeekleagueBigItemList[leagueIndex].Count)
                {
                    leagueCount = lastWeekleagueBigItemList[leagueIndex].Count;
                }

                foreach (RankBigItem subBigItem in lastWeekleagueBigItemList[leagueIndex])
                {
                    // In the active league the first leagueCount big rows are shown and the rest
                    // hidden; in the other league every row is hidden, since isActive is false
                    // either way.
                    if (leagueCount <= 0)
                    {
                        subBigItem.gameObject.SetActive(false);
                    }
                    else
                    {
                        subBigItem.gameObject.SetActive(isActive);
                    }

                    if (isActive)
                    {
                        leagueCount--;
                    }
                }

                // Simple view hides every small last-week row in both leagues.
                if (indicatorList[leagueIndex].isSimpleView)
                {
                    foreach (RankItem subItem in lastWeekleagueItemList[leagueIndex])
                    {
                        subItem.gameObject.SetActive(false);
                    }
                }
                else
                {
                    foreach (RankItem subItem in lastWeekleagueItemList[leagueIndex])
                    {
                        subItem.gameObject.SetActive(isActive);
                    }
                }

                // The last-week header shows only for the active league and only if at least one
                // last-week friend was resolved.
                if (lastWeekleagueBigItemList[leagueIndex].Count > 0)
                {
                    indicatorList[leagueIndex].gameObject.SetActive(isActive);
                }
                else
                {
                    indicatorList[leagueIndex].gameObject.SetActive(false);
                }
            }


            foreach (RankBigItem subBigItem in leagueBigItemList[leagueIndex])
			{
                subBigItem.gameObject.SetActive(isActive);
			}

			foreach (RankItem subItem in leagueItemList[leagueIndex])
			{
                subItem.gameObject.SetActive(isActive);
			}

			leagueIndicatorList[leagueIndex].gameObject.SetActive(isActive);
        }

        GetComponent<UIGrid>().Reposition();

        for (int leagueIndex = 0; leagueIndex < 2; ++leagueIndex)
		{

			int itemIndex = 0;
			bool isActive = leagueIndex == (int)curLeagueType ? true : false;

			if(isActive == true)
			{
                float variableMinus = 0f;

                // Offsets are added after Reposition, driven by itemIndex: the last-week header
                // rises 0.06 and itemIndex becomes 1, so every last-week big row rises the same
                // 0.05 + 0.05 * 1 = 0.10.
                if (indicatorList[leagueIndex] != null)
                {
                    Vector3 setPos = indicatorList[leagueIndex].gameObject.transform.position;
                    setPos.y += 0.06f;
                    indicatorList[leagueIndex].gameObject.transform.position = setPos;

                    ++itemIndex;

                    foreach (RankBigItem subBigItem in lastWeekleagueBigItemList[leagueIndex])
                    {
                        setPos = subBigItem.gameObject.transform.position;
                        setPos.y += 0.05f + (0.05f) * itemIndex;
                        subBigItem.gameObject.transform.position = setPos;
                    }

                    ++itemIndex;

                    // Small last-week rows rise 0.03 + 0.05 * itemIndex + 0.01 * count; with
                    // itemIndex starting at 2 the first rises 0.13 and the second 0.19.
                    if (indicatorList[leagueIndex].isSimpleView == false)
                    {
                        int count = 0;
                        foreach (RankItem subItem in lastWeekleagueItemList[leagueIndex])
                        {
                            setPos = subItem.gameObject.transform.position;
                            // variableMinus keeps the last row's extra 0.01 * count and is added
                            // to every offset in the this-week section below, so that section
                            // shifts with the length of the last-week list.
                            variableMinus = 0.01f * count;
                            setPos.y += 0.03f + 0.05f * itemIndex + variableMinus;
                            subItem.gameObject.transform.position = setPos;

                            ++itemIndex;
                            ++count;
                        }
                    }
                }

                // With no last-week section itemIndex and variableMinus are 0, so the this-week
                // header rises 0.05, its big rows 0.10 and its small rows 0.13, 0.19, 0.25 and on.
                if (leagueIndicatorList[leagueIndex] != null)
                {
                    Vector3 setPos2 = leagueIndicatorList[leagueIndex].gameObject.transform.position;
                    setPos2.y += 0.05f + (0.05f * itemIndex) + variableMinus;
                    leagueIndicatorList[leagueIndex].gameObject.transform.position = setPos2;
                    ++itemIndex;
                }

                foreach (RankBigItem subBigItem in leagueBigItemList[leagueIndex])
                {
                    Vector3 setPos2 = subBigItem.gameObject.transform.position;
                    setPos2.y += 0.05f + (0.05f * itemIndex) + variableMinus;
                    subBigItem.gameObject.transform.position = setPos2;
                }
                ++itemIndex;

                int count2 = 0;
                foreach (RankItem subItem in leagueItemList[leagueIndex])
				{
                    Vector3 setPos2 = subItem.gameObject.transform.position;
                    setPos2.y += 0.03f + (0.05f * itemIndex) + (0.01f * count2) + variableMinus;
                    subItem.gameObject.transform.position = setPos2;

                    ++itemIndex;
                    ++count2;
                }
			}
		}
	}

    /// <summary>
    /// Searches the last-week small rows first and the big rows only if no small row matched; the
    /// first row whose targetUID equals userID is blocked and has its count lowered, and nothing
    /// happens if none match. This-week rows are never touched.
    /// </summary>
    public void RefreshRankItem(RankType rankType, string userID)
    {
		bool isChange = false;

        foreach (RankItem subItem in lastWeekleagueItemList[(int)rankType])
        {
            if (subItem.targetUID == userID)
            {
                subItem.MedalPesterBlock();
				subItem.SubPesterCount();
				isChange = true;
                break;
            }
        }

		if(isChange == false)
		{
			foreach (RankBigItem subBigItem in lastWeekleagueBigItemList[(int)rankType])
			{
				if (subBigItem.targetUID == userID)
				{
					subBigItem.MedalPesterBlock();
					subBigItem.SubPesterCount();
					break;
				}
			}
		}
    }
	
}
