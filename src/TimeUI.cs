/*
 * A SecureValue stores elapsed seconds, and a coroutine raises it by one each second and redraws
 * it as four mm:ss digit sprites. StartGameTime and ResumeGameTime restart that coroutine.
 * ExitGameTime and MissionTimeReset stop it, and GameTimeReset ends it through flags and zeroes
 * the count.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class TimeUI : MonoBehaviour 
{
	SecureValue timeValue = new SecureValue("SL_Time_Key", 0);
	
	public UISprite tenMinuteSprite;
	public UISprite oneMinuteSprite;
	public UISprite tenSecondSprite;
	public UISprite oneSecondSprite;
	public bool isReset = false;
	public bool isLoop = true;

	StringBuilder sb = new StringBuilder();
	
	public void StartGameTime()
	{
		isReset = false;
		isLoop  = true;
		StopAllCoroutines();
		// Stopping first ensures that only one ticking coroutine ever runs.
		StartCoroutine(OnGameTime());
	}

	public void InitTimeCount()
	{
		timeValue = null;
		// Replaces the stored value with a fresh zero instead of overwriting it.
		timeValue = new SecureValue("SL_Time_Key", 0);
		
		sb.Remove(0, sb.Length);
		
		int minute = GetGameTime() / 60;
		int second = GetGameTime() % 60;
		
		SetTimeSprite(minute, second);
	}

	IEnumerator OnGameTime()
	{
		while(isLoop)
		{
			// WaitForSeconds follows Time.timeScale, so the timer stalls while the game is paused
			// at timeScale 0.
			yield return new WaitForSeconds(1);

			if(isReset == false)
			{
				timeValue.SetValue("SL_Time_Key", GetGameTime() + 1);
				
				sb.Remove(0, sb.Length);
				
				int minute = GetGameTime() / 60;
				int second = GetGameTime() % 60;
				
				SetTimeSprite(minute, second);
			}
		}

		if(isReset == true)
		{
			isReset = false;
		}
	}

	public void GameTimeReset()
	{
		// No coroutine is stopped here; the running loop exits after its current wait, and isReset
		// keeps that wait from adding a second.
		isReset = true;
		isLoop  = false;
		
		InitTimeCount();
	}

	public void MissionTimeReset()
	{
		isLoop  = false;
		StopAllCoroutines();
		
		InitTimeCount();
	}
	
	public void ExitGameTime()
	{
		isLoop = false;
		StopAllCoroutines();
	}

	public void ResumeGameTime()
	{
		isLoop = true;
		StopAllCoroutines();
		StartCoroutine(OnGameTime());
	}

	public int GetGameTime()
	{
		return timeValue.GetValue("SL_Time_Key");
	}

	/// <summary>
	/// For example, 125 seconds gives minute 2 and second 5, drawn as digits 0,2,0,5.
	/// </summary>
	void SetTimeSprite(int minute, int second)
	{
		SetSprite(tenMinuteSprite, minute / 10);
		SetSprite(oneMinuteSprite, minute % 10);
		SetSprite(tenSecondSprite, second / 10);
		SetSprite(oneSecondSprite, second % 10);
	}

	void SetSprite(UISprite sprite, int value)
	{
		sb.Remove(0, sb.Length);
		sb.AppendFormat("imgfont_digit_turn&time_{0}", value);
		sprite.spriteName = sb.ToString();
	}
}
