/*
 * Spawns a random number of flags of one unit type at random points of the enemy wave spawn area,
 * each with a random squad size, and pauses their logic.
 */
using System;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens;

[Serializable]
public class ChaosSpawnUnitEvent : ChaosEvent
{
	public UnitObject UnitObject;

	public int MinNumUnits = 1;

	public int MaxNumUnits = 1;

	public override void Execute(ChaosOption option)
	{
		int flagCount = 1;
		if (MinNumUnits != 1 || MaxNumUnits != 1)
		{
			// Random.Range excludes its int maximum, so the +1 makes the range inclusive: Min 2,
			// Max 4 gives 2, 3 or 4 flags.
			flagCount = UnityEngine.Random.Range(MinNumUnits, MaxNumUnits + 1);
		}
		for (int i = 0; i < flagCount; i++)
		{
			SpawnArea spawnArea = EnemyWaveManager.Instance.SpawnArea;
			Flag flag = spawnArea.SpawnFlag(UnitObject, spawnArea.SpawnPoints.GetRandomElement().transform.position + new Vector3(0f, 1f), false, true);
			int squadSize = UnityEngine.Random.Range(UnitObject.MinSquadSize, UnitObject.MaxSquadSize + 1);
			flag.SetupUnits(UnitObject, squadSize);
			flag.PauseLogic(true);
		}
	}
}
