/*
 * Renders one top-ranked row of the individual ranking: rank, name, formatted score, and a date
 * with a relative age. InitItem fills the labels and stores the ranking time. SetTimeInfo then
 * flips the info label between the relative age alone and the date alone. SetSimpleTimeInfo writes
 * the age into the shared StringBuilder, which both callers read.
 */
using UnityEngine;
using System.Text;

public class IndividualBigItem : MonoBehaviour
{
    bool isSimpleTimeInfo;
    StringBuilder sb = new StringBuilder();


    public UISprite bgSprite;
    public UILabel rankingLabel;
    public UILabel scoreLabel;
    public UILabel infoLabel;
    public UILabel nameLabel;
    public Color[] textColor = new Color[3];

    System.DateTime rankTime;

    // 1. 가장빠른 클리어 랭킹
    // 2. 게임중 최고 점수 랭킹
    public void InitItem(int rank, string name, int score, System.DateTime rankTime, bool isPlayer)
    {
        // 자기자신이 출력되는 팻말입니다.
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

        if (rank < 4)
        {
            // Ranks 1 to 3 take textColor[0] to textColor[2]; other ranks keep the label's current
            // color, and a rank below 1 would index outside the array.
            rankingLabel.color = textColor[rank - 1];
        }

        scoreLabel.text = score.ToString("n0");
        this.rankTime = rankTime;

        // The age string is taken before sb is cleared for the full text, since both use the same
        // builder.
        string simpleTime = SetSimpleTimeInfo();
        sb.Remove(0, sb.Length);
        sb.AppendFormat("{0}. {1}. {2}\n{3}", this.rankTime.Year, this.rankTime.Month, this.rankTime.Day, simpleTime);
        infoLabel.text = sb.ToString();
    }

    public void SetTimeInfo()
    {
        isSimpleTimeInfo = !isSimpleTimeInfo;

        if (isSimpleTimeInfo)
        {
            SetSimpleTimeInfo();
            infoLabel.text = sb.ToString();
        }
        else
        {
            sb.Remove(0, sb.Length);
            sb.AppendFormat("{0}. {1}. {2}", rankTime.Year, rankTime.Month, rankTime.Day);
            infoLabel.text = sb.ToString();
        }
    }
    
    private string SetSimpleTimeInfo()
    {
        System.TimeSpan dTerm = System.DateTime.Now - rankTime;
        sb.Remove(0, sb.Length);

        // Units are checked from largest down using whole-number division: 45 days gives 1 month,
        // 20 days 2 weeks, 3.5 days 3 days, 90 minutes 1 hour, and under an hour the just-now
        // text.
        int monthAgo = (int)(dTerm.TotalDays / 31);
        if (monthAgo >= 1)
        {
            sb.AppendFormat("{0}달전", monthAgo);
            return sb.ToString();
        }

        int weekAgo = (int)(dTerm.TotalDays / 7);
        if (weekAgo >= 1)
        {
            sb.AppendFormat("{0}주일전", weekAgo);
            return sb.ToString();
        }


        int dayAgo = dTerm.Days;
        if (dayAgo >= 1)
        {
            sb.AppendFormat("{0}일전", dayAgo);
            return sb.ToString();
        }

        int hourAgo = dTerm.Hours;
        if (hourAgo >= 1)
        {
            sb.AppendFormat("{0}시간전", hourAgo);
            return sb.ToString();
        }

        sb.Append("방금전");
        return sb.ToString();
    }
}
