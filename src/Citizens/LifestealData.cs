/*
 * Heals the caster by a flat amount or by a percentage of its last damage dealt, capped at
 * HealthToNextUnit, and shows the gain as a floating bar.
 */
using UnityEngine;
using SoltaVex.Citizens.Enums;
using System;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class LifestealData : BaseAbilityData
    {
        public Color _floatingBarColor;
        public Sprite _overrideIcon;

        [Space(5)]
        public DataType DamageType = DataType.Percentile;
        public float Value;

        public void Cast(Flag caster
            , Vector3 position
            , Flag target
            , AbilityBase ability)
        {
            var amountToAdd = Value;
            if (DamageType == DataType.Percentile)
                amountToAdd = caster.LastDamageDealt / 100 * Value;

            caster.Health += amountToAdd;
            // After the heal, health never exceeds HealthToNextUnit.
            if (caster.Health > caster.HealthToNextUnit)
                caster.Health = caster.HealthToNextUnit;
            var icon = ability.AbilityObject.Icon;

            if (_overrideIcon != null)
                icon = _overrideIcon;


            // The bar shows the amount rounded to a whole number, and it shows the full amount
            // even when the heal was capped.
            SoltaVex.UI.UI_FloatingBarsManager.instance.CreateBar(icon,
            amountToAdd.ToString("F0"), caster.CachedTransform.position, _floatingBarColor);
        }

        public string GetString()
        {
            string type = DamageType == DataType.Percentile ? "Percentile" : "Flat value";

            string amount = "Stolen per hit: " + Value;

            if (DamageType == DataType.Percentile)
                amount += "%";

            return type + Environment.NewLine +
                amount;
        }

        public float[] GetValues()
        {
            return new[] { Value };
        }

        public string[] GetValuesDescr()
        {
            return new[] { "LifeSteamValue: " };
        }
    }
}
