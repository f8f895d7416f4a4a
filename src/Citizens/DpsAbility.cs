/*
 * An asset type, creatable from Unity's Create menu, that extends ScriptableAbility with
 * damage-over-time settings such as rate, duration, damage type and stacking.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "Ability_Dps_", menuName = "SoltaVex/Abilities/Ability DPS", order = 1)]
    public class DpsAbility : ScriptableAbility
    {
        public bool DpsStackable;
        public bool PercentileDamage;
        public string DamageType;
        public float DamagePerSecond;
        public bool PercentileBaseDamage;
        public string EffectId;
        public float Duration;
    }
}
