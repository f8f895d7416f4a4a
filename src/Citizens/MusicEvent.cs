/*
 * Base for music triggers; Play starts whichever of the loop, the single sound and the playlist
 * are set, so all three can sound at once.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens;

[Serializable]
public class MusicEvent
{
	public AudioClip MusicLoop;

	public List<AudioClip> MusicList;

	public AudioClip SingleSound;

	public void Play()
	{
		// This is Unity's object truth test, which is false for a missing clip.
		if (MusicLoop)
		{
			SoundManager.Instance.PlayMusicLoop(MusicLoop, true, true);
		}
		if (SingleSound)
		{
			SoundManager.Instance.Play(SingleSound);
		}
		if (MusicList != null && MusicList.Count > 0)
		{
			SoundManager.Instance.PlayMusicList(MusicList);
		}
	}
}
