/*
 * Connects the music events listed on this component to game callbacks: unit events to flag death
 * and spawn, time events to the second tick, and game events to victory and defeat. Start adds the
 * handlers and plays start-triggered game events at once. OnDestroy removes the same handlers,
 * event by event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens;

public class MusicController : MonoBehaviour
{
	public List<UnitEvent> UnitEvents = new List<UnitEvent>();

	public List<TimeEvent> TimeEvents = new List<TimeEvent>();

	public List<GameEvent> GameEvents = new List<GameEvent>();

	private void Start()
	{
		foreach (UnitEvent unitEvent in UnitEvents)
		{
			ActionsManager.instance.Combat.OnFlagDieCallback += unitEvent.CheckUnitKilled;
			ActionsManager.instance.Units.OnFlagInitialisedCallback += unitEvent.CheckUnitSpawned;
		}
		foreach (TimeEvent timeEvent in TimeEvents)
		{
			ActionsManager.instance.Time.OnSecondTickCallback += timeEvent.CheckTime;
		}
		foreach (GameEvent gameEvent in GameEvents)
		{
			ActionsManager.instance.Game.OnLevelVictoryCallback += gameEvent.CheckVictory;
			ActionsManager.instance.Game.OnLevelDefeatCallback += gameEvent.CheckDefeat;
			// Start-of-level music plays when this component starts, not through a callback.
			gameEvent.WhenStart();
		}
	}

	private void OnDestroy()
	{
		// Each event is unsubscribed the way it was subscribed, so the lists must not change
		// between Start and OnDestroy.
		foreach (UnitEvent unitEvent in UnitEvents)
		{
			ActionsManager.instance.Combat.OnFlagDieCallback -= unitEvent.CheckUnitKilled;
			ActionsManager.instance.Units.OnFlagInitialisedCallback -= unitEvent.CheckUnitSpawned;
		}
		foreach (TimeEvent timeEvent in TimeEvents)
		{
			ActionsManager.instance.Time.OnSecondTickCallback -= timeEvent.CheckTime;
		}
		foreach (GameEvent gameEvent in GameEvents)
		{
			ActionsManager.instance.Game.OnLevelVictoryCallback -= gameEvent.CheckVictory;
			ActionsManager.instance.Game.OnLevelDefeatCallback -= gameEvent.CheckDefeat;
		}
	}
}
