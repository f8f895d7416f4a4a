/*
 * Card that gives each listed unit every listed ability and, when IsPasive is set, a BoostType
 * boost of MultiplierBoost. An ability is added only while the first level of UnitsManager's copy
 * of the unit shows fewer than four UI abilities. For the same reason, the card is offered only
 * when at least one unit still has room. Expiry raises a remove-ability event for every unit and
 * ability pair and undoes the passive boost. Both use and expiry end by refreshing all flag
 * values.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Troops;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace SoltaVex.CardSystem
{
    [CreateAssetMenu(fileName = "Card_", menuName = "SoltaVex/Cards/Hero Ability Card", order = 9)]
    public class Card_HeroAbility : Card
    {
        [Space(10)]
        public List<UnitObject> Units;
        public List<ScriptableAbility> Ability;
        public bool IsPasive = false;
        public BoostTypes BoostType;
        public float MultiplierBoost;

        public override void OnCardUse(int valueMultipllier = 1)
        {
            base.OnCardUse();
            foreach (UnitObject unit in Units)
            {
                foreach (ScriptableAbility ability in Ability)
                {
                    // The four-ability limit is checked again before each ability rather than once
                    // per unit.
                    if (UnitsManager.instance.GetCopy(unit).Levels[0].GetUIAbilitiesAmount() < 4)
                    {
                        UnitsManager.instance.AddAbilityFromCard(ability, unit);
                        ActionsManager.instance.Cards.CallOnAddAbilityToUnit(ability, unit);
                    }
                }
                if (IsPasive)
                {
                    BoostUnit(unit, BoostType, MultiplierBoost);
                }
            }
            RefreshAllFlagsValues();
        }
        public override void OnCardExpired()
        {
            base.OnCardExpired();
            foreach (UnitObject unit in Units)
            {
                foreach (ScriptableAbility ability in Ability)
                {
                    // Removal is done only through the event, with no slot check.
                    ActionsManager.instance.Cards.CallOnRemoveAbilityFromUnit(ability, unit);
                }
                if (IsPasive)
                {
                    UnBoostUnit(unit, BoostType, MultiplierBoost);
                }
            }
            RefreshAllFlagsValues();
        }
        public override bool IsAvailable()
        {
            if (!base.IsAvailable())
            {
                return false;
            }
            foreach (UnitObject unit in Units)
            {
                // One unit with room is enough to make the card available.
                if (UnitsManager.instance.GetCopy(unit).Levels[0].GetUIAbilitiesAmount() < 4)
                {
                    return true;

                }
            }
            return false;
        }

        public override string GetDescription()
        {
            if (Ability.Count > 0)
            {
                try
                {
                    // The first ability's description values fill placeholders {0} to {19}, and
                    // the boost as a percentage fills {20}; e.g. MultiplierBoost 0.15 shows as 15.
                    float[] properies = Ability[0].Properties.GetDescriptionValues();
                    return string.Format(LocalizationManager.instance.GetText(Description),
                        properies[0], properies[1], properies[2], properies[3], properies[4],
                        properies[5], properies[6], properies[7], properies[8], properies[9],
                        properies[10], properies[11], properies[12], properies[13], properies[14],
                        properies[15], properies[16], properies[17], properies[18], properies[19],
                        MultiplierBoost * 100).ToString();
                }
                catch(Exception)
                {
                    // Reached when the values array has fewer than twenty entries or the localized
                    // text is not a valid format string; the unformatted localized text is
                    // returned instead.
                    Debug.Log("Text error in "+Ability[0].Id);
                    return LocalizationManager.instance.GetText(Description);
                }
                
            }
            // With no abilities listed, only the boost percentage is passed, as {0}.
            return string.Format(LocalizationManager.instance.GetText(Description), MultiplierBoost * 100);
        }
    }
}
