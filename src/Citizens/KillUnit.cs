/*
 * Kills a random count of the player's non-building flags whose unit ID is listed in UnitId, one
 * per round, stopping early once none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens;

[Serializable]
public class KillUnit : ChaosEvent
{
	public List<string> UnitId;

	public int MinUnits = 1;

	public int MaxUnits = 1;

	public override void Execute(ChaosOption option)
	{
		int killCount = 1;
		if (MinUnits != 1 || MaxUnits != 1)
		{
			// The range is inclusive: Min 1, Max 3 gives 1 to 3 kills.
			killCount = UnityEngine.Random.Range(MinUnits, MaxUnits + 1);
		}
		List<Flag> units = (from n in NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.ToList()
			where n.OwnerBuilding == null
			select n).ToList();
		for (int i = 0; i < killCount; i++)
		{
			units.Shuffle();
			Flag killed = null;
			foreach (Flag item in units)
			{
				if (UnitId.Contains(item.UnitStats.ID))
				{
					killed = item;
					// Deals damage above the flag's total max health, using the StandardEnemy
					// damage type.
					item.TakeDamage(item.AllMaxHealth + 10000f, null, DataManager.Instance.GetDamageType("StandardEnemy"));
					break;
				}
			}
			if (!(killed != null))
			{
				break;
			}
			units.Remove(killed);
		}
	}
}
