/*
 * Music event played when a flag whose original unit matches UnitKilled dies, or when one matching
 * UnitSpawned is initialised; a null setting disables that check.
 */
using System;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens;

[Serializable]
public class UnitEvent : MusicEvent
{
	public UnitObject UnitKilled;

	public UnitObject UnitSpawned;

	public void CheckUnitKilled(Flag killed, Flag killer)
	{
		if (UnitKilled != null && killed.UnitStats.Original == UnitKilled)
		{
			Play();
		}
	}

	public void CheckUnitSpawned(Flag spawned)
	{
		if (UnitSpawned != null && spawned.UnitStats.Original == UnitSpawned)
		{
			Play();
		}
	}
}
