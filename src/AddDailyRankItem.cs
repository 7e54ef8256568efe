/*
 * Builds the daily friend ranking list for two rank types and lays it out in an NGUI grid. On the
 * first SetItemPosition call, InitItem creates a yesterday header and rows from RankManager's
 * yesterdayRankList, and a today header and rows from dailyRankList. These are kept in per-type
 * arrays indexed by the RankType value. Each SetItemPosition call then shows only the rows of the
 * type matching the current game mode, lets UIGrid reposition them, and pushes them upward with
 * spacing offsets. RefreshRankItem marks a yesterday row after a medal request and relies on that
 * first call having built the lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class AddDailyRankItem : MonoBehaviour {

    /// <summary>
    /// Prefabs that are cloned: item for displayed ranks 4 and below, bigItem for ranks 1 to 3.
    /// </summary>
    public RankItem item;
    public RankBigItem bigItem;

    /// <summary>
    /// Header prefab, cloned for both the yesterday section and the today section.
    /// </summary>
    public LastWeekIndicator yesterDayIndicator;
    
    /// <summary>
    /// Yesterday header per rank type, with index 0 and 1 following the RankType cast; it stays
    /// null when that type had no yesterday entries.
    /// </summary>
    public LastWeekIndicator[] indicatorList = new LastWeekIndicator[2];

    /// <summary>
    /// Today header per rank type; InitItem creates one for each type.
    /// </summary>
    public LastWeekIndicator[] leagueIndicatorList = new LastWeekIndicator[2];

    /// <summary>
    /// Yesterday rows per rank type, split into top-three big rows and the rest; the lists are
    /// allocated in InitItem and are null until then.
    /// </summary>
    public List<RankBigItem>[] yesterDayleagueBigItemList = new List<RankBigItem>[2];
    public List<RankItem>[] yesterDayleagueItemList = new List<RankItem>[2];

    /// <summary>
    /// Today rows per rank type, split the same way as the yesterday rows.
    /// </summary>
    public List<RankBigItem>[] leagueBigItemList = new List<RankBigItem>[2];
    public List<RankItem>[] leagueItemList = new List<RankItem>[2];

    /// <summary>
    /// Reused buffer shared by InitItem and GetOddTimeString, cleared before each use.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    /// <summary>
    /// Set on the first SetItemPosition call so the rows are built only once.
    /// </summary>
    bool isStart = false;

	void Start () {
	}

    /// <summary>
    /// Creates every header and row object for both rank types without choosing visibility or
    /// offsets; SetItemPosition does that afterward.
    /// </summary>
    private void InitItem() {

        for (int i = 0; i < 2; ++i) {
            //create yesterDay item
            yesterDayleagueItemList[i] = new List<RankItem>();
            yesterDayleagueBigItemList[i] = new List<RankBigItem>();

            leagueBigItemList[i] = new List<RankBigItem>();
            leagueItemList[i] = new List<RankItem>();

            bool isReplay = false;

            // The yesterday header is created only when the server list has entries.
            if (RankManager.GetInstance().yesterdayRankList[i].Count > 0) {
                LastWeekIndicator indicatorItem = Instantiate(yesterDayIndicator) as LastWeekIndicator;

                indicatorItem.transform.parent = this.gameObject.transform;
                indicatorItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                // The header label shows yesterday's month and day; for example, run on March 5 it
                // formats month 3 and day 4.
                DateTime yesterday = DateTime.Today.AddDays(-1);

                sb.Remove(0, sb.Length);
                sb.AppendFormat("{0}월 {1}일", yesterday.Month, yesterday.Day);

                bool isBtnEnable = false;

                // isBtnEnable ends up false in every case, so the header's view button never shows.
                if (RankManager.GetInstance().yesterdayRankList[i].Count <= 3) {
                    isBtnEnable = false;
                }

                indicatorItem.InitItem(IndicatorType.Daily, isBtnEnable , "어제", sb.ToString());

                indicatorList[i] = indicatorItem;
            }

            // itemIndex is the displayed rank and advances only for friends found by the lookup,
            // so a skipped friend leaves no gap in the numbering.
            int itemIndex = 1;
            for (int j = 0; j < RankManager.GetInstance().yesterdayRankList[i].Count; j++) {
                FriendScoreObject friend = RankManager.GetInstance().yesterdayRankList[i][j];

                KakaoUserInfo user = KakaoManager.GetInstance().GetAppFriendInfoByUserID(friend.uid);
                 // Entries whose uid has no matching app friend are left out entirely.
                 if (user != null) {
                    bool blockedType = false;
					
                    // The row is shown blocked when the friend refuses messages or when
                    // MedalManager restrains medal requests for this type, yesterday's term and
                    // this rank position.
                    if (user.isMessageBlocked || MedalManager.GetInstance().GetMedalPesterRestraint((RankType)i, RankTermType.YesterDay, itemIndex)) {
                        blockedType = true;
                    }

                    // Ranks 1 to 3 get the big prefab and later ranks the small one; for example,
                    // the fourth shown friend becomes a RankItem.
                    if (itemIndex >= 4) {
                        RankItem rankItem = Instantiate(item) as RankItem;
                        rankItem.transform.parent = this.gameObject.transform;
                        rankItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        // int.Parse throws FormatException if the score string is not an integer.
                        rankItem.InitItemByMedal(blockedType, RankTermType.YesterDay, user.nickname, friend.lv, user.profile_image_url
                                                , user.user_id, itemIndex, int.Parse(friend.score), friend.medalPesterCount, isReplay);
                        yesterDayleagueItemList[i].Add(rankItem);
                    }
                    else {
                        RankBigItem rankItem = Instantiate(bigItem) as RankBigItem;
                        rankItem.transform.parent = this.gameObject.transform;
                        rankItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        rankItem.InitItemByMedal(blockedType, RankTermType.YesterDay, user.nickname, friend.lv, user.profile_image_url
                                                , user.user_id, itemIndex, int.Parse(friend.score), friend.medalPesterCount, isReplay);
                        yesterDayleagueBigItemList[i].Add(rankItem);
                    }
                    ++itemIndex;
                }

            }
            // The today header is created for both types, even when dailyRankList is empty.
            LastWeekIndicator todayIndicator = Instantiate(yesterDayIndicator) as LastWeekIndicator;

            todayIndicator.transform.parent = this.gameObject.transform;
            todayIndicator.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            DateTime tomorrow = DateTime.Today.AddDays(1);
            sb.Remove(0, sb.Length);
            // Time left until the next midnight, which is always under 24 hours.
            TimeSpan resultTime = tomorrow - DateTime.Now;
            

            todayIndicator.InitItem(IndicatorType.Daily, false,"오늘", GetOddTimeString(resultTime));

            leagueIndicatorList[i] = todayIndicator;

            //create league item
            itemIndex = 1;

            // Today rows reuse the same rank numbering and big/small split but call InitItem, so
            // they carry no blocked flag or request count.
            for (int j = 0; j < RankManager.GetInstance().dailyRankList[i].Count; ++j) {
                FriendScoreObject friend = RankManager.GetInstance().dailyRankList[i][j];
                KakaoUserInfo user = KakaoManager.GetInstance().GetAppFriendInfoByUserID(friend.uid);
                if (user != null) {
                    if (itemIndex >= 4) {
                        RankItem rankItem = Instantiate(item) as RankItem;
                        rankItem.transform.parent = this.gameObject.transform;
                        rankItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        rankItem.InitItem(RankTermType.Daily, user.nickname, friend.lv, user.profile_image_url
                                            , user.user_id, itemIndex, int.Parse(friend.score), isReplay);
                        leagueItemList[i].Add(rankItem);
                    }
                    else {
                        RankBigItem rankItem = Instantiate(bigItem) as RankBigItem;
                        rankItem.transform.parent = this.gameObject.transform;
                        rankItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        rankItem.InitItem(RankTermType.Daily, user.nickname, friend.lv, user.profile_image_url, user.user_id
                                , itemIndex, int.Parse(friend.score), isReplay);
                        leagueBigItemList[i].Add(rankItem);
                    }
                    itemIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Uses only the hours and minutes components and drops seconds. For example, 2:44:30 left
    /// gives the form with 2 hours and 44 minutes, while 0:05:59 left gives the minutes-only form
    /// with 5.
    /// </summary>
    private string GetOddTimeString(TimeSpan resultTime) {
        sb.Remove(0, sb.Length);
        if (resultTime.Hours > 0) {
            sb.AppendFormat("{0}시간 {1}분 남았습니다", resultTime.Hours, resultTime.Minutes);
        }
        else {
            sb.AppendFormat("{0}분 남았습니다", resultTime.Minutes);
        }

        return sb.ToString();
    }

    /// <summary>
    /// May be called repeatedly; only the first call builds the rows.
    /// </summary>
    public void SetItemPosition() {
        if (isStart == false) {
            isStart = true;
            InitItem();
        }


        // Any game type other than HighScore maps to the TimeAttack rows.
        RankType myRankType = RankType.TimeAttack;
        if (GameMgr.self.gameType == GameType.HighScore) {
            myRankType = RankType.HighScore;
        }


        for (int i = 0; i < 2; ++i) {
            bool isMyType = (i == (int)myRankType) ? true : false;

            if (indicatorList[i] != null) {
                // In simple view at most three big rows stay visible, otherwise all of them, and
                // the count is capped at the list size; for example, simple view with two big rows
                // gives 2.
                int bigItemCount = (indicatorList[i].isSimpleView) ? 3 : yesterDayleagueBigItemList[i].Count;
                if (bigItemCount > yesterDayleagueBigItemList[i].Count) {
                    bigItemCount = yesterDayleagueBigItemList[i].Count;
                }

                foreach (RankBigItem item in yesterDayleagueBigItemList[i]) {
                    // Once the count is used up, the remaining big rows are hidden. For the other
                    // rank type the count never drops, so its rows are hidden through isMyType
                    // instead.
                    if (bigItemCount <= 0) {
                        item.gameObject.SetActive(false);
                    }
                    else {
                        item.gameObject.SetActive(isMyType);
                    }

                    if (isMyType) {
                        bigItemCount--;
                    }
                }

                // Simple view hides every yesterday row below rank 3.
                if (indicatorList[i].isSimpleView) {
                    foreach (RankItem item in yesterDayleagueItemList[i]) {
                        item.gameObject.SetActive(false);
                    }
                }
                else {
                    foreach (RankItem item in yesterDayleagueItemList[i]) {
                        item.gameObject.SetActive(isMyType);
                    }
                }

                // The header stays hidden when no yesterday friend was found, even though
                // indicatorList[i] was created.
                if (yesterDayleagueBigItemList[i].Count > 0) {
                    indicatorList[i].gameObject.SetActive(isMyType);
                }
                else {
                    indicatorList[i].gameObject.SetActive(false);
                }
            }

            foreach (RankBigItem item in leagueBigItemList[i]) {
                item.gameObject.SetActive(isMyType);
            }

            foreach (RankItem item in leagueItemList[i]) {
                item.gameObject.SetActive(isMyType);
            }

            leagueIndicatorList[i].gameObject.SetActive(isMyType);
        }

        // UIGrid lays out the active children first; the upward offsets below are added to the
        // positions it produced.
        base.GetComponent<UIGrid>().Reposition();



        // Only the current type's objects get offsets. posIndex counts sections and small rows
        // placed so far, and each step adds 0.05 in world y, so later objects move up more than
        // earlier ones.
        for (int i = 0; i < 2; ++i) {
            int posIndex = 0;
            bool isMyType = (i == (int)myRankType) ? true : false;

            if (isMyType) {
                float itemTempIndex = 0.0f;

                
                if (indicatorList[i] != null) {
                    Vector3 tempIndicatorPos = indicatorList[i].gameObject.transform.position;
                    tempIndicatorPos.y += 0.06f;
                    indicatorList[i].gameObject.transform.position = tempIndicatorPos;

                    ++posIndex;

                    foreach (RankBigItem item in yesterDayleagueBigItemList[i]) {
                        tempIndicatorPos = item.gameObject.transform.position;
                        // All yesterday big rows share one offset: with posIndex at 1 they move up
                        // 0.10.
                        tempIndicatorPos.y += (0.05f + 0.05f * posIndex);
                        item.gameObject.transform.position = tempIndicatorPos;
                    }

                    ++posIndex;

                    if (indicatorList[i].isSimpleView == false) {
                        int tempCount = 0;
                        foreach (RankItem item in yesterDayleagueItemList[i]) {
                            tempIndicatorPos = item.gameObject.transform.position;

                            // Small rows get an extra 0.01 per row, so the first two yesterday
                            // rows move up 0.13 and 0.19. itemTempIndex keeps the last row's
                            // extra, and that value is added to every offset in the today section.
                            itemTempIndex = 0.01f * tempCount;
                            tempIndicatorPos.y += (0.03f + 0.05f * posIndex + itemTempIndex);
                            item.gameObject.transform.position = tempIndicatorPos;

                            posIndex++;
                            tempCount++;
                        }
                    }
                    
                }
                
                // Continuing that example, posIndex is 4 and itemTempIndex is 0.01, so the today
                // header moves up 0.26 and its big rows move up 0.31.
                if (leagueIndicatorList[i] != null) {
                    Vector3 tempIndicatorPos = leagueIndicatorList[i].gameObject.transform.position;
                    tempIndicatorPos.y += (0.05f + 0.05f * posIndex + itemTempIndex);
                    leagueIndicatorList[i].gameObject.transform.position = tempIndicatorPos;
                    ++posIndex;
                }
                
                
                foreach (RankBigItem item in leagueBigItemList[i]) {
                    Vector3 tempIndicatorPos = item.gameObject.transform.position;
                    tempIndicatorPos.y += (0.05f + 0.05f * posIndex + itemTempIndex);
                    item.gameObject.transform.position = tempIndicatorPos;
                }

                ++posIndex;
                int tempIndex = 0;
                // In the same example today's small rows start at posIndex 6, so the first moves
                // up 0.03 + 0.30 + 0 + 0.01 = 0.34.
                foreach (RankItem item in leagueItemList[i]) {
                    Vector3 tempIndicatorPos = item.gameObject.transform.position;
                    tempIndicatorPos.y += (0.03f + 0.05f * posIndex + 0.01f * tempIndex + itemTempIndex);
                    item.gameObject.transform.position = tempIndicatorPos;

                    ++posIndex;
                    ++tempIndex;
                }
            }
        }
    }

    /// <summary>
    /// Finds the first yesterday row of the given type whose targetUID equals userID, checking big
    /// rows before small ones, then blocks it and lowers its request count. If nothing matches,
    /// nothing changes. It throws if called before the first SetItemPosition has built the lists.
    /// </summary>
    public void RefreshRankItem(RankType rankType, string userID) {
        bool isSuccess = false;
        foreach (RankBigItem item in yesterDayleagueBigItemList[(int)rankType]) {
            if (item.targetUID == userID) {
                item.MedalPesterBlock();
                item.SubPesterCount();
                isSuccess = true;
                break;
            }
        }

       if (isSuccess == false) {
            foreach(RankItem item in yesterDayleagueItemList[(int)rankType]) {
                if (item.targetUID == userID) {
                    item.MedalPesterBlock();
                    item.SubPesterCount();
                    break;
                }
            }
        }
    }
}
