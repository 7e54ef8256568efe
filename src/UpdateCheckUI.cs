/*
 * Sets one label to a loading message for either the user info or the friend list.
 */
using UnityEngine;

public class UpdateCheckUI : MonoBehaviour {

    public UILabel updateLogLabel;

    public void LoadingLocalUserInfoText() {
        updateLogLabel.text = "유저 정보를 로딩중...";
    }

    public void LoadingFriendListText() {
        updateLogLabel.text = "친구 목록을 로딩중...";
    }
}
