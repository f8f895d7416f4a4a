/*
 * Card that boosts a BoostType stat for the listed units and for units matched by keyword, scaled
 * by the multiplier passed at use. The multiplier is stored so that expiry removes the same scaled
 * amount. Flag values are refreshed after both use and expiry.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Troops;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.CardSystem
{
    [CreateAssetMenu(fileName = "Card_", menuName = "SoltaVex/Cards/UnitBoost Card", order = 10)]
    public class Card_UnitBoost : Card
    {
        public BoostTypes BoostType;
        public float MultiplierBoost;
        public List<UnitObject> Units = new List<UnitObject>();
        public List<string> Keywords = new List<string>();
        private int appliedValueMultiplier = 1;

        public override void OnCardUse(int valueMultipllier = 1)
        {
            base.OnCardUse();
            // A single field holds this, so a second use before expiry replaces the stored
            // multiplier.
            appliedValueMultiplier = valueMultipllier;

            foreach (UnitObject unit in Units)
            {
                // E.g. MultiplierBoost 0.1 with valueMultipllier 3 boosts each unit by 0.3.
                BoostUnit(unit, BoostType, MultiplierBoost* valueMultipllier);
            }
            foreach (string keyword in Keywords)
            {
                BoostUnit(keyword, BoostType, MultiplierBoost * valueMultipllier);
            }
            RefreshAllFlagsValues();
        }
        public override void OnCardExpired()
        {
            base.OnCardExpired();
            foreach (UnitObject unit in Units)
            {
                // Expiry removes the value scaled by the multiplier used when the card was applied.
                UnBoostUnit(unit, BoostType, MultiplierBoost * appliedValueMultiplier);
            }
            foreach (string keyword in Keywords)
            {
                UnBoostUnit(keyword, BoostType, MultiplierBoost * appliedValueMultiplier);
            }
            RefreshAllFlagsValues();
        }

        public override string GetDescription()
        {
            // Shows the unscaled boost as a percentage, e.g. 0.1 as 10, whatever multiplier was
            // used.
            return string.Format(LocalizationManager.instance.GetText(Description), MultiplierBoost * 100);
        }
    }
}
