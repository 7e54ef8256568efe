/*
 * Holds a notice row's sprites and title label; its click handler has an empty body.
 */
using UnityEngine;

public class NoticeItem : MonoBehaviour {

    public UISprite bgSprite;
    public UISprite newMarkSprite;
    public UILabel noticeTitleLabel;

    public void OnNoticeItemClick() {
    }

}
