/*
 * Cycles the material's main texture through three textures every 0.1 s from Start until
 * StopFeverTime clears the flag. The loop sees the cleared flag only after its current wait.
 */
using UnityEngine;
using System.Collections;

public class FeverTimeObj : MonoBehaviour
{
	private bool isFeverTime = false;
    public Texture[] FeverTimeTexture = new Texture[3];
    // Use this for initialization
    void Start () {
		StartFeverTime();
	}

    IEnumerator FeverTimeTextureAni()
    {
        int index = 0;
        while (isFeverTime)
        {
            yield return new WaitForSeconds(0.1f);
            // Index 1 is shown first, and the index wraps after 2.
            index++;
            if (index > 2)
            {
                index = 0;
            }

            renderer.material.SetTexture("_MainTex", FeverTimeTexture[index]);
        }
    }

    public void StartFeverTime()
    {
        // A start while the flag is set does nothing.
        if (isFeverTime)
            return;
        
        isFeverTime = true;
        StartCoroutine(FeverTimeTextureAni());
    }
    public void StopFeverTime()
    {
        isFeverTime = false;
    }
}
