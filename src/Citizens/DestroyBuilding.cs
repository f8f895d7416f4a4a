/*
 * Destroys buildings owned by the player side: either every one except the Townhall, or a random
 * count of buildings whose ID is in BuildingId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens;

[Serializable]
public class DestroyBuilding : ChaosEvent
{
	public bool AllYourBaseAreBelongToUs;

	public List<string> BuildingId;

	public int MinBuildings;

	public int MaxBuildings;

	public override void Execute(ChaosOption option)
	{
		if (AllYourBaseAreBelongToUs)
		{
			List<Flag> ownedBuildings = (from n in NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.ToList()
				where n.OwnerBuilding != null
				select n).ToList();
			{
				foreach (Flag item in ownedBuildings)
				{
					if (!(item.OwnerBuilding.ID == "Townhall"))
					{
						item.Die(null, false);
					}
				}
				return;
			}
		}
		int buildingsToDestroy = 1;
		if (MinBuildings != 1 || MaxBuildings != 1)
		{
			// The range is inclusive; with both bounds at 0 the result is 0 and nothing is
			// destroyed.
			buildingsToDestroy = UnityEngine.Random.Range(MinBuildings, MaxBuildings + 1);
		}
		List<Flag> buildings = (from n in NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.ToList()
			where n.OwnerBuilding != null
			select n).ToList();
		for (int i = 0; i < buildingsToDestroy; i++)
		{
			// The list is reshuffled each round so the first matching building is a random one;
			// the loop stops early once none matches, so fewer than the count may fall.
			buildings.Shuffle();
			Flag destroyedFlag = null;
			foreach (Flag flag in buildings)
			{
				if (BuildingId.Contains(flag.OwnerBuilding.ID))
				{
					destroyedFlag = flag;
					flag.Die(null, false);
					break;
				}
			}
			if (!(destroyedFlag != null))
			{
				break;
			}
			buildings.Remove(destroyedFlag);
		}
	}
}
