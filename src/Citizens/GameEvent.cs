/*
 * Music event played when the level starts, is won or is lost, depending on which flags are set.
 */
using System;

namespace SoltaVex.Citizens;

[Serializable]
public class GameEvent : MusicEvent
{
	public bool OnVictory;

	public bool OnDefeat;

	public bool OnStart;

	public void WhenStart()
	{
		if (OnStart)
		{
			Play();
		}
	}

	public void CheckVictory()
	{
		if (OnVictory)
		{
			Play();
		}
	}

	public void CheckDefeat()
	{
		if (OnDefeat)
		{
			Play();
		}
	}
}
