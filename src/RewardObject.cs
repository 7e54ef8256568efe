using System.Collections.Generic;

/// <summary>
/// A connection, event or league reward as the server announced it. rewardList starts empty, and
/// ConnectionInfo.AddConnectionReward fills it right after creating the object.
/// </summary>
public class RewardObject
{
    public string title;
    public string desc;
    public int type;
    public List<Reward> rewardList = new List<Reward>();
}
