/*
 * Keeps the chosen mode across scenes and, on each second tick, applies every card of that mode
 * once when the clock reads minute 0, second 10.
 */
using System;
using SoltaVex.CardSystem;
using UnityEngine;

namespace SoltaVex.Citizens;

public class NightmareModeManager : MonoBehaviour
{
	public static NightmareModeManager instance;

	public NightmareMode Mode;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		UnityEngine.Object.DontDestroyOnLoad(base.transform.parent);
	}

	private void Start()
	{
		ActionsManager.instance.Time.OnSecondTickCallback += OnBattleStart;
	}

	private void OnDestroy()
	{
		ActionsManager.instance.Time.OnSecondTickCallback -= OnBattleStart;
	}

	public void SelectMode(NightmareMode mode)
	{
		Mode = mode;
	}

	public void OnBattleStart(int second)
	{
		if (Mode == null)
		{
			return;
		}
		// The tick argument is unused; the clock alone decides the 0:10 moment.
		if (Clock.Instance.CurrentMinute == 0 && Clock.Instance.CurrentSecond == 10)
		{
			foreach (Card card in Mode.Cards)
			{
				card.OnCardUse(1);
			}
		}
	}
}
