/*
 * Describes one damage-over-time effect of an ability. Cast picks recipients according to
 * TargetCast and registers each one with DpsManager together with the caster. GetString, GetValues
 * and GetValuesDescr produce display text and two parallel arrays of values and labels.
 */
using SoltaVex.Citizens.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class DpsData : BaseAbilityData
    {
        public bool DpsStackable;
        public bool PercentileBaseDamage;
        public bool PercentileDamage;
        public string DamageType;
        public float DamagePerSecond;
        public bool AffectAllies = true;
        public bool AffectEnemies = true;
        public bool AffectTarget = true;
        public bool CopyCasterDamage = false;
        public bool CopyOwnerDamage = false;
        public string EffectId;
        public float Duration;

        /// <summary>
        /// The three TargetCast checks are separate ifs, but each compares against a single value,
        /// so at most one branch runs for a given entry. Any other TargetCast value adds no damage.
        /// </summary>
        public void Cast(Flag caster, Flag target, Vector3 position, AbilityBase abilityBase)
        {
            if (TargetCast == Target.CastOnPosition)
            {
                var owner = caster.OwnerPlayer;
                // Only the first player in Players other than the owner is treated as the enemy
                // side.
                var enemyPlayer = NewBattlefield.Instance.Players.FirstOrDefault(n => n != owner);

                List<Flag> affectedFlags = new List<Flag>();
                if (AffectAllies)
                {
                    affectedFlags.AddRange(owner.OwnedFlags);
                }

                if (AffectEnemies)
                {
                    affectedFlags.AddRange(enemyPlayer.OwnedFlags);
                }

                // When AffectTarget is off, the target is removed from the candidates before the
                // range check.
                if (!AffectTarget)
                    if (target != null)
                        affectedFlags.Remove(target);

                foreach (var affectedFlag in affectedFlags)
                {
                    // The range test is inclusive: with CastRangeEffect 5, a flag exactly 5 units
                    // from the position is hit and one at 5.1 is not.
                    if (Vector3.Distance(position, affectedFlag.CachedTransform.position) <= abilityBase.CastRangeEffect)
                        DpsManager.Instance.AddDps(this, affectedFlag, caster);
                }
            }

            if (TargetCast == Target.CastOnTargetFlag)
            {
                // A null target adds nothing.
                if (target != null)
                    DpsManager.Instance.AddDps(this, target, caster);
            }

            if (TargetCast == Target.CastOnSelf)
            {
                DpsManager.Instance.AddDps(this, caster, caster);
            }
        }

        /// <summary>
        /// Builds three lines. For example, a stackable entry with DamagePerSecond 10,
        /// PercentileDamage on and Duration 4 gives "Stackable", "Damage per second: 10%" and
        /// "Duration 4".
        /// </summary>
        public string GetString()
        {
            var stackable = DpsStackable ? "Stackable" : "Does not Stack";
            var dps = "Damage per second: " + DamagePerSecond;
            if (PercentileDamage)
                dps += "%";

            var duration = "Duration " + Duration;
            return stackable + Environment.NewLine
                + dps + Environment.NewLine
                + duration;
        }

        /// <summary>
        /// Values line up by index with the labels from GetValuesDescr: damage per second first,
        /// then duration.
        /// </summary>
        public float[] GetValues()
        {
            return new[] { DamagePerSecond, Duration };
        }

        public string[] GetValuesDescr()
        {
            return new[] { "DamagePerSecond: ", "Duration: " };
        }
    }
}
