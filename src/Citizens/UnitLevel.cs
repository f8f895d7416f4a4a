/*
 * Holds the configuration for one unit level: an experience value, combat stats, defence and
 * attack modifiers, and abilities. The Range attributes only bound the Unity inspector sliders and
 * do not clamp values set by code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Databox;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class UnitLevel
    {
        public string UnitName = "";
        public float RequiredExp = 300;

        #region Stats

        /// <summary>
        /// Health is the only stat here whose inspector range starts at 1 rather than 0.
        /// </summary>
        [Range(1, 300000)]
        public float Health;

        [Range(0, 50000)]
        public float Damage;

        [Range(0, 25)]
        public float MovementSpeed;

        [Range(0, 250)]
        public float AttackRange;

        [Range(0, 250)]
        public float AggroRange;

        [Range(0, 25)]
        public float AttackCooldown;

        [Range(0, 30)]
        public float ChargeCooldown = 10f;

        [Range(0, 30)]
        public float ChargeDistance;

        [Range(0, 300)]
        public float ChargeSpeedBonus = 100; //percentage

        #endregion

        public List<DamageOutputModifier> DefenceModifiers = new List<DamageOutputModifier>();
        public List<DamageOutputModifier> AttackModifiers = new List<DamageOutputModifier>();
        public List<ScriptableAbility> Abilities = new List<ScriptableAbility>();

        public int GetUIAbilitiesAmount()
        {
            // Counts only the abilities with ShowInUi set; an empty list gives 0.
            return Abilities.Where(item => item.ShowInUi == true).Count();
        }
    }

}
