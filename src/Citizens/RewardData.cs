/*
 * Grants resources when an ability casts, rolling each reward's chance separately, then reports
 * the reward list for the caster.
 */
using SoltaVex.Citizens.Resources;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class RewardData : BaseAbilityData
    {
        public List<ResourceAmount> Rewards = new List<ResourceAmount>();

        public void Cast(Flag caster)
        {
            foreach (var resource in Rewards)
            {
                // Range(0, 100) on ints yields 0 to 99. So Chance 30 passes on 30 of 100 rolls,
                // Chance 100 always passes and Chance 0 never does.
                if (UnityEngine.Random.Range(0, 100) < resource.Chance)
                    ResourcesManager.instance.AddResource(resource.Resource,
                        resource.Amount, "", true);
            }

            // The callback receives the whole Rewards list, including rewards whose roll failed.
            ActionsManager.instance.Units.CallOnFlagGaveResourceCallback(caster, Rewards);
        }
        public float[] GetValues()
        {
            var output = new List<float>();
            foreach (var item in Rewards)
            {
                output.Add(item.Amount);
            }

            return output.ToArray();
        }

        public string[] GetValuesDescr()
        {
            var output = new List<string>();
            for (int i = 0; i < Rewards.Count; i++)
            {
                output.Add("Reward_" + i + ": ");
            }

            return output.ToArray();
        }
    }
}
