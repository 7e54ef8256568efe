/*
 * Draws the running total as right-aligned digit sprites by moving each child's texture offset
 * along y, hiding unused leading slots and placing a minus to the left of the digits. Start
 * registers it with Score.self, which must already exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TotalScoreObject : MonoBehaviour
{
    private int MaxScore = 9999999;

    public int scoreSize = 7;
    public List<GameObject> childObjList = new List<GameObject>();
    public List<int> scoreDigitList = new List<int>();
    public Vector2 textureOffset = new Vector2(0, 0);

    void Start()
    {
        for (int i = 0; i < scoreSize; ++i)
        {
            childObjList[i].renderer.enabled = false;
        }

        Score.self.totalScoreScript = this;
    }

    public void PlayTotalScore(int score)
    {
        // Counts characters, so a '-' counts as a digit: -42 gives 3.
        int scoreDigitNum = score.ToString().Length;

        int absScore = Math.Abs(score);

        if (absScore >= MaxScore)
            absScore = MaxScore; // 최대 점수

        int lastSlot = (scoreSize - 1);

        // Only the rightmost scoreDigitNum slots are shown. With scoreSize 7, 345 fills slots 4,
        // 5, 6 with 3, 4, 5; -42 fills them with 0, 4, 2.
        for (int i = lastSlot; i >= 0; --i)
        {
            if (lastSlot - scoreDigitNum < i)
            {
                scoreDigitList[i] = absScore % 10;
                absScore = absScore / 10;

                int digitCell = scoreDigitList[i];

                if (scoreDigitList[i] == 0) digitCell = 10;

                // A 0 uses cell 10; each cell sits at 1 - 0.0909 times its number along y.
                textureOffset.y = 1.0f - (0.0909f * digitCell);
                childObjList[i].renderer.enabled = true; 
                childObjList[i].renderer.materials[0].SetTextureOffset("_MainTex", textureOffset);
            }
            else
            {
                childObjList[i].renderer.enabled = false;
            }
        }

        //마지막 부호 -는 따로 처리해줌.
        if (score < 0)
        {
            // The minus goes into the leftmost shown slot, replacing the 0 drawn there: for -42 it
            // lands in slot 4.
            if (scoreSize - scoreDigitNum >= 0)
            {
                textureOffset.y = 0.000100016594f;
                childObjList[scoreSize - scoreDigitNum].renderer.enabled = true;
                childObjList[scoreSize - scoreDigitNum].renderer.materials[0].SetTextureOffset("_MainTex", textureOffset);
            }

        }
    }

}
