/*
 * Applies a set of unit modifiers through ModifierManager to the target, the caster and flags
 * within Range. Cast settles one duration and passes it to every AddMod call. CastRange then scans
 * all players' flags around the caster or the target and filters them by the friend and enemy
 * settings. GetValues and GetValuesDescr expose matching arrays of values and labels.
 */
using SoltaVex.Citizens.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class ModData : BaseAbilityData
    {
        public List<UnitAbilityModifier> Modifiers = new List<UnitAbilityModifier>();
        public float Range;
        public bool AffectSelf;
        public bool AffectTarget;
        public bool AffectFriends;
        public bool AffectEnemies;
        public bool OverrideDuration;
        public float Duration;
        public bool IsPermanent;

        public void Cast(Flag caster, Flag target, Vector3 position, AbilityBase abilityBase)
        {
            // IsPermanent overrides any other choice. CastDuration 3 with OverrideDuration on and
            // Duration 8 gives 8; with IsPermanent also set it gives -1.
            var castDuration = abilityBase.CastDuration;
            if (OverrideDuration)
                castDuration = Duration;

            if (IsPermanent)
                castDuration = -1;

            if (AffectTarget && target != null)
            {
                ModifierManager.Instance.AddMod(this, target, castDuration);
            }

            if (AffectSelf)
            {
                ModifierManager.Instance.AddMod(this, caster, castDuration);
            }

            // The range pass always runs after the direct ones, and it returns at once when Range
            // is 0.
            CastRange(caster, target, castDuration);
        }

        void CastRange(Flag caster, Flag target, float duration)
        {
            if (Range == 0) return;

            var castPosition = caster.CachedTransform.position;
            // The centre is the caster unless TargetCast is CastOnTargetFlag and a target exists.
            if (TargetCast == Target.CastOnTargetFlag)
            {
                if (target != null)
                    castPosition = target.CachedTransform.position;
            }

            var activeFlags = NewBattlefield.Instance.Players.SelectMany(n => n.OwnedFlags).ToList();
            foreach (var activeFlag in activeFlags)
            {
                var distance = Vector3.Distance(castPosition, activeFlag.CachedTransform.position);
                if (distance <= Range)
                {
                    if (activeFlag == null)
                        continue;

                    if (!activeFlag.IsAlive)
                        continue;

                    // The target is skipped here when it already received the mod directly in
                    // Cast. The range pass never affects the caster; the caster is reached only
                    // through AffectSelf.
                    if (activeFlag == target && AffectTarget)
                        continue;
                    if (activeFlag == caster)
                        continue;

                    // With both AffectEnemies and AffectFriends off, every flag is filtered out
                    // and the range pass affects nothing.
                    if (!AffectEnemies)
                    {
                        if (caster.IsEnemy(activeFlag))
                            continue;
                    }

                    if (!AffectFriends)
                    {
                        if (!caster.IsEnemy(activeFlag))
                            continue;
                    }

                    ModifierManager.Instance.AddMod(this, activeFlag, duration);
                }
            }
        }

        public float[] GetValues()
        {
            // The layout is Range, then Duration, then one Percentage per modifier, matching the
            // labels from GetValuesDescr.
            var output = new List<float> { Range, Duration };
            foreach (var item in Modifiers)
            {
                output.Add(item.Percentage);
            }

            return output.ToArray();
        }

        public string[] GetValuesDescr()
        {
            var output = new List<string> { "Modifier Range: ", "Modifier Duration: " };
            for (int i = 0; i < Modifiers.Count; i++)
            {
                output.Add("Modifier_" + i + ": ");
            }

            return output.ToArray();
        }
    }
}
