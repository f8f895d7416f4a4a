/*
 * Applies a named status effect to the caster, the target and flags found in a physics sphere.
 * CastAbility settles the duration and, depending on TargetCast, centres the sphere on the aim
 * position, the caster or the target. CastSphere repeats the duration choice, shuffles the overlap
 * hits and stops after MaxAffectedFlags counted flags. GetString builds a readable summary, and
 * GetValues pairs with GetValuesDescr by index.
 */
using SoltaVex.Citizens.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class StatusData : BaseAbilityData
    {
        public bool AffectCaster;
        public bool AffectTarget;
        public bool AffectEnemies;
        public bool AffectFriends;
        public int MaxAffectedFlags = 99;
        public float Range;
        public string Status;
        public List<float> Values = new List<float>();
        public bool OverrideDuration;
        public float Duration;
        public bool IsPermanent;

        public void CastAbility(Flag caster, Flag target, Vector3 position, AbilityBase ability)
        {
            // Permanence is passed to AddStatusEffect as a separate flag rather than as a -1
            // duration.
            var castDuration = ability.CastDuration;
            if (OverrideDuration)
                castDuration = Duration;

            if (AffectCaster)
            {
                caster.AddStatusEffect(castDuration, Status, IsPermanent, Values);
            }
            if (TargetCast == Target.CastOnPosition)
            {
                CastSphere(caster, ability, position);
            }
            else if (TargetCast == Target.CastOnSelf)
            {
                CastSphere(caster, ability, caster.CachedTransform.position);
            }
            else if (TargetCast == Target.CastOnTargetFlag)
            {
                // This branch reads target unconditionally, so the target must be non-null for
                // CastOnTargetFlag entries.
                if (AffectTarget)
                {
                    target.AddStatusEffect(castDuration, Status, IsPermanent, Values);
                }

                CastSphere(caster, ability, target.CachedTransform.position);
            }
        }

        void CastSphere(Flag caster, AbilityBase ability, Vector3 castPosition)
        {
            // Range 0 means no area effect; only the caster or the target is affected directly.
            if (Range == 0) return;

            var castDuration = ability.CastDuration;
            if (OverrideDuration)
                castDuration = Duration;

            // Only colliders on the Default layer are found, and the Flag must sit on the
            // collider's own GameObject.
            int mask = LayerMask.GetMask("Default");
            var affectedObjects = Physics.OverlapSphere(castPosition, Range, mask).ToList();
            affectedObjects.Shuffle(); //this way, targets are affected randomly
            int maxAffectedFlags = MaxAffectedFlags;
            foreach (var affectedObject in affectedObjects)
            {
                var affectedFlag = affectedObject.GetComponent<Flag>();
                if (affectedFlag == null)
                    continue;

                // Flags that already hold a status with this Id are passed over and do not count
                // toward the limit.
                if (affectedFlag.StatusEffects.All(n => n.Id != Status))
                {
                    if (affectedFlag.UnitStats.IsBuilding)
                        continue;

                    if (affectedFlag.UnitStats.IsCaravan)
                        continue;

                    if (AffectEnemies)
                    {
                        if (affectedFlag.IsEnemy(caster))
                        {
                            affectedFlag.AddStatusEffect(castDuration, Status, IsPermanent, Values);
                        }
                    }
                    if (AffectFriends)
                    {
                        if (!affectedFlag.IsEnemy(caster))
                        {
                            // The caster is left out of the friendly pass; it gets the status only
                            // through AffectCaster.
                            if (affectedFlag != caster)
                                affectedFlag.AddStatusEffect(castDuration, Status, IsPermanent, Values);
                        }
                    }

                    // The counter drops for every flag that got past the building and caravan
                    // checks, even when neither side filter applied the status. With
                    // MaxAffectedFlags at 0 or below, the counter never reaches 0, so there is no
                    // limit.
                    maxAffectedFlags--;
                    if (maxAffectedFlags == 0)
                        break;
                }
            }
        }

        /// <summary>
        /// Example: with AffectEnemies only, Status X, Range 4 and CastDuration 3 without override,
        /// this returns "Affects: Enemies ", "Gives status X within 4 distance." and "Lasts
        /// seconds: 3" on three lines.
        /// </summary>
        public string GetString(AbilityBase abilityBase)
        {
            string affect = "Affects: ";

            if (AffectCaster)
                affect += "Caster ";
            if (AffectEnemies)
                affect += "Enemies ";
            if (AffectFriends)
                affect += "Friends ";
            if (AffectTarget)
                affect += "Target ";

            var status = "Gives status " + Status + " ";

            if(Range > 0)
                status += "within " + Range + " distance.";

            var duration = abilityBase.CastDuration;

            if (OverrideDuration)
                duration = Duration;

            string durationS = "Permanent";
            if (!IsPermanent)
                durationS = "Lasts seconds: " + duration;

            return affect + Environment.NewLine +
                status + Environment.NewLine + 
                durationS;
        }

        public float[] GetValues()
        {
            // Range and Duration come first, then each status value, matching the StatusValue_
            // labels by index.
            List<float> output = new List<float>() { Range, Duration };
            foreach (var value in Values)
            {
                output.Add(value);
            }

            return output.ToArray();
        }

        public string[] GetValuesDescr()
        {
            List<string> output = new List<string>() { "Status Range: ", "Status Duration: " };
            for (int i = 0; i < Values.Count; i++)
            {
                output.Add("StatusValue_" + i + ": ");
            }

            return output.ToArray();
        }
    }
}
