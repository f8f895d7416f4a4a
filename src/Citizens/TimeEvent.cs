/*
 * Music event played when the clock matches Minute and Second; for example, Minute 2, Second 30
 * plays at 2:30.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens;

[Serializable]
public class TimeEvent : MusicEvent
{
	public int Minute;

	public int Second;

	public void CheckTime(int seconds)
	{
		if (Clock.Instance.CurrentMinute == Minute && Clock.Instance.CurrentSecond == Second)
		{
			Play();
		}
	}
}
