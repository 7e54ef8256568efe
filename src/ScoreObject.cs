/*
 * Shows a signed number as a row of digit sprites by moving each child's texture offset along x,
 * then plays an animation named from scoreSize and the sign. Slot 0 holds the sign cell and slots
 * 1 to scoreSize-1 hold digits from the right. EndScoreAnimation hides every slot again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class ScoreObject : MonoBehaviour {
    public bool isView;
    public int scoreSize = 6;
    public List<GameObject> childObjList = new List<GameObject>();
    public List<int> scoreDigitList = new List<int>();
    public Vector2 textureOffset = new Vector2(0, 0);
    StringBuilder sb = new StringBuilder();
    // Use this for initialization
    void Start() {
        // childObjList and scoreDigitList need at least scoreSize entries.
        for (int i = 0; i < scoreSize; ++i)
        {
            childObjList[i].renderer.enabled = false;
        }
    }

    public void PlayScore(int score)
    {
        //계산, 10씩 나누면서 현재 값이 몇자리 숫자인지 알아낸다.
        //역으로 뒤에서부터 텍스쳐 오프셋을 준다.
        int absScore = Math.Abs(score);

        // Fills slots right to left, one decimal digit each, leading zeros included: 345 with
        // scoreSize 6 gives 0,0,3,4,5 in slots 1 to 5. A 0 uses cell 10, and each cell sits at
        // 0.083 times its number along x.
        for (int i = scoreSize - 1; i > 0; --i)
        {
            scoreDigitList[i] = absScore % 10;
            absScore = absScore / 10;

            int digitCell = scoreDigitList[i];

            if (scoreDigitList[i] == 0) digitCell = 10;

            textureOffset.x = 0.083f * digitCell;

            childObjList[i].renderer.materials[0].SetTextureOffset("_MainTex", textureOffset);
            childObjList[i].renderer.enabled = true;
        }

        sb.Remove(0, sb.Length);
        // A negative score uses the minus cell and an animation such as "Score6_Down"; otherwise
        // the offset is 0 and the name is "Score6".
        if (score < 0)
        {
            textureOffset.x = 0.913f;
            sb.AppendFormat("Score{0}_Down", scoreSize);
        }
        else
        {
            textureOffset.x = 0;
            sb.AppendFormat("Score{0}", scoreSize);
        }

        childObjList[0].renderer.materials[0].SetTextureOffset("_MainTex", textureOffset);
        childObjList[0].renderer.enabled = true;

        animation.Play(sb.ToString());
    }

    public void EndScoreAnimation()
    {
        for (int i = 0; i < scoreSize; ++i)
        {
            childObjList[i].renderer.enabled = false;
        }
    }
}
