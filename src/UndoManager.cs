/*
 * Records player actions on a stack and undoes the most recent one through GameWorld's matching
 * undo method. Scores for card builds go on a second stack, which PlayUndo pops only for CardBuild
 * entries, so each AddUndoCardBuild call needs one matching AddUndoCardBuildScore. Both stacks are
 * cleared on start and on each scene load.
 */
using UnityEngine;
using System.Collections.Generic;

public class UndoManager : MonoBehaviour 
{
	public GameWorld gameWorld;
	
	/// <summary>
	/// One recorded action; only the fields its type uses are set, and the rest stay 0.
	/// </summary>
	public struct Undo
	{
		public UndoType type;
		public int dealerCount;
		public int visibleRowIndex;
		public int beforeMoveIndex;
		public int moveIndex;
		public int cardIndex;
		public int firstDeckIndex;
		public int secondDeckIndex;
	}
	
	private List<Undo> undoList = new List<Undo>();
	private List<int> undoBuildScore = new List<int>();
	
	void Start()
	{
		ResetUndoList();
	}
	
	void OnLevelWasLoaded(int level)
	{
		ResetUndoList();
	}
	
	public int GetUndoCount()
	{
		return undoList.Count;
	}
	
	public void ResetUndoList()
	{
		undoList.Clear();
		undoBuildScore.Clear();
	}
	
	public void AddUndoDealerClick(int cardCount)
	{
		Undo undo = new Undo();
		undo.type = UndoType.DealerClick;
		undo.dealerCount = cardCount;
		
		undoList.Add(undo);
	}
	
	public void AddUndoVisibleClick(int index)
	{
		Undo undo = new Undo();
		undo.type = UndoType.VisibleClick;
		undo.visibleRowIndex = index;
		
		undoList.Add(undo);
	}
	
	public void AddUndoCardMove(int beforeRowIndex, int rowIndex, int move)
	{
		Undo undo = new Undo();
		undo.type = UndoType.CardMove;
		undo.beforeMoveIndex = beforeRowIndex;
		undo.visibleRowIndex = rowIndex;
		undo.moveIndex = move;
		
		undoList.Add(undo);
	}
	
	public void AddUndoCardBuild(int cardIndex, int firstDeckIndex, int secondDeckIndex)
	{
		Undo undo = new Undo();
		undo.type = UndoType.CardBuild;
		undo.cardIndex = cardIndex;
		undo.firstDeckIndex = firstDeckIndex;
		undo.secondDeckIndex = secondDeckIndex;
		
		undoList.Add(undo);
	}
	
	public void AddUndoCardBuildScore(int score)
	{
		undoBuildScore.Add(score);
	}
	
	public bool PlayUndo()
	{
		// Returns false with nothing undone when the stack is empty.
		if(undoList.Count == 0)
		{
			return false;
		}
		
		// Last in, first out: the newest entry is undone and is removed only after its GameWorld
		// call.
		Undo undo = undoList[undoList.Count-1];
		
		if(undo.type == UndoType.DealerClick)
		{
			gameWorld.UndoDealerClick( undo.dealerCount );
		}
		else if(undo.type == UndoType.VisibleClick)
		{
			gameWorld.UndoVisibleClick( undo.visibleRowIndex );
		}
		else if(undo.type == UndoType.CardMove)
		{
			gameWorld.UndoCardMove( undo.beforeMoveIndex, undo.visibleRowIndex, undo.moveIndex );
		}
		else if(undo.type == UndoType.CardBuild)
		{
			// Takes the newest build score, which pairs with this entry only if scores were pushed
			// in the same order as builds.
			gameWorld.UndoCardBuild( undo.cardIndex, undo.firstDeckIndex, undo.secondDeckIndex, undoBuildScore[undoBuildScore.Count - 1] );
			undoBuildScore.RemoveAt(undoBuildScore.Count - 1);
		}
		
		undoList.RemoveAt(undoList.Count-1);
		
		return true;
	}
}
