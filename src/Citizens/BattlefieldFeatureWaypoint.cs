/*
 * Tags a waypoint with the unit keywords it defends and the damage keywords it guards against,
 * copied from its parent feature's modifiers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class BattlefieldFeatureWaypoint : MonoBehaviour
    {
        public BattlefieldFeature ParentFeature;

        public List<string> Defends = new();
        public List<string> ProtectsAgainst = new();
        public bool DefensivePosition;

        private void Start()
        {
            foreach (var mod in ParentFeature.AbilityModifiers)
            {
                // Only modifiers with a positive percentage count as protective, so pairs with
                // zero or negative percentage are not listed.
                if (mod.Percentage > 0)
                {
                    Defends.Add(mod.AppliesToUnitWithKeyword);
                    ProtectsAgainst.Add(mod.DamageDealerKeyword);
                }
            }
        }
    }
}
