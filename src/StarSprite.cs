/*
 * Plays the star-marking sound through the shared sound manager whenever StarMarkingEnd is called.
 */
using UnityEngine;

public class StarSprite : MonoBehaviour 
{
	#region Event Method
	public void StarMarkingEnd()
	{
		SoundManager.Instance.PlayAudioClip(SoundType.StarMarking);
	}
	#endregion
}
