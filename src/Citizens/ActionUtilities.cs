/*
 * Exposes purchase actions as public methods: using a card with argument 1, unlocking a global
 * skill through GlobalSkillsManager, and returning the serialized ResourceAmounts list as a custom
 * cost.
 */
using System.Collections.Generic;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Cultures;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ActionUtilities : MonoBehaviour
    {
        public List<ResourceAmount> ResourceAmounts = new List<ResourceAmount>();

        public void BuyCard(Card card)
        {
            card.OnCardUse(1);
        }
        
        public void BuyGlobalSkills(GlobalSkill skill)
        {
            GlobalSkillsManager.instance.UnlockSkill(skill);
        }

        public List<ResourceAmount> GetCustomCost()
        {
            // Returns the live list, so a caller that edits it changes this component's cost.
            return ResourceAmounts;
        }
    }
}
