using UnityEngine;
using System.Text;

/// <summary>
/// The game scene's pop-up manager: it holds the in-game shop and tells the outcome of a jewel
/// purchase. The lobby has SubMenuManager for the same.
/// </summary>
public class SubMenuInGameManager : MonoBehaviour
{
    private static SubMenuInGameManager _instance;

    public ShopUI shopUI;

    public GameObject jewelBuyPanel;
    public UILabel jewelBuyMsgLabel;

    StringBuilder sb = new StringBuilder();

    public static SubMenuInGameManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    public void OpenJewelBuySuccessMenu(int jewelCount)
    {
        sb.Remove(0, sb.Length);
        sb.AppendFormat("보석 {0}개를 구매하였습니다.", jewelCount);

        OpenJewelBuyMenu(sb.ToString());
    }

    public void OpenJewelBuyFailMenu()
    {
        OpenJewelBuyMenu("보석 구매에 실패하였습니다.");
    }

    public void OpenJewelBuyCancelMenu()
    {
        OpenJewelBuyMenu("보석 구매를 취소하였습니다.");
    }

    void OpenJewelBuyMenu(string msg)
    {
        NGUITools.SetActive(jewelBuyPanel, true);
        jewelBuyMsgLabel.text = msg;
    }

    public void OnJewelBuyCloseBtnClick()
    {
        NGUITools.SetActive(jewelBuyPanel, false);
    }
}
