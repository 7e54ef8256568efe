/*
 * Shows the total ranking for the current league as a scroll list that reuses a fixed set of rows
 * instead of one per entry. InitItem builds, per league, a week-range indicator and at most 14
 * rows, three big and the rest small. SetItemPosition activates the current league, rebinds the
 * small rows to ranks 4 upward and restores the scroll panel to its state at first build.
 * FixedUpdate watches the panel's clip offset. As the offset crosses thresholds, it moves a small
 * row from one end of the list to the other and rebinds it, tracked by viewIndex and moveIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class AddTotalRankItem : MonoBehaviour
{
	bool isStart = false;

    public UIPanel parentPanel;
    public TotalRankItem item;
    public TotalRankBigItem bigItem;
    public LastWeekIndicator lastWeekIndicator;


	/// <summary>
	/// Panel position and clip range captured on the first SetItemPosition call and restored on
	/// later calls, which puts the list back at its top.
	/// </summary>
	Vector3 parentPos = new Vector3(0f, 0f, 0f);
    Vector4 clippingRange = new Vector4(0f, 0f, 0f, 0f);

    LastWeekIndicator[] indicatorObj = new LastWeekIndicator[2];
    List<TotalRankItem>[] leagueItemList = new List<TotalRankItem>[2];
    List<TotalRankBigItem>[] leagueBigItemList = new List<TotalRankBigItem>[2];

    StringBuilder sb = new StringBuilder();

	// 스크롤뷰에 리스트가 출력되어 있을때 할당되어 있는 스크롤뷰의 Y Pos값입니다.
	float initItemYPos = -0.3142619f;
	/// <summary>
	/// viewIndex is the list index of the last rank currently bound to a row. It starts at 13
	/// because 14 rows are built, covering ranks 1 to 14. Scrolling keeps it between 13 and 99, and
	/// within the list, so at most rank 100 is reached.
	/// </summary>
	int viewIndex = 13;
	/// <summary>
	/// Counts the scroll thresholds passed; up to 5 the step is itemBigHeight, above 5 FixedUpdate
	/// steps by itemSmallHeight from bigHeightMaxSize.
	/// </summary>
	int moveIndex = 1;

	/// <summary>
	/// Threshold sizes compared against the panel's negated clip Y; with these values the forward
	/// thresholds fall at 110, 220, 330, 440 and 550, then 600, 675, 750 and on.
	/// </summary>
	int itemBigHeight = 110;
	int itemSmallHeight = 75;
	int bigHeightMaxSize = 450;

    void Start()
    {
    }

    void InitItem()
    {
        string userID = KakaoManager.GetInstance().GetPlayerInfo().user_id;

        for (int mode = 0; mode < 2; ++mode)
        {
            indicatorObj[mode] = new LastWeekIndicator();
            leagueItemList[mode] = new List<TotalRankItem>();
            leagueBigItemList[mode] = new List<TotalRankBigItem>();

			// Counts down from 13 and stops building once it passes 0, so each league gets at most
			// 14 rows however long its list is.
			int itemListCount = 13;

            indicatorObj[mode] = Instantiate(lastWeekIndicator) as LastWeekIndicator;
            indicatorObj[mode].transform.parent = gameObject.transform;
            indicatorObj[mode].transform.localScale = new Vector3(1f, 1f, 1f);

            System.DateTime curDate = System.DateTime.Today;
            int weekOfDay = (int)curDate.DayOfWeek;
            // Gives the Sunday to Saturday week holding today. On a Wednesday (3) that is today
            // minus 3 through today plus 3. On a Sunday (0) it is today through today plus 6.
            System.DateTime saturdayThisWeek = curDate.AddDays(6 - weekOfDay);
            System.DateTime sundayThisWeek = curDate.AddDays(0 - weekOfDay);
            sb.Remove(0, sb.Length);
            sb.AppendFormat("{0}월 {1}일 - {2}월 {3}일", sundayThisWeek.Month, sundayThisWeek.Day, saturdayThisWeek.Month, saturdayThisWeek.Day);

            indicatorObj[mode].InitItem(IndicatorType.Weekly, false, "랭킹 기간", sb.ToString());

            for (int listCount = 0; listCount < RankManager.GetInstance().totalRankList[mode].Count; ++listCount)
            {
                if(itemListCount >= 0)
                {
                    TotalRankObject userInfo = RankManager.GetInstance().totalRankList[mode][listCount];
                    bool isMe = userInfo.uid == userID ? true : false;

                    if (listCount >= 3)
                    {
                        TotalRankItem addItem;
                        addItem = Instantiate(item) as TotalRankItem;
                        addItem.transform.parent = gameObject.transform;
                        addItem.transform.localScale = new Vector3(1f, 1f, 1f);

                        // The first three entries take big rows, so the small list holds ranks 4
                        // upward; score must be whole-number text or int.Parse throws.
                        addItem.InitItem(listCount + 1, userInfo.name, int.Parse(userInfo.score), isMe, userInfo.uid);

                        leagueItemList[mode].Add(addItem);
                    }
                    else
                    {
                        TotalRankBigItem bigAddItem;
                        bigAddItem = Instantiate(bigItem) as TotalRankBigItem;
                        bigAddItem.transform.parent = gameObject.transform;
                        bigAddItem.transform.localScale = new Vector3(1f, 1f, 1f);

                        bigAddItem.InitItem(listCount + 1, userInfo.name, int.Parse(userInfo.score), isMe, userInfo.uid);

                        leagueBigItemList[mode].Add(bigAddItem);
                    }

					--itemListCount;
				}

            }
       }
    }

    public void SetItemPosition()
    {
        if (isStart == false)
        {
            // isStart is set here, so the capture of the panel state below happens only on the
            // first call.
            isStart = true;

            InitItem();

            clippingRange = parentPanel.clipRange;
            parentPos = parentPanel.gameObject.transform.position;
        }
		else
		{
			
			// Later calls reset the scroll state to the first layout: rows cover ranks 1 to 14 and
			// the panel returns to its captured position and clip.
			viewIndex = 13;
			moveIndex = 1;
			parentPanel.gameObject.transform.position = parentPos;
            parentPanel.clipRange = clippingRange;
		}

        RankType curLeagueType = RankType.TimeAttack;
        if (GameMgr.self.gameType == GameType.HighScore)
        {
            curLeagueType = RankType.HighScore;
        }
		

		for (int leagueIndex = 0; leagueIndex < 2; ++leagueIndex)
		{
            bool isActive = leagueIndex == (int)curLeagueType ? true : false;

            indicatorObj[leagueIndex].gameObject.SetActive(isActive);

            foreach (TotalRankBigItem subBigItem in leagueBigItemList[leagueIndex])
			{
                subBigItem.gameObject.SetActive(isActive);
			}

			foreach (TotalRankItem subItem in leagueItemList[leagueIndex])
			{
                subItem.gameObject.SetActive(isActive);
			}
		}

		GetComponent<UIGrid>().Reposition();
		

        string userID = KakaoManager.GetInstance().GetPlayerInfo().user_id;

        for (int leagueIndex = 0; leagueIndex < 2; ++leagueIndex)
		{

			int itemIndex = 0;
			bool isActive = leagueIndex == (int)curLeagueType ? true : false;

			if(isActive == true)
			{
				// 많은 데이터들을 갱신하지 않기위해 원하는 뎅터들만 갱신시킵니다.
				// 스크롤뷰 속도 하락을 막습니다.
				foreach (TotalRankItem subItem in leagueItemList[leagueIndex])
				{
					// Rows are rebound in list order because recycling may have shifted their
					// ranks; row i gets list entry i + 3, shown as rank i + 4. The rank list must
					// still hold at least as many entries as when the rows were built.
					TotalRankObject userInfo = RankManager.GetInstance().totalRankList[leagueIndex][itemIndex + 3];
                    subItem.InitItem(itemIndex + 4, userInfo.name, int.Parse(userInfo.score), userInfo.uid == userID ? true : false, userInfo.uid);

					Vector3 setPos = subItem.gameObject.transform.position;
					// Rows are stacked 0.115 apart from initItemYPos, e.g. row 2 lands at
					// -0.3142619 - 0.23 = -0.5442619; FixedUpdate uses the same 0.115 step when it
					// moves rows.
					setPos.y = initItemYPos - (0.115f * itemIndex);
				  
					subItem.gameObject.transform.parent = gameObject.transform;
					subItem.gameObject.transform.position = setPos;

					itemIndex++;
				}
			}
		}


		UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		// Stops any spring movement on the panel, then refreshes the scrollbars for the new row
		// layout.
		draggablePanel.DisableSpring();
		draggablePanel.UpdateScrollbars(true);
    }

	void FixedUpdate()
	{
		// Dragging is held within the panel at either end of the rank window, viewIndex 13 or
		// below and 99 or above, and released in between.
		if(viewIndex >= 99 || viewIndex <= 13)
		{
			UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			draggablePanel.restrictWithinPanel = true;
		}
		else
		{
			UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			draggablePanel.restrictWithinPanel = false;
		}

        RankType curLeagueType = RankType.TimeAttack;
        if (GameMgr.self.gameType == GameType.HighScore)
        {
            curLeagueType = RankType.HighScore;
        }
		// The list is null until SetItemPosition has run InitItem, and fewer than 10 small rows
		// means the league had at most 12 entries, so no recycling happens.
		if (leagueItemList[(int)curLeagueType] == null || leagueItemList[(int)curLeagueType].Count < 10)
		{
			// 아이템 수가 적으면 스크롤 영역 제한을 켠 채로 둡니다.
			UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			draggablePanel.restrictWithinPanel = true;
			return;
		}

		if (moveIndex <= 5)
		{
			// The negated clip Y is compared with 110 * moveIndex; each crossing advances
			// moveIndex by one.
			if (-parentPanel.clipRange.y >= itemBigHeight * moveIndex)
			{
				moveIndex++;

				// Recycling starts only after the sixth threshold, at 110 * 5 = 550. The top small
				// row is then moved below the last one and bound to the next rank, if the list has one.
				if(moveIndex > 5 && viewIndex + 1 < RankManager.GetInstance().totalRankList[(int)curLeagueType].Count)
				{
					TotalRankItem moveObj = leagueItemList[(int)curLeagueType][0];
					int lastItemIndex = leagueItemList[(int)curLeagueType].Count - 1;

					Vector3 movePos = leagueItemList[(int)curLeagueType][lastItemIndex].gameObject.transform.position;
					movePos.y -= 0.115f;
					moveObj.gameObject.transform.parent = gameObject.transform;
					moveObj.gameObject.transform.position = movePos;

					// The moved row takes list entry viewIndex after the increment, e.g. viewIndex
					// 13 becomes 14 and the row shows rank 15.
					viewIndex++;
                    string userID = KakaoManager.GetInstance().GetPlayerInfo().user_id;
                    TotalRankObject userInfo = RankManager.GetInstance().totalRankList[(int)curLeagueType][viewIndex];

                    moveObj.InitItem(viewIndex + 1, userInfo.name, int.Parse(userInfo.score), userInfo.uid == userID ? true : false, userInfo.uid);

					// Remove then Insert at the old last index puts the row at the end, keeping
					// leagueItemList in on-screen order from top to bottom.
					leagueItemList[(int)curLeagueType].Remove(moveObj);
					leagueItemList[(int)curLeagueType].Insert(lastItemIndex, moveObj);

					UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
					draggablePanel.UpdateScrollbars(true);
				}
			}
		}
		else
		{
			// With moveIndex 6 the forward threshold is 450 + 75 * 2 = 600 and the backward one
			// below is 450 + 75 * 0 = 450, leaving a 150 band in which neither fires.
			if (-parentPanel.clipRange.y >= bigHeightMaxSize + (itemSmallHeight * (moveIndex - 4)))
			{
				// Stops at viewIndex 99, which is rank 100, or at the list's last entry; moveIndex
				// is then not advanced either.
				if(viewIndex >= 99 || viewIndex + 1 >= RankManager.GetInstance().totalRankList[(int)curLeagueType].Count)
				{
					return;
				}

				viewIndex++;
				moveIndex++;

				TotalRankItem moveObj = leagueItemList[(int)curLeagueType][0];
				int lastItemIndex = leagueItemList[(int)curLeagueType].Count - 1;

				Vector3 movePos = leagueItemList[(int)curLeagueType][lastItemIndex].gameObject.transform.position;
				movePos.y -= 0.115f;
				moveObj.gameObject.transform.parent = gameObject.transform;
				moveObj.gameObject.transform.position = movePos;
                string userID = KakaoManager.GetInstance().GetPlayerInfo().user_id;
                TotalRankObject userInfo = RankManager.GetInstance().totalRankList[(int)curLeagueType][viewIndex];

                moveObj.InitItem(viewIndex + 1, userInfo.name, int.Parse(userInfo.score), userInfo.uid == userID ? true : false, userInfo.uid);

				leagueItemList[(int)curLeagueType].Remove(moveObj);
				leagueItemList[(int)curLeagueType].Insert(lastItemIndex, moveObj);

				UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
				draggablePanel.UpdateScrollbars(true);
			}
			else if (-parentPanel.clipRange.y <= bigHeightMaxSize +(itemSmallHeight * (moveIndex - 6)))
			{

                // Backward recycling stops once ranks 1 to 14 are showing again; dropping to
                // moveIndex 5 hands control back to the forward-only check above.
                if (viewIndex <= 13)
                {
                    return;
                }

				viewIndex--;
				moveIndex--;

				int lastItemIndex = leagueItemList[(int)curLeagueType].Count - 1;
				TotalRankItem moveObj = leagueItemList[(int)curLeagueType][lastItemIndex];
				Vector3 movePos = leagueItemList[(int)curLeagueType][0].gameObject.transform.position;
				movePos.y += 0.115f;
				moveObj.gameObject.transform.parent = gameObject.transform;
				moveObj.gameObject.transform.position = movePos;

                TotalRankItem lastFirstItem = leagueItemList[(int)curLeagueType][0];
                string userID = KakaoManager.GetInstance().GetPlayerInfo().user_id;
                // The row moved to the top takes the rank just above the current first row: a
                // first row showing rank 5 gives rank 4, read from list index 5 - 2 = 3.
                TotalRankObject userInfo = RankManager.GetInstance().totalRankList[(int)curLeagueType][lastFirstItem.rankIndex - 2];

                moveObj.InitItem(lastFirstItem.rankIndex - 1, userInfo.name, int.Parse(userInfo.score), userInfo.uid == userID ? true : false, userInfo.uid);

                leagueItemList[(int)curLeagueType].Remove(moveObj);
				leagueItemList[(int)curLeagueType].Insert(0, moveObj);

				UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
				draggablePanel.UpdateScrollbars(true);
			}
		}
	}
}
