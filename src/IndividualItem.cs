using UnityEngine;
using System.Text;

/// <summary>
/// Small row of the player's record list (rank 4 and below): rank, name, score and the record
/// date. Same as IndividualBigItem without the rank colours.
/// </summary>
public class IndividualItem : MonoBehaviour
{
    StringBuilder sb = new StringBuilder();

    public UISprite bgSprite;
    public UILabel rankingLabel;
    public UILabel nameLabel;
    public UILabel scoreLabel;
    public UILabel infoLabel;

    public void InitItem(int rank, string name, int score, System.DateTime rankTime, bool isPlayer)
    {
        if (isPlayer)
        {
            bgSprite.spriteName = "raking_banner_narrow_green";
        }
        else
        {
            bgSprite.spriteName = "raking_banner_narrow";
        }

        rankingLabel.text = rank.ToString();
        nameLabel.text = name;
        scoreLabel.text = score.ToString("n0");

        sb.Remove(0, sb.Length);
        sb.AppendFormat("{0}. {1}. {2}", rankTime.Year, rankTime.Month, rankTime.Day);
        infoLabel.text = sb.ToString();
    }
}
