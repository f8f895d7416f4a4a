/*
 * Picks targets for player-owned units each time an order is issued. Caravans get no orders. A pet
 * with a companion drifts back toward it when far away or idle. Units already under a move,
 * garrison or attack order are left alone. Otherwise the unit engages the closest enemy in combat
 * range from where it stands, or else chases the closest one in aggro range unless it is in guard
 * mode, with a brace that holds a unit still against a charge instead of chasing.
 */
using SoltaVex.Citizens;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class PlayerStrategy : Strategy
    {
        public override void IssueOrder(Orders order, BattlePlayer player)
        {
            if (order.Flag.UnitStats.IsCaravan)
            {
                return;
            }
            if (order.Flag.UnitStats.IsPet && order.Flag.Companion)
            {
                float distance = Vector3.Distance(order.Flag.Companion.CachedTransform.position, order.Flag.CachedTransform.position);
                // A pet returns when it is more than 20 units from its companion or has nothing in
                // aggro range, but only moves if it is over 5 away; a pet within 20 that has
                // enemies in range falls through to normal targeting.
                if (distance > 20 || order.Flag.AggroRange.FlagsInRange.Count == 0)
                {
                    if(distance > 5)
                    {
                        order.Flag.SetBaseStoppingDistance();
                        order.Flag.CurrentOrder = "MoveToPosition";
                        // The integer Random.Range excludes its upper bound, so each offset is 2,
                        // 3 or 4.
                        Vector3 random = new Vector3(Random.Range(2,5),0,Random.Range(2,5));
                        order.Flag.Target = order.Flag.Companion.CachedTransform.position + random;
                        order.Flag.ObjectTarget = null;
                    }
                    return;
                }
                
            }
            var flag = order.Flag;

            //just move
            if (flag.CurrentOrder == "MoveToPosition" || flag.CurrentOrder == "GoToGarrison" || flag.CurrentOrder == "AttackEnemy")
            {
                return;
            }
            
            //other possible
            var closestEnemy = flag.CombatData.CombatRangeEnemies.ClosestEnemy;
            if (closestEnemy != null)
            {
                if (flag.DebugUnit)
                    Debug.Log("Going to the closest enemy in combat range...");
                flag.ObjectTarget = closestEnemy.gameObject;
                // Keeps the move target on the unit's own position so it fights the enemy in
                // combat range without walking.
                flag.Target = flag.CachedTransform.position;
                return;
            }
            var closestEnemyInAggro = flag.CombatData.AggroEnemies.ClosestEnemy;
            if (closestEnemyInAggro != null && !flag.GuardMode)
            {
                // Check if this flag should set a brace and hold position, or just engage the enemy
                if (closestEnemyInAggro.StatusEffects.Any(n => n.Id == "Charge"))
                {
                    if (closestEnemyInAggro.UnitStats.KeyWords.Any(n => n == "KWord_Large"))
                    {
                        if (flag.UnitStats.KeyWords.Any(n => n == "KWord_Brace"))
                        {
                            if (flag.UnitStats.KeyWords.Any(n => n == "KWord_AntiLarge"))
                            {
                                // Bracing needs a charging enemy with the large keyword and both
                                // the brace and anti-large keywords on this unit; a bracer that is
                                // not idle still returns without chasing.
                                if (flag.State == UnitState.Idle)
                                {
                                    Debug.Log("Brace!");
                                    flag.LastAttacked = closestEnemyInAggro;
                                    flag.Target = flag.CachedTransform.position;
                                    flag.AIPath.canMove = false;
                                    // Movement is switched off here and restored by ResetCanMove
                                    // after 2 seconds.
                                    StartCoroutine(flag.ResetCanMove(2f));
                                }
                                return;
                            }
                        }
                    }
                }
                
                if (flag.DebugUnit)
                    Debug.Log("Going to the closest enemy in aggro range...");
                flag.ObjectTarget = closestEnemyInAggro.gameObject;
                flag.Target = closestEnemyInAggro.CachedTransform.position;
                return;
            }
        }
    }
}
