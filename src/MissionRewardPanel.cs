using UnityEngine;

/// <summary>
/// Shows one reward (title, text and the count of each medal kind) until the player closes it.
/// ResultUI waits while the panel is active, so closing hides it.
/// </summary>
public class MissionRewardPanel : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel descLabel;

    /// <summary>
    /// Indexed by MedalType. Kinds the reward does not give (count 0) stay hidden.
    /// </summary>
    public UILabel[] rewardCountLabel = new UILabel[(int)MedalType.Count];

    public void Init(RewardObject obj)
    {
        NGUITools.SetActive(gameObject, true);

        titleLabel.text = obj.title;
        descLabel.text = obj.desc;

        for (int i = 0; i < rewardCountLabel.Length; ++i)
        {
            NGUITools.SetActive(rewardCountLabel[i].gameObject, false);
        }

        foreach (Reward reward in obj.rewardList)
        {
            if (reward.count > 0)
            {
                NGUITools.SetActive(rewardCountLabel[(int)reward.type].gameObject, true);
                rewardCountLabel[(int)reward.type].text = reward.count.ToString();
            }
        }
    }

    public void OnCloseBtnClick()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
