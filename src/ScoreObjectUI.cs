using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// The score pop-up that Score keeps in four pools, one per ScoreType. It shows the score with
/// its sign and, above 1, the multiplier (e.g. "+1000x2"), then after showTime seconds goes back
/// to its pool and hides.
/// </summary>
public class ScoreObjectUI : MonoBehaviour
{
    /// <summary>
    /// The pool this object came from; Score.PushScoreObject returns it there.
    /// </summary>
    public ScoreType type;
    public UILabel scoreLabel;
    public float showTime = 1f;

    StringBuilder sb = new StringBuilder();

    public void PlayScore(int score, int multiply, ScoreType type)
    {
        this.type = type;

        sb.Remove(0, sb.Length);
        if (score >= 0)
        {
            sb.Append("+");
        }
        sb.Append(score);

        if (multiply > 1)
        {
            sb.AppendFormat("x{0}", multiply);
        }

        scoreLabel.text = sb.ToString();

        StartCoroutine(EndScore());
    }

    IEnumerator EndScore()
    {
        yield return new WaitForSeconds(showTime);

        Score.self.PushScoreObject(this);
        gameObject.SetActive(false);
    }
}
