using UnityEngine;
using System.Collections;

/// <summary>
/// Mailbox row for medals a friend sent. Confirming marks the mail read (RankManager
/// RequestMailEmpty, which empties the whole received list) and, on success, AddMailItem rebuilds
/// the list.
/// </summary>
public class MailReceiveItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel countLabel;
    public UISprite medalSprite;

    /// <summary>
    /// Indexed by MedalType: gold, silver, bronze, coin (the rank rows' medal sprites).
    /// </summary>
    static string[] medalSpriteName = new string[]
    {
        "btn_medal_gold",
        "btn_medal_silver",
        "btn_medal_bronze",
        "btn_medal_normal",
    };

    public void InitItem(string nickname, MedalType medalType, int medalCount)
    {
        nameLabel.text = nickname;
        medalSprite.spriteName = medalSpriteName[(int)medalType];
        countLabel.text = medalCount.ToString();
    }

    public void OnConfirmBtnClick()
    {
        RankManager.GetInstance().RequestMailEmpty();
        StartCoroutine(MailEmptyResponse());
    }

    /// <summary>
    /// -1 means no reply yet; it is set back to -1 before the rebuild, which destroys this row.
    /// </summary>
    IEnumerator MailEmptyResponse()
    {
        while (RankManager.GetInstance().MedalReceiveConfirmErrorCode == -1)
        {
            yield return null;
        }

        int errorCode = RankManager.GetInstance().MedalReceiveConfirmErrorCode;
        RankManager.GetInstance().MedalReceiveConfirmErrorCode = -1;

        if (errorCode == 1)
        {
            NGUITools.FindInParents<AddMailItem>(gameObject).InitItem();
        }
    }
}
