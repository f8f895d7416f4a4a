/*
 * Keeps timed ability modifiers applied to flags. AddMod applies a modifier set to its owner once
 * and records an instance. A ticker started in Start lowers each duration by one every second
 * while the game is unpaused, and removes the modifiers from owners whose instances have expired.
 * A duration of -1 marks an instance that never expires.
 */
using SoltaVex.Citizens;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ModifierManager : MonoBehaviour
    {
        public List<ModifierInstance> ModInstances = new List<ModifierInstance>();

        public static ModifierManager Instance;

        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // Ticks start after one second and repeat every second. They are invoked by method
            // name, so renaming TickModifier stops expiry.
            InvokeRepeating("TickModifier", 1.0f, 1.0f);
        }

        public void AddMod(ModData mod, Flag owner, float duration)
        {
            ModifierInstance instance = null;
            foreach (ModifierInstance savedInstance in ModInstances)
            {
                // Matching uses both the modifier data and the owner, so the same modifier on two
                // flags is tracked separately.
                if (savedInstance.Modifier == mod && savedInstance.Owner == owner)
                {
                    instance = savedInstance;
                }
            }

            if (instance == null)
            {
                foreach (UnitAbilityModifier modifier in mod.Modifiers)
                {
                    owner.AddMod(modifier);
                }

                ModInstances.Add(new ModifierInstance(owner, mod, duration));
            }
            else
            {
                // Re-adding an active modifier only resets its remaining time. Its modifiers are
                // not applied again, so effects do not stack.
                instance.Duration = duration;
            }
        }

        public void TickModifier()
        {
            if (GameStateManager.Instance.Paused)
            {
                return;
            }
            foreach (ModifierInstance modInstance in ModInstances)
            {
                if (modInstance.Owner == null)
                {
                    continue;
                }
                // Durations of -1 are permanent and are never counted down.
                if (modInstance.Duration == -1.0f)
                {
                    continue;
                }

                // Example: a duration of 3 reaches 0 on the third tick and is removed in that same
                // tick.
                modInstance.Duration--;
            }

            foreach (ModifierInstance deadModInstance in ModInstances.Where(modInstance => modInstance.Owner == null || (modInstance.Duration <= 0 && modInstance.Duration != -1)))
            {
                // Instances whose owner is gone are dropped below without removing any modifiers,
                // since there is no owner to take them from.
                if (deadModInstance.Owner == null)
                {
                    continue;
                }

                foreach (UnitAbilityModifier modifier in deadModInstance.Modifier.Modifiers)
                {
                    deadModInstance.Owner.RemoveMod(modifier);
                }
            }

            // Removal runs after the loop over the filtered query, since changing the list while
            // that query is enumerated throws.
            ModInstances.RemoveAll((ModifierInstance n) => n.Owner == null || (n.Duration <= 0 && n.Duration != -1));
        }

        [Serializable]
        public class ModifierInstance
        {
            public ModData Modifier;
            public Flag Owner;
            public float Duration;

            public ModifierInstance(Flag owner, ModData modifier, float duration)
            {
                this.Owner = owner;
                this.Duration = duration;
                this.Modifier = modifier;
            }
        }
    }
}
