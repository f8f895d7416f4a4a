/*
 * Designer asset describing one chaos option: its name, description and icon, plus lists of
 * effects. ExecuteEvent runs the effects in a fixed order: spawns, then resource emptying,
 * building destruction, unit kills and finally unit modifiers. It passes itself so effects such as
 * AddUnitMod can copy its name, description and icon.
 */
using System.Collections.Generic;
using Databox.OdinSerializer;
using UnityEngine;

namespace SoltaVex.Citizens;

[CreateAssetMenu(fileName = "Chaos_", menuName = "SoltaVex/New Chaos Option", order = 1)]
public class ChaosOption : SerializedScriptableObject
{
	public string Name;

	public string Description;

	public Sprite Icon;

	public List<ChaosSpawnUnitEvent> SpawnUnitEvents = new List<ChaosSpawnUnitEvent>();

	public List<EmptyResource> EmptyWarehouseEvents = new List<EmptyResource>();

	public List<DestroyBuilding> DestroyBuildings = new List<DestroyBuilding>();

	public List<KillUnit> KillUnits = new List<KillUnit>();

	public List<AddUnitMod> AddUnitMods = new List<AddUnitMod>();

	public void ExecuteEvent()
	{
		foreach (ChaosSpawnUnitEvent spawnUnitEvent in SpawnUnitEvents)
		{
			spawnUnitEvent.Execute(this);
		}
		foreach (EmptyResource emptyWarehouseEvent in EmptyWarehouseEvents)
		{
			emptyWarehouseEvent.Execute(this);
		}
		foreach (DestroyBuilding destroyBuilding in DestroyBuildings)
		{
			destroyBuilding.Execute(this);
		}
		foreach (KillUnit killUnit in KillUnits)
		{
			killUnit.Execute(this);
		}
		foreach (AddUnitMod addUnitMod in AddUnitMods)
		{
			addUnitMod.Execute(this);
		}
	}
}
