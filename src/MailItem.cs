using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// Mailbox row for a friend's medal request. Accepting sends the medal (RankManager
/// RequestMedalPesterConfirm for this request) and, on success, AddMailItem rebuilds the list
/// without it.
/// </summary>
public class MailItem : MonoBehaviour
{
    StringBuilder sb = new StringBuilder();

    public UILabel nameLabel;
    public UILabel dateLabel;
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

    int reqIndex;

    public void InitItem(string profileName, MedalType medalType, int index, System.DateTime date)
    {
        reqIndex = index;

        nameLabel.text = profileName;
        medalSprite.spriteName = medalSpriteName[(int)medalType];

        sb.Remove(0, sb.Length);
        sb.AppendFormat("{0}. {1}. {2}", date.Year, date.Month, date.Day);
        dateLabel.text = sb.ToString();
    }

    public void OnAcceptBtnClick()
    {
        RankManager.GetInstance().RequestMedalPesterConfirm(reqIndex, false);
        StartCoroutine(MedalPesterConfirmResponse());
    }

    /// <summary>
    /// -1 means no reply yet. The state is reset before the rebuild, because the rebuild destroys
    /// this row.
    /// </summary>
    IEnumerator MedalPesterConfirmResponse()
    {
        while (RankManager.GetInstance().MedalPesterConfirmErrorCode == -1)
        {
            yield return null;
        }

        int errorCode = RankManager.GetInstance().MedalPesterConfirmErrorCode;
        RankManager.GetInstance().ResetMedalPesterRequest();

        if (errorCode == 1)
        {
            NGUITools.FindInParents<AddMailItem>(gameObject).InitItem();
        }
    }
}
