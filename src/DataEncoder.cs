/*
 * Records each non-mission game as three integer lists (dealer card order, moved card indices,
 * arrival deck indices) and holds the replay currently loaded for playback or a match. One
 * ReplayMode instance survives scene loads, and every recording method returns early when
 * GameMgr.self.gameType is Mission. Cards are stored as the number from GetCardIndex, and
 * moveIndex and arrivalDeckIndex always grow together, one entry each per action. Saved or parsed
 * replays become replayDataInfo, and LoadReplayData searches replayDataList before asking
 * RankManager for the replay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One replay: three integer lists plus the uid and score, kept as a string, that identify it in
/// lookups.
/// </summary>
public class ReplayDataInfo
{
    // Old fashioned members
    public List<Int32>[] replayData = new List<int>[3];

    // Auto-implemented properties
    public string uid { get; set; }
    public string score { get; set; }
}

public class ReplayMode : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so GetInstance returns null until
    /// some instance has run Awake.
    /// </summary>
    private static ReplayMode _instance;

    public RankType matchRankType;
    public string matchTargetUID;
    public int matchTargetScore;

    public List<ReplayDataInfo> replayDataList = new List<ReplayDataInfo>();
    public ReplayDataInfo replayDataInfo = new ReplayDataInfo();

    /// <summary>
    /// Reading before any SetMatchJewelCount gives 0, because SecureValue.GetValue returns 0 when
    /// the stored key does not match.
    /// </summary>
    private SecureValue MatchJewelCount = new SecureValue();

    /// <summary>
    /// The slots of ReplayDataInfo.replayData, in the order they are saved and uploaded.
    /// </summary>
    public enum ReplayDataType
    {
        DealerCardList = 0,
        MoveIndex,
        ArrivalDeckIndex,
    }

    #region Dealer
    public List<int> dealerCardList = new List<int>();
    /// <summary>
    /// Entry i here and entry i in arrivalDeckIndex describe the same action, so both lists must
    /// always be appended together.
    /// </summary>
    public List<int> moveIndex = new List<int>();
    public List<int> arrivalDeckIndex = new List<int>();
    #endregion //Dealer

    public static ReplayMode GetInstance() 
    {
        return _instance;
    }

    void Awake()
    {
        // The first instance becomes the singleton and persists; a duplicate removes its component
        // and its GameObject.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
            Destroy(gameObject);
        }
    }

    public void ResetReplay()
    {
        // Empties the three recording lists in place, so the same list objects stay referenced by
        // the fields.
        ClearList(ref dealerCardList);
        ClearList(ref moveIndex);
        ClearList(ref arrivalDeckIndex);
    }

    void ClearList(ref List<int> list)
    {
        // A null list is left as it is.
        if (list == null)
            return;

        for (int i = list.Count - 1; i >= 0; --i)
            list.Remove(list[i]);

        list.Clear();
    }

    #region Dealing Card
    //딜러 카드 저장
	public void AddDealerCardIndex(Card card)
    {
        // Mission games are not recorded.
        if (GameMgr.self.gameType == GameType.Mission)
            return;
        
        dealerCardList.Add(GetCardIndex(card));
    }

    //카드 이동
    public void MoveToLastDealerCardIndex(int insertIndex, int oldIndex, Card card)
    {
        if (GameMgr.self.gameType == GameType.Mission)
            return;

        int cardIndex = GetCardIndex(card);

        // Removing first shifts later entries down, so insertIndex counts positions after the
        // removal; with [a,b,c], oldIndex 0 and insertIndex 2 give [b,c,a]. The stored value is
        // recomputed from card, not taken from the old slot.
        dealerCardList.RemoveAt(oldIndex);
        dealerCardList.Insert(insertIndex, cardIndex);
    }

    public void MoveToFirstDealerCardIndex(int newIndex)
    {
        if (GameMgr.self.gameType == GameType.Mission)
            return;

        // Moves one entry to the front, shifting the others right; [a,b,c] with newIndex 2 becomes
        // [c,a,b].
        int cardIndex = dealerCardList[newIndex];

        dealerCardList.RemoveAt(newIndex);
        dealerCardList.Insert(0, cardIndex);
    }

    public void SwapDealerCardIndex(int oldIndex, int newIndex)
    {
        if (GameMgr.self.gameType == GameType.Mission)
            return;

        int tmpCardIndex = dealerCardList[oldIndex];

        dealerCardList[oldIndex] = dealerCardList[newIndex];
        dealerCardList[newIndex] = tmpCardIndex;
    }

    //카드 인덱스 저장! -> Click.cs
    public void AddMoveCardIndex(Card card)
    {
        if (GameMgr.self.gameType == GameType.Mission)
            return;
        
        moveIndex.Add(GetCardIndex(card));
        // Records the deck the card belongs to at the moment of the call.
        arrivalDeckIndex.Add(card.Deck.Index);
    }

    public void AddDealerClickIndex()
    {
        if (GameMgr.self.gameType == GameType.Mission)
            return;

        // A dealer click is recorded as the pair (0, 0).
        moveIndex.Add(0);
        arrivalDeckIndex.Add(0);
    }

    public void AddCardOpenIndex(int deckIndex)
    {
        if (GameMgr.self.gameType == GameType.Mission)
            return;

        // A card opening is recorded as move index 0 with the deck it happened in.
        moveIndex.Add(0);
        arrivalDeckIndex.Add(deckIndex);
    }
    #endregion //Dealing Card

    //52개 카드 인덱스
    public int GetCardIndex(Card card)
    {
        // The number is offset by 13 for each suit value above 1; Number 5 with a Suit value of 2
        // gives 5 + 13 = 18.
        int cardIndex = card.Number;
        cardIndex += ((int)card.Suit - 1) * 13;

        return cardIndex;
    }

    #region Replay
    /// <summary>
    /// Replay 데이터를 저장.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="uid"></param>
    /// <param name="score"></param>
    public void SaveReplayData(ref List<List<int>> list, string uid, string score)
    {        
        // The three lists are stored by reference, not copied, so later changes to them show in
        // this replay; list must hold at least three entries.
        ReplayDataInfo saveData = new ReplayDataInfo();

		saveData.uid = uid;
		saveData.score = score;

        saveData.replayData[0] = list[0];
        saveData.replayData[1] = list[1];
        saveData.replayData[2] = list[2];

		// Only the current replay is replaced; replayDataList is not updated here.
		replayDataInfo = saveData;
    }

    public void LoadReplayData(RankType type, string uid, int score)
    {
        // Score is compared as a string. On a miss replayDataInfo stays unchanged and the load is
        // passed to RankManager.
        for (int i = 0; i < replayDataList.Count; i++)
        {
            ReplayDataInfo tmpReplayData = replayDataList[i];
            if (tmpReplayData.uid == uid && tmpReplayData.score == score.ToString())
            {
                replayDataInfo = tmpReplayData;
                return;
            }    
        }

        RankManager.GetInstance().RequestReplayLoad(type, uid, score);
    }

    public ReplayDataInfo GetReplayData(string uid, string score)
    {
        for (int i = 0; i < replayDataList.Count; i++)
        {
            ReplayDataInfo tmpReplayData = replayDataList[i];
            if (tmpReplayData.uid == uid && tmpReplayData.score == score)
            {
                return tmpReplayData;
            }            
        }

        // No match gives null.
        return null;
    }
    #endregion //Replay

    #region Match
    public int MatchDataIndex { get; set; }

	public void LoadMatchData(RankType type, string uid, int score)
	{
        // The current replay is dropped for an empty one, so a replay kept in replayDataList or
        // lists handed to SaveReplayData keep their data.
        if (replayDataInfo != null)
        {
            replayDataInfo = new ReplayDataInfo();
        }

        // The match target is only stored here; nothing is loaded.
        matchRankType = type;
        matchTargetUID = uid;
        matchTargetScore = score;
	}

    public void SetMatchJewelCount(int count)
    {
        MatchJewelCount.SetValue("JewelCount", count);
    }

    public int GetMatchJewelCount()
    {
        return MatchJewelCount.GetValue("JewelCount");
    }

	/// <summary>
	/// Non-empty groups between '[' and ']' fill the slots in order, each as comma-separated
	/// integers; "[3,7][1][0,2]" gives {3,7}, {1}, {0,2}. Groups with no values are skipped, fewer
	/// than three groups leave later slots null, a fourth filled group throws
	/// IndexOutOfRangeException, and Int32.Parse throws on non-numeric text.
	/// </summary>
	public void ParseMatchData(string data, string uid, string score)
	{
		ReplayDataInfo saveData = new ReplayDataInfo();

		saveData.uid = uid;
		saveData.score = score;
		
		int cnt = 0;

		char[] delimiter = {'[', ']' };
		string[] groups = data.Split(delimiter);
		for (int x = 0; x < groups.Length; ++x)
		{
			if (groups[x].Length > 0)
			{
				char[] delimiter1 = { ',' };
				string[] values = groups[x].Split(delimiter1, StringSplitOptions.RemoveEmptyEntries);

				if (values.Length > 0)
				{
					saveData.replayData[cnt] = new List<int>();

					for (int y = 0; y < values.Length; ++y)
					{
						saveData.replayData[cnt].Add(Int32.Parse(values[y]));
					}

					cnt++;
				}
			}
		}

		replayDataInfo = saveData;
	}
    #endregion //Match
}
