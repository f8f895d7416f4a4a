/*
 * Card that boosts one resource while active. It applies a multiplier boost, a speed boost or
 * both, adding them to ResourcesManager on use and removing the same values on expiry. Use and
 * expiry both return without a boost change when no resource is set or no ResourcesManager exists.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.CardSystem
{
    [CreateAssetMenu(fileName = "Card_", menuName = "SoltaVex/Cards/ResourceBoost Card", order = 9)]
    public class Card_ResourceBoost : Card
    {
        [Space(10)]
        public Resource Resource;
        public bool IsMultiplierBoost;
        public float MultiplierBoost;
        public bool IsSpeedBoost;
        public float SpeedBoost;

        public override void OnCardUse(int valueMultipllier = 1)
        {
            // The base call runs before the early returns, so the base card's effects happen even
            // when no boost is applied.
            base.OnCardUse(); 
            if (Resource == null)
            {
                return;
            }
            if (ResourcesManager.instance == null)
            {
                return;
            }
            if (IsMultiplierBoost)
            {
                ResourcesManager.instance.AddMultiplierBoost(Resource, MultiplierBoost);
            }

            if (IsSpeedBoost)
            {
                ResourcesManager.instance.AddSpeedBoost(Resource, SpeedBoost);
            }
        }
        public override void OnCardExpired()
        {
            base.OnCardExpired();
            if (Resource == null)
            {
                return;
            }
            if (ResourcesManager.instance == null)
            {
                return;
            }
            if (IsMultiplierBoost)
            {
                ResourcesManager.instance.RemoveMultiplierBoost(Resource, MultiplierBoost);
            }
            if (IsSpeedBoost)
            {
                ResourcesManager.instance.RemoveSpeedBoost(Resource, SpeedBoost);
            }
        }
        public override string GetDescription()
        {
            // Only one value is shown as a percentage: the multiplier when IsMultiplierBoost is
            // set, otherwise the speed boost; e.g. 0.25 shows as 25.
            if (IsMultiplierBoost)
            {
                return string.Format(LocalizationManager.instance.GetText(Description),  MultiplierBoost* 100);
            }
            else
            {
                return string.Format(LocalizationManager.instance.GetText(Description), SpeedBoost * 100);
            }
        }
    }
}
