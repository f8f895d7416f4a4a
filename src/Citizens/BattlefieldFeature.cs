/*
 * Applies effects to units whose Flag enters this trigger volume. On Start the feature registers
 * itself in the battlefield's feature list. On entry, flags that pass the keyword and owner
 * filters are recorded in AffectedFlags once, and then get modifiers, a marker visual, status
 * effects and abilities. Exit and disable take modifiers back off unless DoNotRemove is set. Exit
 * also removes abilities. Neither removes status effects or the visual.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.Troops;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class BattlefieldFeature : MonoBehaviour
    {
        /// <summary>
        /// A flag whose unit has any of these keywords is skipped on entry.
        /// </summary>
        public List<string> ExcludedUnitKeywords = new();
        public List<UnitAbilityModifier> AbilityModifiers = new();
        public List<ScriptableAbility> Abilities = new();
        public List<BattlefieldFeatureWaypoint> Waypoints = new();
        public List<StatusEffect> StatusEffects = new();
        public List<Flag> AffectedFlags = new();
        public GameObject FlagVisual;
        public bool DoNotRemove;
        public bool PlayerOnly;
        public bool AiOnly;

        private void Start()
        {
            NewBattlefield.Instance.BattlefieldFeatures.Add(this);
        }

        /// <summary>
        /// Takes modifiers off every still-alive flag in AffectedFlags. The list itself is left
        /// filled.
        /// </summary>
        private void OnDisable()
        {
            if (DoNotRemove)
                return;

            // Entries become null once their unit objects are destroyed, so they are pruned first.
            AffectedFlags.RemoveAll(n => n == null);

            foreach (var item in AffectedFlags)
            {
                if (item == null)
                    continue;
                if (item.IsAlive)
                {
                    foreach (var mod in AbilityModifiers)
                    {
                        item.RemoveMod(mod);
                    }
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            AffectedFlags.RemoveAll(n => n == null);
            // Colliders without a Flag component are ignored.
            Flag flag = other.gameObject.GetComponent<Flag>();
            if (flag != null)
            {
                if (flag.UnitStats.KeyWords.Any(n => ExcludedUnitKeywords.Contains(n)))
                    return;
                if (PlayerOnly && flag.OwnerPlayer.OwnerCivilisation.IsAi)
                    return;
                if (AiOnly && flag.OwnerPlayer.OwnerCivilisation.IsPlayer)
                    return;
                
                // The membership check keeps a flag that re-enters, or has several colliders, from
                // stacking the same effects twice.
                if (AffectedFlags.Contains(flag))
                    return;
                AffectedFlags.Add(flag);

                foreach (var item in AbilityModifiers)
                {
                    flag.AddMod(item);
                    // The visual is added only inside the modifier loop, so it needs at least one
                    // modifier. The name check keeps it to a single copy per flag, even with
                    // several modifiers or several features sharing one prefab.
                    if (FlagVisual != null && !flag.FlagVisuals.Any(n => n.Id == FlagVisual.name))
                    {
                        var newFlagVisual = Instantiate(FlagVisual, flag.CachedTransform);
                        // The clone gets the prefab's name so that later name checks can match it.
                        newFlagVisual.name = FlagVisual.name;
                        flag.FlagVisuals.Add(new FlagVisuals
                        {
                            Prefab = newFlagVisual,
                            Id = newFlagVisual.name
                        });
                        newFlagVisual.transform.localPosition = new Vector3(0, 0, 0);
                    }
                }
                foreach (var item in StatusEffects)
                {
                    flag.AddStatusEffect(item.Duration, item.Id, item.Permanent, item.Values);
                }
                foreach (var item in Abilities)
                {
                    flag.AddAbility(item, false, false);
                }
            }
        }

        /// <summary>
        /// This runs for any Flag leaving, without the entry filters, and removes only modifiers
        /// and abilities.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (DoNotRemove)
                return;

            AffectedFlags.RemoveAll(n => n == null);
            Flag flag = other.gameObject.GetComponent<Flag>();
            if (flag != null)
            {
                AffectedFlags.Remove(flag);
                foreach (var item in AbilityModifiers)
                {
                    flag.RemoveMod(item);
                }
                foreach (var item in Abilities)
                {
                    flag.RemoveAbility(item);
                }
            }
        }
    }
}
