/*
 * Serializable data types for formations, flag visuals, enemy distances, ability modifiers and
 * status effects, plus GameAbility, which wraps an AbilityBase with cooldown, duration and
 * activation state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using SoltaVex.Citizens.Battlefield;
using SoltaVex.Citizens.Battlefield.Units;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class UnitFormation
    {
        public string Name;
        public Transform BannerAnchor;
        public List<Transform> Anchors;
    }

    [Serializable]
    public class FlagVisuals
    {
        public string Id;
        public GameObject Prefab;
    }
    
    [Serializable]
    public class EnemyDistanceData
    {
        /// <summary>
        /// FormerlySerializedAs lets data saved under the old field name Flat still load into Flag.
        /// </summary>
        [FormerlySerializedAs("Flat")] public Flag Flag;
        public float Distance;
    }

    [Serializable]
    public class UnitAbilityModifier
    {
        [HideInInspector] public string Id;
        public string Name;
        public string Description;
        public float Percentage;
        public ModifierType ModType;
        public bool IsPermanent = true;
        public float Duration;
        public string AppliesToUnitWithKeyword;
        public string DamageDealerKeyword;
        public Sprite Icon;
        [HideInInspector] public string SpecialInformation;
    }

    [Serializable]
    public class StatusEffect
    {
        public string Id;
        public float Duration;
        public bool Permanent;

        /// <summary>
        /// The list is initialized so a new effect starts with an empty list rather than null.
        /// </summary>
        public List<float> Values = new List<float>();
    }

    [Serializable]
    public class GameAbility
    {
        public AbilityBase Ability;
        public float Cooldown;
        public float Duration;
        /// <summary>
        /// This defaults to true, but the constructor clears it for burrow abilities.
        /// </summary>
        public bool Activated=true;
        public bool ClearOnLevelUp;
        public bool RetainOnUnitUpgrade;
        public bool IsActiveType;

        /// <summary>
        /// Burrow abilities start deactivated and take Duration from CastDuration; other types keep
        /// Duration at 0 and Activated at true. IsActiveType is true only for AbilityType.Active.
        /// </summary>
        public GameAbility(AbilityBase ability, bool clearOnLevelUp, bool retainOnUnitUpgrade)
        {
            Ability = ability;
            if(ability.Type == AbilityType.Burrow)
            {
                Duration = ability.CastDuration;
                Activated = false;
            }
            RetainOnUnitUpgrade = retainOnUnitUpgrade;
            ClearOnLevelUp = clearOnLevelUp;
            IsActiveType = ability.Type == AbilityType.Active;
        }

        public bool Ready
        {
            get
            {
                // The ability is ready only when Cooldown equals exactly 0; any positive or
                // negative remainder counts as not ready.
                return Cooldown == 0;
            }
        }
    }
}
