/*
 * Target-selection helpers plus a default order routine for units in battle. IssueOrder finds the
 * opposing player and its closest living flag. For an AI-owned civilisation it then sends the unit
 * to a random spawn point of a building that enemy stands nearer to. When no enemy flag exists it
 * goes to any reachable building instead, and otherwise it attacks the enemy flag itself. The
 * remaining members are shared queries available to subclasses: nearest flag, building or
 * aggro-range enemy under different filters, distance-sorted enemies, slot activity checks, and
 * methods that write ObjectTarget and Target on the order's flag.
 */
using UnityEngine;
using System.Collections.Generic;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Troops;
using System.Linq;

namespace SoltaVex.Citizens
{
	public class Strategy : MonoBehaviour 
	{

		public string Name;
		public CombatType CombatType;

		public AiPlayer AiPlayer;

		#region Built-in methods

		void Start()
        {
        }
		#endregion

		public virtual void IssueOrder(Orders order, BattlePlayer player)
		{
			// The enemy is the first player other than the given one; the next call binds to the
			// Flag overload of GetClosestFlag with default filters, so flying, underground and
			// caravan flags are skipped.
			BattlePlayer enemy = NewBattlefield.Instance.Players.FirstOrDefault(n => n != player);

			var flag = GetClosestFlag(enemy.OwnedFlags.Where(n => n.IsAlive).ToList(), order.Flag);


			// Runs only for an AI-owned civilisation with an enemy flag; if no building qualifies,
			// control falls through to attacking the enemy flag below, and a non-AI unit with an
			// enemy skips both building branches.
			if (AiPlayer.AiBp.OwnerCivilisation.IsAi && flag)
			{
				foreach (Building building in BuildingsManager.instance.CurrentBuildingsScripts)
				{
					//Skip buildings that are walled in
					if (building == null || (building.BuildingSlot != null && building.BuildingSlot.Unreachable))
					{
						continue;
					}

					//Prioritize buildings behind faction enemies
					float buildingDistance = Vector3.Distance(building.transform.position, order.Flag.CachedTransform.position);
					float enemyDistanceToBuilding = Vector3.Distance(building.transform.position, flag.CachedTransform.position);

					// Qualifies when the enemy is closer to the building than this unit is: 30
					// units from this unit and 10 from the enemy qualifies; the first match in
					// list order wins, not the nearest.
					if (building != null && enemyDistanceToBuilding < buildingDistance)
					{
						order.Flag.ObjectTarget = building.SpawnArea.SpawnPoints[Random.Range(0, building.SpawnArea.SpawnPoints.Count)];
						return;
					}
				}
			}

			//Otherwise, prioritize buildings of any type
			else if (flag == null) 
			{
				// With no enemy flag, the first reachable building in list order is chosen
				// regardless of distance.
				foreach (Building building in BuildingsManager.instance.CurrentBuildingsScripts)
				{
					if (building != null)
					{
						//Skip buildings that are walled in
						if (building.BuildingSlot != null && building.BuildingSlot.Unreachable)
                        {
							continue;
                        }
						
						order.Flag.ObjectTarget = building.SpawnArea.SpawnPoints[Random.Range(0, building.SpawnArea.SpawnPoints.Count)];
						return;
					}
				}
			}

			//Check any other combinations
			if (flag != null)
			{
				order.Enemy = flag;

				order.Flag.ObjectTarget = flag.gameObject;

				// A missile unit already within attack range of the enemy gets its own object as
				// target, while the enemy stays recorded in order.Enemy.
				if (order.Flag.UnitStats.CombatType == CombatType.Missile)
				{
					if (Vector3.Distance(order.Enemy.CachedTransform.position, order.Flag.CachedTransform.position) < order.Flag.CurrentLevelData.AttackRange)
					{
						order.Flag.ObjectTarget = order.Flag.gameObject;
					}
				}
			}
		}      
		
		/// <summary>
		/// Returns the nearest flag within 10000 units of the position, with no filtering by state;
		/// null for an empty list or when every flag is farther.
		/// </summary>
		public Flag GetClosestFlag(List<Flag> enemies, Vector3 position)       
		{
			float distance = 10000f;
			Flag closestFlag = null;

			List<Flag> flags = new List<Flag>();
			foreach (var enemyFlag in enemies)
			{
				var newDistance = Vector3.Distance(enemyFlag.CachedTransform.position, position);

				if (newDistance < distance)
				{
					distance = newDistance;
					closestFlag = enemyFlag;
					flags.Add(enemyFlag);

				}
			}

			return closestFlag;
		}

		/// <summary>
		/// Maps each flag to its distance and rebuilds the dictionary from entries sorted by
		/// ascending distance; a flag listed twice makes Add throw.
		/// </summary>
		public Dictionary<Flag, float> GetEnemies(List<Flag> enemies, Vector3 position)
		{
			var flags = new Dictionary<Flag, float>();

			foreach (var enemyFlag in enemies)
			{
				var distance = Vector3.Distance(enemyFlag.CachedTransform.position, position);
				flags.Add(enemyFlag, distance);
            }
			flags = flags.OrderBy(n => n.Value).ToDictionary(n => n.Key, n => n.Value);
			return flags;
		}

		/// <summary>
		/// Returns null when no player other than the given one exists.
		/// </summary>
		public BattlePlayer GetEnemy(BattlePlayer player)
        {
			return NewBattlefield.Instance.Players.FirstOrDefault(n => n != player);
		}

		/// <summary>
		/// Null slots are skipped; an empty or all-null list gives false.
		/// </summary>
		public bool AnyBuildingSlotActive(Location location)
        {
			foreach (BuildingSlot buildingSlot in location.BuildingsOfInterest)
            {
				if (buildingSlot == null)
				{
					continue;
				}
				if (buildingSlot.Active)
                {
					return true;
                }
            }
			return false;
        }

		/// <summary>
		/// True at the first inactive slot; an empty list gives false.
		/// </summary>
		public bool AnyBuildingSlotInactive(Location location)
        {
			foreach (BuildingSlot buildingSlot in location.BuildingsOfInterest)
            {
				if (!buildingSlot.Active)
                {
					return true;
                }
            }
			return false;
        }

		/// <summary>
		/// Nearest reachable building to the flag, searched within 99999 units; null when none
		/// qualifies.
		/// </summary>
		public Building GetClosestBuilding(List<Building> buildings, Flag flag)
        {
			float distance = 99999.0f;
			Building closestBuilding = null;
			foreach (Building building in buildings)
            {
				//Skip buildings that are walled in
				if (building.BuildingSlot != null && building.BuildingSlot.Unreachable)
                {
					continue;
                }
				float newDistance = Vector3.Distance(building.transform.position, flag.CachedTransform.position);
				if (newDistance < distance)
                {
					distance = newDistance;
					closestBuilding = building;
                }
            }
			return closestBuilding;
        }

		/// <summary>
		/// Considers only buildings of the given slot type. If the unit already targets one of the
		/// nearest building's spawn points, that target is kept so repeated orders do not re-roll
		/// it; otherwise a random spawn point is picked, and the integer Random.Range can reach
		/// every index.
		/// </summary>
		public bool AttackClosestBuilding(BuildingSlotType type, Orders order)
        {
			List<Building> buildings = BuildingsManager.instance.CurrentBuildingsScripts.Where(n => n.BuildingSlot.SlotType == type).ToList();
			Building closestBuilding = GetClosestBuilding(buildings, order.Flag);
			if (closestBuilding == null)
			{
				return false;
			}

			//Get Spawn point
			if (order.Flag.ObjectTarget != null && closestBuilding.SpawnArea.SpawnPoints.Contains(order.Flag.ObjectTarget))
			{
				return true;
			}

			int spawnCount = closestBuilding.SpawnArea.SpawnPoints.Count;
			order.Flag.ObjectTarget = closestBuilding.SpawnArea.SpawnPoints[Random.Range(0, spawnCount)].gameObject;

			return order.Flag.ObjectTarget != null;
		}
		/// <summary>
		/// Works like the slot-type overload over all buildings, except that an anti-building siege
		/// engine within base attack range of the nearest building's flag targets that flag
		/// directly and holds position.
		/// </summary>
		public bool AttackClosestBuilding(Orders order)
		{
			List<Building> buildings = BuildingsManager.instance.CurrentBuildingsScripts.ToList();
			Building closestBuilding = GetClosestBuilding(buildings, order.Flag);
			if (closestBuilding == null)
			{
				return false;
			}

			if (order.Flag.UnitStats.AntiBuildingSiegeEngine && Vector3.Distance(order.Flag.CachedTransform.position, closestBuilding.BuildingFlag.CachedTransform.position) < order.Flag.BaseStats.AttackRange)
			{
				order.Flag.ObjectTarget = closestBuilding.BuildingFlag.CachedGameObject;
				order.Flag.Target = order.Flag.CachedTransform.position;
				return true;
			}

			//Get Spawn point
			if (order.Flag.ObjectTarget != null && closestBuilding.SpawnArea.SpawnPoints.Contains(order.Flag.ObjectTarget))
			{
				return true;
			}

			int spawnCount = closestBuilding.SpawnArea.SpawnPoints.Count;
			order.Flag.ObjectTarget = closestBuilding.SpawnArea.SpawnPoints[Random.Range(0, spawnCount)].gameObject;

			return order.Flag.ObjectTarget != null;
		}

		/// <summary>
		/// Flying flags are considered only for flying or missile units, and underground burrowers
		/// only for units that can burrow. For a building flag the unit heads to the spawn point
		/// nearest itself, and once it already targets that point and is in range it stops by
		/// setting Target to its own position. Melee range is measured to the spawn point, missile
		/// range to the building's flag, and other combat types leave a building target unchanged.
		/// </summary>
		public void AttackClosestFlag(List<Flag> flags, Orders order, bool searchForCaravan = false, bool skipAntiSiegeCheck = false)
        {
			if(order.Flag == null)
            {
				return;
            }
			var flag = GetClosestFlag(flags, order.Flag, order.Flag.UnitStats.CanBurrow, order.Flag.UnitStats.Flying || order.Flag.UnitStats.CombatType == CombatType.Missile, searchForCaravan, skipAntiSiegeCheck);

			if (flag == null)
			{
				return;
			}

			if (flag.UnitStats.IsBuilding)
			{
				float distance = 9999f;
				GameObject result = null;
				foreach (GameObject spawnPoint in flag.OwnerBuilding.SpawnArea.SpawnPoints)
				{
					float newDistance = Vector3.Distance(order.Flag.CachedTransform.position, spawnPoint.transform.position);
					if (newDistance < distance)
					{
						distance = newDistance;
						result = spawnPoint;
					}
				}

				if(order.Flag.UnitStats.CombatType == CombatType.Melee)
                {
					if (order.Flag.ObjectTarget == result && Vector3.Distance(order.Flag.CachedTransform.position, result.transform.position) < order.Flag.CurrentLevelData.AttackRange)
					{
						order.Flag.Target = order.Flag.CachedTransform.position;
						return;
					}
					order.Flag.ObjectTarget = result;
					order.Flag.Target = result.transform.position;
					return;
				}

				else if (order.Flag.UnitStats.CombatType == CombatType.Missile)
				{
					if (order.Flag.ObjectTarget == result && Vector3.Distance(order.Flag.CachedTransform.position, flag.CachedTransform.position) < order.Flag.CurrentLevelData.AttackRange)
					{
						order.Flag.Target = order.Flag.CachedTransform.position;
						return;
					}
					order.Flag.ObjectTarget = result;
					order.Flag.Target = result.transform.position;
					return;
				}
			}
			else
			{
				order.Flag.ObjectTarget = flag.gameObject;
				order.Flag.Target = flag.CachedTransform.position;
			}
		}


		/// <summary>
		/// Null flags and flags in an unreachable slot are always excluded; caravans, underground
		/// burrowers, flying flags and, for an anti-building siege engine, non-buildings are
		/// excluded unless the matching argument is true. Squared distances pick the same winner
		/// without square roots, and the result is null for a null or empty list or a null flag.
		/// </summary>
		public Flag GetClosestFlag(List<Flag> flags, Flag flag, bool searchForBurrowed = false, bool searchForFlying = false, bool searchForCaravan = false, bool skipAntiSiegeCheck = false)
        {
			if (flags == null || flags.Count == 0 || flag == null)
				return null;

			float minDistance = float.MaxValue;
			Flag closestFlag = null;
			Vector3 flagPos = flag.CachedTransform.position;

			foreach (var f in flags)
			{
				if (f == null)
					continue;

				// Skip unreachable buildings
				if (f.OwnerBuilding != null && f.OwnerBuilding.BuildingSlot != null && f.OwnerBuilding.BuildingSlot.Unreachable)
					continue;

				if (!searchForCaravan && f.UnitStats.IsCaravan)
					continue;

				if (!searchForBurrowed && f.UnitStats.CanBurrow && f.BurrowComponent.UnderGround)
					continue;

				if (!searchForFlying && f.UnitStats.Flying)
					continue;
				// Cross to skip Abti Siege check
				if (!skipAntiSiegeCheck && flag.UnitStats.AntiBuildingSiegeEngine && !f.UnitStats.IsBuilding)
					continue;

				float sqrDistance = (f.transform.position - flagPos).sqrMagnitude;
				if (sqrDistance < minDistance)
				{
					minDistance = sqrDistance;
					closestFlag = f;
				}
			}

			return closestFlag;
		}

		/// <summary>
		/// Each include argument that is false removes one group; the melee and missile filters
		/// apply only to non-buildings, and a town hall is recognised by its owner building ID
		/// Townhall. Ties keep the earlier flag, since only a strictly smaller squared distance
		/// replaces it.
		/// </summary>
		public Flag GetClosestFlag(List<Flag> flags, Flag flag, bool includeMissile, bool includeMelee, bool includeBurrowed, bool includeBuildings, bool includeGarrisoned, bool includeFlying, bool includeTownhall, bool includeCaravans)
		{
			if (flags == null || flags.Count == 0 || flag == null)
				return null;

			float minDistance = float.MaxValue;
			Flag closestFlag = null;
			Vector3 flagPos = flag.CachedTransform.position;

			foreach (var f in flags)
			{
				if (f == null)
					continue;

				if (!includeCaravans && f.UnitStats.IsCaravan)
					continue;

				// Skip unreachable buildings
				if (f.OwnerBuilding != null && f.OwnerBuilding.BuildingSlot != null && f.OwnerBuilding.BuildingSlot.Unreachable)
					continue;

				if (!includeGarrisoned && f.Garrison != null)
					continue;

				if (!includeBurrowed && f.UnitStats.CanBurrow && f.BurrowComponent.UnderGround)
					continue;

				if (!includeMelee && !f.UnitStats.IsBuilding && f.UnitStats.CombatType == CombatType.Melee)
					continue;

				if (!includeFlying && f.UnitStats.Flying)
					continue;

				if (!includeMissile && !f.UnitStats.IsBuilding && f.UnitStats.CombatType == CombatType.Missile)
					continue;

				if (!includeBuildings && f.UnitStats.IsBuilding)
					continue;

				if (!includeTownhall && f.UnitStats.IsBuilding && f.OwnerBuilding != null && f.OwnerBuilding.ID == "Townhall")
					continue;

				float sqrDistance = (f.transform.position - flagPos).sqrMagnitude;
				if (sqrDistance < minDistance)
				{
					minDistance = sqrDistance;
					closestFlag = f;
				}
			}

			return closestFlag;
		}

		/// <summary>
		/// Scans only flags inside this unit's aggro range and keeps the nearest enemy closer than
		/// 999 units. It returns null for anti-building siege engines, and it skips dead flags,
		/// flags whose original stats are a BuildingObject, unreachable ones, and underground or
		/// flying ones unless requested.
		/// </summary>
		public Flag CheckAgroRange(Orders order, bool searchForBurrowed = false, bool searchFlying = false)
        {
			if (order == null || order.Flag == null || order.Flag.UnitStats.AntiBuildingSiegeEngine)
			{
				return null;
			}
			float closestDistance = 999f;
			Flag chosenFlag = null;
			foreach (Flag flagIter in order.Flag.AggroRange.FlagsInRange)
			{
				if (flagIter == null || (flagIter.IsAlive == false) || flagIter.UnitStats.Original is BuildingObject)
				{
					continue;
				}
				//Skip unreachable buildings
				if (flagIter.OwnerBuilding != null && flagIter.OwnerBuilding.BuildingSlot && flagIter.OwnerBuilding.BuildingSlot.Unreachable)
				{
					continue;
				}
				if(!searchForBurrowed && flagIter.UnitStats.CanBurrow && flagIter.BurrowComponent.UnderGround)
                {
					continue;
                }
				if (!searchFlying && flagIter.UnitStats.Flying) continue;

				if (order.Flag.IsEnemy(flagIter))
				{
					float distance = Vector3.Distance(order.Flag.CachedTransform.position, flagIter.CachedTransform.position);
					if (distance < closestDistance)
					{
						closestDistance = distance;
						chosenFlag = flagIter;
					}
				}
			}
			return chosenFlag;
		}
 	}
}
