/*
 * One-shot card. On use it adds each listed resource amount through ResourcesManager when
 * AddResources is set. When AddUnits is set, it creates a free unit for each listed unit on the
 * player's battle side. Expiry does nothing beyond the base card.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace SoltaVex.CardSystem
{
    [CreateAssetMenu(fileName = "Card_", menuName = "SoltaVex/Cards/Instant Card", order = 10)]
    public class Card_Instant : Card
    {
        public List<ResourceAmount> Resources = new List<ResourceAmount>();
        public List<UnitObject> Units = new List<UnitObject>();
        [Space(10)]
        public bool AddResources = false;
        public bool AddUnits = false;

        public override void OnCardUse(int valueMultipllier = 1)
        {
            base.OnCardUse();
            if (AddResources)
            {
                foreach (ResourceAmount resource in Resources)
                {
                    ResourcesManager.instance.AddResource(resource.Resource, resource.Amount);
                }
            }
            if (AddUnits)
            {
                foreach (UnitObject unit in Units)
                {
                    NewBattlefield.Instance.GetPlayerBattlePlayer().CreateFreeUnit(unit);
                }
            }
        }
        public override void OnCardExpired()
        {
            base.OnCardExpired();
        }
        public override string GetDescription()
        {
            string result = LocalizationManager.instance.GetText(Description);

            // The resource list is appended to the description only when AddResources is set,
            // after a line break.
            if (AddResources)
            {
                result += Environment.NewLine; ;
                foreach (ResourceAmount resource in Resources)
                {
                    // Each entry is the amount followed by a sprite tag and a space; e.g. amount
                    // 50 with sprite name X gives "50<sprite name=X> ".
                    result += resource.Amount.ToString()+ "<sprite name=" + resource.Resource.SpriteName + "> ";
                }
            }

            return result;
        }
    }
}
