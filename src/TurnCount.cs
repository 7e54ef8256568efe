using UnityEngine;

/// <summary>
/// Counts the accepted moves of a game and shows the count on turnLabel.
/// </summary>
public class TurnCount : MonoBehaviour
{
    public UILabel turnLabel;

    private int turn = 0;

    void Start()
    {
        ShowTurn();
    }

    public void AddTurn()
    {
        turn++;
        ShowTurn();
    }

    public int GetTurn()
    {
        return turn;
    }

    /// <summary>
    /// Back to 0 for a new game, a retry or the next mission.
    /// </summary>
    public void InitTurnCount()
    {
        turn = 0;
        ShowTurn();
    }

    void ShowTurn()
    {
        turnLabel.text = turn.ToString();
    }
}
