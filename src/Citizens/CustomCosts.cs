/*
 * Holds a fixed list of resource costs that can be returned as a cost list and deducted from
 * ResourcesManager one entry at a time.
 */
using System.Collections.Generic;
using Databox;
using UnityEngine;
using SoltaVex.Citizens.Resources;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens {
    public class CustomCosts : MonoBehaviour
    {
        public List<ResourceAmount> Cost = new List<ResourceAmount>();
        public List<ResourceAmount> GetCustomCost()
        {
            return Cost;
        }

        public void TakeCosts()
        {
            foreach (var resource in Cost)
            {
                ResourcesManager.instance.TakeResource(resource.Resource, resource.Amount);
            }
        }
    }
}
