using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// Tells the player that a finished stack scored with a multiplier: the combo multiplier in
/// TimeAttack, the chance card's x2 in HighScore. It hides itself after showTime seconds.
/// </summary>
public class BonusPointNotiUI : MonoBehaviour
{
    public UILabel notiLabel;
    public float showTime = 1.5f;

    StringBuilder sb = new StringBuilder();

    public void OpenNotiUI(GameType gameType, int count)
    {
        sb.Remove(0, sb.Length);

        if (gameType == GameType.TimeAttack)
        {
            sb.AppendFormat("콤보 보너스 x{0}", count);
        }
        else
        {
            sb.AppendFormat("찬스 카드 보너스 x{0}", count);
        }

        notiLabel.text = sb.ToString();

        // A new notice restarts the timer of the one still showing.
        StopAllCoroutines();
        StartCoroutine(CloseNotiUI());
    }

    IEnumerator CloseNotiUI()
    {
        yield return new WaitForSeconds(showTime);

        NGUITools.SetActive(gameObject, false);
    }
}
