using UnityEngine;

/// <summary>
/// In-game pop-up for a missing medal: the buy confirm panel (a title and a message) and the
/// medal empty menu. Both offer the in-game shop or closing.
/// </summary>
public class SubMenuInGameUI : MonoBehaviour
{
    public GameObject buyConfirmPanel;
    public UILabel buyConfirmTitleLabel;
    public UILabel buyConfirmMsgLabel;

    public GameObject medalEmptyPanel;

    public void OpenBuyConfirmPanel(string title, string msg)
    {
        NGUITools.SetActive(medalEmptyPanel, false);
        NGUITools.SetActive(buyConfirmPanel, true);

        buyConfirmTitleLabel.text = title;
        buyConfirmMsgLabel.text = msg;
    }

    public void InitMedalEmptyMenu()
    {
        NGUITools.SetActive(buyConfirmPanel, false);
        NGUITools.SetActive(medalEmptyPanel, true);
    }

    /// <summary>
    /// Medals are bought with jewels in the in-game shop.
    /// </summary>
    public void OnShopBtnClick()
    {
        ShopUI shopUI = SubMenuInGameManager.GetInstance().shopUI;

        NGUITools.SetActive(gameObject, false);
        NGUITools.SetActive(shopUI.gameObject, true);
        shopUI.InitUI();
    }

    public void OnCloseBtnClick()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
