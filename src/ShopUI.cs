using UnityEngine;

/// <summary>
/// The shop pop-up. InitUI shows the current balances; IabManager calls it after every purchase
/// or slot extension the server accepted.
/// </summary>
public class ShopUI : MonoBehaviour
{
    public UILabel jewelCountLabel;

    /// <summary>
    /// Indexed by MedalType: gold, silver, bronze, coin.
    /// </summary>
    public UILabel[] medalCountLabel = new UILabel[4];

    public UILabel slotCountLabel;

    public void InitUI()
    {
        MedalManager medalManager = MedalManager.GetInstance();

        jewelCountLabel.text = medalManager.Medal[(int)MedalType.Jewel].ToString();

        for (int i = 0; i < medalCountLabel.Length; ++i)
        {
            medalCountLabel[i].text = medalManager.Medal[i].ToString();
        }

        slotCountLabel.text = medalManager.MedalSlotCount.ToString();
    }

    public void OnCloseBtnClick()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
