/*
 * Picks targets for one flag. UpdateEnemyRanges may first rescan the opposing player's living
 * buildings for the nearest one. It then fills two EnemyDetectionRange records, one from the
 * parent's aggro range and one from its melee range. SetClosest clears every slot, then offers
 * each living enemy to the overall slot and to each category slot it qualifies for. UpdateClosest
 * decides each offer, skipping targets the parent's combat type cannot engage. currentCopy is a
 * reused buffer shared by both passes.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class FlagCombatData
    {
        public Flag Parent;
        public EnemyDetectionRange AggroEnemies;
        public EnemyDetectionRange CombatRangeEnemies;

        public bool UpdateBuilding;
        
        public FlagCombatData(Flag parent)
        {
            AggroEnemies = new EnemyDetectionRange();
            CombatRangeEnemies = new EnemyDetectionRange();
            Parent = parent;
            ClosestBuilding = null;
            UpdateBuilding = true;
        }

        public Flag ClosestBuilding;

        private List<Flag> currentCopy = new List<Flag>();
        
        public void UpdateEnemyRanges()
        {
            if (UpdateBuilding)
            {
                ClosestBuilding = null;
                // Takes the first player other than the owner as the opponent, so with more than
                // two players only that one player's buildings are scanned.
                foreach (var e in NewBattlefield.Instance.Players.FirstOrDefault(n => n != Parent.OwnerPlayer)
                    .OwnedFlags)
                {
                    if (e.UnitStats.IsBuilding && e.IsAlive)
                    {
                        SetClosestBuilding(ref ClosestBuilding, e);
                        
                    }
                }

                // The building scan reruns only after something sets UpdateBuilding back to true.
                UpdateBuilding = false;
            }
            

            // The buffer is cleared before each fill, so the melee pass never sees aggro-range
            // flags.
            currentCopy.Clear();
            currentCopy.AddRange(Parent.AggroRange.FlagsInRange);
            
            SetClosest(currentCopy, AggroEnemies);

            currentCopy.Clear();
            currentCopy.AddRange(Parent.UnitsInMeleeRange);
            
            SetClosest(currentCopy, CombatRangeEnemies);
        }

        /// <summary>
        /// Unlike UpdateClosest it applies no burrow or flying filter; only a strictly shorter
        /// distance replaces, so ties keep the earlier flag.
        /// </summary>
        private void SetClosestBuilding(ref Flag closestEnemy, Flag currentEnemy)
        {
            var dist = Vector3.Distance(Parent.CachedTransform.position, currentEnemy.CachedTransform.position);
            
            if (closestEnemy == null || Vector3.Distance(Parent.CachedTransform.position, closestEnemy.CachedTransform.position) > dist)
            {
                closestEnemy = currentEnemy;
            }
        }

        private void SetClosest(IEnumerable<Flag> enemies, EnemyDetectionRange detectionRange)
        {
            // Every slot is reset first, so an enemy that died or left range does not linger as a
            // target.
            detectionRange.ClosestEnemy = null;
            detectionRange.ClosestBurrowedEnemy = null;
            detectionRange.ClosestFlyingEnemy = null;
            detectionRange.ClosestRangedEnemy = null;
            detectionRange.ClosestMeleeEnemy = null;
            detectionRange.ClosestBuilding = null;
            detectionRange.ClosestCaravan = null;
            detectionRange.CustomTargetEnemy = null;

            var parentPosition = Parent.CachedTransform.position;
            foreach (var e in enemies)
            {
                if (e == null)
                    continue;
                if (!e.IsAlive)
                    continue;

                // Computed once per enemy and shared by every slot it qualifies for; a flying
                // missile unit, for example, can fill ClosestEnemy, ClosestFlyingEnemy and
                // ClosestRangedEnemy.
                var currentDistance = Vector3.Distance(parentPosition, e.CachedTransform.position);
                UpdateClosest(ref detectionRange.ClosestEnemy, e, currentDistance);

                if (e.UnitStats.IsBuilding)
                {
                    UpdateClosest(ref detectionRange.ClosestBuilding, e, currentDistance);
                }
                
                if (e.UnitStats.CanBurrow)
                {
                    UpdateClosest(ref detectionRange.ClosestBurrowedEnemy, e, currentDistance);
                }

                if (e.UnitStats.Flying)
                {
                    UpdateClosest(ref detectionRange.ClosestFlyingEnemy, e, currentDistance);
                }

                if (e.UnitStats.CombatType == CombatType.Melee)
                {
                    UpdateClosest(ref detectionRange.ClosestMeleeEnemy, e, currentDistance);
                }
                
                if (e.UnitStats.CombatType == CombatType.Missile)
                {
                    UpdateClosest(ref detectionRange.ClosestRangedEnemy, e, currentDistance);
                }

                if (e.UnitStats.IsCaravan)
                {
                    UpdateClosest(ref detectionRange.ClosestCaravan, e, currentDistance);
                }

                // Filled only when the parent's CustomAttackTarget is in this range and passes
                // UpdateClosest's filters.
                if (e == Parent.CustomAttackTarget)
                {
                    UpdateClosest(ref detectionRange.CustomTargetEnemy, e, currentDistance);
                }
            }
        }

        private void UpdateClosest(ref Flag closestEnemy, Flag currentEnemy, float currentDistance)
        {
            // Missile parents ignore enemies that are underground, and melee parents ignore
            // flyers; both filters apply to every slot, ClosestEnemy included.
            if (currentEnemy.UnitStats.CanBurrow && currentEnemy.BurrowComponent.UnderGround &&
                Parent.UnitStats.CombatType == CombatType.Missile)
            {
                return;
            }

            if (currentEnemy.UnitStats.Flying && Parent.UnitStats.CombatType == CombatType.Melee)
            {
                return;
            }

            // The current holder's distance is recomputed from positions on each comparison, and
            // only a strictly shorter one replaces it.
            if (closestEnemy == null ||
                Vector3.Distance(Parent.CachedTransform.position, closestEnemy.CachedTransform.position) > currentDistance)
            {
                closestEnemy = currentEnemy;
            }
        }
    }

    /// <summary>
    /// Nearest enemy per category within one range; a slot stays null when no enemy qualifies.
    /// </summary>
    [System.Serializable]
    public class EnemyDetectionRange
    {
        public Flag CustomTargetEnemy;
        public Flag ClosestEnemy;
        public Flag ClosestFlyingEnemy;
        public Flag ClosestRangedEnemy;
        public Flag ClosestBurrowedEnemy;
        public Flag ClosestBuilding;
        public Flag ClosestMeleeEnemy;

        public Flag ClosestCaravan;
    }
}
