/*
 * Chooses one target for an AI flag each time an order is issued. It walks a fixed priority list
 * and stops at the first rule that applies: a living custom target, the closest building for
 * anti-building siege engines, an enemy in combat range, an enemy in aggro range, a guard post,
 * the nearest player flag, and last a building picked by the flag's current location. Each rule
 * writes its choice into the flag's ObjectTarget and usually Target, then returns, so earlier
 * rules always win over later ones.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class EnemyStrategy : Strategy
    {
        public override void IssueOrder(Orders order, BattlePlayer player){
            if (order.Flag.DebugUnit)
            {
                Debug.Log("Trying o issue order...");
            }
            
            var flag = order.Flag;

            //If it has a custom attack target, attack it.
            if (flag.CustomAttackTarget && flag.CustomAttackTarget.IsAlive)
            {
                // IsAlive is checked first so a dead custom target falls through to the normal
                // rules instead of pinning the flag.
                flag.ObjectTarget = flag.CustomAttackTarget.gameObject;
                flag.Target = flag.CustomAttackTarget.CachedTransform.position;
                
                if (flag.DebugUnit)
                {
                    Debug.Log("Attacking custom target...");
                }
                return;
            }

            // Anti-building siege engines ignore nearby troops and go straight for the closest
            // building whenever CombatData has one.
            if (flag.UnitStats.AntiBuildingSiegeEngine && flag.CombatData.ClosestBuilding)
            {
                if (flag.DebugUnit)
                {
                    Debug.Log("focus on the closest building...");
                }
                
                flag.ObjectTarget = flag.CombatData.ClosestBuilding.gameObject;
                flag.Target = flag.CombatData.ClosestBuilding.CachedTransform.position;
                return;
            }

            var combatRangeTarget = flag.CombatData.CombatRangeEnemies.ClosestEnemy;

            //If it has an enemy in its attack range, focus on that.
            if (combatRangeTarget != null)
            {

                if (flag.DebugUnit)
                {
                    Debug.Log("Going to the closest enemy in combat range...");
                }
                
                flag.ObjectTarget = combatRangeTarget.gameObject;
                // Target becomes the flag's own position, not the enemy's, so the move destination
                // stays where the flag stands while ObjectTarget names the enemy.
                flag.Target = flag.CachedTransform.position;
                return;
            }

            var target = flag.CombatData.AggroEnemies.ClosestEnemy;

            //If there is any target anywhere, focus on that.
           
            if (target != null)
            {
               
                // A guarding flag records where it stood in SavedTarget before it chases.
                if (flag.GuardMode)
                {
                    flag.SavedTarget = flag.CachedTransform.position;
                }
                
                // A missile unit that is not a siege engine, facing a building with garrison
                // slots, shoots the first slot's occupier instead; if no slot is occupied it falls
                // through and targets the building itself.
                if (flag.UnitStats.CombatType == CombatType.Missile && !flag.UnitStats.AntiBuildingSiegeEngine && target.UnitStats.IsBuilding && target.OwnerBuilding != null && target.OwnerBuilding.Garrisonables.Count > 0)
                {
                    var occupiedGarrisonable =
                        target.OwnerBuilding.Garrisonables.FirstOrDefault(n => n.Occupier != null);

                    if (occupiedGarrisonable != null)
                    {
                        flag.ObjectTarget = occupiedGarrisonable.Occupier.gameObject;
                        flag.Target = occupiedGarrisonable.Occupier.CachedTransform.position;
                        return;
                    }
                }
                
                
                if (flag.DebugUnit)
                {
                    Debug.Log("Going to the closest enemy in aggro range...");
                }
                flag.ObjectTarget = target.gameObject;
                flag.Target = target.CachedTransform.position;
                return;
                
            }

            // No enemy is in range. A guard heads back only when SavedSpecialPosition is set (not
            // Vector3.zero) and more than 5 units away: at (10,0,0) with the post at (2,0,0) the
            // distance is 8, so Target is set. Guards always return here and never advance on
            // buildings.
            if (flag.GuardMode)
            {
                if (flag.SavedSpecialPosition != Vector3.zero && Vector3.Distance(flag.CachedTransform.position, flag.SavedSpecialPosition) > 5f)
                {
                    flag.Target = flag.SavedSpecialPosition;
                }
                return;
            }
            
            // With no building known, the flag hunts the player flag chosen by GetClosestFlag; if
            // there is none, both targets stay unchanged.
            if (order.Flag.CombatData.ClosestBuilding == null)
            {
                var closetPlayerFlag =
                    GetClosestFlag(NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.ToList(),
                        order.Flag);
                if (closetPlayerFlag)
                {
                    order.Flag.ObjectTarget = closetPlayerFlag.gameObject;
                    order.Flag.Target = closetPlayerFlag.CachedTransform.position;
                }
                
                return;
            }

            
            var currentLocation = order.Flag.CurrentLocation;
            if (currentLocation != null && currentLocation.Id == "NoMansLand")
            {
                var anySlotActive = AnyBuildingSlotActive(currentLocation);
                
                // No buildings of interest, or only null entries, counts as an active slot, which
                // sends the flag on to attack City buildings instead.
                if (currentLocation.BuildingsOfInterest.Count == 0 || currentLocation.BuildingsOfInterest.All(n => n == null))
                {
                    anySlotActive = true;
                }
                
                
                if (!anySlotActive)
                {
                    // Only ObjectTarget is set for the closest inactive building; Target keeps its
                    // old value. If none is found, execution falls through to the fallback at the
                    // end.
                    List<Building> buildingsOfInterest = currentLocation.BuildingsOfInterest.Where(n => n != null && n.Active == false).Select(n => n.Building).ToList();
                    
                    var closestBuilding =
                        GetClosestBuilding(buildingsOfInterest, order.Flag);

                    if (closestBuilding != null)
                    {
                        order.Flag.ObjectTarget = closestBuilding.gameObject;
                        return;
                    }
                    Debug.LogWarning("Closest building not found, this should not happen!");

                }
                else
                {
                    // AttackClosestBuilding reports whether it assigned a target; false falls
                    // through to the fallback.
                    var targtedSomething = AttackClosestBuilding(BuildingSlotType.City, order);

                    if (targtedSomething)
                    {
                        return;
                    }
                }
            }
            else if (currentLocation != null && currentLocation.Id == "City")
            {
                var targtedSomething = AttackClosestBuilding(BuildingSlotType.City, order);

                if (targtedSomething)
                {
                    return;
                }
            }
            
            // Fallback for every path that did not return. ClosestBuilding cannot be null here,
            // because the check above returns when it is.
            order.Flag.ObjectTarget = order.Flag.CombatData.ClosestBuilding.gameObject;
            order.Flag.Target = order.Flag.CombatData.ClosestBuilding.CachedTransform.position;        }
    }
}
