/*
 * A ScriptableAbility asset type with its own Create menu entry and no added fields.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "Ability_Passive_", menuName = "SoltaVex/Abilities/Ability Passive", order = 1)]
    public class PassiveAbility : ScriptableAbility
    {
    }
}
